using UnityEngine;
using UnityEngine.UI;

// One displayed buff: stacks text, countdown radial (with child clock hands)
// and a status icon. Bind(Buff) wires it to aggregated behaviour;
// SetStacks/SetIcon/SetText/SetRadial let any system drive it without
// a Buff object.
public class BuffIconUI : MonoBehaviour
{
    [SerializeField] private Image _icon;

    // Image with Fill Method = Radial 360, Origin Top, Clockwise, whose fill
    // is driven from 0 (empty) to 1 (full) over the buff duration.
    // Enabled only while a temporary buff is active; nothing is shown for
    // permanent buffs.
    [SerializeField]
    [Tooltip("Overlay filled with the elapsed part of the countdown. Hidden while the buff is permanent.")]
    private Image _radial;

    // Root holding the clock hands; shown only while the radial is running.
    [Tooltip("Root holding the fixed (12 o'clock) and moving clock hands. Shown only while the radial is running.")]
    [SerializeField] private GameObject _handsRoot;

    // Thin elongated image whose rect.pivot sits at its base; it is rotated to
    // follow the edge of the radial as it fills. Mount it at the icon center
    // with local rotation/position zero so localEulerAngles becomes meaningful.
    [Tooltip("Thin image with pivot at its base, placed at the icon center. Rotated to follow the radial edge.")]
    [SerializeField] private RectTransform _movingHand;

    [SerializeField] private TMPro.TMP_Text _stacksText;

    private Buff _buff;
    private float _radialDuration;
    private float _radialElapsed;

    public Buff Buff => _buff;

    private void Awake()
    {
        // Starts with the radial and hands hidden until a timer is set.
        ClearRadial();
    }

    // Follows an aggregated buff: icon, stacks and duration all driven by it.
    public void Bind(Buff buff)
    {
        // Drops any previous buff's events so only the new buff drives this icon.
        Unbind();
        _buff = buff;
        _buff.OnStacksChanged += RefreshStacks;
        _buff.OnTimerChanged += RefreshTimer;
        SetIcon(buff.HudIcon);
        // Pulls the current state once, since the events only report later changes.
        RefreshStacks(buff.Stacks);
        RefreshTimer();
    }

    public void SetIcon(Sprite icon)
    {
        _icon.sprite = icon;
    }

    // Shows arbitrary text (stacks label, an amount, its own color/format...).
    public void SetText(string text)
    {
        if (_stacksText) _stacksText.text = text ?? string.Empty;
    }

    // Shows a stack count; an empty label when there are none.
    public void SetStacks(int stacks)
    {
        SetText(stacks > 0 ? stacks.ToString() : string.Empty);
    }

    // Runs the radial countdown over duration seconds; zero duration hides it.
    public void SetRadial(float duration, float elapsed = 0f)
    {
        // Zero or negative duration is treated as permanent: radial and hands are hidden.
        if (duration <= 0f)
        {
            ClearRadial();
            return;
        }

        _radialDuration = duration;
        _radialElapsed = elapsed;
        _radial.enabled = true;
        SetHandsVisible(true);
        UpdateRadialFill();
    }

    public void ClearRadial()
    {
        _radialDuration = 0f;
        _radialElapsed = 0f;
        _radial.enabled = false;
        SetHandsVisible(false);
    }

    // Advances the radial countdown from 0 to 1 (full circuit).
    private void Update()
    {
        // Permanent or cleared icons skip the countdown entirely.
        if (_radialDuration <= 0f) return;
        _radialElapsed += Time.deltaTime;
        UpdateRadialFill();
    }

    // Maps progress 0..1 to the radial fill and to the hand angle (negative z-
    // rotation reproduces Clockwise).
    private void UpdateRadialFill()
    {
        // Clamped so the dial stays full once elapsed passes duration, e.g. 5.5s of a 5s timer
        // stays at 1.
        float progress = Mathf.Clamp01(_radialElapsed / _radialDuration);
        _radial.fillAmount = progress;
        if (_movingHand)
        {
            // -fillAmount * 360 z-rotation sweeps clockwise from 12 (matching
            // the Origin Top + Clockwise radial fill).
            _movingHand.localEulerAngles = new Vector3(0f, 0f, -progress * 360f);
        }
    }

    private void SetHandsVisible(bool visible)
    {
        if (_handsRoot) _handsRoot.SetActive(visible);
    }

    private void RefreshStacks(int stacks)
    {
        // Single-stack buffs show no number, even with stacks at 1.
        if (_buff.MaxStacks > 1) SetStacks(stacks);
        else SetText(string.Empty);
    }

    private void RefreshTimer()
    {
        SetRadial(_buff.TimerDuration, _buff.ElapsedTime);
    }

    private void Unbind()
    {
        // Unity's boolean check skips unsubscribing from a destroyed Buff.
        if (_buff)
        {
            _buff.OnStacksChanged -= RefreshStacks;
            _buff.OnTimerChanged -= RefreshTimer;
        }
        _buff = null;
    }

    private void OnDestroy()
    {
        Unbind();
    }
}
