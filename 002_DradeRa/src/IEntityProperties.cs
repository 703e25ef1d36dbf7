/*
 * Applies its properties to a GameObject that the caller passes in.
 */
using UnityEngine;

public interface IEntityProperties
{
    void SetEntityProperties(GameObject entity);
}
