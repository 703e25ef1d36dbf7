/*
 * Builds editor controls for one composite value by reflection and writes edits back into it.
 * Primitive members (float, int, string, bool) get input fields and enums get dropdowns, both
 * created by the parent ConsoleElement. Any other member becomes a child NestedConsoleInputField,
 * so nested data forms a tree. ParseValue rebuilds RangeValues values and int or float arrays
 * whole and assigns them by name. Otherwise it lets the input fields parse into the held value,
 * then recurses into the children with that value as their target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class NestedConsoleInputField
{
    private List<ConsoleInputField> inputFields = new List<ConsoleInputField>();
    private List<ConsoleDropdownField> dropdownFields = new List<ConsoleDropdownField>();
    private List<NestedConsoleInputField> nestedInputFields = new List<NestedConsoleInputField>();
    private object nestedVariable;
    private string prefix;
    private string fieldName;
    private string sufix;
    /// <summary>
    /// This parent creates the actual controls; this class only keeps references to them for later
    /// refresh and parsing.
    /// </summary>
    private ConsoleElement parentConsoleElement;

    public string FullName => prefix + fieldName + sufix;
    
    public void Initialize(object value, string fieldName, ConsoleElement consoleElement, string prefix="", string sufix = "")
    {
        System.Type type = value.GetType();
        nestedVariable = value;
        
        this.prefix = prefix;
        this.fieldName = fieldName;
        this.sufix = sufix;
        this.parentConsoleElement = consoleElement;
        

        // Arrays and IList values are walked item by item. count is raised before use, so the
        // first primitive item is titled "fieldName 1".
        if (type.IsArray || value is IList)
        {
            IEnumerable list = value as IEnumerable;
            int count = 0;
            foreach (var VARIABLE in list)
            {
                count++;
                System.Type listItemType = VARIABLE.GetType();
                if (listItemType == typeof(float) || listItemType == typeof(int) || listItemType == typeof(string) || listItemType == typeof(bool))
                {
                    inputFields.Add(consoleElement.CreateInputField(VARIABLE, fieldName, fieldName + " " + count));
                }
                else
                {
                    // A caster definition inside a list gets a separate console element from the
                    // generator, named by its champion key. It is not kept in this node's lists,
                    // so SetValue and ParseValue here leave it alone. Progression definitions in a
                    // list get no controls.
                    if (VARIABLE is ChasingCasterDefinition)
                    {
                        ChasingCasterDefinition actualCasterDef = (ChasingCasterDefinition) VARIABLE;
                        parentConsoleElement.consoleGenerator.AddMultipleConsoleElement(VARIABLE, actualCasterDef.GetChampionKey().ToString());
                    }
                    else if (VARIABLE is ChasingCasterProgressionDefinition) {}
                    else
                    {
                        // Any other item is expanded by its public and non-public instance fields.
                        FieldInfo[] fieldInfos = VARIABLE.GetType().GetFields(BindingFlags.Instance |
                        BindingFlags.NonPublic |
                        BindingFlags.Public);
                        List<object> fieldList = fieldInfos.Select(x=>x.GetValue(VARIABLE)).ToList();
                        List<string> fieldNameList = fieldInfos.Select(x=>x.Name).ToList();;
                        for (int i = 0; i < fieldList.Count; i++)
                        {
                            CreateElementsByType(fieldList[i], fieldNameList[i], fieldNameList[i]);
                        }
                    }
                }
            }
        }
        else
        {
            FieldInfo[] fieldInfos = value.GetType().GetFields(BindingFlags.Instance |
                BindingFlags.NonPublic |
                BindingFlags.Public);
            List<object> fieldList = fieldInfos.Select(x=>x.GetValue(value)).ToList();
            List<string> fieldNameList = fieldInfos.Select(x=>x.Name).ToList();;
            for (int i = 0; i < fieldList.Count; i++)
            {
                // Members of RangeValues, FloatProgression and IntProgression are titled with the
                // owning field name first, so member value of field speed becomes "speed value".
                // Other members use their own name.
                if (type == typeof(RangeValues) || type == typeof(FloatProgression) || type == typeof(IntProgression))
                {
                    CreateElementsByType(fieldList[i], fieldNameList[i], fieldName + " " + fieldNameList[i]);
                }
                else
                {
                    CreateElementsByType(fieldList[i], fieldNameList[i], fieldNameList[i]);
                }
            }
        }
    }
    
    private void CreateElementsByType(object variable, string variableName, string titleName)
    {
        // A null member gets no control.
        if (variable == null)
        {
            return;
        }
        System.Type type = variable.GetType();
        
        if (type == typeof(float) || type == typeof(int) || type == typeof(string) || type == typeof(bool))
        {
            inputFields.Add(parentConsoleElement.CreateInputField(variable, variableName, titleName));
            return;
        }

        if (type.IsEnum)
        {
            dropdownFields.Add(parentConsoleElement.CreateDropdownField(variable, variableName, titleName));
            return;
        }

        // Children start without a prefix or suffix and share the same parent ConsoleElement.
        NestedConsoleInputField inputField = new NestedConsoleInputField();
        inputField.Initialize(variable, variableName, parentConsoleElement);
        nestedInputFields.Add(inputField);
    }

    public void SetValue()
    {
        foreach (var VARIABLE in inputFields)
        {
            VARIABLE.SetValue();
        }

        foreach (var VARIABLE in nestedInputFields)
        {
            VARIABLE.SetValue();
        }
    }

    public void ParseValue(object definition)
    {
        // A RangeValues is rebuilt from the first two input fields, in the order its fields were
        // reflected in Initialize. It is assigned to the field named fieldName on definition, or
        // to the property of that name when no such field exists.
        if (nestedVariable.GetType() == typeof(RangeValues))
        {
            float[] floats = new float[2];  
            for (int i = 0; i < floats.Length; i++)
            {
                floats[i] = float.Parse(inputFields[i].inputField.text);
            }
            RangeValues val = new RangeValues(floats[0], floats[1]);
            if (definition.GetType().GetField(fieldName) != null)
            {
                definition.GetType().GetField(fieldName).SetValue(definition, val);
            }
            else
            {
                definition.GetType().GetProperty(fieldName).SetValue(definition, val);
            }
        }
        else
        {
            foreach (var VARIABLE in inputFields)
            {
                // Arrays are counted, then rebuilt with one parsed input field per element. Only
                // int[] and float[] are written back, through a field named fieldName.
                if (nestedVariable.GetType().IsArray)
                {
                    IEnumerable list = nestedVariable as IEnumerable;
                    int count = 0;
                    foreach (var listValue in list)
                    {
                        count++;
                    }

                    if (nestedVariable.GetType() == typeof(int[]))
                    {
                        int[] ints = new int[count];
                        for (int i = 0; i < ints.Length; i++)
                        {
                            ints[i] = int.Parse(inputFields[i].inputField.text);
                        }
                        definition.GetType().GetField(fieldName).SetValue(definition, ints);
                    }
                    else if (nestedVariable.GetType() == typeof(float[]))
                    {
                        float[] floats = new float[count];
                        for (int i = 0; i < floats.Length; i++)
                        {
                            floats[i] = float.Parse(inputFields[i].inputField.text);
                        }
                        definition.GetType().GetField(fieldName).SetValue(definition, floats);
                    }
                }
                else
                {
                   // For a value that is not an array, each input field parses into the held value
                   // itself.
                   VARIABLE.ParseValue(nestedVariable);
                }
            }
        }

        // Children receive this node's value as their target, so each one writes into the member
        // named by its own fieldName.
        foreach (var nested in nestedInputFields)
        {
            nested.ParseValue(nestedVariable);
        }
    }
}
