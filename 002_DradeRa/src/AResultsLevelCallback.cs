/*
 * Base for results-screen components that react to a training's outcome. ResultsCanvas calls
 * OnResultsOpened with the current training data when it is enabled, then OnProgressionApplied
 * once a progression has been presented. Type decides which training source a subclass serves, and
 * Reveal gives subclasses a shared fade in and out.
 */
using DG.Tweening;
using UnityEngine;

public abstract class AResultsLevelCallback : MonoBehaviour
{
    [SerializeField]
    private float _revealDuration = 0.25f;

    protected TrainingConfigData _trainingConfigData;

    public abstract ResultsCallbackType Type { get; }

    public enum ResultsCallbackType
    {
        StandardTraining,
        RoutineTraining,
        EvaluationTraining
    }

    public virtual void OnResultsOpened(TrainingConfigData trainingConfigData)
    {
        _trainingConfigData = trainingConfigData;
    }

    public virtual void OnProgressionApplied(TrainingProgressionOutcome outcome)
    {
    }

    protected void Reveal(GameObject target, bool visible)
    {
        // Hiding an object that is already inactive does nothing. Otherwise any running fade on
        // the group is killed first, so two fades never fight over its alpha.
        if (!visible && !target.activeSelf)
        {
            return;
        }

        if (!target.TryGetComponent(out CanvasGroup group))
        {
            group = target.AddComponent<CanvasGroup>();
        }
        group.DOKill();

        if (visible)
        {
            if (!target.activeSelf)
            {
                group.alpha = 0f;
                target.SetActive(true);
            }
            group.DOFade(1f, _revealDuration).SetUpdate(true).SetLink(target);
        }
        else
        {
            group.DOFade(0f, _revealDuration).SetUpdate(true).SetLink(target)
                .OnComplete(() => target.SetActive(false));
        }
    }
}
