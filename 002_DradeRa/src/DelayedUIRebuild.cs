/*
 * Rebuilds the target's layout once after Start, either at the end of the first frame or after
 * timeToWait seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DelayedUIRebuild : MonoBehaviour
{
    public RectTransform target;
    [Tooltip("if set to -1 it will just wait for one frame")]
    public float timeToWait = -1;


    void Start()
    {
        StartCoroutine(DelayedRebuild());
    }

    IEnumerator DelayedRebuild()
    {
        // Zero also waits just one frame, not only -1.
        if(timeToWait <= 0){
            // wait one frame
            yield return new WaitForEndOfFrame();
        }
        else{
            //wait for a time
            yield return new WaitForSeconds(timeToWait);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(target);
    }
}
