/*
 * Adds a grey-scale helper to every active child Image and TextMeshProUGUI that lacks one, so the
 * whole group greys out as each helper starts; the attribute makes this run in edit mode too.
 * Destroying the group removes the helpers, whose own OnDestroy restores colour, and SetGrayScale
 * and SetColorScale toggle all helpers at once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[ExecuteAlways]
public class GreyScaleGroup : MonoBehaviour
{
    private void Start()
    {
        GameObject target;
        GreyScaleBase b;
        var imgComponents = GetComponentsInChildren<Image>();
        var length = imgComponents.Length;
        for (int i = 0; i < length; i++)
        {
            target = imgComponents[i].gameObject;
            // Skipping objects that already have a GreyScaleBase prevents a second helper on the
            // same object.
            if (!target.TryGetComponent<GreyScaleBase>(out b))
            {
                target.AddComponent<GreyScaleImage>();
            }
        }

        var tmpComponents = GetComponentsInChildren<TextMeshProUGUI>();

        length = tmpComponents.Length;
        for (int i = 0; i < length; i++)
        {
            target = tmpComponents[i].gameObject;
            if (!target.TryGetComponent<GreyScaleBase>(out b))
            {
                target.AddComponent<GreyScaleTMP>();
            }
        }
    }

    private void OnDestroy()
    {
        var greyScaledComponents = GetComponentsInChildren<GreyScaleBase>();
        for (int i = 0, len = greyScaledComponents.Length; i < len; i++)
        {
            // Destroy is not allowed outside play mode, so edit-mode teardown uses
            // DestroyImmediate.
            if (Application.isPlaying)
            {
                Destroy(greyScaledComponents[i]);
            }
            else
            {
                DestroyImmediate(greyScaledComponents[i]);
            }
        }
    }

    public void SetGrayScale()
    {
        var greyScaledComponents = GetComponentsInChildren<GreyScaleBase>();
        for (int i = 0, len = greyScaledComponents.Length; i < len; i++)
        {
            greyScaledComponents[i].SetGreyScale();
        }
    }

    public void SetColorScale()
    {
        var greyScaledComponents = GetComponentsInChildren<GreyScaleBase>();
        for (int i = 0, len = greyScaledComponents.Length; i < len; i++)
        {
            greyScaledComponents[i].SetColorScale();
        }
    }
}
