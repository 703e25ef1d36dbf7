// ===============================================================
//  1) ENUM / DATA
// ===============================================================


public enum ShapeAnchor
{
/// <summary>
/// Measures along the axis from the pawn to the forward direction.
/// </summary>
FromPawnToForward, // eje pawn↔forward (máx)
Center // centro (mín,prom)
}


/// <summary>
/// None means no dimension is chosen.
/// </summary>
public enum ShapeDimension
{
None,
Lateral,
Forward
}


public enum SizeSource
{
/// <summary>
/// Size from world-space renderer bounds.
/// </summary>
RendererBounds, // bounds en mundo (ignora targetScale)
LocalScale // usa Renderer.localScale (no ve targetScale)
}


/// <summary>
/// How one side of a span treats the opposite side.
/// </summary>
public enum SpanRole
{
Fill, // respeta maxReservedWidthPercent (barrod)
Reserve, // deja reserva fija (carriers)
Ignore // no considerar la otra cara
}
