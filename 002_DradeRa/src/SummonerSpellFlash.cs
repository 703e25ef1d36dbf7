/*
 * Teleports the caster toward a target point when cast. Execute spawns a particle effect at the
 * caster, resolves the destination and spawns the effect again. The destination is the cursor
 * point or, under WASD movement settings, a point along the pressed movement keys. It is clamped
 * to the blink distance around the caster, snapped onto the NavMesh and applied through the
 * champion controller. The last point checked against the NavMesh is kept for a gizmo, which also
 * draws the aligned-cursor cone in play mode.
 */
using UnityEngine;
using UnityEngine.AI;

public class SummonerSpellFlash : BaseSummonerSpell {
    [SerializeField]
    private GameObject particlesVFX;

    private SummonerSpellFlashDataSO FlashDataSo => _casteableData as SummonerSpellFlashDataSO;
    private Vector3 _CheckedPosition;
    /// <summary>
    /// Zero when the casteable data is not Flash data, which clamps every blink to the caster's own
    /// position.
    /// </summary>
    private float FlashDistance => FlashDataSo == null ? 0f : FlashDataSo.BlinkDistance;

    public override void InitializeAbilityIndicators(float extraRange = 0) {
        if (_indicatorManager == null) {
            return;
        }

        // The indicator is one unit wide and as long as the range handler's range to cast;
        // UpdateAbilityIndicators leaves it unchanged afterwards.
        _indicatorManager.SetStaticIndicatorsSize(new IndicatorSize(1f, _rangeHandler.GetRangeToCast()), this);
    }

    public override void UpdateAbilityIndicators() { }

    public override void Execute(CastData castData) {
        PlayParticles();
        FlashTo(castData.TargetPosition);
        // PlayParticles reads the caster position at each call, so this second effect uses
        // whatever position the caster holds after FlashTo.
        PlayParticles();
    }

    private void FlashTo(Vector3 targetPosition) {
        Vector3 flashTarget = targetPosition;

        // Without WASD movement, or with a handling type not listed, the cursor point is used
        // unchanged.
        if (PlayerDB.userData.settings.UseWASDMovement) {
            switch (PlayerDB.userData.settings.flashHandlingWhenWASD) {
                case FlashHandlingType.Cursor:
                    flashTarget = targetPosition; break;
                case FlashHandlingType.Movement:
                    flashTarget = GetMovementDirectionOrCursor(targetPosition); break;
                case FlashHandlingType.MovementCursorIfAligned:
                    flashTarget = GetAlignedOrMovementDirection(targetPosition); break;
            }
        }

        Vector3 clampedPosition = GetClampedPosition(flashTarget);
        clampedPosition = CheckCollision(clampedPosition);
        BlinkChampion(clampedPosition);
    }

    private Vector3 GetMovementDirectionOrCursor(Vector3 cursorPosition) {
        Vector3 wasdDir = GetWASDDirection();

        if (wasdDir == Vector3.zero) {
            return cursorPosition;
        }

        return _spellCaster.transform.position + (wasdDir * FlashDistance);
    }

    private Vector3 GetAlignedOrMovementDirection(Vector3 cursorPosition) {
        Vector3 wasdDir = GetWASDDirection();

        if (wasdDir == Vector3.zero) {
            return cursorPosition;
        }

        Vector3 cursorDir = (cursorPosition - _spellCaster.transform.position).normalized;
        float angle = Vector3.Angle(wasdDir, cursorDir);

        // Example: keys toward +X with the cursor straight ahead in +Z give 90°, which is not
        // under 80°, so the blink follows the keys.
        if (angle < 80f) {
            return cursorPosition;
        }
        else {
            return _spellCaster.transform.position + (wasdDir * FlashDistance);
        }
    }

