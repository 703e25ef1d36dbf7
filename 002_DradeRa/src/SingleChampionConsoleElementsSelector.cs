/*
 * Shows one ConsoleElement editor for the champion currently set in a
 * SingleChasingCasterDefinition, and lets a dropdown switch that champion. SetDefinition must run
 * before Initialize. The button that applies a new champion is enabled only while the dropdown
 * shows a key other than the current one.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SingleChampionConsoleElementsSelector : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown variablesDropdown;
    private ConsoleElement _consoleElement;
    private ChampionKey _selectedChampionKey;
    private SingleChasingCasterDefinition _singleChasingCasterDefinition;
    private ConsoleGenerator _consoleGenerator;
    [SerializeField] private Button setVariableButton;

    public void SetDefinition(object definition, ConsoleGenerator consoleGenerator)
    {
        _singleChasingCasterDefinition = definition as SingleChasingCasterDefinition;
        _consoleGenerator = consoleGenerator;
    }

    public void Initialize()
    {
        BaseChasingCasterDefinition casterDefinition = _singleChasingCasterDefinition.GetChampion();
        _selectedChampionKey = casterDefinition.GetChampionKey();
        AddNewElement(casterDefinition);
        // Options follow the ChampionKey name order, and the selection is set by casting the key
        // to int. The two agree only while the enum's values run 0, 1, 2 in declaration order.
        foreach (var variableName in Enum.GetNames(typeof(ChampionKey)))
        {
            variablesDropdown.options.Add(new TMP_Dropdown.OptionData(variableName));
        }

        variablesDropdown.value = (int) _selectedChampionKey;
        setVariableButton.interactable = false;
    }

    public void SetValues()
    {
        _consoleElement.SetValues();
    }

    public void ParseValues(TrainingParentSO levelSO)
    {
        // The four ConsoleElement parse passes run in this order, and the external ones also
        // receive levelSO.
        _consoleElement.ParseValues();
        _consoleElement.ParseExternalValues(levelSO);
        _consoleElement.ParseNestedValues();
        _consoleElement.ParseExternalNestedValues(levelSO);
    }

    public void ChangeShownVariable(int value)
    {
        _selectedChampionKey = (ChampionKey)value;
        setVariableButton.interactable = _singleChasingCasterDefinition.GetChampion().GetChampionKey() != _selectedChampionKey;
    }

    public void AddNewElement(object field)
    {
        _consoleElement = Instantiate(_consoleGenerator.consoleElementPrefab.gameObject, transform)
            .GetComponent<ConsoleElement>();
        _consoleElement.Initialize(field, _consoleGenerator);
        _consoleElement.SetValues();
    }

    public void SetNewValue()
    {
        // The key is switched and the shown element is rebuilt for the new champion.
        _singleChasingCasterDefinition.SetChampion(_selectedChampionKey);
        // Unity destroys the old object at the end of the frame, after the new element has been
        // built.
        Destroy(_consoleElement.gameObject);
        AddNewElement(_singleChasingCasterDefinition.GetChampion());
        setVariableButton.interactable = false;
    }
}
