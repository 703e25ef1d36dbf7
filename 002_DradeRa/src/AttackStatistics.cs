/*
 * Shows per-attack timing results from an AttackHandler: deviation in seconds, time lost, and
 * optimization and interruption percentages, with the deviation texts coloured by outcome.
 * Initialize must run first. It subscribes one handler to both the interrupted and the finished
 * events, and it writes the wind-up percentage once. Each event then refreshes colours and texts
 * from the AttackOptimizationData it carries.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AttackStatistics : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _deviationTitleText;
    [SerializeField] private TextMeshProUGUI _secondsDeviationText;
    [SerializeField] private TextMeshProUGUI _timeLostResultText;
    [SerializeField] private TextMeshProUGUI _windUpPercentageText;
    [SerializeField] private TextMeshProUGUI _interruptionPercentageText;
    [SerializeField] private TextMeshProUGUI _optimizationPercentageText;

    [SerializeField] private Color _incorrectColor = Color.red;
    [SerializeField] private Color _perfectColor = Color.green;
    [SerializeField] private Color _goodColor = Color.yellow;
    private Color _resetColor = Color.white;

    private AttackHandler _attackHandler;
    /// <summary>
    /// Optimization above this fraction counts as perfect, and at or below it as good, so 0.7 is
    /// good and 0.71 perfect.
    /// </summary>
    private const float PERFECTION_THRESHOLD = 0.7f;
    private const float TIME_LOST_PERFECT_THRESHOLD = 0.3f;

    public void Initialize(AttackHandler attackHandler)
    {
        _attackHandler = attackHandler;
        _attackHandler.OnAttackInterruptedData += DisplayAutoAttackStatistics;
        _attackHandler.OnAttackFinishedData += DisplayAutoAttackStatistics;
        // Written once here, so a wind-up of 0.25 shows as 25.00% and later changes to it are not
        // reflected.
        _windUpPercentageText.text = $"{_attackHandler.GetWindUpPercentage() * 100:0.00}%";
    }

    private void ResetTexts()
    {
        _secondsDeviationText.text = "0s";
        _interruptionPercentageText.text = "0%";
        _optimizationPercentageText.text = "0%";

        _deviationTitleText.color = _resetColor;
        _secondsDeviationText.color = _resetColor;
    }

    private void DisplayAutoAttackStatistics(AttackOptimizationData attackData)
    {
        UpdateResultColor(attackData);
        UpdateDeviationsSecondsText(attackData);
        UpdateTimeLostText(attackData);
        UpdateOptimizationPercentageText(attackData);
        UpdateInterruptionPercentageText(attackData);
    }

    private void UpdateDeviationsSecondsText(AttackOptimizationData attackData)
    {
        // Sign-explicit format: 0.123 gives +0.12s, -0.5 gives -0.50s and an exact zero gives 0s.
        _secondsDeviationText.text = $"{attackData.DeviationSeconds:+0.00;-0.00;0}" + "s";
    }

    private void UpdateTimeLostText(AttackOptimizationData attackData)
    {
        _timeLostResultText.text = $"{attackData.TimeLost:+0.00;-0.00;0}" + "s";
    }

    private void UpdateOptimizationPercentageText(AttackOptimizationData attackData)
    {
        // Only optimized attacks update this text; cancelled or other results leave the last
        // optimized value on screen.
        if (attackData.Result != AttackOptimizationData.AttackOptimizationResult.Optimized) return;
        _optimizationPercentageText.text = (attackData.OptimizationPercentage * 100).ToString("0.00") + "%";
    }

    private void UpdateResultColor(AttackOptimizationData attackData)
    {
        Color resultColor = _resetColor;
        // Only Cancelled counts as incorrect; every other result is coloured by the
        // optimization threshold.
        if (attackData.Result == AttackOptimizationData.AttackOptimizationResult.Cancelled)
        {
            resultColor = _incorrectColor;
        }
        else
        {
            // Only the deviation title and seconds texts are recoloured; the time-lost text keeps
            // whatever colour it has.
            resultColor = attackData.OptimizationPercentage <= PERFECTION_THRESHOLD ? _goodColor : _perfectColor;
        }

        _deviationTitleText.color = resultColor;
        _secondsDeviationText.color = resultColor;
    }

    private void UpdateInterruptionPercentageText(AttackOptimizationData attackData)
    {
        // Fraction to percent, so 0.4 shows as 40.00%.
        _interruptionPercentageText.text = $"{attackData.InterruptionPercentage * 100:0.00}%";
    }
}
