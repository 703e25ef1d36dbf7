/*
 * Each LateUpdate, decides whether its actor should be seen by the player champion and moves it
 * between a visible and a hidden layer. It toggles health-bar canvases and the selection collider
 * along with the layer. Actors tagged Allies are always shown; others are shown only inside the
 * champion's vision range and while not hidden in a bush. SetOwner must be called first, since it
 * supplies the owner, caches renderers and subscribes to renderer changes; the bush setters only
 * flip a flag that is read on the next frame.
 */
using UnityEngine;
using UnityEngine.AI;

public class VisibilityHandler : MonoBehaviour {
    public const int DEFAULT_LAYER = 0;
    private const int INVISIBLE_LAYER = 8;

    private Actor _owner;
    private bool _isHiddenInBush = false;
    private Renderer[] _renderers;
    private Collider _selectionCollider;
    /// <summary>
    /// When true, health-bar canvases stay hidden even while the actor is visible.
    /// </summary>
    public bool ForcedInvisibilityHealthBar {
        get => _forcedInvisibilityHealthBar; 
        set => _forcedInvisibilityHealthBar = value;
    }
    private bool _forcedInvisibilityHealthBar;

    public void SetOwner(Actor actor) {
        _owner = actor;
        CacheAllRenderers();
        // Renderers are recached whenever the owner reports a renderer change, so newly added
        // children also switch layers.
        _owner.OnActorUpdatedRenderers += CacheAllRenderers;
        // The selection collider is looked up on a direct child named Selection; without one, the
        // collider toggles are skipped.
        var transformSelection = _owner.transform.Find("Selection");
        if (transformSelection) {
            _selectionCollider = transformSelection.GetComponent<Collider>();
        }
    }

    private void CacheAllRenderers() {
        _renderers = _owner.gameObject.GetComponentsInChildren<Renderer>();
    }

    private void LateUpdate() {
        UpdateVisibility();
    }

    private void UpdateVisibility()
    {
        ChampionController champion = MobaTrainingParent.GetChampionPlayer();
        // Nothing happens before an owner is set, when there is no player champion, or for the
        // champion itself.
        if (!_owner || !champion || champion == _owner)
            return;
        
        if(_owner.CompareTag("Allies"))
            SetActorVisible();
        else
        {
            // Actors that are already visible only refresh their canvases here; layer changes
            // happen only on a switch between visible and hidden.
            if (IsInPlayerVisionRange() && !_isHiddenInBush)
            {
                if(IsActorVisible()) {
                    if (_owner.GetState() != ActorStates.Dead) {
                        if (_forcedInvisibilityHealthBar) {
                            _owner.HideAllCanvasElements();
                        } else {
                            _owner.ShowAllCanvasElements();
                        }
                    }
                }
                else SetActorVisible();
            }
            else
            {
                if (IsActorVisible())
                    SetActorInvisible();
            }
        }
    }

    private bool IsInPlayerVisionRange() {
        ChampionController champion = MobaTrainingParent.GetChampionPlayer();
        float maxDist = champion.GetVisionRange();
        float maxSqrDist = maxDist * maxDist;
        return (_owner.transform.position - champion.transform.position).sqrMagnitude < maxSqrDist;
    }

    /// <summary>
    /// Visibility is read from the owner's layer, which SetRenderersToLayer keeps in step with its
    /// renderers.
    /// </summary>
    private bool IsActorVisible() => _owner.gameObject.layer == DEFAULT_LAYER;

    private void SetActorVisible()
    {
        if (_owner.GetState() != ActorStates.Dead) {
            if (_forcedInvisibilityHealthBar) {
                _owner.HideAllCanvasElements();
            } else {
                _owner.ShowAllCanvasElements();
            }
        }

        SetRenderersToLayer(DEFAULT_LAYER);
        
        if(_selectionCollider)
            _selectionCollider.enabled = true;
    }

    private void SetActorInvisible()
    {
        _owner.HideAllCanvasElements();
        SetRenderersToLayer(INVISIBLE_LAYER);
        
        if(_selectionCollider)
            _selectionCollider.enabled = false;
    }

    private void SetRenderersToLayer(int layer) {
        _owner.gameObject.layer = layer;
        foreach (var r in _renderers) 
            r.gameObject.layer = layer;
    }
    
    public void SetOnBushHidden() => _isHiddenInBush = true;

    public void SetOnBushVisible() => _isHiddenInBush = false;

    /// <summary>
    /// Has the same effect as SetOnBushVisible.
    /// </summary>
    public void SetOutOfBush() => _isHiddenInBush = false;
   
}
