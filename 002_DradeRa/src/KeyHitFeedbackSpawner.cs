/*
 * Shows a rating label each time KeyRainManager reports a successful hit, sorting the reported
 * precision into three bands, each with its own localized text and color. Awake finds the manager
 * and loads the texts. OnEnable subscribes to the manager's success event and the language-change
 * event, and OnDisable unsubscribes, so the texts reload whenever the language changes.
 */
using UnityEngine;

public class KeyHitFeedbackSpawner : MonoBehaviour
{

    public enum FeedbackType
    {
        Perfect,
        Good,
        Improvable
    }
    public Color perfectColor = new Color(0, 1f, 0, 1);
    public Color goodColor = new Color(1, 1f, 0, 1);
    public Color improvableColor = new Color(1, 0.5f, 0, 1);
    public GameObject textPrefab;
    private KeyRainManager _warmupManager;

    /// <summary>
    /// Precision bands: below 34 is Improvable, 34 to 65 is Good, and 66 or above is Perfect.
    /// </summary>
    private const int GoodThreshold = 34;
    private const int PerfectThreshold = 66;
    private string _perfectText;
    private string _goodText;
    private string _improvableText;

    private void Awake()
    {
        _warmupManager = FindObjectOfType<KeyRainManager>();
        if (!_warmupManager)
        {
            Debug.LogError("Couldn't find warmup manager. Aborting KeyFeedback");
            // Without a manager there is no success event to listen to, so this feedback object
            // removes itself.
            Destroy(gameObject);
            return;
        }
        LoadTexts();
    }

    private void OnEnable()
    {
        _warmupManager.OnWu0MechanicSuccess += SpawnHitFeedback;
        LocalizationManager.instance.OnChangeLanguage += LoadTexts;
    }

    private void OnDisable()
    {
        _warmupManager.OnWu0MechanicSuccess -= SpawnHitFeedback;
        LocalizationManager.instance.OnChangeLanguage -= LoadTexts;
    }

    private void LoadTexts()
    {
        _perfectText = LocalizationManager.instance.GetLocalizedValue("TRAINING.WU0.HIT_PERFECT");
        _goodText = LocalizationManager.instance.GetLocalizedValue("TRAINING.WU0.HIT_GOOD");
        _improvableText = LocalizationManager.instance.GetLocalizedValue("TRAINING.WU0.HIT_IMPROVABLE");
        // Only the perfect text is checked; if it comes back null or empty, all three texts switch
        // to the English defaults.
        bool areTextEmpy = string.IsNullOrEmpty(_perfectText);
        if (areTextEmpy)
        {
            _perfectText = "Perfect";
            _goodText = "Good";
            _improvableText = "Improvable";
        }
    }

    void SpawnHitFeedback(int precision)
    {
        // The label is parented under this object and takes the text and color of the precision's
        // band.
        var newText = Instantiate(textPrefab, transform).GetComponent<KeyHitFeedbackItem>();
        GetTextAndColor(GetFeedbackType(precision), out string text, out Color color);
        newText.Initialize(text, color);
    }

    void GetTextAndColor(FeedbackType type, out string text, out Color color)
    {
        text = "";
        color = Color.black;
        switch (type)
        {
            case FeedbackType.Improvable:
                text = _improvableText;
                color = improvableColor;
                break;
            case FeedbackType.Good:
                text = _goodText;
                color = goodColor;
                break;
            case FeedbackType.Perfect:
                text = _perfectText;
                color = perfectColor;
                break;
        }
    }

    FeedbackType GetFeedbackType(int precision)
    {
        // Checks run from the lowest band to the highest, so the last one met wins; for example,
        // 50 passes 34 but not 66 and becomes Good.
        FeedbackType feedbackType = FeedbackType.Improvable;
        if (precision >= GoodThreshold)
            feedbackType = FeedbackType.Good;
        if (precision >= PerfectThreshold)
            feedbackType = FeedbackType.Perfect;
        return feedbackType;
    }
}
