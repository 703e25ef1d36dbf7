/*
 * Serializable switch, either on when premium or on when free; OnWhenPremium is the default.
 */
using System;
using UnityEngine;

[Serializable]
public enum FreemiumBehaviour
{
    OnWhenPremium,
    OnWhenFree,
}
