/*
 * Tints an optional image and text by subscription status: the standard colour when subscribed and
 * the freemium colour otherwise. The check runs at Start and on each status change while the
 * object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FreemiumItemColored : MonoBehaviour
{
    [Header("Element")]
    [SerializeField] private Image _image;
    [SerializeField] private TMP_Text _text;
    [Header("Colors")]
    [SerializeField] private Color _standardColor;
    [SerializeField] private Color _freemiumColor;

    void Start()
    {
        SetUpColor(SubscriptionHandler.HasValidSubscription());
    }

    private void OnEnable()
    {
        SubscriptionHandler.OnSubscriptionStatusChanged += SetUpColor;
    }

    private void OnDisable()
    {
        SubscriptionHandler.OnSubscriptionStatusChanged -= SetUpColor;
    }

    private void SetUpColor(bool isSubscriptionValid)
    {
        Color color = isSubscriptionValid ? _standardColor : _freemiumColor;

        // Either target may be left unassigned; Unity's null test then skips it.
        if (_image)
        {
            _image.color = color;
        }

        if (_text)
        {
            _text.color = color;
        }
    }
}
