using UnityEngine;

// Note: leaves marks under an actor under crowd control, following it until stopped, then lets the marks already dropped fade out.
[RequireComponent(typeof(ParticleSystem))]
public class MovementTrailVfx : CCVfx
{
    // Note: anything past this between two frames is a respawn or a blink rather than movement, and stops emission for that frame instead of tracing a
    // straight line across the map.
    private const float TELEPORT_DISTANCE = 2f;

    [SerializeField]
    [Tooltip("Height above the actor's feet, so the marks do not z-fight with the ground.")]
    private float _groundOffset = 0.05f;

    [SerializeField]
    [Tooltip("Mark size for an actor whose gameplay radius is one unit.")]
    private float _sizePerRadiusUnit = 1.3f;

    [Tooltip("Degrees added to the actor's facing when a mark is dropped, to line the texture's own forward up with it.")]
    [SerializeField]
    private float _rotationOffset = 0f;

    [SerializeField]
    private ParticleSystem _particles;

    private Actor _owner;
    private Vector3 _lastPosition;
    private bool _isFading;

    public override void Play(Actor owner)
    {
        _owner = owner;

        ParticleSystem.MainModule main = _particles.main;
        // Marks scale with the owner, e.g. a gameplay radius of 2 gives a start size of 2.6.
        main.startSizeMultiplier = _sizePerRadiusUnit * owner.GetGameplayRadius();

        transform.position = GetOwnerFeetPosition();

        // Clears marks left over before the first follow, so none are drawn at an old position.
        _particles.Clear();
        _lastPosition = transform.position;
    }

    public override void StopAndFade()
    {
        _isFading = true;
        _owner = null;

        // stop emitting but let the marks already on screen play out
        _particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);

        // destroyed once the longest-lived mark has faded
        Destroy(gameObject, _particles.main.startLifetime.constantMax);
    }

    private void LateUpdate()
    {
        if (_isFading)
        {
            return;
        }

        if (!_owner)
        {
            // An owner destroyed without StopAndFade being called still leads to fading and
            // destroying.
            StopAndFade();
            return;
        }

        UpdateFollow();
    }

    private void UpdateFollow()
    {
        transform.position = GetOwnerFeetPosition();
        transform.rotation = _owner.transform.rotation;
        // Follows the owner's layer, so the marks render under the same camera layers as the
        // owner.
        gameObject.layer = _owner.gameObject.layer;

        AlignMarksToOwnerFacing();

        float travelled = Vector3.Distance(transform.position, _lastPosition);
        _lastPosition = transform.position;

        ParticleSystem.EmissionModule emission = _particles.emission;
        // A jump over TELEPORT_DISTANCE turns off emission for that frame only; the next normal
        // step turns it back on.
        emission.enabled = travelled <= TELEPORT_DISTANCE;
    }

    private void AlignMarksToOwnerFacing()
    {
        ParticleSystem.MainModule main = _particles.main;
        // Particle start rotation is in radians, e.g. a facing of 90 degrees gives about 1.571.
        main.startRotation = (_owner.transform.eulerAngles.y + _rotationOffset) * Mathf.Deg2Rad;
    }

    private Vector3 GetOwnerFeetPosition()
    {
        Vector3 position = _owner.transform.position;
        position.y += _groundOffset;
        return position;
    }
}
