/*
 * Hosts a training's configuration popup. Initialize sets the title and the start button key, then
 * clears the layout content so cards can be added. RebuildLayout reveals the popup once its layout
 * has settled, and disabling it saves the training's properties.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrainingConfigurationPopUp : PopupParent
{
    private CanvasGroup _canvasGroup;

    [SerializeField] private Transform _layoutContentParent;
    public Transform LayoutContentParent => _layoutContentParent;
    [SerializeField] private RectTransform _basePopup;

    [Header("Training")] 
    [SerializeField] private TMP_Text _trainingTitle;

    [SerializeField] private LocalizedTMP _buttonText;

    private TrainingConfigData _trainingConfigData;
    
    void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Initialize(TrainingConfigData trainingConfigData)
    {
        _trainingConfigData = trainingConfigData;

        TrainingTitle trainingTitle = trainingConfigData.trainingTitle;
        _trainingTitle.text = EasingUtil.GetBaseTrainingName(trainingTitle.trainingKey).ToUpper();

        if (_buttonText)
        {
            _buttonText.SetKey(EasingUtil.GetTrainingStartActionKey(trainingConfigData.trainingTitle.trainingKey));
        }
            
        Reset();
    }

    public void Reset()
    {
        foreach (Transform child in _layoutContentParent)
        {
            Destroy(child.gameObject);
        }
    }

    

    public void RebuildLayout()
    {
        StartCoroutine(ShowPopUp());
    }

    /// <summary>
    /// The popup stays invisible for a frame before and after the forced rebuild, so it never shows
    /// with a stale layout.
    /// </summary>
    private IEnumerator ShowPopUp()
    {
        _canvasGroup.alpha = 0;
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_basePopup);
        yield return new WaitForEndOfFrame();
        _canvasGroup.alpha = 1;
    }

    /// <summary>
    /// Relies on Initialize having run, since that stores the data saved here.
    /// </summary>
    private void OnDisable()
    {
        _trainingConfigData.SaveTrainingProperties();
    }
}
