/*
 * Keeps a list of LogaritmicConsoleElement pages in step with a dropdown. Each added page is
 * reparented here, hidden and given a dropdown option, in the same order as the list. Initialize
 * shows the first page and selects dropdown index 0; ChangeShownFormula swaps the shown page by
 * index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LogaritmicConsoleElementHolder : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown variablesDropdown;
    
    private List<LogaritmicConsoleElement> logaritmicConsoleElements = new List<LogaritmicConsoleElement>();
    private LogaritmicConsoleElement shownLogaritmicElement;

    public void AddLogaritmicElement(LogaritmicConsoleElement logaritmicElement, string variableName)
    {
        logaritmicConsoleElements.Add(logaritmicElement);
        logaritmicElement.transform.SetParent(transform);
        logaritmicElement.gameObject.SetActive(false);
        variablesDropdown.options.Add(new TMP_Dropdown.OptionData(variableName));
    }
    
    public void Initialize()
    {
        // At least one AddLogaritmicElement call must come first, because indexing an empty list
        // throws.
        shownLogaritmicElement = logaritmicConsoleElements[0];
        shownLogaritmicElement.gameObject.SetActive(true);
        variablesDropdown.value = 0;
    }

    /// <summary>
    /// Forwards to every page, whether shown or hidden.
    /// </summary>
    public void SetValues()
    {
        foreach (LogaritmicConsoleElement console in logaritmicConsoleElements)
        {
            console.SetValues();
        }
    }

    public void ParseValues()
    {
        foreach (LogaritmicConsoleElement console in logaritmicConsoleElements)
        {
            console.ParseValues();
        }
    }

    public void ChangeShownFormula(int value)
    {
        shownLogaritmicElement.gameObject.SetActive(false);
        shownLogaritmicElement = logaritmicConsoleElements[value];
        shownLogaritmicElement.gameObject.SetActive(true);
    }
}
