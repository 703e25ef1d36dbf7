/*
 * Shows one logarithmic panel per champion listed in a chasing-casters spawn progression
 * definition, with a dropdown of every ChampionKey name choosing which panel is visible.
 * SetDefinition must run before Initialize, which builds a panel for each listed champion and then
 * selects Ezreal or the first one built. AddNewVariable and RemoveVariable change the definition's
 * champion list and the panel dictionary together, then reselect the current champion to refresh
 * visibility and the add and remove buttons. SetValues and ParseValues push values into every
 * panel and read them back, with no level asset involved.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChampionsLogaritmicConsoleElementsHolder : MonoBehaviour{
  [SerializeField] private TMP_Dropdown championsDropdown;

        /// <summary>
        /// One panel per champion key. Dictionary.Add throws if the definition lists the same
        /// champion twice.
        /// </summary>
        private Dictionary<ChampionKey, LogaritmicChampionConsoleElement> _championsDefinitions = new Dictionary<ChampionKey, LogaritmicChampionConsoleElement>();
        private LogaritmicChampionConsoleElement _selectedChampionDefinition;
        private ChampionKey _selectedChampion;
        private ChasingCastersSpawnProgressionDefinition _chasingCastersSpawnDefinition;
        private ConsoleGenerator _consoleGenerator;
        [SerializeField] private Button addVariableButton;
        [SerializeField] private Button removeVariableButton;
        public void SetDefinition(object definition, ConsoleGenerator consoleGenerator)
        {
            _chasingCastersSpawnDefinition = definition as ChasingCastersSpawnProgressionDefinition;
            _consoleGenerator = consoleGenerator;
        }

        //on initialize create visonal element and also dynamicly load dropdown on champions
        public void Initialize(){
          // Each panel is built hidden. At the end of the loop _selectedChampionDefinition points
          // at the last one built, and the selection below replaces it.
          foreach (BaseChasingCasterDefinition baseChampion in _chasingCastersSpawnDefinition.selectedChampionSpawnDefinitions){
            AddNewChampionElement(baseChampion, baseChampion.GetChampionKey().ToString());
          }
          // With no listed champions, no panel is shown and _selectedChampion keeps the enum's
          // zero value.
          if (_championsDefinitions.Count > 0){
            // Falls back to the first selected champion if Ezreal is not one of them.
            _selectedChampionDefinition = _championsDefinitions.ContainsKey(ChampionKey.Ezreal) ? _championsDefinitions[ChampionKey.Ezreal] : _championsDefinitions.Values.First();
            _selectedChampionDefinition.gameObject.SetActive(true);
            _selectedChampion = (_selectedChampionDefinition.Definition as BaseChasingCasterDefinition).GetChampionKey();
          }
           

          // Only one of add and remove is enabled, depending on whether the selected champion
          // already has a panel.
          addVariableButton.interactable = !_championsDefinitions.Keys.Contains(_selectedChampion);
          removeVariableButton.interactable =  _championsDefinitions.Keys.Contains(_selectedChampion);

          // The dropdown index is cast directly to ChampionKey later, which assumes the enum
          // values are consecutive from 0 in declaration order.
          foreach (var key in Enum.GetNames(typeof(ChampionKey))){ championsDropdown.options.Add(new TMP_Dropdown.OptionData(key)); }

          // Makes the dropdown show the champion chosen above, or the zero-valued key when there
          // were none.
          championsDropdown.value = (int)_selectedChampion;
        }

        public void SetValues(){
          foreach (LogaritmicChampionConsoleElement championDefinition in _championsDefinitions.Values){
            championDefinition.SetValues();
          }
        }

        public void ParseValues(){
          foreach (LogaritmicChampionConsoleElement championDefinitions in _championsDefinitions.Values){
            championDefinitions.ParseValues();
          }
        }

        public void ChangeShownChampion(int value){
          // Hiding the previous panel first means at most one is active.
          if (_selectedChampionDefinition != null){ _selectedChampionDefinition.gameObject.SetActive(false); }

          _selectedChampion = (ChampionKey)value;
          // If the chosen champion has no panel, none is shown, and the reference still names the
          // panel just hidden.
          if ( _championsDefinitions.Keys.Contains(_selectedChampion)){
            _selectedChampionDefinition = _championsDefinitions[_selectedChampion];
            _selectedChampionDefinition.gameObject.SetActive(true);
          }
          addVariableButton.interactable = !_championsDefinitions.Keys.Contains(_selectedChampion);
          removeVariableButton.interactable = _championsDefinitions.Keys.Contains(_selectedChampion);
        }

        public void AddNewChampionElement(object field, string elementName){
          LogaritmicChampionConsoleElement newElement ;
          newElement = Instantiate(_consoleGenerator.logaritmicChampionConsoleElementPrefab.gameObject, transform).GetComponent<LogaritmicChampionConsoleElement>();

          // Example: "missFortune" becomes "Miss Fortune"; an empty elementName throws at
          // elementName[0].
          string name = char.ToUpper(elementName[0]) + elementName.Substring(1);
          name = string.Concat(name.Select(x => char.IsUpper(x) ? " " + x : x.ToString())).TrimStart(' ');
          newElement.gameObject.name = name;

          // Empty prefix and suffix are passed, so this panel's controls get no champion label.
          newElement.Initialize(field, _consoleGenerator, "", "");
          newElement.gameObject.SetActive(false);
          
          newElement. SetValues();
          
          // The new panel becomes the selected one while hidden, so the next ChangeShownChampion
          // hides it before showing the chosen champion.
          _selectedChampionDefinition = newElement;
          
          // Keyed by the definition's champion key rather than by elementName.
          _championsDefinitions.Add((newElement.Definition as BaseChasingCasterDefinition).GetChampionKey(), newElement);
          
          _selectedChampionDefinition.SetValues();
        }

        private void RemoveSelectedElement(){
          // Only removes the dictionary entry; the panel object is left for ChangeShownChampion to
          // hide.
          _championsDefinitions.Remove(_selectedChampion);
        }

        public void AddNewVariable(){
          // Returns early if the champion already has a definition entry, which keeps the
          // dictionary free of duplicates.
          for (int i = 0; i < _chasingCastersSpawnDefinition.selectedChampionSpawnDefinitions.Count; i++){
            if (_chasingCastersSpawnDefinition.selectedChampionSpawnDefinitions[i].GetChampionKey() == _selectedChampion){
              return;
            }
          }

          BaseChasingCasterDefinition newVal = _chasingCastersSpawnDefinition.AddChampion(_selectedChampion);
          AddNewChampionElement(newVal, newVal.GetChampionKey().ToString());
          ChangeShownChampion((int)_selectedChampion);
        }

        public void RemoveVariable(){
          int chasingCasterDefinitionIndex = -1;
          
          // The last matching index wins if several entries share the key.
          for (int i = 0; i < _chasingCastersSpawnDefinition.selectedChampionSpawnDefinitions.Count; i++){
            if (_chasingCastersSpawnDefinition.selectedChampionSpawnDefinitions[i].GetChampionKey() == _selectedChampion){
              chasingCasterDefinitionIndex = i;
            }
          }
          if (chasingCasterDefinitionIndex < 0){ return; }
          
          _chasingCastersSpawnDefinition.RemoveChampion(chasingCasterDefinitionIndex);

          RemoveSelectedElement();

          // Reselecting the same champion hides the removed panel and switches the buttons back to
          // add.
          ChangeShownChampion((int)_selectedChampion);
        }
}
