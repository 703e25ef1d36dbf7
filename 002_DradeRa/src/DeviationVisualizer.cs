/*
 * Sizes a wrap-up image to a share of the attack bar's wrap-up section, given by an
 * AttackDeviation's desired optimization percentage on a 0–100 scale and capped at 80 each frame.
 * Initialize copies the width and height from AttackVisualizer.GetWindUpWidth, so that visualizer
 * must be initialized first.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviationVisualizer : MonoBehaviour
{
    [SerializeField] private Image _wrapUpImage;
    private AttackDeviation _attackDeviation;
    private float _BaseAutoAttackOptimization;
    private float _height;

    public void Initialize(AttackDeviation deviation, AttackVisualizer visualizer)
    {
        _attackDeviation = deviation;
        _BaseAutoAttackOptimization = visualizer.GetWindUpWidth().x;
        _height = visualizer.GetWindUpWidth().y;
        _wrapUpImage.rectTransform.sizeDelta = new Vector2(_BaseAutoAttackOptimization * deviation.DesiredOptimizationPercentage/100,_height);
    }

    void Update()
    {
        if (_attackDeviation == null) return;
        UpdateDeviationWrapUpImage();
    }

    private void UpdateDeviationWrapUpImage()
    {
        // With a 280 base, 50 gives 140, and 95 is held at 224.
        if (_attackDeviation.DesiredOptimizationPercentage > 80f)
        {
            _wrapUpImage.rectTransform.sizeDelta = new Vector2(_BaseAutoAttackOptimization * 80f/100,_height);
        }
        else
        {
            _wrapUpImage.rectTransform.sizeDelta = new Vector2(_BaseAutoAttackOptimization * _attackDeviation.DesiredOptimizationPercentage/100,_height);
        }
    }
}
