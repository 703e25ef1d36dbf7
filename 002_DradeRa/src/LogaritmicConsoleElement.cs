/*
 * Edits one FloatLogaritmic or IntLogaritmic value through three input fields: initial value,
 * scaling factor and constant. A fourth field holds a simulated progression, and the formula
 * result is previewed at that progression. The public Initialize binds the three fields to the
 * parameter, the private Initialize prepares the counter and the field list, and then the first
 * preview is drawn. SetValues and ParseValues touch only the three parameter fields; the
 * progression field only feeds the preview.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LogaritmicConsoleElement : MonoBehaviour, IConsoleElement
{
    [SerializeField] private ConsoleInputField initialValueInputField;
    [SerializeField] private ConsoleInputField scalingFactorInputField;
    [SerializeField] private ConsoleInputField constantValueInputField;
    [SerializeField] private ConsoleInputField simulatedProgressionValueInputField;
    [SerializeField] private TextMeshProUGUI formulaResultText;
    
    private List<ConsoleInputField> textInputFields = new List<ConsoleInputField>();
    private LogaritmicParameterBase<float> floatLogaritmicParameter;
    /// <summary>
    /// These are separate preview instances, rebuilt on each UpdateShownFormula call, so previewing
    /// never writes into the edited parameter.
    /// </summary>
    private LogaritmicParameterBase<float> floatShownLogaritmicParameter;
    private LogaritmicParameterBase<int> intLogaritmicParameter;
    private LogaritmicParameterBase<int> intShownLogaritmicParameter;
    /// <summary>
    /// The counter is passed to each preview parameter, and its value is the parsed simulated
    /// progression.
    /// </summary>
    private ManualCounterController counter;
    private bool isFloat;

    private object definition;
    public object Definition => definition;

    private void Initialize()
    {
        counter = new ManualCounterController(0);
        // The simulated progression starts at 0 before the first preview reads that field's text.
        simulatedProgressionValueInputField.value = 0;
        simulatedProgressionValueInputField.SetValue();
        
        textInputFields.Add(initialValueInputField);
        textInputFields.Add(scalingFactorInputField);
        textInputFields.Add(constantValueInputField);
    }
    
    #region NEW_CS_PARSER

    public void Initialize(object item, ConsoleGenerator consoleGenerator)
    {
        definition = item;
        // Anything that is not a FloatLogaritmic is treated as an IntLogaritmic. This flag picks
        // the parameter field and the parse path used by later calls.
        isFloat = item is FloatLogaritmic;
        if (isFloat)
        {
            floatLogaritmicParameter = item as FloatLogaritmic;
            initialValueInputField.Initialize(floatLogaritmicParameter.initialValue, "initialValue", "Initial Value");
            scalingFactorInputField.Initialize(floatLogaritmicParameter.scalingFactor, "scalingFactor", "Scaling Factor");
            constantValueInputField.Initialize(floatLogaritmicParameter.constantValue, "constantValue", "Constant Value");
        }
        else
        {
            intLogaritmicParameter = item as IntLogaritmic;
            initialValueInputField.Initialize(intLogaritmicParameter.initialValue, "initialValue", "Initial Value");
            scalingFactorInputField.Initialize(intLogaritmicParameter.scalingFactor, "scalingFactor", "Scaling Factor");
            constantValueInputField.Initialize(intLogaritmicParameter.constantValue, "constantValue", "Constant Value");
        }
        
        // This must run before UpdateShownFormula, because without the counter the preview fails
        // and shows NULL.
        Initialize();
        
        UpdateShownFormula();
    }

    public void SetValues()
    {
        foreach (ConsoleInputField console in textInputFields)
        {
            console.SetValue();
        }
    }

    public void ParseValues()
    {
        if (isFloat)
        {
            foreach (ConsoleInputField console in textInputFields)
            {
                    // Each of the three fields is handed the same parameter object to parse into.
                    console.ParseValue(floatLogaritmicParameter);
            }
        }
        else
        {
            foreach (ConsoleInputField console in textInputFields)
            {
                console.ParseValue(intLogaritmicParameter);
            }
        }
    }

    public void UpdateShownFormula()
    {
        try
        {
            // Any failure while parsing or building in this block, such as an empty or non-numeric
            // field, lands in the catch, which shows "Formula result: NULL".
            counter.SetValue(float.Parse(simulatedProgressionValueInputField.inputField.text));

            if (isFloat)
            {
                floatShownLogaritmicParameter = new FloatLogaritmic(
                    float.Parse(initialValueInputField.inputField.text), 
                    float.Parse(scalingFactorInputField.inputField.text), 
                    float.Parse(constantValueInputField.inputField.text), 
                    counter);
                formulaResultText.text = "Formula result: " + floatShownLogaritmicParameter.GetValue().ToString();
            }
            else
            {
                // In the int variant the initial value is parsed as an int, so text such as 2.5
                // fails and shows NULL. The scaling factor and constant are still parsed as
                // floats.
                intShownLogaritmicParameter = new IntLogaritmic(
                    int.Parse(initialValueInputField.inputField.text), 
                    float.Parse(scalingFactorInputField.inputField.text), 
                    float.Parse(constantValueInputField.inputField.text), 
                    counter);
                formulaResultText.text = "Formula result: " + intShownLogaritmicParameter.GetValue().ToString();
            }
            
        }
        catch
        {
            formulaResultText.text = "Formula result: NULL";
        }
        
    }
    
    #endregion
    
    public GameObject GetInstance()
    {
        return gameObject;
    }
}
