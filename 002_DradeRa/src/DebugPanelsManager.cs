/*
 * Hidden overlay of named debug panels, kept only for users whose permission value is 99 and
 * toggled by holding F9 and pressing F11. Awake hides the CanvasGroup and destroys the object for
 * any other user. For a kept user it collects and deactivates every child DebugPanel. OpenPanel
 * looks a panel up by name and keeps at most one open at a time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanelsManager : MonoBehaviour
{
    private const float ACTIVE_ALPHA = 0.9f;

    private List<DebugPanel> _debugPanels = new List<DebugPanel>();
    private DebugPanel _currentPanel = null;

    private CanvasGroup _canvasGroup = null;

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        // Starts hidden and not catching input, whatever the permission check below decides.
        _canvasGroup.alpha = 0;
        _canvasGroup.blocksRaycasts = false;

        if (PlayerDB.userData.permission != 99)
        {
            Destroy(gameObject);
            return;
        }

        _debugPanels = GetComponentsInChildren<DebugPanel>().ToList();

        foreach (var panel in _debugPanels)
        {
            panel.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if(Input.GetKey(KeyCode.F9) && Input.GetKeyDown(KeyCode.F11))
        {
            // Any alpha other than exactly 0 counts as visible and flips back to 0.
            _canvasGroup.alpha = _canvasGroup.alpha == 0f ? ACTIVE_ALPHA : 0;
            _canvasGroup.blocksRaycasts = !_canvasGroup.blocksRaycasts;
        }
    }

    public void OpenPanel(string panelName)
    {
        OpenDebugPanel(_debugPanels.FirstOrDefault(x => x.PanelName == panelName));
    }

    private void OpenDebugPanel(DebugPanel panel)
    {

        if(panel == null)
        {
            Debug.LogError("Panel not found!");
            return;
        }

        // Opening the panel that is already open closes it, so a button bound to OpenPanel acts as
        // a toggle.
        if(_currentPanel == panel)
        {
            CloseCurrentPanel();
            return;
        }

        CloseCurrentPanel();

        _currentPanel = panel;
        _currentPanel.gameObject.SetActive(true);
    }

    private void CloseCurrentPanel()
    {
        if (_currentPanel == null) return;

        _currentPanel.gameObject.SetActive(false);
        _currentPanel = null;
    }
}