    private Vector3 GetWASDDirection() {
        Vector3 dir = Vector3.zero;

        if (InputManager.GetKey(KeyAction.evtMoveForward)) {
            dir += Vector3.forward;
        }
        if (InputManager.GetKey(KeyAction.evtMoveBackward)) {
            dir += Vector3.back;
        }
        if (InputManager.GetKey(KeyAction.evtMoveLeft)) {
            dir += Vector3.left;
        }
        if (InputManager.GetKey(KeyAction.evtMoveRight)) {
            dir += Vector3.right;
        }

        // Opposite keys cancel to zero, which the callers treat as no movement. Example: forward
        // plus right is (1,0,1); the rotated-WASD 45° turn about Y gives about (1.41,0,0), which
        // normalizes to (1,0,0).
        if (dir != Vector3.zero) {
            if (PlayerDB.userData.settings.UseRotatedWASD) {
                dir = Quaternion.Euler(0, 45f, 0) * dir;
            }

            dir.Normalize();
        }

        return dir;
    }

    private Vector3 GetClampedPosition(Vector3 targetPosition) {
        // Example: caster at the origin, target at (10,0,0) and blink distance 4 give (4,0,0);
        // closer targets are kept.
        return Vector3.ClampMagnitude(targetPosition - _spellCaster.transform.position, FlashDistance) + _spellCaster.transform.position;
    }

    private void BlinkChampion(Vector3 destination) {
        _spellCaster.ChampionController.LookAtInstantly(destination);
        _spellCaster.ChampionController.RePosition(destination, default(Vector3));
        _spellCaster.ChampionController.ToStopMovement(true);
    }

    private Vector3 CheckCollision(Vector3 targetPosition) {
        Vector3 result = targetPosition;

        // Looks for the nearest NavMesh point of any area within 5 units; if none is found the
        // caster's current position is returned, so the blink goes nowhere.
        if (NavMesh.SamplePosition(targetPosition, out NavMeshHit navMeshHit, 5f, NavMesh.AllAreas)) {
            _CheckedPosition = navMeshHit.position;
            result = navMeshHit.position;
        }
        else {
            _CheckedPosition = navMeshHit.position;
            result = _spellCaster.transform.position;
        }

        return result;
    }
    void PlayParticles() {
        Object.Destroy(Object.Instantiate(particlesVFX, _spellCaster.transform.position, Quaternion.identity), 1f);
    }

    protected override AbilityRangeHandler CreateRangeHandler() {
        return new FlashAbilityRangeHandler();
    }
    void OnDrawGizmos() {
        Gizmos.color = Color.blue;
        // The sphere is drawn even outside play mode, at the last sampled point.
        Gizmos.DrawSphere(_CheckedPosition, 1);
        if (!Application.isPlaying || _spellCaster == null) {
            return;
        }

        if (PlayerDB.userData.settings.UseWASDMovement &&
            PlayerDB.userData.settings.flashHandlingWhenWASD == FlashHandlingType.MovementCursorIfAligned) {

            Vector3 originPosition = _spellCaster.transform.position;
            Vector3 bearingDir = GetWASDDirection();

            if (bearingDir != Vector3.zero) {
                // WASD
                Gizmos.color = Color.green;
                Gizmos.DrawLine(originPosition, originPosition + (bearingDir * 5f));

                // Cone (80º)
                Vector3 leftBound = Quaternion.Euler(0, -80f, 0) * bearingDir;
                Vector3 rightBound = Quaternion.Euler(0, 80f, 0) * bearingDir;

                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(originPosition, originPosition + (leftBound * 5f));
                Gizmos.DrawLine(originPosition, originPosition + (rightBound * 5f));

                // The cursor here comes from the camera's terrain raycast, not the cast data, so
                // it can differ from the point used when casting.
                Vector3 cursorPos = CameraController.mouseRayCastData.hitTerrainPosition;
                Vector3 cursorDir = (cursorPos - originPosition).normalized;
                float angle = Vector3.Angle(bearingDir, cursorDir);

                if (angle < 80f) {
                    Gizmos.color = Color.cyan;
                    Gizmos.DrawLine(originPosition, cursorPos);
                }
                else {
                    Gizmos.color = Color.red;
                    Gizmos.DrawLine(originPosition, originPosition + (bearingDir * FlashDistance));
                }
            }
        }
    }
}
