using UnityEngine;
using UnityEngine.UI;

public class CutoutUIMaskImage : Image
{ 
    // override material for rendering when stenciling a mask
    public override Material materialForRendering
    {
        get
        {
            // Each read creates a new Material, and the base material is left unchanged.
            Material material = new Material(base.materialForRendering);

            // Override stencil comparison function when stenciling mask objects
            const int notEqualComparison = 6;
            material.SetInt("_StencilComp", notEqualComparison);
            
            return material;
        }
    }
}
