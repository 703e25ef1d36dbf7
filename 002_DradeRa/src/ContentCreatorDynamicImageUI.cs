/*
 * Sets this Image's sprite once, in Awake, from the subscribed content creator's sprite set by
 * _spriteKey, so later changes are not picked up.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ContentCreatorDynamicImageUI : MonoBehaviour
{
    [SerializeField] private string _spriteKey = "Main";

    private void Awake()
    {
        GetComponent<Image>().sprite = ContentCreatorsDataManager.GetContentCreatorSprite(SubscriptionHandler.ContentCreator, _spriteKey);
    }
}
