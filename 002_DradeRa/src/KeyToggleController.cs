/*
 * Holds a key action, its toggle and a label; Initialize only sets the label's text.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyToggleController: MonoBehaviour
{
    public KeyAction keyAction;
    public Toggle toggle;
    public Text label;
   
    public void Initialize(string txt)
    {
        label.text = txt;
    }
    
}
