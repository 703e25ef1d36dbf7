/*
 * A custom slider base: assigning Value clamps it to the range, pushes it to every SliderModule on
 * the same GameObject, then lets the subclass draw it.
 */
using UnityEngine;

public abstract class SliderBase : MonoBehaviour
{
    public float minValue = 0;
    public float maxValue = 1;

    [SerializeField] protected float _value;
    public virtual float Value
    {
        get => _value;
        set
        {
            // An inverted range is repaired by swapping the bounds before clamping.
            if (minValue > maxValue)
            {
                var newMax = minValue;
                var newMin = maxValue;
                minValue = newMin;
                maxValue = newMax;
                Debug.LogWarning(">>> " + name + ": minValue > maxValue. Swaped values.");
            }
            _value = Mathf.Clamp(value, minValue, maxValue);

            // Modules run before the subclass's own SetValue.
            foreach (var module in _modules)
            {
                module.SetValue(this);
            }
                   
            SetValue();
        }
    }

    private SliderModule[] _modules = new SliderModule[0];

    /// <summary>
    /// Subclasses draw _value here; it is already clamped.
    /// </summary>
    protected abstract void SetValue();

    private void OnEnable()
    {
        SetModules();
    }

    /// <summary>
    /// Collects the modules again and reassigns the stored value so that new modules show it at
    /// once.
    /// </summary>
    public void SetModules() 
    {
        _modules = GetComponents<SliderModule>();
        Value = _value;
    }
}
