using UnityEngine;

/// <summary>
/// Handles the outline effect for actors
/// </summary>
public class OutlineHandler {
    private Actor _previouslyOutlinedActor;
    private ChampionController _championController;

    public OutlineHandler(ChampionController championController) {
        _championController = championController;
    }

    /// <summary>
    /// Updates the outline based on the current hovered actor
    /// </summary>
    public void UpdateOutline() {
        // Without a champion, or with input off or a popup open, any outline is cleared.
        if (_championController != null && CanUpdateOutline()) {
            UpdateOutline(CameraController.mouseRayCastData.hoveredActor);
        }
        else {
            UpdateOutline(null);
        }
    }

    /// <summary>
    /// Determines if outline can be updated based on input and popup state
    /// </summary>
    private bool CanUpdateOutline() {
        return _championController.IsInputEnabled() && PopupsManager.instance.currentPopup == null;
    }

    /// <summary>
    /// Handles the actual outline updating logic
    /// </summary>
    /// <param name="_hoveredActor">The actor currently being hovered</param>
    private void UpdateOutline(Actor _hoveredActor) {
        // Actors without an outline component are never toggled.
        bool hasPreviousActor = _previouslyOutlinedActor != null && _previouslyOutlinedActor.outline != null;
        
        if (_hoveredActor == null) {
            if (hasPreviousActor) {
                _previouslyOutlinedActor.outline.enabled = false;
                _previouslyOutlinedActor = null;
            }
        }
        else if (_hoveredActor != _previouslyOutlinedActor) {
            if (hasPreviousActor) {
                _previouslyOutlinedActor.outline.enabled = false;
            }

            if (_hoveredActor.outline != null) {
                _hoveredActor.outline.enabled = true;
            }

            _previouslyOutlinedActor = _hoveredActor;
        }
    }
}
