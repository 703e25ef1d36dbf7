using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of a reference object so effects that spawn often reuse them instead of
/// instantiating each time. Copies are grouped by the reference they were made from.
/// </summary>
public static class PoolManager
{
    private static readonly Dictionary<GameObject, Queue<GameObject>> _pools = new Dictionary<GameObject, Queue<GameObject>>();

    /// <summary>
    /// Creates the given number of inactive copies ahead of their first use.
    /// </summary>
    public static void PreLoad(GameObject reference, int amount = 1)
    {
        Queue<GameObject> pool = GetPool(reference);
        for (int i = 0; i < amount; i++)
        {
            GameObject copy = Object.Instantiate(reference);
            copy.SetActive(false);
            pool.Enqueue(copy);
        }
    }

    /// <summary>
    /// Hands out an active copy: a pooled one when there is one left, otherwise a new one.
    /// Copies destroyed while pooled, for example with their parent, are dropped.
    /// </summary>
    public static GameObject GetObject(GameObject reference)
    {
        Queue<GameObject> pool = GetPool(reference);
        GameObject copy = null;
        while (copy == null && pool.Count > 0)
        {
            copy = pool.Dequeue();
        }

        if (copy == null)
        {
            copy = Object.Instantiate(reference);
        }

        copy.SetActive(true);
        return copy;
    }

    /// <summary>
    /// Deactivates the copy and keeps it for the next GetObject of the same reference.
    /// </summary>
    public static void RecycleObject(GameObject reference, GameObject objectToRecycle)
    {
        if (objectToRecycle == null)
        {
            return;
        }

        objectToRecycle.SetActive(false);
        GetPool(reference).Enqueue(objectToRecycle);
    }

    private static Queue<GameObject> GetPool(GameObject reference)
    {
        if (!_pools.TryGetValue(reference, out Queue<GameObject> pool))
        {
            pool = new Queue<GameObject>();
            _pools.Add(reference, pool);
        }
        return pool;
    }
}
