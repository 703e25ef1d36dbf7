/*
 * Drives one ability slot's cooldown display. Once Play enables the component, each LateUpdate
 * counts the cooldown down, fills the radial image by the fraction left and writes the seconds
 * remaining. The mask object stays visible during the cooldown and is hidden once it ends.
 * ResetCooldown starts a full cooldown, Stop disables the component, and SetParameters assigns the
 * slot's duration, key and color. A separate border timer counts down to zero each frame, and the
 * two border methods snap an image's scale to a given size.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AimSimulatorAbilityController : MonoBehaviour
{
    [SerializeField]
    private GameObject _cooldownMaskObject;
    public bool _isCooldown;
    public float _cooldown;
    public float _cooldownMax;
    public float _borderTime;
    public Image _cooldownImage;
    public TMP_Text _cooldownText;
    public Vector3 minSpriteScale;
    public Vector3 maxSpriteScale;
    public KeyAction keyAction;
    public ColorType colorType;
    private void Awake()
    {
        _cooldownImage.fillAmount = 0f;
        _cooldownText.text = "";
        // Starts disabled so LateUpdate does nothing until Play is called.
        enabled = false;
    }

    private void Start()
    {
        // Border scales are the starting scale shrunk or grown by 0.05 on x and y and 0.1 on z. A
        // 1,1,1 sprite gives 0.95,0.95,0.9 and 1.05,1.05,1.1.
        minSpriteScale = transform.localScale - new Vector3(0.05f, 0.05f, 0.1f);
        maxSpriteScale = transform.localScale + new Vector3(0.05f, 0.05f, 0.1f);
    }
    private void LateUpdate()
    {
        UpdateAbility();
        // Clamps overshoot from the last subtraction, so _borderTime never stays negative into the
        // next frame.
        if (_borderTime < 0.0f)
        {
            _borderTime = 0f;
        }

        if (_borderTime > 0f)
        {
            _borderTime -= Time.deltaTime;
        }
    }

    private void UpdateAbility()
    {
        if (_isCooldown)
        {
            UpdateCooldown();
            // UpdateCooldown clamps the value to 0 when it runs out, which ends the cooldown here;
            // the else branch then hides the mask on the next frame.
            if (_cooldown <= 0f)
            {
                _isCooldown = false;
            }
        }
        else if (_cooldownMaskObject.gameObject.activeSelf)
        {
            _cooldownMaskObject.gameObject.SetActive(false);
        }
    }

    private void UpdateCooldown()
    {
        _cooldown -= Time.deltaTime;
        if (_cooldown < 0.0f)
        {
            _cooldown = 0f;
            _cooldownImage.fillAmount = 0f;
            _cooldownText.text = "";
        }
        else
        {
            // Fraction of the cooldown left: 3 of 6 seconds gives 0.5.
            _cooldownImage.fillAmount = _cooldown / _cooldownMax;
            if (_cooldown > 1f)
            {
                _cooldownText.text = Mathf.Round(_cooldown).ToString();
            }
            else
            {
                // At or under one second, one decimal is shown: 0.46 becomes 4.6, rounds to 5, and
                // shows as 0.5.
                _cooldownText.text = (Mathf.Round(_cooldown * 10f) / 10f).ToString();
            }
            if (!_cooldownMaskObject.gameObject.activeSelf)
            {
                _cooldownMaskObject.gameObject.SetActive(true);
            }
        }
    }

    public void ResetCooldown()
    {
        _cooldown = _cooldownMax;
        _isCooldown = true;
    }

    public void Play()
    {
        enabled = true;
    }

    public void Stop()
    {
        enabled = false;
        _isCooldown = false;
    }

    public void SetParameters(float cdMax, KeyAction keyAction, ColorType colorType)
    {
        _cooldownMax = cdMax;
        this.keyAction = keyAction;
        this.colorType = colorType;
        _cooldownImage.fillAmount = 1f;
        if (_cooldown > 1f)
        {
            _cooldownText.text = Mathf.Round(_cooldown).ToString();
        }
        else
        {
            _cooldownText.text = (Mathf.Round(_cooldown * 10f) / 10f).ToString();
        }
    }

    public void BorderExpansion(Image imagen, Vector3 maxScale)
    {
        imagen.transform.localScale = maxScale;
    }

    public void BorderReduction(Image imagen, Vector3 minScale)
    {
        imagen.transform.localScale = minScale;
    }
}
