/*
 * Shows the formatted score and tweens the radial slider from zero to its fill.
 * ResultsProgressionTrack waits while IsFilling before it plays the progression.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class ResultsScoreDisplayer : MonoBehaviour
{
    [SerializeField]
    private RadialSlider _radialSlider;
    [SerializeField]
    private TMP_Text _scoreTitleText;
    [SerializeField]
    private TMP_Text _scoreValueText;
    [SerializeField]
    private float _fillDuration = 0.8f;
    [SerializeField]
    private Ease _fillEase = Ease.OutCubic;

    private Tween _fillTween;

    /// <summary>
    /// False when DisplayScore was never called, or once the tween has completed or been killed.
    /// </summary>
    public bool IsFilling => _fillTween != null && _fillTween.IsActive() && _fillTween.IsPlaying();

    public void DisplayScore(ResultData resultData)
    {
        float fill = 1f;

        _scoreValueText.text = resultData.trainingTitle.ScoreRepresentationFunction(resultData.score);

        // Reaction time and survival results fill the slider completely
        // instead of by percentage.
        if (resultData.trainingTitle.trainingTask == TrainingTask.Test)
        {
            _scoreTitleText.text = LocalizationManager.instance.GetLocalizedValue("RESULT.REACTTIME").ToUpper();
        }
        else if (EasingUtil.IsSurvival(resultData.trainingTitle.trainingKey))
        {
            _scoreTitleText.text = LocalizationManager.instance.GetLocalizedValue(resultData.trainingTitle.SurvivalResultKey).ToUpper();
        }
        else
        {
            // Example: a score of 75 gives a fill of 0.75, since the score is read as a
            // percentage.
            fill = resultData.score / 100f;
        }

        // A running fill is killed and the slider is reset to 0, so calling again restarts from
        // empty. SetUpdate(true) keeps the tween running while Time.timeScale is 0.
        _fillTween?.Kill();
        _radialSlider.Value = 0f;
        _fillTween = DOTween.To(() => _radialSlider.Value, value => _radialSlider.Value = value, fill, _fillDuration)
            .SetEase(_fillEase)
            .SetUpdate(true)
            .SetLink(gameObject);
    }
}
