/*
 * Watches the dropdown's expanded state each LateUpdate and, only when it changes, tweens the
 * arrow's local Z rotation to its rest angle plus 180 or back to the rest angle, using unscaled
 * time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Custom dropdown behaviour: while the dropdown is showing, the arrow next to it flips.
/// </summary>
[RequireComponent(typeof(TMPro.TMP_Dropdown))]
public class DropdownArrow : MonoBehaviour
{
    [SerializeField] private RectTransform _arrow;
    [SerializeField] private float _duration = 0.15f;

    TMPro.TMP_Dropdown _dropdown;
    float _closedZ;
    bool _isOpen;

    void Awake()
    {
        _dropdown = GetComponent<TMPro.TMP_Dropdown>();

        if (_arrow)
            _closedZ = _arrow.localEulerAngles.z;
    }

    void LateUpdate()
    {
        if (!_arrow || _dropdown.IsExpanded == _isOpen)
            return;

        _isOpen = _dropdown.IsExpanded;
        // Stops any running flip so that a quick reopen starts from the current angle.
        _arrow.DOKill();
        _arrow.DOLocalRotate(new Vector3(0f, 0f, _isOpen ? _closedZ + 180f : _closedZ), _duration)
              .SetEase(Ease.OutCubic).SetUpdate(true).SetLink(_arrow.gameObject);
    }
}
