/*
 * Grows the object's scale exponentially, by 30% of its current scale per second. It returns to
 * the scale it had at Awake whenever it is enabled.
 */
using UnityEngine;

/// <summary>
/// Enlarging a moving AoE
/// </summary>
public class TrailGrowth : MonoBehaviour
{
    private float _growth = 0.3f;

    private Vector3 _initialScale;

    void Awake()
    {
        _initialScale = transform.localScale;
    }

    void OnEnable()
    {
        transform.localScale = _initialScale;
    }

    void Update()
    {
        if (isActiveAndEnabled)
        {
            transform.localScale += transform.localScale * _growth * Time.deltaTime;
        }
    }
}
