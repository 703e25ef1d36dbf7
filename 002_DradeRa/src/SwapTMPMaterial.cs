/*
 * Switches a TextMeshPro label between its starting font material and an alternate one, either set
 * directly or flipped.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI)), ExecuteAlways]
public class SwapTMPMaterial : MonoBehaviour
{
    private TextMeshProUGUI _tmp;
    
    [SerializeField] Material _materialOn;
    private Material _materialOff;
    
    void Awake()
    {
        _tmp = GetComponent<TextMeshProUGUI>();
        _materialOff = _tmp.fontMaterial;
    }
    
    public void IsOn(bool value)
    {
        _tmp.fontMaterial = value ? _materialOn : _materialOff;
    }

    public void OnChange()
    {
        // If the current material is anything other than the starting one, it switches back to the
        // starting one.
        _tmp.fontMaterial = _tmp.fontMaterial == _materialOff ? _materialOn : _materialOff;
    }
}
