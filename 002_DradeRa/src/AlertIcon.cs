/*
 * Lets other code show or hide the alert icon's whole GameObject.
 */
using UnityEngine;

public class AlertIcon : MonoBehaviour
{
    public void SetActiveState(bool activeState)
    { 
        gameObject.SetActive(activeState);
    }
}
