/*
 * Runs a smite timing target. Health is taken away from outside through TakeDamage. Once health
 * falls to the threshold, Update starts timing how long the smite window has been open. A press of
 * the interact key during that window spawns gold and reports success. An early press reports
 * failure. If health reaches zero first, failure is reported and smites are blocked for half a
 * second.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SmiteWarmUpTarget : BaseClickTarget
{
    [SerializeField]
    private Image _healthBarImage;

    [SerializeField]
    private TMP_Text _healthNumber;

    public Delegates.VoidVoidDelegate OnSucces;
    public Delegates.VoidVoidDelegate OnFailure;

    private bool _alive;

    /// <summary>
    /// These are logarithmic values read through GetValue. SetParameters must run before Update or
    /// TakeDamage, or they are null.
    /// </summary>
    private IntLogaritmic _thresHold;
    private IntLogaritmic _maxHealth;

    private bool _inSmiteThreshold;

    private int _currenthealth = 100;
    /// <summary>
    /// A value of -1 means the window has not opened yet. GetLostTimeSmite then reports -1000.
    /// </summary>
    private float _lostTimeSmite = -1;

    private int _gold = 21;

    private bool _canTakeSmite;

    private const float INVULNERABLE_TIME = 0.5f;

    /// <summary>
    /// The fill is current over maximum, so 40 of 100 health gives a bar of 0.4. Once the target is
    /// no longer alive, further damage is ignored.
    /// </summary>
    public void TakeDamage(int damage)
    {
        if (!_alive)
        {
            return;
        }
        _currenthealth -= damage;

        _healthNumber.text = _currenthealth.ToString();
        _healthBarImage.fillAmount = (_currenthealth / (float)_maxHealth.GetValue());

        if (_currenthealth <= 0)
        {
            _alive = false;
            OnFailure?.Invoke();
            StartCoroutine(Invulnerable());
        }
    }

    /// <summary>
    /// The increment runs before the threshold check, so time starts counting on the frame after
    /// the window opens. On the opening frame the value stays 0.
    /// </summary>
    private void Update()
    {
        if (_inSmiteThreshold)
        {
            _lostTimeSmite += Time.deltaTime;
        }
        if (_currenthealth <= _thresHold.GetValue() && !_inSmiteThreshold)
        {
            _inSmiteThreshold = true;
            _lostTimeSmite = 0;
        }
    }

    /// <summary>
    /// Presses of any other key are ignored. Presses during the invulnerable window after a death
    /// are dropped before any success or failure is reported.
    /// </summary>
    public override void OnClick(KeyAction key)
    {
        if (key != _interactKeyAction)
        {
            return;
        }

        if (!_canTakeSmite)
        {
            return;
        }

        if (!_inSmiteThreshold)
        {
            OnFailure?.Invoke();
        }
        else
        {
            SpawnGold(_gold, transform.position);
            OnSucces?.Invoke();
        }
    }

    /// <summary>
    /// This restores full health and closes the smite window. Unlike SetParameters, it also
    /// refreshes the health bar fill.
    /// </summary>
    public void ResetTarget()
    {
        _alive = true;
        _lostTimeSmite = -1;
        _inSmiteThreshold = false;
        _currenthealth = _maxHealth.GetValue();

        _healthNumber.text = _currenthealth.ToString();
        _healthBarImage.fillAmount = (_currenthealth / (float)_maxHealth.GetValue());
    }

    public void SetParameters(IntLogaritmic thresHold, IntLogaritmic maxHealth)
    {
        _alive = true;
        _canTakeSmite = true;
        _thresHold = thresHold;
        _maxHealth = maxHealth;
        _currenthealth = _maxHealth.GetValue();

        _healthNumber.text = _currenthealth.ToString();
    }

    private IEnumerator Invulnerable()
    {
        _canTakeSmite = false;

        yield return new WaitForSeconds(INVULNERABLE_TIME);

        _canTakeSmite = true;
    }

    private void SpawnGold(int gold, Vector3 position)
    {
        CanvasUIElementsSpawner.instance.InstantiateGold(gold, position);
    }

    public KeyAction GetInteractionKey()
    {
        return _interactKeyAction;
    }

    /// <summary>
    /// Converts seconds to whole milliseconds, truncated. For example, 0.2537 seconds gives 253.
    /// </summary>
    public int GetLostTimeSmite()
    {
        return (int)(_lostTimeSmite * 1000);
    }

    public bool IsAlive()
    {
        return _alive;
    }
}
