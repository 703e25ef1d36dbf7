/*
 * Shows the player's level and XP on a radial slider and text labels, animating from the values on
 * screen to the stored ones. Awake sets up the bar for the stored level with zero XP. LoadProfile
 * runs at Start and on every user-data change event, and it starts the animation coroutine only
 * when level or XP differ from what is shown.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class PlayerLevelDisplayer : MonoBehaviour
{
    private const float ANIMATION_DURATION_SECONDS = 1.0f;

    [SerializeField] private TextMeshProUGUI _xpTMP;
    [SerializeField] private RadialSlider _levelRadialSlider;
    [SerializeField] private TextMeshProUGUI _levelTMP;

    private Coroutine _coroutine;
    private int _level = -1;
    private float _xp = -1;

    private void Awake()
    {
        _level = PlayerDB.userData.level;
        var maxXp = new XpHelper().GetMaxXpByLevel(_level);
        _levelRadialSlider.minValue = 0;
        _levelRadialSlider.maxValue = maxXp;
        _levelRadialSlider.Value = 0;
        _levelTMP.text = _level.ToString();
        _xpTMP.text = $"0/{maxXp} XP";
    }

    private void OnEnable()
    {
        PlayerDB.OnChangedUserData += LoadProfile;
    }

    private void OnDisable()
    {
        PlayerDB.OnChangedUserData -= LoadProfile;
    }

    private void OnDestroy()
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }
    }

    private void Start()
    {
        LoadProfile();
    }

    private void LoadProfile()
    {
        var userData = PlayerDB.userData;
        var updatedXp = userData.xp;
        var updatedLevel = userData.level;

        if (_xp != updatedXp || _level != updatedLevel)
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
            
            // Any running animation is stopped first. The new one continues from the current _xp
            // and _level, which the coroutine updates in place.
            _coroutine = StartCoroutine(DisplayCoroutine(updatedXp, updatedLevel));
        }
    }

    private IEnumerator DisplayCoroutine(int xp, int level)
    {
        var xpHelperBs = new XpHelper();
        float maxXp = new XpHelper().GetMaxXpByLevel(_level);
        _levelRadialSlider.maxValue = maxXp;

        var updatedMaxXp = false;
        // Fill rate is one full bar per second on the target level and two per second while levels
        // remain; for example, a max of 100 gives 100 XP/s or 200 XP/s.
        var progressFactor = _level == level ? maxXp / ANIMATION_DURATION_SECONDS : (2 * maxXp) / ANIMATION_DURATION_SECONDS;
        do
        {
            if (updatedMaxXp)
            {
                _levelRadialSlider.maxValue = maxXp;
            }

            _levelRadialSlider.Value = _xp;
            _levelTMP.text = _level.ToString();
            _xpTMP.text = $"{_xp.ToString("0")}/{maxXp} XP";

            yield return null;

            _xp += Time.deltaTime * progressFactor;
            updatedMaxXp = _xp >= maxXp;
            if (updatedMaxXp)
            {
                // The overflow carries into the next level (105 of 100 becomes 5 on the next
                // level), and the rate is recomputed for that level's max.
                _xp -= maxXp;
                _level++;
                maxXp = xpHelperBs.GetMaxXpByLevel(_level);
                progressFactor = _level == level ? maxXp / ANIMATION_DURATION_SECONDS : (2 * maxXp) / ANIMATION_DURATION_SECONDS;
            }
        } while (_level < level || _xp < xp);

        // Snaps to the exact stored XP, since the last frame's step can overshoot the target.
        _xp = xp;
        _levelRadialSlider.maxValue = maxXp;
        _levelRadialSlider.Value = xp;
        _levelTMP.text = _level.ToString();
        _xpTMP.text = $"{xp}/{maxXp} XP";
    }
}
