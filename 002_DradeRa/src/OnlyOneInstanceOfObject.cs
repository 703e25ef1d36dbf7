/*
 * Keeps only the newest enabled instance: enabling one first invokes the shared event, which
 * destroys each earlier subscriber, and then subscribes itself.
 */
using UnityEngine;

public class OnlyOneInstanceOfObject : MonoBehaviour
{
    public static Delegates.VoidVoidDelegate OnCreated;

    private void OnEnable()
    {
        OnCreated?.Invoke();
        OnCreated += WhenAnotherIsCreated;
    }

    private void OnDestroy()
    {
        OnCreated -= WhenAnotherIsCreated;
    }

    private void WhenAnotherIsCreated()
    {
        Destroy(gameObject);
    }
}
