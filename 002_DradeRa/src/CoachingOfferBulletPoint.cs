using UnityEngine;
using TMPro;

// one bullet point of a coaching offer card
public class CoachingOfferBulletPoint : MonoBehaviour
{
    // text assigned to each bullet icon in the list of points from the coaching offer
    [SerializeField]
    private TextMeshProUGUI _text;

    // fill in the text
    public void Setup(string text)
    {
        // Missing text shows as an empty label.
        _text.text = text;
    }
}
