/*
 * Shared channel settings: whether movement is allowed while channelling, and the longest channel
 * time.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ChannelData", menuName = "ScriptableObjects/Channel/Generic Channel")]
public class ChannelData : ScriptableObject
{
    public bool canMoveWhileChanneling = false;
    public float maxChannelTime;
}
