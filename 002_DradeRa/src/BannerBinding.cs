/*
 * A serializable pair that links a BannerSource kind to its banner GameObject for Unity
 * inspectors.
 */
using System;
using UnityEngine;

[Serializable]
public struct BannerBinding
{
    public BannerSource source;
    public GameObject banner;
}
