/*
 * A foldout header that shows or hides a given body object and keeps an arrow in step with it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationSectionRow : MonoBehaviour
{
    [SerializeField] private Toggle _foldout;
    [SerializeField] private LocalizedTMP _label;
    [SerializeField] private ToggleArrow _arrow;

    private GameObject _body;

    public void Initialize(string titleKey, GameObject body, bool expanded)
    {
        _body = body;

        if (_label != null)
        {
            _label.SetKey(titleKey);
        }

        if (_foldout == null)
        {
            return;
        }

        _foldout.onValueChanged = new Toggle.ToggleEvent();
        _foldout.SetIsOnWithoutNotify(expanded);
        _foldout.onValueChanged.AddListener(SetExpanded);
        // SetIsOnWithoutNotify fires no listener, so the initial state is applied by hand; with no
        // foldout, the body's visibility is left as it is.
        SetExpanded(expanded);
    }

    private void SetExpanded(bool expanded)
    {
        if (_body != null)
        {
            _body.SetActive(expanded);
        }

        if (_arrow != null)
        {
            _arrow.IsOn(expanded);
        }
    }
}
