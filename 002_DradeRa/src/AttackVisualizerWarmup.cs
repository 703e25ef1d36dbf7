/*
 * Mirrors AttackVisualizer for an AttackHandlerWarmup. A slider tracks the elapsed fraction of the
 * current attack, and the handles change colour after the wind-up. Initialize sizes the wrap-up
 * image once and subscribes to the handler's start and interruption events. Those events hide the
 * cancel marker when an attack begins and move it to where an interrupted attack stopped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AttackVisualizerWarmup : MonoBehaviour
{
    [SerializeField] private Image _backgroundImage;
    [SerializeField] private Image _wrapUpImage;
    [SerializeField] private Slider _autoAttackSlider;
    [SerializeField] private Image _lastAutoCancelImage;
    [SerializeField] private List<Image> _sliderHandles = new List<Image>();
    
    [SerializeField] private Color _windUpColor = Color.red;
    [SerializeField] private Color _wrapUpColor = Color.green;

    private AttackHandlerWarmup _attackHandler;
    
    public void Initialize(AttackHandlerWarmup attackHandler)
    {
        _attackHandler = attackHandler;
        _attackHandler.OnStartedAttack += HideLastAutoAttackMark;
        _attackHandler.OnAttackInterruptedData += SpawnLastAutoAttackCancelFeedback;
        SetWindUpSectionWidth();
    }

    void Update()
    {
        // Skips every frame until Initialize supplies a handler, or once Unity considers that
        // handler destroyed.
        if (!_attackHandler) return;
        float currentAttackPercentage = GetAutoAttackCurrentPercentage();
        UpdateHandleColors(currentAttackPercentage);
        _autoAttackSlider.value = currentAttackPercentage;
    }

    private void UpdateHandleColors(float percentage)
    {
        foreach (Image sliderHandle in _sliderHandles)
        {
            // All handles share one colour, chosen from the same fraction the slider shows.
            sliderHandle.color = IsInWrapUpThreshold(percentage) ? _wrapUpColor : _windUpColor;
        }
    }

    private void SetWindUpSectionWidth()
    {
        Vector2 _autoAttackSliderRectDimensions = _backgroundImage.rectTransform.rect.size;

        float desiredWidth = _autoAttackSliderRectDimensions.x;
        // The wrap-up width is whatever the wind-up leaves: a 500-wide background with wind-up 0.2
        // gives 400. It is not recomputed if either value changes later.
        float registerableXoffset = desiredWidth - (desiredWidth * _attackHandler.GetWindUpPercentage());
        _wrapUpImage.rectTransform.sizeDelta =
            new Vector2(registerableXoffset, _autoAttackSliderRectDimensions.y);
    }

    private bool IsInWrapUpThreshold(float percentage)
    {
        // A fraction equal to the wind-up still counts as wind-up.
        return percentage > _attackHandler.GetWindUpPercentage();
    }

    private void SpawnLastAutoAttackCancelFeedback(AttackOptimizationData attackOptimizationData)
    {
        float cancellationPercentage = attackOptimizationData.CancellationTime / attackOptimizationData.AttackDuration;

        // Maps the cancel fraction to an x offset from the parent's centre, assuming a centred
        // pivot: 0.75 in a 200-wide parent gives x = 50, and 0.5 gives the centre.
        float newXSlider = ((RectTransform)_lastAutoCancelImage.transform.parent).rect.width *
                           (cancellationPercentage - 0.5f);
        Vector3 markerLocalPosition = _lastAutoCancelImage.rectTransform.localPosition;
        markerLocalPosition = new Vector3(newXSlider, markerLocalPosition.y, markerLocalPosition.z);
        _lastAutoCancelImage.rectTransform.localPosition = markerLocalPosition;

        // Stays visible until the next attack start hides it.
        _lastAutoCancelImage.gameObject.SetActive(true);
    }

    private void HideLastAutoAttackMark()
    {
        _lastAutoCancelImage.gameObject.SetActive(false);
    }

    private float GetAutoAttackCurrentPercentage()
    {
        // For example, 0.3s of a 0.9s attack gives about 0.33; zero duration returns 0 so the
        // slider never receives a division by zero.
        if (_attackHandler.GetCurrentAttackDuration() != 0)
        {
            return _attackHandler.GetCurrentAttackTime() / _attackHandler.GetCurrentAttackDuration();
        }
        return 0f;
    }

    public Vector2 GetWindUpWidth()
    {
        // Despite its name, this returns the wrap-up image's width and height.
        return _wrapUpImage.rectTransform.sizeDelta; 
        
    }
}
