using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Leaves a fading copy of the owner's skinned meshes every 0.183 s while playing.
/// </summary>
public class FioraWTrail : MonoBehaviour
{
    #region Fields

    private bool _playEffect;
    private GameObject _trailReference;
    private Material _material;
    private SkinnedMeshRenderer[] _skinnedMeshRenderers;

    /// <summary>
    /// One 60 fps frame before the first ghost is shown.
    /// </summary>
    private const float MESH_INITIAL_DISPLAY_DELAY = 1f / 60f;
    private const float MESH_REFRESH_RATE = 0.18333334f;

    private Color _initialColor;
    private Color _finalColor;

    #endregion

    #region Private Methods

    private void Awake()
    {
        _skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
    }

    private void Start()
    {
        CreateTrailObjectReference();

        // Pre-load object to avoid lag from Instantiate() function on the first call
        PoolManager.PreLoad(_trailReference);
    }

    /// <summary>
    /// Builds a disabled template with one child per skinned mesh, in the same order, which
    /// DisplayGhostVFX depends on when using GetChild(i).
    /// </summary>
    private void CreateTrailObjectReference()
    {
        _trailReference = new GameObject()
        {
            name = "GhostTrail"
        };

        _trailReference.SetActive(false);
        _trailReference.AddComponent<TrailGrowth>();

        for (int i = 0; i < _skinnedMeshRenderers.Length; i++)
        {
            // Create new empty object to save all SkinnedMesher data
            GameObject trailEffect = new();

            MeshRenderer meshRenderer = trailEffect.AddComponent<MeshRenderer>();
            MeshFilter meshFilter = trailEffect.AddComponent<MeshFilter>();

            trailEffect.transform.SetParent(_trailReference.transform);
            trailEffect.transform.rotation = Quaternion.Euler(_skinnedMeshRenderers[i].transform.rotation.eulerAngles - transform.rotation.eulerAngles);
            trailEffect.transform.position = transform.InverseTransformPoint(_skinnedMeshRenderers[i].transform.position);
            _skinnedMeshRenderers[i].BakeMesh(meshFilter.mesh);

            // Assign material
            meshRenderer.material = _material;
            meshRenderer.receiveShadows = false;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }

    private IEnumerator ActiveTrail()
    {
        yield return new WaitForSeconds(MESH_INITIAL_DISPLAY_DELAY);

        while(_playEffect) 
        {
            DisplayGhostVFX();

            // Wait before taking the next calculation
            yield return new WaitForSeconds(MESH_REFRESH_RATE);
        }
    }

    private void DisplayGhostVFX()
    {
        // Pooled copies of the template keep its child order, so child i matches skinned renderer
        // i.
        GameObject gTemp = PoolManager.GetObject(_trailReference);
        List<Material> materialList = new();

        // Generate a different fade-in duration in the range 0.083333336 (min) to 0.13333334 (max)
        // making it noticeable without losing the sensation of trail
        float fadeOutSpeed = Random.Range(1f / 12f, 2f / 15f);

        for (int i = 0; i < _skinnedMeshRenderers.Length; i++)
        {
            // Get inside Trail Reference to update its data
            Transform trailReferenceChilren = gTemp.transform.GetChild(i);
            MeshRenderer meshRenderer = trailReferenceChilren.GetComponent<MeshRenderer>();

            // Save all materials to change their alpha in the coroutine
            materialList.Add(meshRenderer.material);

            // Set Mesh data according to skin mesh renderer
            UpdateTrailMesh(_skinnedMeshRenderers[i], trailReferenceChilren.GetComponent<MeshFilter>());
        }

        // Set up object to start at the object position
        gTemp.transform.SetPositionAndRotation(transform.position, transform.rotation);
        // Fades alpha from 0 up to 0.05, then the fade-out returns it to 0 and recycles the
        // object.
        StartCoroutine(MaterialAlphaFadeIn(gTemp, materialList, 0.05f, fadeOutSpeed));
    }

    private void UpdateTrailMesh(SkinnedMeshRenderer skinnedMeshRenderer, MeshFilter meshFilter)
    {
        skinnedMeshRenderer.BakeMesh(meshFilter.mesh);
    }

    private IEnumerator MaterialAlphaFadeIn(GameObject objectToRecycle, List<Material> materials, float goal, float duration)
    {
        float elapsedTime = 0;
        float startingValue = 0;
        float currentValue = startingValue;

        // Set alpha to it minimum before fading in
        foreach (Material material in materials)
        {
            material.SetFloat("_Alpha", currentValue);
        }

        while (elapsedTime < duration)
        {
            // The last step can overshoot duration; Mathf.Lerp clamps t to 1, so alpha ends
            // exactly at the goal.
            elapsedTime += Time.deltaTime;

            currentValue = Mathf.Lerp(startingValue, goal, elapsedTime / duration);
            foreach (Material material in materials)
            {
                material.SetFloat("_Alpha", currentValue);
            }

            yield return null;
        }

        // Start Fade out
        StartCoroutine(MaterialAlphaFadeOut(objectToRecycle, materials, goal, 0, Random.Range(0.25f, 11f / 30f)));
    }

    private IEnumerator MaterialAlphaFadeOut(GameObject objectToRecycle, List<Material> materials, float startingPoint, float goal, float duration)
    {
        float elapsedTime = 0;
        float startingValue = startingPoint;
        float currentValue = startingValue;

        // Set alpha to it maximum before "Fading out"
        foreach (Material material in materials)
        {
            material.SetFloat("_Alpha", startingValue);
        }

        // Fade out all material
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;

            // Update float alpha value for all meshes
            currentValue = Mathf.Lerp(startingValue, goal, elapsedTime / duration);
            foreach (Material material in materials)
            {
                material.SetFloat("_Alpha", currentValue);
            }

            yield return null;
        }

        RecycleObject(objectToRecycle);
    }

    private void RecycleObject(GameObject objectToRecycle)
    {
        PoolManager.RecycleObject(_trailReference, objectToRecycle);
    }
    #endregion

    /// <summary>
    /// Calling Play again before the loop ends starts a second loop running alongside the first,
    /// doubling the ghost rate.
    /// </summary>
    public void Play()
    {
        _playEffect = true;
        StartCoroutine(ActiveTrail());
    }
    /// <summary>
    /// The loop ends at its next check; ghosts already spawned still finish fading and are
    /// recycled.
    /// </summary>
    public void Stop()
    {
        _playEffect = false;
    }

    public void SetMaterial(Material materialTrailVFX)
    {
        _material = materialTrailVFX;
    }

    public void SetInitialAndFinalColor(Color initialColor, Color finalColor)
    {
        _initialColor = initialColor;
        _finalColor = finalColor;
    }
}
