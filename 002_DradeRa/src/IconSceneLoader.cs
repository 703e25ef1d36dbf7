/*
 * A loader with no prompt: once the new scene is ready it raises the change-scene event right
 * away. On transition out it fades the parent CanvasGroup over about one second of unscaled time
 * and then raises the transition-end event. Initialize and LoadingProgress do nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IconSceneLoader : MonoBehaviour, ISceneLoader
{
    public RectTransform imageTransform;

    public event Delegates.VoidVoidDelegate OnChangeSceneEvent;
    public event Delegates.VoidVoidDelegate OnTransitionEnd;

    public void Initialize()
    {
    }

    public void SetNewSceneReadyToLoad()
    {
        NextScene();
    }

    public void TransitionOut()
    {
        StartCoroutine(FadeOff());
    }

    private void NextScene()
    {
        OnChangeSceneEvent?.Invoke();
    }

    private IEnumerator FadeOff()
    {
        var progress = 0f;
        var cg = transform.parent.GetComponent<CanvasGroup>();

        do
        {
            cg.alpha = 1.0f - (EasingUtil.CubicEasing(progress * 2f));

            yield return null;
            progress += Time.unscaledDeltaTime;
        } while (progress < 1f);

        OnTransitionEnd?.Invoke();
    }
    public void LoadingProgress(float value)
    {

    }
}
