/*
 * On enable, swaps the intact model for a spawned broken copy with the same position, rotation,
 * parent and local scale, then destroys the original. Each direct child of the copy gets a
 * DestructiblePiece. An optional sound plays, and this component removes itself after endTime.
 */
using System.Collections;
using UnityEngine;

public class Destructible : MonoBehaviour
{
    public Transform initialVersion;
    public GameObject destroyableVersion;
    public float endTime;
    public int audioEffectId = -1;

    public void OnEnable()
    {
        GameObject instantiateObject = Instantiate(destroyableVersion, initialVersion.position, initialVersion.rotation, initialVersion.parent);
        instantiateObject.transform.localScale = initialVersion.localScale;
        Destroy(initialVersion.gameObject);

        // Only direct children get pieces; deeper descendants are left as they are.
        foreach (Transform child in instantiateObject.transform)
        {
            child.gameObject.AddComponent<DestructiblePiece>();
        }

        if (audioEffectId > -1)
        {
            AudioManager.instance.PlayEffectDown(audioEffectId);
        }

        StartCoroutine(DestructibleCoroutine());
    }

    private IEnumerator DestructibleCoroutine()
    {
        // With endTime 0 or less there is no yield, so Destroy(this) runs inside StartCoroutine
        // itself. This removes only this component, not the pieces.
        if (endTime > 0f)
        {
            yield return new WaitForSeconds(endTime);
        }

        Destroy(this);
    }
}
