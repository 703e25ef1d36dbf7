/*
 * Fills the results XP row from the result's XP gain and the player's stored XP and level, and
 * hides the whole row when nothing was gained.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class ResultsXpDisplayer : MonoBehaviour
{
    [SerializeField] private Transform _layoutParent;
    [SerializeField] private Slider _slider;
    [SerializeField] private TMP_Text _xpGainedText;
    [SerializeField] private TMP_Text _xpText;
    [SerializeField] private TMP_Text _currentLevelText;

    public void DisplayXpGained(ResultData resultData)
    {
        if(resultData.GetXpValue() == 0) 
        {
            _layoutParent.gameObject.SetActive(false);
            return;
        }

        _xpGainedText.text = $"+{resultData.GetXpValue()}xp";
        _xpText.text = $"{PlayerDB.userData.xp}/{new XpHelper().GetMaxXpByLevel(PlayerDB.userData.level)}";
        // The float cast keeps the ratio fractional: 150 XP against a 300 maximum gives 0.5, not
        // 0.
        _slider.value = (PlayerDB.userData.xp/(float)new XpHelper().GetMaxXpByLevel(PlayerDB.userData.level));
        _currentLevelText.text = $"{PlayerDB.userData.level}";
    }
}
