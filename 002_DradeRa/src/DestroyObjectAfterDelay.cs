/*
 * Destroys its GameObject _timeToDestroy seconds after Start.
 */
using UnityEngine;

public class DestroyObjectAfterDelay : MonoBehaviour
{
    [SerializeField] private float _timeToDestroy = 1f;

    void Start()
    {
        Destroy(gameObject, _timeToDestroy);
    }
}
