/*
 * Popup that hosts the champion selection content for one training. Initialize stores the training
 * data, sets the title from a localization key built from the training's base key, and clears the
 * content parent so the caller can fill it. When the popup is disabled it raises OnClosed, drops
 * all subscribers and saves the training properties, so Initialize must have run before that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrainingChampionSelectionPopUp : PopupParent
{
    private CanvasGroup _canvasGroup;
    
    [SerializeField]
    private Transform _championContentParent;
    
    [SerializeField, Header("Training")]  
    private TMP_Text _trainingTitle;
    
    private TrainingConfigData _trainingConfigData;

    public event Action OnClosed;

    public Transform ChampionContentParent => _championContentParent;

    private void Awake()
    {
        _canvasGroup =  GetComponent<CanvasGroup>();
    }

    public void Initialize(TrainingConfigData trainingConfigData)
    {
        _trainingConfigData = trainingConfigData;
        
        var trainingTitle = _trainingConfigData.trainingTitle;
        // The key is COMMON.TRAINING_ plus the upper-cased base training key, and the localized
        // text is upper-cased as well.
        _trainingTitle.text = LocalizationManager.instance.GetLocalizedValue($"COMMON.TRAINING_{(EasingUtil.GetBaseTrainingKey(trainingTitle.trainingKey).ToString()).ToUpper()}").ToUpper();

        Reset();
    }
    
    public void Reset()
    {
        foreach (Transform item in _championContentParent)
        {
            Destroy(item.gameObject);
        }
    }
    
    IEnumerator ShowPopUp()
    {
        _canvasGroup.alpha = 0;

        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

        yield return new WaitForSeconds(0.1f);

        _canvasGroup.alpha = 1;
    }

    private void OnDisable()
    {
        OnClosed?.Invoke();
        // Clearing the subscribers stops handlers from running again on a later disable.
        OnClosed = null;
        _trainingConfigData.SaveTrainingProperties();
    }
}
