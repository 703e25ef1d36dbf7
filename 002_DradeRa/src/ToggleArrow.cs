/*
 * Sets the world rotation to zero when on, and to 90 degrees about Z when off.
 */
using UnityEngine;

public class ToggleArrow : MonoBehaviour
{
    public void IsOn(bool value)
    {
        transform.eulerAngles = value ? new Vector3(0f, 0f, 0f) : new Vector3(0f, 0f, 90f);
    }
}
