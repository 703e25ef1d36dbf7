/*
 * Builds a panel of controls for an object by reflecting over its public fields and properties and
 * choosing a control by each value's runtime type. Serializable objects and logarithmic values go
 * to ConsoleGenerator, which builds separate elements. Numbers, strings and bools get input
 * fields, enums get dropdowns, and anything else gets a NestedConsoleInputField. Controls are kept
 * either in this element's own lists or in "external" lists. SetValues pushes stored values into
 * all of them, while the Parse methods write own controls back to the definition and external ones
 * to the level asset. The holders call the four Parse methods in sequence.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConsoleElement : MonoBehaviour, IConsoleElement {
  [SerializeField] private ConsoleInputField textInputField;
  [SerializeField] private ConsoleDropdownField dropdownField;
  [SerializeField] private Transform scrollRectContent;

  private List<ConsoleInputField> textInputFields = new List<ConsoleInputField>();
  private List<ConsoleDropdownField> dropdownFields = new List<ConsoleDropdownField>();
  private List<NestedConsoleInputField> nestedInputFields = new List<NestedConsoleInputField>();
  
  private List<ConsoleInputField> externalInputFields = new List<ConsoleInputField>();
  private List<ConsoleDropdownField> externalDropdownFields = new List<ConsoleDropdownField>();
  private List<NestedConsoleInputField> externalNestedInputFields = new List<NestedConsoleInputField>();

  private List<LogaritmicConsoleElement> logaritmicConsoleElements = new List<LogaritmicConsoleElement>();
  
  private object definition;
  public object Definition => definition;
  /// <summary>
  /// Counts input and nested fields only, not dropdowns or logarithmic elements. Example: a
  /// definition holding just one enum member has a dropdown child yet reports empty.
  /// </summary>
  public bool ConsoleElementEmpty => textInputFields.Count + nestedInputFields.Count + externalInputFields.Count + externalNestedInputFields.Count <= 0 || scrollRectContent.childCount <= 0;
  public ConsoleGenerator consoleGenerator;

  /// <summary>
  /// Leaves definition null, so hide-attribute lookups find nothing and ParseExternalValues skips
  /// its definition pass.
  /// </summary>
  public void Initialize(ConsoleGenerator consoleGenerator){
    this.consoleGenerator = consoleGenerator;
    
  }
  
  public void Initialize(object item, ConsoleGenerator consoleGenerator, string prefix = "", string sufix = ""){
    definition = item;

    this.consoleGenerator = consoleGenerator;
    Type type = item.GetType();

    // Every public field of item is visited, then every public property, and each property's
    // getter runs to read its value.
    type.GetFields().ForEach(x => {
      CreateElementsByType(x.GetValue(item), x.Name, false, prefix, sufix);
    });
    
    type.GetProperties().ForEach(x => {
      CreateElementsByType(x.GetValue(item), x.Name, false, prefix, sufix);
    });
  }

  private void CreateElementsByType(object variable, string variableName, bool isExternal, string prefix = "", string sufix = ""){
    // The hide attribute is looked up by name on the definition's type. A value added through
    // AddNewInputField is hidden only if the definition has a member with that name.
    FieldInfo field = definition?.GetType().GetField(variableName);
    PropertyInfo property = definition?.GetType().GetProperty(variableName);
    if (field != null && field.GetCustomAttribute(typeof(HideOnConsoleAttribute)) != null) { return; }
    if (property != null && property.GetCustomAttribute(typeof(HideOnConsoleAttribute)) != null) { return; }

    // A null member value gets no control.
    if (variable == null) { return; }
    Type type = variable.GetType();
    // These cases go to the generator's own elements and stay out of the lists below, so this
    // element's SetValues and Parse methods do not touch them.
    if (variable is IFSSerializable) {
      consoleGenerator.AddConsoleElementWithName(variable, variableName);
      return;
    }
    else if (variable is FloatLogaritmic || variable is IntLogaritmic){
      logaritmicConsoleElements.Add(consoleGenerator.AddLogaritmicConsoleElement(variable, variableName, prefix, sufix));
      return;
    }
    else if (variable is RangeValuesProgression){
      RangeValuesProgression rangeValues = variable as RangeValuesProgression;
      // A range becomes two logarithmic elements, e.g. "speed" yields "speedMin" and "speedMax".
      logaritmicConsoleElements.Add(consoleGenerator.AddLogaritmicConsoleElement(rangeValues.Min, variableName + "Min", prefix, sufix));
      logaritmicConsoleElements.Add(consoleGenerator.AddLogaritmicConsoleElement(rangeValues.Max, variableName + "Max", prefix, sufix));
      return;
    }
    // Strings and bools also get numeric input fields; ConsoleInputField shows non-numeric text
    // as it is.
    if (type == typeof(float)|| type == typeof(int) || type == typeof(string) || type == typeof(bool))
    {
      // isExternal is true only for members added through AddNewExternalInputField.
      if (isExternal){
        externalInputFields.Add(CreateInputField(variable, variableName, variableName));
        return;
      }
      textInputFields.Add(CreateInputField(variable, variableName, variableName));
    }
    else if (type.IsEnum){
      if (isExternal){
        externalDropdownFields.Add(CreateDropdownField(variable, variableName, variableName));
        return;
      }
      dropdownFields.Add(CreateDropdownField(variable, variableName, variableName));
    }
    else{
      NestedConsoleInputField addedField = new NestedConsoleInputField();
      addedField.Initialize(variable, variableName, this);

      if (isExternal){
        externalNestedInputFields.Add(addedField);
      }else{
        nestedInputFields.Add(addedField);
      }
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
  
  public void AddNewInputField(object value, string fieldName){
    CreateElementsByType(value, fieldName, false);
  }
  
  public void AddNewExternalInputField(object value, string fieldName){
    CreateElementsByType(value, fieldName, true);
  }

  public void SetValues(){
    foreach (ConsoleInputField field in textInputFields){
      field.SetValue();
    }
    
    foreach (ConsoleInputField externalField in externalInputFields){
      externalField.SetValue();
    }

    foreach (NestedConsoleInputField nestedInputField in nestedInputFields){
      nestedInputField.SetValue();
    }
    
    foreach (NestedConsoleInputField nestedInputField in externalNestedInputFields){
      nestedInputField.SetValue();
    }
    
    foreach (ConsoleDropdownField dropdownField in dropdownFields){
      dropdownField.SetValue();
    }
    
    foreach (ConsoleDropdownField dropdownField in externalDropdownFields){
      dropdownField.SetValue();
    }
  }

  /// <summary>
  /// Writes only own input fields and dropdowns; nested and external controls have their own Parse
  /// methods.
  /// </summary>
  public void ParseValues(){
    foreach (ConsoleInputField field in textInputFields){
      field.ParseValue(definition);
    }

    foreach (ConsoleDropdownField field in dropdownFields){
      field.ParseValue(definition);
    } 
  }

  public void ParseExternalValues(TrainingParentSO levelSO){
    foreach (ConsoleInputField externalField in externalInputFields){
      externalField.ParseValue(levelSO);
    }
    
    foreach (ConsoleDropdownField externalField in externalDropdownFields){
      externalField.ParseValue(levelSO);
    }

    // External dropdowns are written twice: into levelSO above, then into the definition through
    // the overload. External input fields go only to levelSO.
    if (definition != null) { ParseExternalValues(definition); }
  }

  public void ParseExternalValues(object definition){
    foreach (ConsoleDropdownField externalField in externalDropdownFields){
      externalField.ParseValue(definition);
    }
  }

  public void ParseNestedValues(){
    foreach (NestedConsoleInputField nestedInputField in nestedInputFields){
      nestedInputField.ParseValue(definition);
    }
  }
  public void ParseExternalNestedValues(TrainingParentSO levelSO){
    foreach (NestedConsoleInputField nestedInputField in externalNestedInputFields){
      nestedInputField.ParseValue(levelSO);
    }
  }
  

  public GameObject GetInstance(){
    return this.gameObject;
  }
}
