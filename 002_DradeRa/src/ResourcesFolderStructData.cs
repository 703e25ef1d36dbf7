/*
 * Serializable struct pairing a names string with a paths string, both saved by Unity.
 */
using System;
using UnityEngine;

[Serializable]
public struct ResourcesFolderStructData

{
    [SerializeField]
    public string names;

    [SerializeField]
    public string paths;
}
