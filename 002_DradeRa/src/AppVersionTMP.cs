/*
 * Writes EasingUtil.GetVersion() into the attached text whenever the component is enabled.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_Text))]
public class AppVersionTMP : MonoBehaviour
{
    [SerializeField] TMP_Text _text;

    void OnEnable()
    {
        _text.text = EasingUtil.GetVersion();
    }
}
