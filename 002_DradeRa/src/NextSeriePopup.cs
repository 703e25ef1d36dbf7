/*
 * Popup that shows a message and waits for any key other than the system-menu action. The first
 * such key runs the callback once and closes the popup through PopupsManager.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NextSeriePopup : PopupParent {
    public Text title;

    private UnityAction _onPressKey;

    public void Initialize (string text, UnityAction onPressKey) {
        title.text = text;

        // A null callback keeps any earlier callback. If none was ever set, key presses are
        // ignored.
        if (onPressKey != null) {
            _onPressKey = onPressKey;
        }
    }

    private void Update () {
        if (Input.anyKeyDown && !InputManager.GetKeyDown(KeyAction.evtSysMenu) && _onPressKey != null) {
            _onPressKey();
            // Cleared before closing so the callback cannot fire twice.
            _onPressKey = null;
            PopupsManager.instance.Close ();
        }
    }
}
