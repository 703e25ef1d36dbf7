/*
 * Swaps the shared background to the login sprite while this panel is enabled, and back to the
 * standard sprite when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogInPanel : MonoBehaviour
{
    public Image background;

    [Space(10)]
    public Sprite logInBackgroundSprite;
    public Sprite standardBackgroundSprite;

    private void OnEnable()
    {
        background.sprite = logInBackgroundSprite;
    }

    private void OnDisable()
    {
        background.sprite = standardBackgroundSprite;
    }
}
