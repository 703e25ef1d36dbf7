/*
 * Draws WaveUtilities results in the Scene view every frame, including in edit mode. Awake builds
 * the helper only when at least one portal is assigned, so it tracks only minions those portals
 * spawn. Update then draws crosses at the enemy, ally and combined centers, the separation line,
 * and the safe-zone rectangle for the chosen side.
 */
using UnityEngine;

[ExecuteAlways]
public class WaveUtilitiesDebugger : MonoBehaviour
{
    public bool autoReload = true;

    public MinionSpawner[] portals;

    public WaveUtilities.MinionSide side;
    [Header("Safe Zone Settings")] 
    public float safeZoneWidth = 8f;
    public float safeZoneHeight = 4f;
    public Color safeZoneColor = Color.magenta;

    [Header("Draw Settings")]
    public float drawHeight  = 0.1f;
    public float crossSize   = 0.5f;
    public Color enemyColor     = Color.red;
    public Color allyColor      = Color.green;
    public Color combinedColor  = Color.blue;
    public Color separationColor= Color.yellow;

    WaveUtilities _utils;

    void Awake()
    {
        if(portals is { Length: > 0 })
        {
            _utils = new WaveUtilities(portals);
        }
    }

    void Update()
    {
        // Null when no portals were assigned at Awake, so nothing is drawn.
        if (_utils == null) return;

        // 1) Enemy center
        Vector3 enemyC = _utils.GetWaveCenter(WaveUtilities.MinionSide.Enemy);
        DrawCross(enemyC, enemyColor);

        // 2) Ally center
        Vector3 allyC = _utils.GetWaveCenter(WaveUtilities.MinionSide.Ally);
        DrawCross(allyC, allyColor);

        // 3) Combined center
        Vector3 combC = _utils.GetCombinedWaveCenter();
        DrawCross(combC, combinedColor);

        // 4) Separation line
        _utils.GetSeparationLine(out var start, out var end);
        // Lifts the line just above the ground so it stays visible; the safe-zone corners are
        // drawn unlifted.
        start.y = end.y = drawHeight;
        Debug.DrawLine(start, end, separationColor);

        Vector3 topLeft;
        Vector3 topRight;
        Vector3 bottomRight;
        Vector3 bottomLeft;
        // Uses zero offset, so the box's near edge is centered on the separation line's midpoint,
        // safeZoneWidth wide and safeZoneHeight deep.
        _utils.GetSafeZoneBounds(side, safeZoneWidth, safeZoneHeight, out topLeft, out topRight, out bottomRight, out bottomLeft);

        Debug.DrawLine(topLeft, topRight, safeZoneColor);
        Debug.DrawLine(topRight, bottomRight, safeZoneColor);
        Debug.DrawLine(bottomRight, bottomLeft, safeZoneColor);
        Debug.DrawLine(bottomLeft, topLeft, safeZoneColor);
    }

    void DrawCross(Vector3 worldPos, Color col)
    {
        // With crossSize 0.5, each arm spans 1 unit along world X and Z.
        worldPos.y = drawHeight;
        Debug.DrawLine(worldPos + Vector3.left * crossSize,
            worldPos + Vector3.right * crossSize, col);
        Debug.DrawLine(worldPos + Vector3.forward * crossSize,
            worldPos + Vector3.back * crossSize, col);
    }
}
