/*
 * Base for add-ons that SliderBase notifies with itself after each Value change.
 */
using UnityEngine;

public abstract class SliderModule : MonoBehaviour
{
    public abstract void SetValue(SliderBase module);
}
