/*
 * Fills the level header, XP text and XP slider from the stored user data once at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class XpBarLevels : MonoBehaviour
{
    public Text titleText;
    public Text xpText;
    public Text currentLevelText;
    public Text nextLevelText;
    public Slider xpSlider;

    void Start()
    {
        UserData userData = PlayerDB.userData;
        if (userData == null)
        {
            // Without user data only this component is removed, and the texts keep whatever they
            // held before.
            Destroy(this);
            return;
        }

        titleText.text = string.Format("{0} {1}", LocalizationManager.instance.GetLocalizedValue("POPUP.PROFILE_LEVEL"), userData.level);
        int xp = userData.xp;
        int maxXp = new XpHelper().GetMaxXpByLevel(userData.level);
        xpText.text = string.Format("{0}/{1} XP", xp, maxXp);
        // The fill is the share of this level's XP, so 150 of 300 gives 0.5.
        xpSlider.value = (float)xp / (float)maxXp;
        currentLevelText.text = userData.level.ToString();
        nextLevelText.text = (userData.level + 1).ToString();
    }
}
