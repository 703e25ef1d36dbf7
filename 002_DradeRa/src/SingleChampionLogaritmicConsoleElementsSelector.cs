/*
 * Works like the non-logaritmic champion selector, but the editor it shows is a
 * LogaritmicChampionConsoleElement built from the generator's logaritmic champion prefab.
 * SetDefinition must run before Initialize. The dropdown lists every ChampionKey, and the apply
 * button is enabled only while its selection differs from the current champion.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SingleChampionLogaritmicConsoleElementsSelector : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown variablesDropdown;
    private LogaritmicChampionConsoleElement _consoleElement;
    private ChampionKey _selectedChampionKey;
    private SingleChasingCasterLogaritmicDefinition _singleChasingCasterDefinition;
    private ConsoleGenerator _consoleGenerator;
    [SerializeField] private Button setVariableButton;

    public void SetDefinition(object definition, ConsoleGenerator consoleGenerator)
    {
        _singleChasingCasterDefinition = definition as SingleChasingCasterLogaritmicDefinition;
        _consoleGenerator = consoleGenerator;
    }

    public void Initialize()
    {
        BaseChasingCasterDefinition casterDefinition = _singleChasingCasterDefinition.GetChampion();
        _selectedChampionKey = casterDefinition.GetChampionKey();
        AddNewElement(casterDefinition, _selectedChampionKey.ToString());
        foreach (var variableName in Enum.GetNames(typeof(ChampionKey)))
        {
            variablesDropdown.options.Add(new TMP_Dropdown.OptionData(variableName));
        }

        // The dropdown index is the key cast to int, which matches the option order only while
        // ChampionKey's values run 0, 1, 2 in declaration order.
        variablesDropdown.value = (int) _selectedChampionKey;
        setVariableButton.interactable = false;
    }

    public void SetValues()
    {
        _consoleElement.SetValues();
    }

    public void ParseValues(TrainingParentSO levelSO)
    {
        // Only the logaritmic element's own pages are parsed.
        _consoleElement.ParseValues();
    }

    public void ChangeShownVariable(int value)
    {
        _selectedChampionKey = (ChampionKey)value;
        setVariableButton.interactable = _singleChasingCasterDefinition.GetChampion().GetChampionKey() != _selectedChampionKey;
    }

    public void AddNewElement(object field, string elementName)
    {
        _consoleElement = Instantiate(_consoleGenerator.logaritmicChampionConsoleElementPrefab.gameObject, transform)
            .GetComponent<LogaritmicChampionConsoleElement>();
        _consoleElement.Initialize(field, _consoleGenerator);
        _consoleElement.SetValues();
    }

    public void SetNewValue()
    {
        // The definition is switched first so that GetChampion returns the new champion's data.
        // The old editor is then destroyed, and a fresh one is built and filled from that data.
        _singleChasingCasterDefinition.SetChampion(_selectedChampionKey);
        Destroy(_consoleElement.gameObject);
        AddNewElement(_singleChasingCasterDefinition.GetChampion(), _selectedChampionKey.ToString());
        setVariableButton.interactable = false;
    }
}
