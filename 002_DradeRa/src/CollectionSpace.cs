using UnityEngine;

/// <summary>
/// The key-rain catch zone (the "CollectionSpace" object): a sphere counts as a hit only while it
/// is inside this trigger.
/// </summary>
[RequireComponent(typeof(Collider))]
public class CollectionSpace : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent(out SphereQuad sphere)) sphere.SetInCollectionSpace(true);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.TryGetComponent(out SphereQuad sphere)) sphere.SetInCollectionSpace(false);
    }
}
