/*
 * Debug action that draws a 2D oriented box on the XZ plane as lines in the scene. OnUpdate
 * redraws it either every tick or at most every 0.3 seconds, and OnDrawGizmos also draws it on
 * each gizmo pass with no limit. The box's 2D center maps to world X and Z at GroundHeight, its
 * rotation turns it about the Y axis, and optional extras mark the center, the corners and the two
 * local axes.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Debug")]
[TaskName("Debug Oriented Box 2D Visual")]
public class DebugOrientedBox2DVisual : Action
{
    [Header("Input")]
    public SharedOrientedBox2D BoxToDraw;
    
    [Header("Visual Settings")]
    public SharedColor BoxColor = Color.magenta;
    public SharedFloat LineDuration = 1f;
    public SharedBool DrawContinuously = true;
    public SharedBool DrawCorners = true;
    public SharedBool DrawCenter = true;
    public SharedBool DrawAxes = true;
    
    [Header("Heights")]
    public SharedFloat GroundHeight = 0f;
    public SharedFloat BoxHeight = 2f; // Height to draw the oriented box
    
    /// <summary>
    /// Starts at 0, so in continuous mode the first draw happens once Time.time reaches 0.3.
    /// </summary>
    private float lastDrawTime;
    private const float DRAW_INTERVAL = 0.3f;
    
    public override TaskStatus OnUpdate()
    {
        if (BoxToDraw?.Value == null)
        {
            Debug.LogWarning("DebugOrientedBox2DVisual: No box to draw!");
            return TaskStatus.Failure;
        }
        
        // Continuous mode draws at most once every DRAW_INTERVAL seconds; with LineDuration 1,
        // about three copies of each line overlap. When continuous mode is off, every tick draws.
        if (!DrawContinuously.Value || Time.time - lastDrawTime >= DRAW_INTERVAL)
        {
            DrawOrientedBox2D(BoxToDraw.Value);
            lastDrawTime = Time.time;
        }
        
        return TaskStatus.Success;
    }
    
    /// <summary>
    /// Box.Rotation is a yaw in degrees. With half extents (2, 1) and rotation 90, the local corner
    /// (-2, 0, -1) turns into (-1, 0, 2) before the center is added.
    /// </summary>
    private void DrawOrientedBox2D(OrientedBox2D box)
    {
        // Convert to world position
        Vector3 worldCenter = new Vector3(box.Center.x, GroundHeight.Value, box.Center.y);
        
        // Create rotation
        Quaternion rotation = Quaternion.Euler(0, box.Rotation, 0);
        
        // Get half extents
        Vector3 halfExtents = new Vector3(box.HalfExtents.x, 0, box.HalfExtents.y);
        
        // Calculate corners
        Vector3[] localCorners = new Vector3[]
        {
            new Vector3(-halfExtents.x, 0, -halfExtents.z),
            new Vector3(halfExtents.x, 0, -halfExtents.z),
            new Vector3(halfExtents.x, 0, halfExtents.z),
            new Vector3(-halfExtents.x, 0, halfExtents.z)
        };
        
        // Transform corners
        Vector3[] worldCorners = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            // Corners go round the rectangle in order, so each pair of neighbours in the array is
            // one edge.
            worldCorners[i] = worldCenter + rotation * localCorners[i];
        }
        
        // Draw box outline at ground level
        Color drawColor = BoxColor.Value;
        float duration = LineDuration.Value;
        
        // Base rectangle
        for (int i = 0; i < 4; i++)
        {
            Vector3 start = worldCorners[i];
            // The wrap with % 4 joins corner 3 back to corner 0 to close the loop.
            Vector3 end = worldCorners[(i + 1) % 4];
            Debug.DrawLine(start, end, drawColor, duration);
        }
        
        // Draw box height if specified
        if (BoxHeight.Value > 0)
        {
            // Top rectangle
            Vector3[] topCorners = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                topCorners[i] = worldCorners[i] + Vector3.up * BoxHeight.Value;
            }
            
            for (int i = 0; i < 4; i++)
            {
                Vector3 start = topCorners[i];
                Vector3 end = topCorners[(i + 1) % 4];
                Debug.DrawLine(start, end, drawColor, duration);
            }
            
            // Vertical edges
            for (int i = 0; i < 4; i++)
            {
                Debug.DrawLine(worldCorners[i], topCorners[i], drawColor, duration);
            }
        }
        
        // Draw center point
        if (DrawCenter.Value)
        {
            // The yellow center post reaches half the box height, and its length is zero when
            // BoxHeight is 0.
            Vector3 centerTop = worldCenter + Vector3.up * (BoxHeight.Value * 0.5f);
            Debug.DrawLine(worldCenter, centerTop, Color.yellow, duration);
            
            // Draw center cross
            Vector3 crossSize = Vector3.one * 0.2f;
            // Vector3.one makes this arm of the cross slope in Y as well, while the second arm
            // lies flat in the ground plane.
            Debug.DrawLine(worldCenter - crossSize, worldCenter + crossSize, Color.yellow, duration);
            crossSize = new Vector3(0.2f, 0, -0.2f);
            Debug.DrawLine(worldCenter - crossSize, worldCenter + crossSize, Color.yellow, duration);
        }
        
        // Draw corner markers
        if (DrawCorners.Value)
        {
            for (int i = 0; i < 4; i++)
            {
                Vector3 corner = worldCorners[i];
                Vector3 cornerVertical = Vector3.up * 0.5f;
                // Each corner gets a red vertical tick 0.5 units tall, drawn whatever the box
                // height is.
                Debug.DrawLine(corner, corner + cornerVertical, Color.red, duration);
            }
        }
        
        // Draw rotation direction
        if (DrawAxes.Value)
        {
            // The axes are scaled by the half extents, so forward reaches the middle of the far
            // edge and right reaches the middle of the side edge.
            Vector3 forward = rotation * Vector3.forward * box.HalfExtents.y;
            Vector3 right = rotation * Vector3.right * box.HalfExtents.x;
            
            // Forward axis (blue)
            Debug.DrawLine(worldCenter, worldCenter + forward, Color.blue, duration);
            
            // Right axis (red)
            Debug.DrawLine(worldCenter, worldCenter + right, Color.red, duration);
        }
    }
    
    public override void OnDrawGizmos()
    {
        if (BoxToDraw?.Value != null)
        {
            // Gizmo draws skip the interval check and do not update lastDrawTime.
            DrawOrientedBox2D(BoxToDraw.Value);
        }
    }
    
    
}
