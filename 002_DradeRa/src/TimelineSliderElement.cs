/*
 * Timeline step view whose sprite and label an initializer can set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimelineSliderElement : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private TMP_Text _text;

    public void SetSprite(Sprite sprite)
    {
        // Missing references are skipped, so prefabs may omit the image or the text.
        if (_image)
        {
            _image.sprite = sprite;
        }
    }

    public void SetText(string text)
    {
        if (_text)
        {
            _text.text = text;
        }
    }
}
