/*
 * Leaves fading after-images of a character. While playing, it snapshots the skinned meshes under
 * this object into a pooled static copy at intervals, fades that copy's alpha in and then out, and
 * returns it to the pool. Awake collects the renderers, and Start builds an inactive template with
 * one mesh child per renderer and preloads five copies. Play then runs the spawning loop until
 * Stop. SetMaterial has to run before Start, because the template's renderers take _material when
 * they are built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class GhostTrail : MonoBehaviour
{
    private bool _playEffect;

    private GameObject _trailReference;
    private Material _material;
    
    private SkinnedMeshRenderer[] _skinnedMeshRenderers;

    /// <summary>
    /// The interval is 0.10 s plus a random extra of up to 1/15 s, about 0.10 to 0.167 s between
    /// ghosts.
    /// </summary>
    private const float MESH_REFRESH_RATE = 0.10f;
    private const float MESH_REFRESH_MAX_RANDOM_EXTRA_RATE = (1f / 15f);

    void Awake()
    {
        _skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
    }

    private void Start()
    {
        CreateTrailObjectReference();
        PoolManager.PreLoad(_trailReference, 5);
    }

    /// <summary>
    /// Each call starts its own loop, and each loop ends after its current wait once Stop clears
    /// the flag; ghosts already shown still finish fading.
    /// </summary>
    public void Play()
    {
        _playEffect = true;
        StartCoroutine(ActiveTrail());
    }

    public void Stop()
    {
        _playEffect = false;
    }

    private void CreateTrailObjectReference()
    {
        _trailReference = new GameObject
        {
            name = "GhostTrail"
        };

        _trailReference.SetActive(false);
        _trailReference.AddComponent<TrailMovement>();

        // Children are made in renderer order, and DisplayGhostVFX relies on child i matching
        // renderer i.
        for (int i = 0; i < _skinnedMeshRenderers.Length; i++)
        {
            var gObj = new GameObject();
            gObj.transform.SetParent(_trailReference.transform);

            var rend = gObj.AddComponent<MeshRenderer>();
            var mf = gObj.AddComponent<MeshFilter>();
            // The new template root sits at the origin unrotated, so each child's pose here equals
            // its pose relative to this object. Moving the root onto the character later puts each
            // part back in place.
            gObj.transform.rotation = Quaternion.Euler(_skinnedMeshRenderers[i].transform.rotation.eulerAngles -
                                                       transform.rotation.eulerAngles);
            gObj.transform.position =
                transform.InverseTransformPoint(_skinnedMeshRenderers[i].transform.position);
            _skinnedMeshRenderers[i].BakeMesh(mf.mesh);
            rend.material = _material;
            rend.receiveShadows = false;
            rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }

    private IEnumerator ActiveTrail()
    {
        while (_playEffect == true)
        {
            DisplayGhostVFX();
            yield return new WaitForSeconds(MESH_REFRESH_RATE + Random.Range(0, MESH_REFRESH_MAX_RANDOM_EXTRA_RATE));
        }
    }

    private void DisplayGhostVFX()
    {
        GameObject trailToDisplay = PoolManager.GetObject(_trailReference);
        trailToDisplay.transform.SetParent(this.transform);
        
        List<Material> materials = new List<Material>();
        
        for (int i = 0; i < _skinnedMeshRenderers.Length; i++)
        {
            var trailChild = trailToDisplay.transform.GetChild(i);
            var rend = trailChild.GetComponent<MeshRenderer>();
            // Reading material gives each ghost renderer its own instance, so fading one ghost
            // leaves the others alone.
            materials.Add(rend.material);
            
            UpdateTrailMesh(trailToDisplay, _skinnedMeshRenderers[i], trailChild.GetComponent<MeshFilter>(), rend);
        }
        
        StartCoroutine(MaterialAlphaFadeIn(trailToDisplay, materials, goal: 0.05f,
            duration: Random.Range(1f / 12f, 2f / 15f)));
    }

    private void UpdateTrailMesh(GameObject trail, SkinnedMeshRenderer skinnedMeshRenderer, MeshFilter meshFilter, MeshRenderer meshRenderer)
    {
        // Bakes the current pose into the child's mesh, then snaps the root to this object's pose
        // before the movement refresh.
        skinnedMeshRenderer.BakeMesh(meshFilter.mesh);
        trail.transform.SetPositionAndRotation(transform.position, transform.rotation);
        trail.GetComponent<TrailMovement>().RefreshMovementDirection();

    }
    
    /// <summary>
    /// Alpha climbs from 0 to goal, and Lerp clamps its factor, so the last frame lands exactly on
    /// goal. With duration 0.1 and 0.05 s elapsed, alpha is 0.025.
    /// </summary>
    private IEnumerator MaterialAlphaFadeIn(GameObject objectToRecycle, List<Material> materials, float goal, float duration)
    {
        float elapsedTime = 0;
        float startingValue = 0;
        float curPlayerDisplacment = startingValue;
        foreach (var mat in materials)
            mat.SetFloat("_Alpha", curPlayerDisplacment);

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            curPlayerDisplacment = Mathf.Lerp(startingValue, goal, elapsedTime / duration);
            //--- Set value to display ---
            foreach (var mat in materials)
                mat.SetFloat("_Alpha", curPlayerDisplacment);

            yield return null;
        }
        
        // The fade-out runs for 0.25 to about 0.37 s, from goal down to 0, and then recycles the
        // ghost.
        StartCoroutine(MaterialAlphaFadeOut(objectToRecycle, materials, goal, 0f, duration: Random.Range(0.25f, 11f / 30f)));
    }
    
    private IEnumerator MaterialAlphaFadeOut(GameObject objectToRecycle, List<Material> materials, float startingPoint, float goal, float duration)
    {
        float elapsedTime = 0;
        float startingValue = startingPoint;
        float curPlayerDisplacment = startingValue;
        foreach (var mat in materials)
            mat.SetFloat("_Alpha", startingValue);

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            curPlayerDisplacment = Mathf.Lerp(startingValue, goal, elapsedTime / duration);
            //--- Set value to display ---
            foreach (var mat in materials)
                mat.SetFloat("_Alpha", curPlayerDisplacment);
            
            yield return null;
        }
        
        RecycleObject(objectToRecycle);
    }

    private void RecycleObject(GameObject objectToRecycle)
    {
        // Returned under the same template key it was taken with.
        PoolManager.RecycleObject(_trailReference, objectToRecycle);
    }

    public void SetMaterial(Material materialTrailVFX)
    {
        _material = materialTrailVFX;
    }
}
