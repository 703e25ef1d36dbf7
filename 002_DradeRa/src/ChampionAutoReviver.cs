/*
 * Revives the champion after it dies. Awake caches the required ChampionController and finds a
 * HUDController in the scene, and OnEnable subscribes ChampionDied to the death event. On each
 * death, the wait runs either as a HUD countdown whose end event triggers the revive, or as a
 * coroutine. After the revive, OnChampionRevived receives the controller. Initialize or the
 * setters change the next wait, which defaults to 5 seconds with the HUD on.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Automatically revives champions after a specified respawn time, and optional HUD countdown.
/// </summary>
[RequireComponent(typeof(ChampionController))]
public class ChampionAutoReviver : MonoBehaviour
{
    public Delegates.VoidActorDelegate OnChampionRevived;

    private int _respawnWaitTime = 5;
    private bool _showHud = true;
    private ChampionController _championController;
    private HUDController _hudController;

    private void Awake()
    {
        _championController = GetComponent<ChampionController>();

        if (_championController == null)
        {
            Debug.LogError(">>>ChampionReviveAfterCooldown No ChampionController component attached");
            Destroy(this);
        }

        _hudController = FindObjectOfType<HUDController>();

        if (_hudController == null)
        {
            Debug.LogWarning(">>>ChampionReviveAfterCooldown No Hud controller component in scene");
        }
    }

    private void OnEnable()
    {
        _championController.OnActorDead += ChampionDied;
    }

    public void Initialize(int respawnWaitTime, bool showHud)
    {
        SetRespawnWaitTime(respawnWaitTime);
        ShowInHud(showHud);
    }

    public void ShowInHud(bool show)
    {
        _showHud = show;
    }

    public void SetRespawnWaitTime(int timeForRespawn)
    {
        _respawnWaitTime = timeForRespawn;
    }

    private void ChampionDied()
    {
        if (ShouldShowCounter())
        {
            _hudController.ShowCountdown(_respawnWaitTime, 1f, false);
            // The handler is attached after the countdown starts, and ReviveChampion detaches it,
            // so each countdown revives once.
            _hudController.OnCountdownEnd += ReviveChampion;
        }
        else
        {
            StartCoroutine(ReviveChampionAfterCooldown());
        }
    }

    private bool ShouldShowCounter()
    {
        // A zero or negative wait, or no HUD in the scene, takes the coroutine path even when
        // showing is on.
        return _showHud && _hudController != null && _respawnWaitTime > 0;
    }

    private IEnumerator ReviveChampionAfterCooldown()
    {
        yield return new WaitForSeconds(_respawnWaitTime);

        ReviveChampion();
    }

    private void ReviveChampion()
    {
        if (_hudController != null)
        {
            // This also runs on the coroutine path, where nothing was attached, and removing an
            // absent handler does nothing.
            _hudController.OnCountdownEnd -= ReviveChampion;
        }

        _championController.Revive();
        
        OnChampionRevived?.Invoke(_championController);
    
    }
}
