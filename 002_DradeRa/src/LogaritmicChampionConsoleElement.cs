/*
 * Builds a paged editor for one object, with each page chosen through a dropdown. Each
 * FloatLogaritmic or IntLogaritmic field or property gets its own LogaritmicConsoleElement page.
 * Every other visible value goes into one shared EmptyConsoleElement page. Each page appended to
 * consoleElements is paired with one dropdown option appended in the same order, so a dropdown
 * index picks the matching page in ChangeShownFormula. SetValues and ParseValues are forwarded to
 * every page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

public class LogaritmicChampionConsoleElement : MonoBehaviour, IConsoleElement
{
    [SerializeField] private EmptyConsoleElement _emptyConsoleElementPrefab;
    [SerializeField] private Transform fieldHolderRectContent;

    [SerializeField] private TMP_Dropdown variablesDropdown;
    
    private List<IConsoleElement> consoleElements = new List<IConsoleElement>();
    private IConsoleElement shownConsoleElement;
    private EmptyConsoleElement _emptyConsoleElement;
    
    private object definition;
    private ConsoleGenerator consoleGenerator;

    public object Definition => definition;

    public void Initialize(object item, ConsoleGenerator consoleGenerator, string prefix = "", string sufix = "")
    {
        definition = item;
        this.consoleGenerator = consoleGenerator;
        System.Type type = item.GetType();
        type.GetFields().ForEach(x => CreateElementsByType(x.GetValue(item), x.Name, prefix, sufix));
        type.GetProperties().ForEach(x =>
            CreateElementsByType(x.GetValue(item), prefix + x.Name + sufix, prefix, sufix));
        // This needs at least one page, because indexing an empty list throws. Pages are created
        // inactive, so only the first one is shown.
        shownConsoleElement = consoleElements[0];
        shownConsoleElement.GetInstance().SetActive(true);
    }
    
    private void CreateElementsByType(object variable, string variableName, string prefix = "", string sufix = "")
    {
        System.Type type = variable.GetType();
        FieldInfo field = definition.GetType().GetField(variableName); 
        PropertyInfo property = definition.GetType().GetProperty(variableName);

        // A member of the definition marked with HideOnConsoleAttribute gets no page and no
        // dropdown entry.
        if (field != null && field.GetCustomAttribute(typeof(HideOnConsoleAttribute)) != null)
        {
            return;
        }

        if (property != null && property.GetCustomAttribute(typeof(HideOnConsoleAttribute)) != null)
        {
            return;
        }

        if (variable is FloatLogaritmic || variable is IntLogaritmic)
        {
            consoleElements.Add(AddLogaritmicElement(variable, variableName, prefix, sufix));
            return;
        }

        // The shared page is created only for the first non-logaritmic value. It is added once to
        // the pages and once to the dropdown as "Non Logaritmic Variables", and every such value
        // is then appended to it.
        if (_emptyConsoleElement == null)
        {
            _emptyConsoleElement = Instantiate(_emptyConsoleElementPrefab.gameObject, fieldHolderRectContent).GetComponent<EmptyConsoleElement>();
            _emptyConsoleElement.Initialize(definition);
            consoleElements.Add(_emptyConsoleElement);
            _emptyConsoleElement.gameObject.SetActive(false);
            variablesDropdown.options.Add(new TMP_Dropdown.OptionData("Non Logaritmic Variables"));
        }

        _emptyConsoleElement.AddElement(variable, variableName, prefix, sufix);
    }

    public LogaritmicConsoleElement AddLogaritmicElement(object field, string elementName, string prefix = "", string sufix = "")
    {
        var newInstance = Instantiate(consoleGenerator.logaritmicConsoleElementPrefab.gameObject, transform).
                                                GetComponent<LogaritmicConsoleElement>();
        
        // Example with no prefix or suffix: "scalingFactor" becomes "ScalingFactor". A space is
        // then put before each capital and the leading space trimmed, giving "Scaling Factor".
        elementName = char.ToUpper(elementName[0]) + elementName.Substring(1);
        string elementFullName = prefix + elementName + sufix;
        elementFullName = string.Concat(elementFullName.Select(x => char.IsUpper(x) ? " " + x.ToString() : x.ToString())).TrimStart(' ');
        
        newInstance.gameObject.name = elementFullName;
        // The page is instantiated under this transform, then moved into the scroll content and
        // hidden until it is picked in the dropdown.
        newInstance.transform.SetParent(fieldHolderRectContent);
        newInstance.gameObject.SetActive(false);
        newInstance.Initialize(field, consoleGenerator);

        variablesDropdown.options.Add(new TMP_Dropdown.OptionData(elementFullName));
        
        return newInstance;
    }
    
    /// <summary>
    /// value is a dropdown index. The current page is hidden and the page at the same index in
    /// consoleElements is shown.
    /// </summary>
    public void ChangeShownFormula(int value)
    {
        shownConsoleElement.GetInstance().SetActive(false);
        shownConsoleElement = consoleElements[value];
        shownConsoleElement.GetInstance().SetActive(true);
    }

    public void SetValues()
    {
        foreach (IConsoleElement consoleElement in consoleElements)
        {
            consoleElement.SetValues();
        }
    }

    public void ParseValues()
    {
        foreach (IConsoleElement consoleElement in consoleElements)
        {
            consoleElement.ParseValues();
        }
    }

    public GameObject GetInstance()
    {
        return gameObject;
    }
}
