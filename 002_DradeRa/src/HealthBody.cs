/*
 * Raises the static OnHealthBodyOpened event each time this object is enabled.
 */
using UnityEngine;

public class HealthBody : MonoBehaviour
{
    public static event BodyStateChangedEventClass.BodyStateChanged OnHealthBodyOpened;

    private void OnEnable()
    {
        OnHealthBodyOpened?.Invoke();
    }

    void Start()
    {
    
    }

}
