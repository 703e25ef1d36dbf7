/*
 * Pays a fixed amount of gold to subscribers at a fixed interval while active. One coroutine loop
 * checks a shared active flag. The start and stop methods guard on that flag, so repeated calls
 * never run two loops at once.
 */
using System.Collections;
using UnityEngine;

public class PassiveGoldHandler : MonoBehaviour
{
    public Delegates.VoidIntDelegate OnWinPassiveGold;

    private bool _isActive;

    private float _secondsBetweenGold;

    private int _passiveGoldIncomeValue;
    private Coroutine passiveIncomeCoroutine;

    /// <summary>
    /// The interval defaults to one second. With an income of 10, a running loop therefore pays 10
    /// about every second.
    /// </summary>
    public void Initialize(int newPassiveGoldIncomeValue, float newSecondsBetweenGold = 1)
    {
        _secondsBetweenGold = newSecondsBetweenGold;
        _passiveGoldIncomeValue = newPassiveGoldIncomeValue;
    }

    private IEnumerator PassiveIncome()
    {
        // The loop waits before it pays. The first payout comes one full interval after the start,
        // and a stop partway through an interval pays nothing for it.
        while (_isActive)
        {
            yield return new WaitForSeconds(_secondsBetweenGold);
            OnWinPassiveGold?.Invoke(_passiveGoldIncomeValue);
        }
    }

    /// <summary>
    /// This hides MonoBehaviour.StartCoroutine so it can be hooked straight onto void events. The
    /// early return keeps a second start from stacking another loop.
    /// </summary>
    public new void StartCoroutine()
    {
        if (_isActive)
        {
            return;
        }
        _isActive = true;
        passiveIncomeCoroutine = StartCoroutine(PassiveIncome());
    }

    public new void StopCoroutine()
    {
        if (!_isActive)
        {
            return;
        }
        _isActive = false;
        if (passiveIncomeCoroutine==null)
        {
            return;
        }
        base.StopCoroutine(passiveIncomeCoroutine);
        passiveIncomeCoroutine = null;
    }

    /// <summary>
    /// This only clears the flag. A running loop still pays once more after its current wait, then
    /// exits.
    /// </summary>
    public void SetActive()
    {
        _isActive = false;
    }
}
