/*
 * A step Slider that draws its value as a row of prefab elements: one completed element per step
 * reached, one handle for the current step, and one future element per step left. Initialize sets
 * the range and value, finds an optional ITimelineSliderElementInitializer on the same GameObject
 * to label elements, and builds the row; every later value change rebuilds it. After layout, a
 * coroutine stretches the background line from the first element to the handle. Whether the
 * routine counts as premium picks the prefab set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TimelineSlider : Slider
{
    [Header("Step Slider")]
    [SerializeField] private Transform _elementsLayoutParent;
    [SerializeField] private RectTransform _sliderBackgroundLineTransform;
    [SerializeField] private TimelineSliderElementsPackage _timelineSliderElementsPackage;
    /// <summary>
    /// May be null; every call to it uses ?. so elements then keep their prefab look.
    /// </summary>
    private ITimelineSliderElementInitializer _elementInitializer;
    
    private Image _backgroundSliderImage;
    
    protected override void Awake()
    {
        base.Awake();

        // Element counts come from whole steps, so fractional values are turned off here.
        if (!wholeNumbers)
        {
            Debug.LogWarning("TimelineSlider is not set to whole numbers. It only works with whole numbers.");
            wholeNumbers = true;
        }

        _backgroundSliderImage = _sliderBackgroundLineTransform.GetComponent<Image>();
        // Each value change destroys and rebuilds the whole row.
        onValueChanged.AddListener(OnValueChanged);
    }

    public void Initialize(int maxValue, int currentValue)
    {
        this.maxValue = maxValue;
        // Writes the backing field directly, so this assignment raises no onValueChanged.
        m_Value = currentValue;
        
        _elementInitializer = GetComponent<ITimelineSliderElementInitializer>();
        
        CreateElements();
    }

    private void OnValueChanged(float newValue)
    {
        CreateElements();
    }

    [ContextMenu("CreateElements")]
    private void CreateElements()
    {
        ClearElements();

        var maxElements = maxValue;
        int currentIndex = (int)m_Value;

        // Example: maxValue 7 and value 3 give 3 completed elements numbered 1 to 3, a handle
        // numbered 4, and 4 future elements, all passed 4.
        int futureElements = (int)(maxElements - currentIndex);

        List<TimelineSliderElement> completedElements = new List<TimelineSliderElement>();
        TimelineSliderElement newElement = null;
        
        TimelineSliderElementsPrefabs prefabs = null;
        prefabs = _timelineSliderElementsPackage.GetPrefabs(IsPremiumRoutine());

        for (int i = 0; i < currentIndex; i++)
        {
            newElement = Instantiate(prefabs.CompletedElementsPrefab, _elementsLayoutParent).GetComponent<TimelineSliderElement>();
            
            _elementInitializer?.SetInitialElement(newElement, i + 1);
            
            completedElements.Add(newElement);
        }

        // The handle is added last to the list, so the line ends at the current step.
        newElement = Instantiate(prefabs.HandleElementPrefab, _elementsLayoutParent).GetComponent<TimelineSliderElement>();
        
        _elementInitializer?.SetCurrentElement(newElement, currentIndex + 1);
        
        completedElements.Add(newElement);
        
        // Future elements are left out of the list, so the line never reaches them.
        StartCoroutine(CreateSliderCoroutine(completedElements));

        for (int i = 0; i < futureElements; i++)
        {
            newElement = Instantiate(prefabs.FutureElementsPrefab, _elementsLayoutParent).GetComponent<TimelineSliderElement>();
            
            _elementInitializer?.SetFutureElement(newElement, currentIndex + 1);
        }
    }

    private IEnumerator CreateSliderCoroutine(List<TimelineSliderElement> elements)
    {
        // Waits so the layout group has positioned the new elements before their x positions are
        // read.
        yield return new WaitForEndOfFrame();
        
        // At value 0 only the handle exists, so the line gets zero width.
        if (elements.Count < 2)
        {
            _sliderBackgroundLineTransform.sizeDelta = new Vector2(0, _sliderBackgroundLineTransform.sizeDelta.y);
            yield break;
        }

        var startElementOffset = elements.First().GetComponent<RectTransform>().localPosition.x;
        var endElementOffset = elements.Last().GetComponent<RectTransform>().localPosition.x;

        // The line runs from the first completed element to the handle, in the parent's local x.
        var lineWidth = endElementOffset - startElementOffset;
        var lineOffset = startElementOffset;

        _sliderBackgroundLineTransform.sizeDelta = new Vector2(lineWidth, _sliderBackgroundLineTransform.sizeDelta.y);
        _sliderBackgroundLineTransform.localPosition = new Vector3(lineOffset, _sliderBackgroundLineTransform.localPosition.y, _sliderBackgroundLineTransform.localPosition.z);

        if (!IsPremiumRoutine())
        {
            _backgroundSliderImage.color = _backgroundSliderImage.color.FromRGB(ColorPalette.GetColor(ColorPaletteSO.ColorCode.Premium));
        }
    }

    private bool IsPremiumRoutine()
    {
        // Evaluation routines count as premium whatever the subscription state.
        return _elementInitializer is EvaluationRoutineTimelineSliderInitializer ||
               SubscriptionHandler.HasValidSubscription();
    }

    private void ClearElements()
    {
        foreach (Transform element in _elementsLayoutParent)
        {
            // Outside play mode, as from the context menu, DestroyImmediate is used because
            // Destroy is not allowed there.
            if (!Application.isPlaying)
                DestroyImmediate(element.gameObject);
            else
                Destroy(element.gameObject);
        }    
    }
}
