/*
 * A click marker spawned at the cursor. SetColor tints its sprite, and OnHit waits the given
 * number of seconds and then destroys the marker's own GameObject.
 */
using System.Collections;
using UnityEngine;

public class MousePrecisionHit : MonoBehaviour
{
    public void OnHit(float afterHitDelay)
    {
        StartCoroutine(TargetHitRoutine(afterHitDelay));
    }

    private IEnumerator TargetHitRoutine(float afterHitDelay)
    {
        yield return new WaitForSeconds(afterHitDelay);
        Object.Destroy(gameObject);
    }

    /// <summary> Set the color of the hit marker sprite </summary>
    public void SetColor(Color _color)
    {
        gameObject.GetComponent<SpriteRenderer>().color = _color;
    }
}
