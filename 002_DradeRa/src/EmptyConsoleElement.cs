/*
 * A console panel whose controls the caller adds one at a time through AddElement instead of by
 * reflection. Initialize only records the object that ParseValues writes into. Floats, ints,
 * strings and bools get input fields, enums get dropdowns, and other values are skipped without a
 * control. SetValues pushes stored values into the controls, and ParseValues writes each back to
 * the member with the same name on the definition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EmptyConsoleElement : MonoBehaviour, IConsoleElement {
  [SerializeField] private ConsoleInputField textInputField;
  [SerializeField] private ConsoleDropdownField dropdownField;
  [SerializeField] private Transform scrollRectContent;

  private List<ConsoleInputField> textInputFields = new List<ConsoleInputField>();
  private List<ConsoleDropdownField> dropdownFields = new List<ConsoleDropdownField>();
  private List<NestedConsoleInputField> nestedInputFields = new List<NestedConsoleInputField>();

  private object definition;
  public object Definition => definition;

  /// <summary>
  /// Dropdowns are not counted, so a panel holding only dropdowns reports empty.
  /// </summary>
  public bool ConsoleElementEmpty => textInputFields.Count + nestedInputFields.Count <= 0 || scrollRectContent.childCount <= 0;

  public void Initialize(object item){
    definition = item;
  }

  /// <summary>
  /// variable must not be null, because GetType is called on it.
  /// </summary>
  public void AddElement(object variable, string variableName, string prefix = "", string sufix = ""){
    Type type = variable.GetType();
    if (type == typeof(float)|| type == typeof(int) || type == typeof(string) || type == typeof(bool))
    {
      textInputFields.Add(CreateInputField(variable, variableName, variableName));
    }
    else if (type.IsEnum){
      dropdownFields.Add(CreateDropdownField(variable, variableName, variableName));
    }
  }
  
  
  public ConsoleInputField CreateInputField(object value, string fieldName, string titleName){
    ConsoleInputField consoleInputField = Instantiate(textInputField.gameObject, scrollRectContent).GetComponent<ConsoleInputField>();
    consoleInputField.Initialize(value, fieldName, titleName);
    return consoleInputField;
  }
  
  public ConsoleDropdownField CreateDropdownField(object value, string fieldName, string titleName){
    ConsoleDropdownField consoleInputField = Instantiate(dropdownField.gameObject, scrollRectContent).GetComponent<ConsoleDropdownField>();
    consoleInputField.Initialize(value, fieldName, titleName);
    return consoleInputField;
  }

  public void SetValues(){
    foreach (ConsoleInputField field in textInputFields){
      field.SetValue();
    }

    foreach (NestedConsoleInputField nestedInputField in nestedInputFields){
      nestedInputField.SetValue();
    }
    
    foreach (ConsoleDropdownField nestedInputField in dropdownFields){
      nestedInputField.SetValue();
    }
  }

  /// <summary>
  /// Initialize must have run, because every control finds its member by name on definition.
  /// </summary>
  public void ParseValues(){
    foreach (ConsoleInputField field in textInputFields){
      field.ParseValue(definition);
    }

    foreach (NestedConsoleInputField nestedInputField in nestedInputFields){
      nestedInputField.ParseValue(definition);
    }

    foreach (ConsoleDropdownField nestedInputField in dropdownFields){
      nestedInputField.ParseValue(definition);
    }
  }
  public GameObject GetInstance(){
    return this.gameObject;
  }
}
