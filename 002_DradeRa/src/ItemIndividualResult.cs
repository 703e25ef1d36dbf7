/*
 * A list row for one result that shows its local date and total. ShowResults passes the result
 * stored by Initialize to the callback given there, so Initialize must run first.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using System;

public class ItemIndividualResult : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI dateText;
    [SerializeField] TextMeshProUGUI totalText;

    private object result;
    private UnityAction<object> showEvent;
    public void Initialize(DateTimeOffset timestamp, int total, object result, UnityAction<object> showEvent)
    {
        dateText.text = timestamp.ToLocalTime().ToString("g");
        totalText.text = total.ToString();
        this.result = result;
        this.showEvent = showEvent;
    }

    public void ShowResults()
    {
        showEvent.Invoke(result);
    }
}
