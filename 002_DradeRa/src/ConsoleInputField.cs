/*
 * Text input bound by name to one member of some object. Initialize stores the member's value as a
 * float, or keeps the raw text when it is a string that does not parse as a number. SetValue shows
 * the stored text or number. ParseValue parses the box text back into an int or float member by
 * reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConsoleInputField : MonoBehaviour {
  [SerializeField] private TMP_Text title;
  public TMP_InputField inputField;

  public float value;
  private string shownText;

  public string fieldName;

  public void Initialize(object value, string fieldName, string titleName){
    inputField = GetComponent<TMP_InputField>();
    // Example: "12" is stored as 12f and "abc" is kept as text. A bool goes through
    // Convert.ToSingle, so true becomes 1.
    if (value is string text && !float.TryParse(text, out _)) shownText = text;
    else this.value = Convert.ToSingle(value);
    
    this.fieldName = fieldName;
    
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

  public void SetValue(){
    // Kept text takes precedence over the number.
    inputField.text = shownText ?? value.ToString();
  }
  
  public void ParseValue(object definition){
    
    FieldInfo field = definition.GetType().GetField(fieldName);
    PropertyInfo property = definition.GetType().GetProperty(fieldName);
    if (field != null) {
      // Chooses the parse by the member's current runtime type. Members of other types, such as
      // strings and bools, are not written. int.Parse throws on text such as "1.5".
      if (field.GetValue(definition).GetType().ToString() == "System.Int32"){
        field.SetValue(definition, int.Parse(inputField.text));
      }
      else if (field.GetValue(definition).GetType().ToString() == "System.Single"){
        field.SetValue(definition, float.Parse(inputField.text));
      }
    }
    else if (property != null){
      if (property.GetValue(definition).GetType().ToString() == "System.Int32"){
        property.SetValue(definition, int.Parse(inputField.text));
      }
      else if (property.GetValue(definition).GetType().ToString() == "System.Single"){
        property.SetValue(definition, float.Parse(inputField.text));
      }
    }
  }

}
