using System;
using UnityEngine;

/// <summary>
/// One scalable part of a visual fitted against a shape, and the role it plays
/// when the axis it is distributed along is stacked.
/// </summary>
[Serializable]
public class ShapeVisualPart {
    [Tooltip("Transform that gets scaled and moved.")]
    [SerializeField]
    private Transform _target;

    [Tooltip("How the part's current size is read. RendererBounds measures a mesh. " +
             "LocalScale reads the target's own scale, for visuals that hold no bounds worth measuring: a particle system has none until it has emitted, and the fit runs on the frame the pawn spawns.")]
    [SerializeField]
    private SizeSource _source;

    [Tooltip("Renderer whose bounds measure the part, for the RendererBounds source. Assign it explicitly: a target can hold more than one renderer, disabled placeholders included, and picking the wrong one measures a lie.")]
    [SerializeField]
    private Renderer _measured;

    [Tooltip("Fill absorbs whatever the shape leaves over. Reserve keeps its own size but takes room inside the shape. Ignore is left alone and takes no room.")]
    [SerializeField]
    private SpanRole _role;

    [SerializeField]
    [Tooltip("Displacement something else applies to this part after the fit, such as the particle offset AOEPawn adds. It is paid out of the part's own size, so its far end still lands where the shape says it should.")]
    private Vector3 _offset;

    public Transform Target => _target;

    public SizeSource Source => _source;

    public Renderer Measured => _measured;

    public SpanRole Role => _role;

    public Vector3 Offset => _offset;

    /// <summary>
    /// Whether the part carries what its <see cref="Source"/> reads.
    /// </summary>
    public bool IsComplete => _target != null && (_source == SizeSource.LocalScale || _measured != null);
}
