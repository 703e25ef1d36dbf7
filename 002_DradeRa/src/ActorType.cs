using System;

/// <summary>
/// Actor type. They're bit-shifted for easier code mask. They only use 1 for now, since
/// the number doubles each next type.
/// </summary>
[Flags]
public enum ActorType
{
    None = 0,
    Minion = 1,
    Champion = 2,
    Tower = 4,
    Dummy = 8,
    Monster = 16,
    /// <summary>
    /// Any is 31, the OR of all five types from Minion to Monster.
    /// </summary>
    Any = 31
}
