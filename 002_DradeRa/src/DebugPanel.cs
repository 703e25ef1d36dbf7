/*
 * Tags a UI object as a debug panel with an inspector-set name.
 */
using UnityEngine;

public class DebugPanel : MonoBehaviour
{
    [SerializeField] private string _panelName = null;

    public string PanelName => _panelName;
}
