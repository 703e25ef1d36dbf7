/*
 * Base for assets that turn an integer score into display text.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class ScoreRepresentation : ScriptableObject
{
    public abstract string RepresentScore(int score);
}
