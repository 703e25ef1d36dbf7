/*
 * Displays a reward in a portrait set up away from the scene: it moves itself to (1000, 1000)
 * locally, spawns the chest prefab chosen by reward type, and for champion rewards fills in the
 * localized upper-case name and the champion's sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestCameraPortrait : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _chestPrefabs;
    [Space(10)]
    [SerializeField]
    private Transform    _chestContent;
    [SerializeField]
    private Image        _rewardImage;
    [SerializeField]
    private Text         _rewardText;

    [SerializeField]
    private SpriteListSO _championSprites;

    public void Display(Reward reward)
    {
        transform.localPosition = new Vector3(1000f,1000f,0f);

        // The reward type's integer value indexes the prefab array, so every type displayed needs
        // a prefab at that position or indexing throws.
        Instantiate(_chestPrefabs[(int)reward.type], _chestContent);

        switch (reward.type)
        {
            case RewardType.Champion:
            case RewardType.Champion_Selectable:

                _rewardText.text    = LocalizationManager.instance.GetLocalizedValue($"CHAMPION.{reward.value.ToUpper()}").ToUpper();
                // reward.value must match a ChampionKey name exactly; Enum.Parse throws otherwise,
                // and the key's integer selects the sprite.
                _rewardImage.sprite = _championSprites.GetSprite((int)System.Enum.Parse(typeof(ChampionKey), reward.value));

                break;
            default:
                // Any other type logs an error and falls back to showing the raw value
                // upper-cased.
                Debug.LogError($">>> UgRewardPopup: {reward.type} is wrong reward.");
                _rewardText.text = reward.value.ToUpper();
                break;
        }
    }
}
