/*
 * Runs one key-press ability slot that alternates between a cooldown countdown and a reaction
 * window, and scores presses through an ITargetSolver. SetParameters must run first to supply the
 * cooldown, reaction limit, key and solver. Play then starts a cooldown and enables the component,
 * so LateUpdate begins ticking. A press during the cooldown counts as an error. Once the cooldown
 * reaches zero, a press inside the reaction window counts as a success, while letting the window
 * lapse counts as an error; either way a new cooldown starts, and the matching border image is
 * enlarged for half a second.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DodgeCooldownAbilityController : MonoBehaviour
{
    #region Serialized
    [SerializeField] private GameObject _cooldownMaskObject;
    #endregion

    #region Serialized for prefabs
    public Image cooldownImage;
    public Image errorImage;
    public Image successImage;
    public TMP_Text cooldownText;
    /// <summary>
    /// Start overwrites both scale fields with the object's own scale minus and plus a small
    /// offset, so inspector values are replaced.
    /// </summary>
    public Vector3 _minSpriteScale;
    public Vector3 _maxSpriteScale;
    #endregion

    #region Private and protected
    /// <summary>
    /// True while the countdown runs; false means the reaction window is open and _reactionTime is
    /// accumulating.
    /// </summary>
    private bool _isCooldown;
    /// <summary>
    /// _borderTime counts down the half second a border image stays enlarged after a success or
    /// error.
    /// </summary>
    private float _cooldown, _reactionTime, _borderTime;
    private FloatLogaritmic _cooldownMax, _maxReactionTime;
    private KeyAction _keyAction;
    #endregion

    #region Serialized
    [SerializeField] private TMP_Text _keyBindText;
    #endregion

    #region Target Solver references
    ITargetSolver _targetSolver;
    #endregion

    private void Awake()
    {
        cooldownImage.fillAmount = 0;
        cooldownText.text = "";
        // Starts disabled so LateUpdate does nothing until Play is called after SetParameters.
        enabled = false;
    }

    private void Start()
    {
        _minSpriteScale = transform.localScale - new Vector3(0.05f, 0.05f, 0.1f);
        _maxSpriteScale = transform.localScale + new Vector3(0.05f, 0.05f, 0.1f);
    }

    private void LateUpdate()
    {
        // Ability logic runs before the border timer, so an Error or Success this frame sets
        // _borderTime to 0.5 before it is decremented.
        UpdateAbility();
        if (_borderTime < 0) _borderTime = 0;
        if (_borderTime > 0)
        {
            _borderTime -= Time.deltaTime;
        }
        else
        {
            BorderReduction(successImage, _minSpriteScale);
            BorderReduction(errorImage, _minSpriteScale);
        }
    }

    private void UpdateAbility()
    {
        if (_isCooldown)
        {
            UpdateCooldown();
            // UpdateCooldown clamps the value to zero, so this fires on the frame the countdown
            // finishes, and a press on that same frame already counts as a success.
            if (_cooldown <= 0)
            {
                _isCooldown = false;
                if (InputManager.GetKeyDown(_keyAction))
                {
                    if (!PopupsManager.instance.currentPopup)
                    {
                        Success();
                    }
                }
            }
            else
            {
                if (InputManager.GetKeyDown(_keyAction) && !PopupsManager.instance.currentPopup)
                {
                    // ResetCooldown is not called here, so the window that opens after this
                    // cooldown starts counting from -1, one extra second below the reaction limit.
                    _reactionTime = -1; // Para que rompa en tiempo de reacción y no comience a subir
                    Error();
                }
            }
        }
        else
        {
            _reactionTime += Time.deltaTime;
            // Exceeding the limit without a press is scored as a miss and immediately begins a new
            // cooldown; the press check is skipped that frame.
            if (_reactionTime > _maxReactionTime.GetValue())
            {
                Error();
                ResetCooldown();
            }
            else
            {
                if (InputManager.GetKeyDown(_keyAction) && !PopupsManager.instance.currentPopup)
                {
                    Success();
                }
            }
            // The activeSelf check avoids calling SetActive every frame while the window is open.
            if (_cooldownMaskObject.gameObject.activeSelf) _cooldownMaskObject.gameObject.SetActive(false);
        }
    }

    private void UpdateCooldown()
    {
        _cooldown -= Time.deltaTime;
        if (_cooldown < 0)
        {
            _cooldown = 0;
            cooldownImage.fillAmount = 0;
            cooldownText.text = "";
            BorderReduction(successImage, _minSpriteScale);
            BorderReduction(errorImage, _minSpriteScale);
        }
        else
        {
            // Fill is the remaining fraction, e.g. 2 s left of a 4 s cooldown gives 0.5.
            cooldownImage.fillAmount = _cooldown / _cooldownMax.GetValue();
            // Above one second the label shows whole seconds (3.6 gives "4"); otherwise it shows
            // tenths (0.46 gives "0.5").
            if (_cooldown > 1)
            {
                cooldownText.text = Mathf.Round(_cooldown).ToString();
            }
            else
            {
                cooldownText.text = (Mathf.Round(_cooldown * 10) / 10).ToString();
            }
            if (!_cooldownMaskObject.gameObject.activeSelf) _cooldownMaskObject.gameObject.SetActive(true);
        }
    }

    private void Error()
    {
        _targetSolver.AddFailure(ETargetTypes.Key, EFailureType.Missclick);
        _borderTime = 0.5f;
        if (_borderTime > 0)
        {
            BorderExpansion(errorImage, _maxSpriteScale);
        }
        AudioManager.instance.PlayEffectUp(1);
        // Forces the success border back to small so only the error border stays enlarged.
        BorderReduction(successImage, _minSpriteScale);
        BorderExpansion(errorImage, _maxSpriteScale);
    }

    private void Success()
    {
        _targetSolver.AddSuccess(ETargetTypes.Key);
        _borderTime = 0.5f;
        if (_borderTime > 0)
        {
            BorderExpansion(successImage, _maxSpriteScale);
        }
        AudioManager.instance.PlayEffectUp(0);
        // A success always starts a new cooldown, whether it came from the reaction window or from
        // the frame the cooldown ended.
        ResetCooldown();
    }

    /// <summary>
    /// Returns the slot to the cooldown phase with a full countdown and a zeroed reaction counter.
    /// </summary>
    private void ResetCooldown()
    {
        _cooldown = _cooldownMax.GetValue();
        _reactionTime = 0;
        _isCooldown = true;
    }

    #region Public
    public void Play()
    {
        ResetCooldown();
        enabled = true;
    }

    public void Stop()
    {
        enabled = false;
        // Play later sets _isCooldown again through ResetCooldown, so a stopped slot restarts with
        // a full cooldown.
        _isCooldown = false;
    }

    public void SetParameters(FloatLogaritmic cooldownMax, FloatLogaritmic maxReactionTime, KeyAction keyAction, ITargetSolver targetSolver)
    {
        _targetSolver = targetSolver;
        _cooldownMax = cooldownMax;
        _cooldown = _cooldownMax.GetValue();
        _maxReactionTime = maxReactionTime;
        _keyAction = keyAction;
        _keyBindText.text = InputManager.GetKeyCodeStringByAction(_keyAction);
        // The display starts full and labelled with the full cooldown, using the same
        // whole-seconds or tenths rule as UpdateCooldown.
        cooldownImage.fillAmount = 1;
        if (_cooldown > 1)
        {
            cooldownText.text = Mathf.Round(_cooldown).ToString();
        }
        else
        {
            cooldownText.text = (Mathf.Round(_cooldown * 10) / 10).ToString();
        }
    }

    /// <summary>
    /// Only sets localScale; nothing animates the change.
    /// </summary>
    public void BorderExpansion(Image imagen, Vector3 maxScale)
    {
        imagen.transform.localScale = maxScale;
    }

    public void BorderReduction(Image imagen, Vector3 minScale)
    {
        imagen.transform.localScale = minScale;
    }
    #endregion
}
