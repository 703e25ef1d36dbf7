/*
 * Shows a 0–1 value as a horizontally stretched Image whose colour blends from a start colour to
 * an end colour; SetValue moves the bar there gradually through a coroutine, and Start sizes it
 * from the parent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FillBar : MonoBehaviour
{
    [SerializeField] private Image _fill;
    [SerializeField] private Color _startColor;
    [SerializeField] private Color _endColor;
    [Range(0, 1)]
    [Space(10)]
    [SerializeField] private float _value;
    private RectTransform _fillRect;
    private float maxWidth;
    private float minWidth;
    private Coroutine _coroutine;
    public float speed = 1;

    void Awake()
    {
        _fillRect = _fill.rectTransform;
    }

    void Start()
    {
        // Uses the parent's width as the full-bar width and its height as both the bar's height
        // and its smallest width, so at value 0 the fill is a square.
        var parentSizeDelta = _fillRect.parent.GetComponent<RectTransform>().sizeDelta;
        maxWidth = parentSizeDelta.x;
        minWidth = parentSizeDelta.y;
        SetWidth(_value);
    }

    void OnDisable()
    {
        // Disabling the object stops its coroutines, so the bar is placed at its target value.
        if (_coroutine != null)
        {
            _coroutine = null;
            SetWidth(_value);
        }
    }

    public float GetValue()
    {
        return _value;
    }

    public void SetValue(float value)
    {
        if (_value != value)
        {
            var currentValue = _value;
            _value = value;
            // Only one coroutine runs; a later call while it runs just changes _value, which the
            // loop reads each frame, so it turns toward the new target.
            if (_coroutine == null)
            {
                _coroutine = StartCoroutine(SetValueCoroutine(currentValue));
            }
        }
    }

    private IEnumerator SetValueCoroutine(float currentValue)
    {
        while (currentValue != _value)
        {
            if (currentValue < _value)
            {
                currentValue += Time.deltaTime * speed;
                if (currentValue > _value)
                {
                    currentValue = _value;
                }
            }
            else
            {
                currentValue -= Time.deltaTime * speed;
                if (currentValue < _value)
                {
                    currentValue = _value;
                }
            }

            SetWidth(currentValue);

            yield return null;
        }

        _coroutine = null;
    }

    private void SetWidth(float value)
    {
        _fillRect.sizeDelta = new Vector2((maxWidth - minWidth) * value + minWidth, minWidth);
        // Remaps value for colour: below 0.25 gives the start colour, above 0.75 the end colour,
        // and in between stretches linearly, e.g. 0.5 stays 0.5 and 0.4 becomes 0.3.
        if (value < 0.25f)
        {
            value = 0;
        }
        else if (value > 0.75f)
        {
            value = 1;
        }
        else
        {
            value = (value - 0.25f) * 2;
        }
        _fill.color = Color.Lerp(_startColor, _endColor, value);
    }
}
