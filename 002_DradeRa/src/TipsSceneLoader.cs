/*
 * Shows a training's title, description, image and a random tip while the training scene loads,
 * then waits for the player to continue. Initialize fills in the texts and starts fetching a tip,
 * whose image a coroutine then downloads. After SetNewSceneReadyToLoad, a non-mouse key press or a
 * pointer-down on the background raises OnChangeSceneEvent once. TransitionOut fades the parent
 * CanvasGroup and then raises OnTransitionEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;

public class TipsSceneLoader : MonoBehaviour, ISceneLoader
{
    public Text titleText;
    public Text aboutText, tipTitleText, tipText;
    public Text continueText;
    public Image aboutImage;
    public Image tipImage;
    [Header("Sprites")]
    public SpriteListSO trainingSpriteListSO;

    public GameObject tutorialToggle;

    /// <summary>
    /// Set by SetNewSceneReadyToLoad; until then, key presses and clicks are ignored.
    /// </summary>
    bool _readyToChange;

    public event Delegates.VoidVoidDelegate OnChangeSceneEvent;
    public event Delegates.VoidVoidDelegate OnTransitionEnd;


    private void Awake()
    {
        // Stays hidden until LoadImageCoroutine finishes, whether or not the download succeeded.
        tipImage.gameObject.SetActive(false);
    }
    private void Update()
    {
        if (!Input.anyKeyDown) return;

        // Escape, Tab and Alt presses, and any press while Alt is held, do not continue, so
        // window-switching shortcuts leave the screen waiting.
        if (Input.GetKeyDown(KeyCode.Escape) ||
            Input.GetKeyDown(KeyCode.Tab) ||
            Input.GetKeyDown(KeyCode.LeftAlt) ||
            Input.GetKeyDown(KeyCode.AltGr) ||
            Input.GetKeyDown(KeyCode.RightAlt) ||
            Input.GetKey(KeyCode.LeftAlt) ||
            Input.GetKey(KeyCode.AltGr) ||
            Input.GetKey(KeyCode.RightAlt))
            return;

        List<KeyCode> keys = InputManager.GetKeysDown();
        // Mouse buttons are recognised here by their KeyCode names; clicks continue only through
        // the background EventTrigger.
        for (int i = 0, ilen = keys.Count; i < ilen; i++)
        {
            if (keys[i].ToString().Contains("Mouse"))
            {
                return;
            }
        }

        OnLoadTrainingScene();
    }

    public void Initialize()
    {
        continueText.gameObject.SetActive(false);
        SetTip();

        TrainingConfigData trainingData = TrainingConfig.GetCurrentTrainingData();
        TrainingKey taskKey = trainingData.trainingTitle.trainingKey;
        // The localization key is the upper-cased training key after COMMON.TRAINING_, and the
        // level is appended only for trainings that have levels.
        string title = LocalizationManager.instance.GetLocalizedValue("COMMON.TRAINING_" + taskKey.ToString().ToUpper());

        if (trainingData.trainingTitle.HasLevels)
        {
            title += $" - {LocalizationManager.instance.GetLocalizedValue("COMMON.ABBREVIATED_LEVEL")} {trainingData.level}";
        }

        titleText.text = title.ToUpper();
        aboutText.text = LocalizationManager.instance.GetLocalizedValue($"LOADING.ABOUT_{taskKey}");
        aboutImage.sprite = trainingSpriteListSO.GetSprite((int)trainingData.trainingTitle.trainingKey);
        // Offered only once the tutorial is done, so the manager's hasToPlayTutorial value of true
        // stays fixed for a first-time player.
        tutorialToggle.SetActive(TutorialManager.IsTrainingTutorialDone(taskKey));
    }
    async void SetTip()
    {
        string[] categoriesNames = System.Enum.GetNames(typeof(HealthSection));
        int randomIndex = 2;
        int length = categoriesNames.Length;

        do
        {
            randomIndex = Random.Range(0, length);
        } while (randomIndex == 2);

        List<TipData> tipData = await PlayerDB.LoadVideoData();

        // Walking backwards lets RemoveAt drop tips that fail CheckTipData without skipping the
        // element that shifts into the freed slot.
        for (int i = tipData.Count - 1; i >= 0; i--)
        {
            if (!EasingUtil.CheckTipData(tipData[i]))
            {
                tipData.RemoveAt(i);
            }
        }
        // With int arguments, Random.Range excludes the upper bound, so any remaining index can be
        // picked.
        TipData chosenTip = tipData[Random.Range(0, tipData.Count)];

        tipTitleText.text = chosenTip.GetTitle();
        tipText.text = chosenTip.GetDescription("");
        StartCoroutine(LoadImageCoroutine(chosenTip.imageURL));
    }

    IEnumerator LoadImageCoroutine(string url)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
        {
            //Error
            Debug.LogError($">>> LoadImageCoroutine {url}: {request.error}");
        }
        else
        {
            //Success
            Texture2D loadedTexture = ((DownloadHandlerTexture)request.downloadHandler).texture;
            // Wraps the whole texture in a sprite with a bottom-left pivot.
            tipImage.sprite = Sprite.Create(loadedTexture, new Rect(0, 0, loadedTexture.width, loadedTexture.height), new Vector2(0, 0));
        }
        tipImage.gameObject.SetActive(true);
    }

    public void SetNewSceneReadyToLoad()
    {
        _readyToChange = true;
        StartCoroutine(BlinkContinueText());
    }

    public void TransitionOut()
    {
        StartCoroutine(FadeOff());
    }

    private IEnumerator FadeOff()
    {
        float progress = 0f;
        var cg = transform.parent.GetComponent<CanvasGroup>();

        do
        {
            // Progress advances with unscaled time, so the fade lasts about one second even when
            // the time scale is zero.
            cg.alpha = 1.0f - (EasingUtil.CubicEasing(progress * 2f));

            yield return null;
            progress += Time.unscaledDeltaTime;
        } while (progress < 1f);

        OnTransitionEnd?.Invoke();
    }

    IEnumerator BlinkContinueText()
    {
        float progress = 0f;
        float direction = 1f;
        Color color = continueText.color;
        color.a = 0f;
        continueText.gameObject.SetActive(true);
        while (true)
        {
            // The alpha eases with a progress value that moves with scaled time and reverses
            // direction once the alpha leaves the 0 to 1 range. The loop has no exit and runs
            // until its coroutine stops with this object.
            color.a = EasingUtil.CubicEasing(progress);
            continueText.color = color;

            yield return null;
            progress += Time.deltaTime * direction;

            if (color.a > 1f)
            {
                progress = 1f;
                direction = -1f;
            }
            else if (color.a < 0f)
            {
                progress = 0f;
                direction = 1f;
            }
        }
    }

    public void OnTutorialChange(bool isOn)
    {
        TrainingConfig.GetCurrentTrainingData().hasToPlayTutorial = isOn;
        Debug.Log($">>>Changed Tutorial. Has to play tutorial? -> {TrainingConfig.GetCurrentTrainingData().hasToPlayTutorial}");
    }

    public void OnLoadTrainingScene()
    {
        if (_readyToChange)
        {
            // Clearing the event after invoking it makes later presses and clicks do nothing, so
            // the scene change is requested only once.
            OnChangeSceneEvent?.Invoke();
            OnChangeSceneEvent = null;
        }
    }
    public void SetBackgroundTrigger(EventTrigger eventTrigger)
    {
        // Each call adds another PointerDown entry to the given trigger.
        var clickEntry = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };

        clickEntry.callback.AddListener((data) => { OnLoadTrainingScene(); });

        eventTrigger.triggers.Add(clickEntry);
    }
    /// <summary>
    /// Progress values are ignored by this layout.
    /// </summary>
    public void LoadingProgress(float value)
    {
        
    }
}
