/*
 * Greys an Image by swapping in a material built from a grey-scale shader, and restores the
 * material cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GreyScaleImage : GreyScaleBase
{
    private Material _material;

    protected void Awake()
    {
        _material = GetComponent<Image>().material;
    }

    public override void SetColorScale()
    {
        GetComponent<Image>().material = _material;
    }

    public override void SetGreyScale()
    {
        GetComponent<Image>().material = new Material(Shader.Find("A2P/GrayScaleShader"));
    }
}
