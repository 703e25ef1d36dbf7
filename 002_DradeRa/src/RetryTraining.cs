/*
 * Holding the evtUseItem7 key plays every animatable for slightly longer than retryTime and
 * restarts the training once that time passes. Releasing the key earlier cancels the restart and
 * hides the animations. Awake fills the list from serialized components that implement the
 * interface and logs a warning for any that do not.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RetryTraining : MonoBehaviour
{
    [SerializeField] private float retryTime = 1.5f;

    [SerializeField] private List<IUIDurationAnimatable> animatables = new List<IUIDurationAnimatable>();

    [SerializeField] private List<MonoBehaviour> animatableComponents;

    private bool _retryStarted = false;
    private Coroutine _restartCoroutine;

    private void Awake()
    {
        foreach (var component in animatableComponents)
        {
            if (component is IUIDurationAnimatable animatable)
            {
                animatables.Add(animatable);
            }
            else
            {
                Debug.LogWarning($">>>{nameof(RetryTraining)}: Component {component.name} does not implement {nameof(IUIDurationAnimatable)}.");
            }
        }
    }

    private void Update()
    {
        if (InputManager.GetKeyDown(KeyAction.evtUseItem7)) StartRetryProcess();
        if (InputManager.GetKeyUp(KeyAction.evtUseItem7)) AbortRetryProcess();
    }

    private void StartRetryProcess()
    {
        // With no animatables, pressing the key does nothing, so a retry needs at least one.
        if (_retryStarted || animatables.Count == 0)
            return;

        _retryStarted = true;
        // With the default retryTime of 1.5, the animations run for 1.51 s, so the restart at 1.5
        // s fires before they finish.
        float animationTime = retryTime + 0.01f;

        foreach (var animatable in animatables)
        {
            animatable.Play(animationTime);
        }

        _restartCoroutine = StartCoroutine(DelayedRestart(retryTime));
    }

    private void AbortRetryProcess()
    {
        if (!_retryStarted)
            return;

        _retryStarted = false;

        if (_restartCoroutine != null)
        {
            StopCoroutine(_restartCoroutine);
            _restartCoroutine = null;
        }

        foreach (var animatable in animatables)
        {
            animatable.Hide();
        }
    }
    private IEnumerator DelayedRestart(float delay)
    {
        yield return new WaitForSeconds(delay);
        TrainingLoader.RestartTraining();
        // Flags are reset after the restart call so that a later key press can start a new retry.
        _retryStarted = false;
        _restartCoroutine = null;
    }
}
