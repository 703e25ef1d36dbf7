/*
 * Marker that, while shown, draws its icon as a red-tinted editor gizmo at its position, finding
 * the icon by its asset name.
 */
using UnityEngine;

public class RelevantPosition : MonoBehaviour
{
    private bool _draw;
    public  Texture2D   icon;
    public  RelevantPositionData data;

    public void ShowGizmo()
    {
        _draw = true;
    }
    
    public void HideGizmo()
    {
        _draw = false;
    }
    
    private void OnDrawGizmos()
    {
        if (_draw)
            Gizmos.DrawIcon(transform.position, icon.name, false, Color.red);
    }
}
