/*
 * Keeps one ConsoleElement panel per ChampionKey and shows only the panel for the champion picked
 * in a dropdown listing every ChampionKey name. SetDefinition must run first, because
 * AddNewVariable, RemoveVariable and AddNewElement read the spawn definition and the generator it
 * stores. AddNewVariable asks the spawn definition for a new champion entry, builds a hidden panel
 * for it, then reselects the champion so the panel appears. RemoveVariable drops the entry from
 * both the definition list and the dictionary. SetValues pushes stored values into every panel's
 * controls, and ParseValues writes them back into the definitions and the level asset.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChampionsConsoleElementsHolder : MonoBehaviour{
  [SerializeField] private TMP_Dropdown variablesDropdown;
    /// <summary>
    /// At most one panel per key, because Dictionary.Add throws on a duplicate key.
    /// AddNewVariable's guard keeps this true as long as the dictionary mirrors
    /// selectedChampionSpawnDefinitions.
    /// </summary>
    private Dictionary<ChampionKey, ConsoleElement> _consoleElements = new Dictionary<ChampionKey, ConsoleElement>();
    private ConsoleElement _shownConsoleElement;
    /// <summary>
    /// Holds the enum's zero value until Initialize or ChangeShownVariable sets it.
    /// </summary>
    private ChampionKey _selectedChampion;
    private BaseChasingCastersSpawnDefinition _chasingCastersSpawnDefinition;
    private ConsoleGenerator _consoleGenerator;
    [SerializeField] private Button addVariableButton;
    [SerializeField] private Button removeVariableButton;
    
    
        public void SetDefinition(object definition, ConsoleGenerator consoleGenerator)
        {
            _chasingCastersSpawnDefinition = definition as BaseChasingCastersSpawnDefinition;
            _consoleGenerator = consoleGenerator;
        }
        
        public void Initialize(){

          // The Ezreal panel is shown first, but only when one is keyed Ezreal.
          if (_consoleElements.ContainsKey(ChampionKey.Ezreal)){
            _shownConsoleElement = _consoleElements[ChampionKey.Ezreal];
            _shownConsoleElement.gameObject.SetActive(true);
            _selectedChampion = (_consoleElements[ChampionKey.Ezreal].Definition as BaseChasingCasterDefinition).GetChampionKey();
          }

          // Exactly one of the two buttons is enabled. Example: if the selected champion has a
          // panel, add is off and remove is on.
          addVariableButton.interactable = !_consoleElements.Keys.Contains(_selectedChampion);
          removeVariableButton.interactable = _consoleElements.Keys.Contains(_selectedChampion);

          // Options are appended in Enum.GetNames order, and ChangeShownVariable casts the option
          // index straight to ChampionKey. These match only while ChampionKey values run 0, 1, 2…
          // in declaration order.
          foreach (var key in Enum.GetNames(typeof(ChampionKey))){ variablesDropdown.options.Add(new TMP_Dropdown.OptionData(key)); }

          variablesDropdown.value = (int)_selectedChampion;
        }
        
         public void SetValues(){
          foreach (ConsoleElement consoleElement in _consoleElements.Values){
            consoleElement.SetValues();
          }
        }

        public void ParseValues(TrainingParentSO levelSO){
          foreach (ConsoleElement consoleElement in _consoleElements.Values){
            consoleElement.ParseValues();
            consoleElement.ParseExternalValues(levelSO);
            consoleElement.ParseNestedValues();
            consoleElement.ParseExternalNestedValues(levelSO);
          }
        }

        public void ChangeShownVariable(int value){
          // Hiding the old panel first keeps at most one panel visible.
          if (_shownConsoleElement != null){ _shownConsoleElement.gameObject.SetActive(false); }
          
          _selectedChampion = (ChampionKey)value;
          // With no panel for the key, nothing is shown, and _shownConsoleElement still points at
          // the panel just hidden.
          if ( _consoleElements.Keys.Contains(_selectedChampion)){
            _shownConsoleElement = _consoleElements[_selectedChampion];
            _shownConsoleElement.gameObject.SetActive(true);
          }
          addVariableButton.interactable = !_consoleElements.Keys.Contains(_selectedChampion);
          removeVariableButton.interactable = _consoleElements.Keys.Contains(_selectedChampion);
        }

        public void AddNewElement(object field, string elementName){
          ConsoleElement newElement ;
          newElement = Instantiate(_consoleGenerator.consoleElementPrefab.gameObject, transform).GetComponent<ConsoleElement>();
          // Capitalises the first letter, then puts a space before each capital. Example:
          // "missFortune" becomes "MissFortune", then "Miss Fortune". An empty elementName throws
          // at elementName[0].
          string name = char.ToUpper(elementName[0]) + elementName.Substring(1);
          name = string.Concat(name.Select(x => char.IsUpper(x) ? " " + x : x.ToString())).TrimStart(' ');
          newElement.gameObject.name = name;

          // The champion key plus a space is passed as the prefix for the panel's controls.
          newElement.Initialize(field, _consoleGenerator, (field as BaseChasingCasterDefinition).GetChampionKey() + " ");
          // Stays hidden until ChangeShownVariable activates it.
          newElement.gameObject.SetActive(false);
          
          newElement. SetValues();
          
          _shownConsoleElement = newElement;
          
          // Keyed by the definition's own champion key, not by elementName.
          _consoleElements.Add((newElement.Definition as BaseChasingCasterDefinition).GetChampionKey(), newElement);
        }

        public void RemoveSelectedElement(){
          _consoleElements.Remove(_selectedChampion);
        }

        public void AddNewVariable(){
          // Returns without change if the spawn definition already has an entry for this champion,
          // so AddNewElement never adds a duplicate key.
          for (int i = 0; i < _chasingCastersSpawnDefinition.selectedChampionSpawnDefinitions.Count; i++){
            if (_chasingCastersSpawnDefinition.selectedChampionSpawnDefinitions[i].GetChampionKey() == _selectedChampion){
              return;
            }
          }

          BaseChasingCasterDefinition newVal = _chasingCastersSpawnDefinition.AddChampion(_selectedChampion);
          AddNewElement(newVal, newVal.GetChampionKey().ToString());
          ChangeShownVariable((int)_selectedChampion);
        }

        public void RemoveVariable(){
          // If several entries match, the last matching index is kept.
          int chasingCasterDefinitionIndex = -1;
          
          for (int i = 0; i < _chasingCastersSpawnDefinition.selectedChampionSpawnDefinitions.Count; i++){
            if (_chasingCastersSpawnDefinition.selectedChampionSpawnDefinitions[i].GetChampionKey() == _selectedChampion){
              chasingCasterDefinitionIndex = i;
            }
          }
          if (chasingCasterDefinitionIndex < 0){ return; }
          
          _chasingCastersSpawnDefinition.RemoveChampion(chasingCasterDefinitionIndex);

          // Only the dictionary entry goes. The panel is still _shownConsoleElement, so the
          // ChangeShownVariable call below hides it, shows nothing, and re-enables the add button.
          RemoveSelectedElement();

          ChangeShownVariable((int)_selectedChampion);
        }   
}
