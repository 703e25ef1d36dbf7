/*
 * Controls the editor console window. Panels added by the generator are shown one at a time, with
 * the title showing the active panel's name, and an F9 plus F11 chord opens or closes the window.
 * Opening pauses the scene's TrainingParent, while closing or disabling resumes it. The object
 * destroys itself unless config editing is on.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConsoleManager : MonoBehaviour
{
    private List<GameObject> panels = new List<GameObject>();

    [SerializeField]
    private Text title;
    [SerializeField]
    private GameObject console;
    [SerializeField]
    private Button _saveButton;
    [SerializeField]
    private TMP_Text _firestoreModeText;

    private CanvasGroup _canvasGroup;

    /// <summary>
    /// True while the console is closed, and IsOpen is its inverse.
    /// </summary>
    private bool _canPause = true;
 
    /// <summary>
    /// A value of -1 means no panel is selected, and the OnShowPanel(true) call in Awake moves it
    /// to 0.
    /// </summary>
    private int _panelId = -1;

    private TrainingParent _trainingParent;

    protected void Awake()
    {
        if (!TrainingConfig.isEditingConfig)
        {
            Destroy(gameObject);
            return;
        }

        _trainingParent = FindObjectOfType<TrainingParent>();
        if (!_trainingParent)
        {
            Debug.LogWarning(">>> Console couldn't find training parent.");
        }

        _canvasGroup = GetComponent<CanvasGroup>();
        _saveButton.interactable = false;

        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
        console.SetActive(false);
        OnShowPanel(true);

        UpdateFirestoreModeText();
    }

    protected void OnDisable()
    {
        if (_trainingParent)
        {
            _trainingParent.ResumeTraining();
        }
    }

    protected void LateUpdate()
    {
        // Triggers on the frame one key goes down while the other is held, or when both go down
        // together. Simply holding both keys does not repeat it.
        if ((Input.GetKeyDown(KeyCode.F9) && Input.GetKeyDown(KeyCode.F11)) ||
            (Input.GetKeyDown(KeyCode.F9) && Input.GetKey(KeyCode.F11)) ||
            (Input.GetKey(KeyCode.F9) && Input.GetKeyDown(KeyCode.F11)))
        {
            if (_canPause)
                Open();
            else
                OnClose();
        }

        // The system-menu action only closes the console and never opens it.
        if (InputManager.GetKeyDown(KeyAction.evtSysMenu) && !_canPause)
            OnClose();
    }

    public bool IsOpen
    {
        get
        {
            return !_canPause;
        }
    }

    public void Open()
    {
        if (!_canPause)
            return;

        // try pausing training
        if (_trainingParent)
        {
            _trainingParent.PauseTraining();
        }

        _canPause = false;
        CursorController.instance.SetCursor(CursorSprite.Windows);
        _canvasGroup.interactable = true;
        _canvasGroup.blocksRaycasts = true;
        console.SetActive(true);
    }

    /// <summary>
    /// Wraps both ways: with 3 panels, next from 2 goes to 0 and previous from 0 goes to 2. The
    /// chosen panel is shown and named in the title, and all others are hidden.
    /// </summary>
    public void OnShowPanel(bool nextPanel)
    {
        if (nextPanel)
        {
            _panelId++;
            if (_panelId == panels.Count)
                _panelId = 0;
        }
        else
        {
            _panelId--;
            if (_panelId < 0)
                _panelId = panels.Count - 1;
        }
        for(int i = 0; i < panels.Count; i++)
        {
            if (i == _panelId)
            {
                title.text = panels[i].name;
                panels[i].SetActive(true);
            }
            else
            {
                panels[i].SetActive(false);
            }
        }
    }

    public void OnClose()
    {
        _canPause = true;

        if (_trainingParent)
        {
            _trainingParent.ResumeTraining();
        }

        // The cursor is left as it is while a popup is showing.
        if (PopupsManager.instance.currentPopup == null)
            CursorController.instance.SetDefaultCursor();
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
        console.SetActive(false);
    }

    public void AddPanel(GameObject go)
    {
        panels.Add(go);
        // Visibility is applied again after each add, so a new panel stays hidden unless it is the
        // selected one. The title's children are shown only once there are two or more panels.
        for (int i = 0; i < panels.Count; i++)
        {
            if (i == _panelId)
            {
                title.text = panels[i].name;
                panels[i].SetActive(true);
            }
            else
            {
                panels[i].SetActive(false);
            }
        }
        foreach (Transform i in title.transform)
        {

            i.gameObject.SetActive(panels.Count >= 2);
        }
    }

    private void UpdateFirestoreModeText()
    {
        _firestoreModeText.text = FirestoreTrainingsCollections.FirestoreMode.Live.ToString();
        _firestoreModeText.text += "\n" + FirestoreTrainingsCollections.TRAININGS_COLLECTION_VERSION;
        _firestoreModeText.color = Color.red;
    }
}
