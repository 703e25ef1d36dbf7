/*
 * Updates one key-binding row's UI: SetKeyGraphics writes the label, and SetSmartCastToggle, only
 * when a toggle is assigned, sets it without raising its change event and shows or hides the
 * checkmark object to match.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KeyItemController : MonoBehaviour {
    public KeyAction keyActionId;
    public int bindingIndex;
    public TextMeshProUGUI keyBindTMP;
    public LocalizedTMP keyActionBindingText;
    public Toggle smartCastToggle;
    public bool isKeybindSmartCastOnly;
    public GameObject checkmarkInKey;
    public void SetKeyGraphics(string text)
    {
        keyBindTMP.text = text;
    }

    public void SetSmartCastToggle(bool value)
    {
        if(smartCastToggle)
        {
            smartCastToggle.SetIsOnWithoutNotify(value);
            checkmarkInKey.SetActive(value);
        }
    }
}
