// Stand-in for the mesh-outline plug-in component (global namespace): it keeps the outline settings that the game sets;
// drawing is the renderer's part and is not done here.
using UnityEngine;

public class Outline : MonoBehaviour
{
    public enum Mode { OutlineAll, OutlineVisible, OutlineHidden, OutlineAndSilhouette, SilhouetteOnly }

    public Mode OutlineMode { get; set; }
    public Color OutlineColor { get; set; } = Color.white;
    public float OutlineWidth { get; set; } = 2f;

    public void UpdateMaterialProperties() { }
}
