/*
 * Rotates its transform about a set axis each frame by degreesPerSecond times the frame time; for
 * example, 720 degrees per second over a 0.016 s frame turns 11.52 degrees.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ContinuousSpin : MonoBehaviour
{
    [SerializeField]
    private Vector3 axis = Vector3.forward;
    [SerializeField]
    private float degreesPerSecond = 720f;
    [SerializeField]
    private Space space = Space.Self;
    [SerializeField]
    private bool useUnscaledTime = false;

    public float DegreesPerSecond { get => degreesPerSecond; set => degreesPerSecond = value; }

    void Update()
    {
        // Unscaled time keeps the spin going while Time.timeScale is zero.
        float dt = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        transform.Rotate(axis, degreesPerSecond * dt, space);
    }
}
