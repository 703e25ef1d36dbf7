/*
 * Keeps a vision mask centered on the player champion by writing shader properties to this
 * renderer's shared material and to the materials in maskMaterials. Start waits for the champion,
 * then sets size from its vision range, along with hardness, color and center. LateUpdate moves
 * the center as the champion moves, and OnDestroy writes fixed values back. It runs in edit mode
 * too and edits shared materials, so the changes reach every renderer that uses them.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TerrainMaskController : MonoBehaviour
{
    public Material[] maskMaterials;
    private Material terrainMaskMaterial;

    public Color maskColor = new Color(0.33f, 0.33f, 0.33f);

    public const float HARDNESS = 2.0f;

    void Awake()
    {
        terrainMaskMaterial = GetComponent<Renderer>().sharedMaterial;
    }

    System.Collections.IEnumerator Start()
    {
        // Polls once per frame until the champion exists.
        while (MobaTrainingParent.GetChampionPlayer() == null)
        {
            yield return null;
        }
        ChampionController championPlayer = MobaTrainingParent.GetChampionPlayer();
        var visionRange = championPlayer.GetVisionRange();
        terrainMaskMaterial.SetFloat("size_v1", visionRange);
        terrainMaskMaterial.SetFloat("hardness_v1", HARDNESS);
        terrainMaskMaterial.SetVector("maskCenter_v3", championPlayer.transform.position);
        foreach (Material mat in maskMaterials)
        {
            mat.SetFloat("size_v1", visionRange);
            mat.SetColor("mask_color", maskColor);
            mat.SetFloat("hardness_v1", HARDNESS);
            terrainMaskMaterial.SetVector("maskCenter_v3", championPlayer.transform.position);
        }
    }

    /// Restore shader properties to original value
    void OnDestroy()
    {
        terrainMaskMaterial.SetFloat("size_v1", 20f);
        terrainMaskMaterial.SetFloat("hardness_v1", HARDNESS);
        for (int i = 0, cacheIdx = maskMaterials.Length; i < cacheIdx; i++)
        {
            maskMaterials[i].SetFloat("size_v1", 20f);
            maskMaterials[i].SetColor("mask_color", new Color(0.33f, 0.33f, 0.33f));
            maskMaterials[i].SetFloat("hardness_v1", HARDNESS);
            maskMaterials[i].SetVector("maskCenter_v3", new Vector3(0f, 0f, 0f));
        }
    }

    void LateUpdate()
    {
        ChampionController championPlayer = MobaTrainingParent.GetChampionPlayer();
        // Unity's null check on the component; nothing moves until a champion exists.
        if (!championPlayer) return;
        Vector3 newPosition = championPlayer.transform.position;

        // Compares with the center stored on maskMaterials[0], so the array must be non-empty, and
        // writes happen only when the champion has moved.
        if (newPosition != (Vector3)maskMaterials[0].GetVector("maskCenter_v3"))
        {
            terrainMaskMaterial.SetVector("maskCenter_v3", newPosition);
            for (int i = 0, cacheIdx = maskMaterials.Length; i < cacheIdx; i++)
            {
                maskMaterials[i].SetVector("maskCenter_v3", newPosition);
            }
        }
    }

    public void DeactivateMask()
    {
        // Only the maskMaterials turn white; the color of terrainMaskMaterial is left as it is.
        maskColor = Color.white;

        foreach (Material mat in maskMaterials)
        {
            mat.SetColor("mask_color", maskColor);
        }
    }
}
