/*
 * Builds the training editor console from the current training's settings object by reflecting
 * over its public fields and properties. LoadConsole sorts the fields by the type of their value
 * into panels: holders for champion spawn and progression definitions, selectors for single
 * champion definitions, and a console element for each serializable definition. The remaining
 * plain values become input fields on the first console element, and every panel is registered
 * with the parent ConsoleManager. OnChangeTraining reads the widgets back, can save the result,
 * and restarts the training.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class ConsoleGenerator : MonoBehaviour
{
    [SerializeField]
    public ConsoleElement consoleElementPrefab;
    [SerializeField]
    public LogaritmicConsoleElement logaritmicConsoleElementPrefab;
    [SerializeField]
    public LogaritmicChampionConsoleElement logaritmicChampionConsoleElementPrefab;
    [SerializeField]
    public LogaritmicConsoleElementHolder logaritmicConsoleElementHolderPrefab;
    [SerializeField]
    public ChampionsConsoleElementsHolder championsConsoleElementHolderPrefab;
    [SerializeField]
    public ChampionsLogaritmicConsoleElementsHolder championsLogaritmicConsoleElementHolderPrefab;
    [SerializeField]
    public SingleChampionConsoleElementsSelector singleChampionConsoleElementsSelector;
    [SerializeField]
    public SingleChampionLogaritmicConsoleElementsSelector singleChampionLogaritmicConsoleElementsSelector;
    private List<ConsoleElement> consoleElements = new List<ConsoleElement>();
    private List<LogaritmicConsoleElement> logaritmicConsoleElements = new List<LogaritmicConsoleElement>();
    private List<SingleChampionConsoleElementsSelector> singleChampionRelatedElementsHolder = new List<SingleChampionConsoleElementsSelector>();
    private List<SingleChampionLogaritmicConsoleElementsSelector> singleChampionLogaritmicRelatedElementsHolder = new List<SingleChampionLogaritmicConsoleElementsSelector>();
    private ConsoleManager consoleManager;

    private LogaritmicConsoleElementHolder logaritmicElementsHolder;

    private ChampionsConsoleElementsHolder championRelatedElementsHolder;

    private ChampionsLogaritmicConsoleElementsHolder championLogaritmicRelatedElementsHolder;

    /// <summary>
    /// The same instance is read by LoadConsole and handed to the parse and save steps.
    /// </summary>
    private TrainingParentSO _levelSO;

    private void Awake()
    {
        _levelSO = TrainingConfig.GetCurrentTrainingData().levelSO;
        consoleManager = GetComponentInParent<ConsoleManager>();
        // A failure while building or filling the console is logged, and the console's parent
        // object is destroyed instead of being left half built.
        try
        {
            LoadConsole();
            SetValues();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Destroy(transform.parent.gameObject);
        }
    }

    private void LoadConsole()
    {
        // GetFields and GetProperties return public instance and static members. Each GetValue
        // below reads the current value, so a member holding null matches none of the type tests
        // and falls into the plain-value pass.
        List<FieldInfo> fields = _levelSO.GetType().GetFields().ToList();
        List<PropertyInfo> properties = _levelSO.GetType().GetProperties().ToList();

        // When no field holds a serializable definition, an empty element is created up front so
        // that consoleElements[0] exists for the plain values.
        if (fields.Where(x => x.GetValue(_levelSO) is IFSSerializable).Count() == 0)
        {
            AddEmptyConsoleElement("Training Definition");
        }

        // STANDARD DEFINITION

        fields.Where(x => x.GetValue(_levelSO) is ChasingCastersSpawnDefinition).ForEach(x =>
        {
            CreateMultipleConsoleElement(x.GetValue(_levelSO), x.Name);
        });

        // SINGLE ELEMENT HOLDERS

        fields.Where(x => x.GetValue(_levelSO) is SingleChasingCasterDefinition).ForEach(x =>
        {
            CreateSingleChampionConsoleElement(x.GetValue(_levelSO), x.Name);
        });
        fields.Where(x => x.GetValue(_levelSO) is SingleChasingCasterLogaritmicDefinition).ForEach(x =>
        {
            CreateSingleChampionLogaritmicConsoleElement(x.GetValue(_levelSO), x.Name);
        });

        // PROGRESSION DEFINITION

        fields.Where(x => x.GetValue(_levelSO) is ChasingCastersSpawnProgressionDefinition).ForEach(x =>
        {
            CreateLogaritmicChampionConsoleHolder(x.GetValue(_levelSO), x.Name);
        });

        // The first non-empty IFSSerializable field handled here becomes consoleElements[0], which
        // then also receives every plain field and property.
        fields.Where(x => x.GetValue(_levelSO) is IFSSerializable).ForEach(x =>
        {
            AddConsoleElementWithName(x.GetValue(_levelSO), x.Name);
        });
        // The serializable elements may all have been empty and removed, so this makes sure
        // consoleElements[0] exists before it is indexed.
        if (consoleElements.Count == 0)
        {
            AddEmptyConsoleElement("Training Definition");
        }
        // Fields tagged HideOnConsole are skipped. Every other field, null ones included, becomes
        // an input field under its member name.
        fields.Where(x => !(x.GetValue(_levelSO) is IFSSerializable) && x.GetCustomAttribute<HideOnConsoleAttribute>() == null).ForEach(x =>
        {
            consoleElements[0].AddNewExternalInputField(x.GetValue(_levelSO), x.Name);
        });

        // Properties go through the same filter, and reading each one runs its getter.
        properties.Where(x =>
            !(x.GetValue(_levelSO) is IFSSerializable) &&
            x.GetCustomAttribute<HideOnConsoleAttribute>() == null).ForEach(x =>
        {
            consoleElements[0].AddNewExternalInputField(x.GetValue(_levelSO), x.Name);
        });

        // Holders are initialized only after every pass, so they see every element added along the
        // way. Each one is null when no field of its kind was found.
        logaritmicElementsHolder?.Initialize();
        championRelatedElementsHolder?.Initialize();
        championLogaritmicRelatedElementsHolder?.Initialize();
        foreach (var holder in singleChampionRelatedElementsHolder)
        {
            holder.Initialize();
        }
        foreach (var holder in singleChampionLogaritmicRelatedElementsHolder)
        {
            holder.Initialize();
        }
    }

    /// <summary>
    /// Name tidying example: 'enemyHealth' becomes 'EnemyHealth', then ' Enemy Health' with a space
    /// before each capital, then 'Enemy Health' after TrimStart. An empty name throws at
    /// elementName[0].
    /// </summary>
    public void AddConsoleElementWithName(object field, string elementName)
    {
        ConsoleElement element = Instantiate(consoleElementPrefab.gameObject, transform).GetComponent<ConsoleElement>();
        string tidiedName;
        char firstChar = char.ToUpper(elementName[0]);
        tidiedName = firstChar + elementName.Substring(1);
        element.gameObject.name = string.Concat(tidiedName.Select(x => Char.IsUpper(x) ? " " + x : x.ToString())).TrimStart(' ');

        consoleElements.Add(element);
        // The element is added to the list before Initialize, and taken out again if it is
        // destroyed below for being empty.
        element.Initialize(field, this);

        if (!element.ConsoleElementEmpty)
        {
            consoleManager.AddPanel(element.gameObject);
        }
        else
        {
            consoleElements.Remove(element);
            Destroy(element.gameObject);
        }
    }

    /// <summary>
    /// Prefix and suffix are joined before spacing, and the prefix is not capitalized: prefix
    /// 'ally', name 'damage' and suffix 'Min' give 'ally Damage Min'. Each capital gets its own
    /// space, so 'HP' becomes 'H P'.
    /// </summary>
    private string VariableNameIntoTidiedName(string elementName, string sufix = "", string prefix = "")
    {
        string tidiedName;
        char firstChar = char.ToUpper(elementName[0]);
        tidiedName = firstChar + elementName.Substring(1);
        
        return string.Concat((prefix + tidiedName + sufix).Select(x => Char.IsUpper(x) ? " " + x : x.ToString())).TrimStart(' ');
    }

    public LogaritmicConsoleElement AddLogaritmicConsoleElement(object field, string elementName, string prefix = "", string sufix = "")
    {
        // The first logaritmic element creates the shared 'Logaritmic Variables' panel, and later
        // elements join that same holder.
        if (logaritmicConsoleElements.Count <= 0)
        {
            logaritmicElementsHolder = Instantiate(logaritmicConsoleElementHolderPrefab, transform);
            logaritmicElementsHolder.gameObject.name = "Logaritmic Variables";
            consoleManager.AddPanel(logaritmicElementsHolder.gameObject);
        }

        LogaritmicConsoleElement element = Instantiate(logaritmicConsoleElementPrefab.gameObject, transform).GetComponent<LogaritmicConsoleElement>();

        var name = VariableNameIntoTidiedName(elementName, sufix, prefix);

        element.gameObject.name = name;

        // This list is only used to tell whether the holder has been created yet. The element
        // joins the holder under its tidied name before Initialize runs.
        logaritmicConsoleElements.Add(element);

        logaritmicElementsHolder.AddLogaritmicElement(element, name);

        element.Initialize(field, this);

        return element;
    }

    /// <summary>
    /// Each call builds a new holder and panel, but the field keeps only the latest one. Only that
    /// one is later initialized, filled and parsed.
    /// </summary>
    public void CreateMultipleConsoleElement(object field, string elementName)
    {
        championRelatedElementsHolder = Instantiate(championsConsoleElementHolderPrefab, transform);
        championRelatedElementsHolder.SetDefinition(field, this);
        championRelatedElementsHolder.gameObject.name = "Enemy Champions Variables";
        consoleManager.AddPanel(championRelatedElementsHolder.gameObject);
    }

    /// <summary>
    /// Every single-champion selector is kept in a list, so several such fields each get their own
    /// working panel.
    /// </summary>
    public void CreateSingleChampionConsoleElement(object field, string elementName)
    {
        var newGamobject = Instantiate(singleChampionConsoleElementsSelector, transform);
        newGamobject.SetDefinition(field, this);
        newGamobject.gameObject.name = VariableNameIntoTidiedName(elementName);
        consoleManager.AddPanel(newGamobject.gameObject);
        singleChampionRelatedElementsHolder.Add(newGamobject);
    }

    public void CreateSingleChampionLogaritmicConsoleElement(object field, string elementName)
    {
        var newGamobject = Instantiate(singleChampionLogaritmicConsoleElementsSelector, transform);
        newGamobject.SetDefinition(field, this);
        newGamobject.gameObject.name = VariableNameIntoTidiedName(elementName);
        consoleManager.AddPanel(newGamobject.gameObject);
        singleChampionLogaritmicRelatedElementsHolder.Add(newGamobject);
    }

    /// <summary>
    /// CreateMultipleConsoleElement must have run first, because championRelatedElementsHolder is
    /// null until then.
    /// </summary>
    public void AddMultipleConsoleElement(object field, string elementName)
    {
        championRelatedElementsHolder.AddNewElement(field, elementName);
    }

    public void CreateLogaritmicChampionConsoleHolder(object field, string elementName)
    {
        championLogaritmicRelatedElementsHolder = Instantiate(championsLogaritmicConsoleElementHolderPrefab, transform);
        championLogaritmicRelatedElementsHolder.SetDefinition(field, this);
        championLogaritmicRelatedElementsHolder.gameObject.name = "Enemy Champions Variables";
        consoleManager.AddPanel(championLogaritmicRelatedElementsHolder.gameObject);
    }

    /// <summary>
    /// Used when there is no definition to show. The element is registered as a panel right away,
    /// is initialized without a field, and then receives the plain values.
    /// </summary>
    public void AddEmptyConsoleElement(string elementName)
    {
        ConsoleElement element = Instantiate(consoleElementPrefab.gameObject, transform).GetComponent<ConsoleElement>();
        element.gameObject.name = elementName;
        consoleElements.Add(element);
        consoleManager.AddPanel(element.gameObject);
        element.Initialize(this);
    }
    
    /// <summary>
    /// The widgets are parsed into the settings object first, so that a save stores the edited
    /// values. The time scale is reset to 1 before the training restarts.
    /// </summary>
    public void OnChangeTraining(bool save)
    {
        ParseValues();
        if (save)
            SaveTraining();

        Time.timeScale = 1.0f;
        TrainingLoader.RestartTraining();
    }

    /// <summary>
    /// Pushes the current values into every element, selector and holder that LoadConsole built.
    /// </summary>
    private void SetValues()
    {
        foreach (var element in consoleElements)
        {
            element.SetValues();
        }
        foreach (var holder in singleChampionRelatedElementsHolder)
        {
            holder.SetValues();
        }
        foreach (var holder in singleChampionLogaritmicRelatedElementsHolder)
        {
            holder.SetValues();
        }

        logaritmicElementsHolder?.SetValues();
        championRelatedElementsHolder?.SetValues();
        championLogaritmicRelatedElementsHolder?.SetValues();
    }

    /// <summary>
    /// Each console element parses its own values and then its external and nested variants, two of
    /// them against _levelSO. Selectors and the champion holder also get _levelSO, while the two
    /// logaritmic holders parse without it.
    /// </summary>
    private void ParseValues()
    {
        foreach (var element in consoleElements)
        {
            element.ParseValues();
            element.ParseExternalValues(_levelSO);
            element.ParseNestedValues();
            element.ParseExternalNestedValues(_levelSO);
        }
        foreach (var holder in singleChampionRelatedElementsHolder)
        {
            holder.ParseValues(_levelSO);
        }
        foreach (var holder in singleChampionLogaritmicRelatedElementsHolder)
        {
            holder.ParseValues(_levelSO);
        }

        logaritmicElementsHolder?.ParseValues();
        championRelatedElementsHolder?.ParseValues(_levelSO);
        championLogaritmicRelatedElementsHolder?.ParseValues();
    }

    private void SaveTraining()
    {
        // The save is keyed by the current training's trainingKey.
        ConsoleSaver.SaveTraining(_levelSO, TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey);
    }
}

public static class IEnumeratorExtensions
{
    /// <summary>
    /// Runs action on each item in order. A null action still enumerates every item but does
    /// nothing with them.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
    {
        foreach (var item in enumerable)
        {
            action?.Invoke(item);
        }
    }
}
