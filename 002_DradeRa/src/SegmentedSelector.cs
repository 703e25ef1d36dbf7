/*
 * Implements a segmented tab control in which a pill RectTransform glides under the selected
 * option's tab each frame and can stretch to that tab's width plus padding. Selections come from
 * the option buttons wired in Awake or from Select and SelectImmediate, and all of them go through
 * SetIndex. SetIndex bolds the chosen label and raises both the UnityEvent and the C# event with
 * the index. Per-option interactable flags, kept in arrays sized by EnsureState, block selection,
 * dim the labels and darken the optional background while any option is off. Start forces a layout
 * rebuild, selects the clamped default with notification and snaps the pill into place.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SegmentedSelector : MonoBehaviour
{
    [Serializable]
    public class Option
    {
        public RectTransform tab;
        public TMP_Text label;
        public Button button;
    }

    [Serializable]
    public class IndexEvent : UnityEvent<int> { }

    [Header("Selector pill")]
    [SerializeField] private RectTransform _selector;
    [SerializeField] private float _widthPadding;

    [Header("Options (left → right)")]
    [SerializeField] private List<Option> _options = new List<Option>();
    [SerializeField] private bool _matchWidth = true;

    [Header("Selected label")]
    [SerializeField] private bool _boldSelected = true;

    [Header("Disabled look")]
    [Range(0f, 1f), SerializeField] private float _disabledLabelAlpha = 0.35f;
    [Tooltip("Optional inner background image, darkened while any option is disabled.")]
    [SerializeField] private Image _background;
    [FormerlySerializedAs("_disabledBackgroundGrey")]
    [Range(0f, 1f), SerializeField] private float _disabledBackgroundDarken = 0.35f;

    [Header("Animation")]
    [SerializeField] private float _moveSpeed = 12f;

    [Header("Initial")]
    [SerializeField] private int _defaultIndex;

    [Header("Events")]
    public IndexEvent OnSelectionChanged;
    public event Action<int> SelectionChanged;

    /// <summary>
    /// -1 means nothing is selected yet, so the first Select of any valid index goes through.
    /// </summary>
    public int SelectedIndex { get; private set; } = -1;
    private RectTransform _targetTab;

    private bool[] _interactable;
    /// <summary>
    /// Each label's original alpha, restored when that option is made interactable again.
    /// </summary>
    private float[] _enabledLabelAlpha;
    private Color _backgroundEnabledColor;
    /// <summary>
    /// Makes the first background color seen the fixed baseline, so a later refresh never takes an
    /// already darkened color as the enabled one.
    /// </summary>
    private bool _backgroundColorCached;

    public int Count => _options.Count;

    void Awake()
    {
        EnsureState();

        for (int i = 0; i < _options.Count; i++)
        {
            // Copies the loop variable so each listener captures its own index.
            int index = i;
            var button = _options[i].button;
            if (button != null)
            {
                button.onClick.AddListener(() => Select(index));
            }
        }
    }

    private void EnsureState()
    {
        // Rebuilds only when the arrays are missing or the option count has changed; a rebuild
        // marks every option interactable and re-reads alphas from the current label colors.
        if (_interactable != null && _interactable.Length == _options.Count) return;

        _interactable = new bool[_options.Count];
        _enabledLabelAlpha = new float[_options.Count];

        for (int i = 0; i < _options.Count; i++)
        {
            _interactable[i] = true;
            _enabledLabelAlpha[i] = _options[i].label != null ? _options[i].label.color.a : 1f;
        }
    }

    private bool IsInteractable(int index)
    {
        // Treats missing state or an out-of-range index as interactable; the public callers do
        // their own range checks.
        return _interactable == null || index < 0 || index >= _interactable.Length || _interactable[index];
    }

    void Start()
    {
        if (_options.Count > 0 && _options[0].tab != null)
        {
            // Rebuilds the tabs' parent layout so tab positions and widths are final before the
            // first snap reads them.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_options[0].tab.parent as RectTransform);
        }

        // Keeps the default in range, e.g. _defaultIndex 5 with three options gives 2, and a
        // negative value gives 0.
        int initial = Mathf.Clamp(_defaultIndex, 0, Mathf.Max(0, _options.Count - 1));
        SetIndex(initial, notify: true);
        SnapToTarget();
    }

    public void Select(int index)
    {
        // Selecting the current index again is ignored, so no duplicate events fire;
        // SelectImmediate skips this check and notifies again.
        if (index < 0 || index >= _options.Count || index == SelectedIndex) return;
        if (!IsInteractable(index)) return;
        SetIndex(index, notify: true);
    }

    public void SelectImmediate(int index)
    {
        if (index < 0 || index >= _options.Count) return;
        if (!IsInteractable(index)) return;
        SetIndex(index, notify: true);
        SnapToTarget();
    }

    public void SetOptionInteractable(int index, bool interactable)
    {
        if (index < 0 || index >= _options.Count) return;
        EnsureState();

        _interactable[index] = interactable;

        var option = _options[index];
        if (option.button != null) option.button.interactable = interactable;

        if (option.label != null)
        {
            var c = option.label.color;
            c.a = interactable ? _enabledLabelAlpha[index] : _disabledLabelAlpha;
            option.label.color = c;
        }

        // Re-evaluated after every change because the background depends on all options, not just
        // this one.
        RefreshBackgroundGrey();
    }

    private void RefreshBackgroundGrey()
    {
        if (_background == null || _interactable == null) return;

        if (!_backgroundColorCached)
        {
            _backgroundEnabledColor = _background.color;
            _backgroundColorCached = true;
        }

        bool anyDisabled = false;
        for (int i = 0; i < _interactable.Length; i++)
        {
            if (!_interactable[i])
            {
                anyDisabled = true;
                break;
            }
        }

        if (anyDisabled)
        {
            // Moves each channel toward black by the darken factor, e.g. 0.35 turns 0.8 into 0.52;
            // alpha is then restored because black's alpha is 1.
            Color c = Color.Lerp(_backgroundEnabledColor, Color.black, _disabledBackgroundDarken);
            c.a = _backgroundEnabledColor.a;
            _background.color = c;
        }
        else
        {
            _background.color = _backgroundEnabledColor;
        }
    }

    private void SetIndex(int index, bool notify)
    {
        SelectedIndex = index;
        // Update and SnapToTarget read this tab to place the pill.
        _targetTab = _options[index].tab;

        if (_boldSelected)
        {
            for (int i = 0; i < _options.Count; i++)
                SetBold(_options[i].label, i == index);
        }

        if (notify)
        {
            OnSelectionChanged?.Invoke(index);
            SelectionChanged?.Invoke(index);
        }
    }

    void Update()
    {
        if (_targetTab == null || _selector == null) return;

        // Frame-rate independent exponential smoothing.
        float k = 1f - Mathf.Exp(-_moveSpeed * Time.deltaTime);

        _selector.position = Vector3.Lerp(_selector.position, _targetTab.position, k);

        if (_matchWidth)
        {
            Vector2 size = _selector.sizeDelta;
            size.x = Mathf.Lerp(size.x, _targetTab.rect.width + _widthPadding, k);
            _selector.sizeDelta = size;
        }
    }

    private void SnapToTarget()
    {
        if (_targetTab == null || _selector == null) return;

        _selector.position = _targetTab.position;

        if (_matchWidth)
        {
            Vector2 size = _selector.sizeDelta;
            size.x = _targetTab.rect.width + _widthPadding;
            _selector.sizeDelta = size;
        }
    }

    private static void SetBold(TMP_Text text, bool bold)
    {
        if (text == null) return;

        // Adds or clears only the Bold flag and keeps any other font styles.
        if (bold) text.fontStyle |= FontStyles.Bold;
        else text.fontStyle &= ~FontStyles.Bold;
    }
}
