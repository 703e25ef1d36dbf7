/*
 * Base for assets that supply the unit label shown beside a score.
 */
using UnityEngine;

public abstract class ScoreUnits : ScriptableObject
{
    public abstract string GetUnit();
}
