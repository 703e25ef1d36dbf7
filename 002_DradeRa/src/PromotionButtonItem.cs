using TMPro;
using UnityEngine;

// button that opens the web page of a promotion
public class PromotionButtonItem : MonoBehaviour
{
    // label of the button
    [SerializeField] private TextMeshProUGUI _label;

    // page opened on click
    private string _url;

    // data source of the button
    private PromotionButtonData _data;

    /// <summary>
    /// The handler is unsubscribed in OnDisable, so inactive buttons do not refresh and a disabled
    /// item is not kept referenced.
    /// </summary>
    private void OnEnable()
    {
        // update the label when the language is changed
        LocalizationManager.instance.OnChangeLanguage += RefreshLabel;
    }

    private void OnDisable()
    {
        LocalizationManager.instance.OnChangeLanguage -= RefreshLabel;
    }

    // fill in the button from its data
    public void Setup(PromotionButtonData data)
    {
        _data = data;
        _url = data.GetURL();
        RefreshLabel();
    }

    // set the text of the label
    private void RefreshLabel()
    {
        // A language change can arrive before Setup, when there is still no data to show.
        if (_label != null && _data != null)
        {
            _label.text = _data.GetLabel();
        }
    }

    // open the page of the promotion
    public void OnClick()
    {
        // An empty or missing link only logs a warning, and no page is opened.
        if (!string.IsNullOrEmpty(_url))
        {
            Application.OpenURL(_url);
            return;
        }

        Debug.LogWarning(">>> PromotionButtonItem: No URL assigned.");
    }
}
