/*
 * Stores an integer priority that other components can read.
 */
using UnityEngine;

public class SelectionPriority : MonoBehaviour
{
    public int Priority;
}
