/*
 * Dropdown control bound by name to one enum member of some object. Initialize fills the options
 * from the enum's names and builds a spaced, capitalised title. SetDropdownValue turns a chosen
 * option index into the stored int, and SetValue turns the stored int back into an index. For
 * [Flags] enums, indexes above 0 map to single bits. ParseValue writes the stored int to the field
 * or property named fieldName by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

public class ConsoleDropdownField : MonoBehaviour{
  [SerializeField] private TMP_Text title;

  public TMP_Dropdown dropdownField;

public int value;

  public string fieldName;
  private bool _hasFlags;

  public void Initialize(object value, string fieldName, string titleName){
    dropdownField = GetComponent<TMP_Dropdown>();
    // value must be a boxed enum; Convert.ToInt32 takes its underlying number, and the Enum cast
    // below is null for anything else.
    this.value = Convert.ToInt32(value);
    
    this.fieldName = fieldName;
    Enum enumField = value as Enum;
    _hasFlags = enumField.GetType().IsDefined(typeof(FlagsAttribute), false);
    
    string[] names = Enum.GetNames(value.GetType());
    foreach (var name in names){
      dropdownField.options.Add(new TMP_Dropdown.OptionData(name.ToString()));
    }

    // Example: "move_Speed" becomes "moveSpeed", then "move Speed", then "Move Speed " with a
    // trailing space.
    titleName = titleName.Replace("_", "");
    titleName = string.Concat(titleName.Select(x => char.IsUpper(x) ? " " + x : x.ToString())).TrimStart(' ');

    
    string title = "";
    foreach (var word in titleName.Split(" ")){
      for (int i = 0; i < word.Length; i++){
        title += (i == 0) ? char.ToUpper(word[i]) : word[i];
      }
      title += " ";
    }
    
    this.title.text = title;
  }

  public void SetDropdownValue(int value){
    // Non-flags enums store the index as is. For flags, index n above 0 becomes bit n-1, e.g.
    // index 1 gives 1 and index 3 gives 4.
    if (value <= 0 || !_hasFlags){
      this.value = value;
      return;
    }
    this.value = 1 << (value - 1);
    
  }
  
  /// <summary>
  /// Shows the stored int as the dropdown index. For [Flags] enums a value above 0 is mapped back
  /// from its bit to the index; a flags value of 4 selects option 3.
  /// </summary>
  public void SetValue(){
    if (value <= 0 || !_hasFlags){
      dropdownField.value = value;
      return;
    }
    int index = 1;
    for (int v = value >> 1; v != 0; v >>= 1) index++;
    dropdownField.value = index;
  }

  public void ParseValue(object definition){
    FieldInfo field = definition.GetType().GetField(fieldName);
    PropertyInfo property = definition.GetType().GetProperty(fieldName);
    // A field of that name is tried before a property; if neither exists, nothing is written.
    if (field != null) {
      field.SetValue(definition, value);
    }
    else if (property != null){
      property.SetValue(definition, value);
    }
    
  }
}
