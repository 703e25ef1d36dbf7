/*
 * A list row for one guided result that shows its local date and its total, warmup, analytic and
 * ssp scores, and keeps the result object. ShowResults hands that stored object to the callback
 * given in Initialize, so Initialize must run first.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using System;

public class ItemGuidedResult : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI dateText;
    [SerializeField] TextMeshProUGUI totalText;
    [SerializeField] TextMeshProUGUI warmupText;
    [SerializeField] TextMeshProUGUI analyticText;
    [SerializeField] TextMeshProUGUI sspText;

    private object result;
    private UnityAction<object> showEvent;
    public void Initialize(DateTimeOffset timestamp, int total, int warmup, int analytic, int ssp, object result, UnityAction<object> showEvent)
    {
        // "g" is the general short date and time pattern of the current culture.
        dateText.text = timestamp.ToLocalTime().ToString("g");
        totalText.text = total.ToString();
        warmupText.text = warmup.ToString();
        analyticText.text = analytic.ToString();
        sspText.text = ssp.ToString();
        this.result = result;
        this.showEvent = showEvent;
    }

    public void ShowResults()
    {
        showEvent.Invoke(result);
    }
}
