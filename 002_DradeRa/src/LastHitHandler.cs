/*
 * Counts an actor's kills and pays out their gold. The constructor hooks OnLastHit to the owner's
 * ActorLastHitEvent. Each last hit credits gold through KilledActor and then calls SpawnGold with
 * the same amount at the victim's position. KilledActor raises one of two counters by victim type
 * and fires that counter's event.
 */
using UnityEngine;

public class LastHitHandler {
    public event Delegates.VoidIntIntDelegate ChampionLastHitEvent;
    public event Delegates.VoidActorIntDelegate OnKilledChampion;

    private Actor _owner;
    private int _lastHits;
    private int _championsKilled = 0;

    public LastHitHandler(Actor owner) {
        _owner = owner;
        _owner.ActorLastHitEvent += OnLastHit;
    }

    public void OnLastHit(AttackResult attackResult) {
        KilledActor(attackResult.target, attackResult.gold);
        _owner.GoldManager.SpawnGold(attackResult.gold, attackResult.target.transform.position);
    }

    public void KilledActor(Actor actorKilled, int givenGold) {
        _owner.GoldManager.IncreaseGold(givenGold);

        // Gold is credited before the switch, so ChampionLastHitEvent reports a balance that
        // already includes this kill. Other actor types pay gold but change no counter.
        switch (actorKilled.ActorDataSo.ActorType) {
            case ActorType.Minion:
            case ActorType.Dummy:
                _lastHits++;
                ChampionLastHitEvent?.Invoke(_lastHits, _owner.GoldManager.GetGold());
                break;
            case ActorType.Champion:
                _championsKilled++;
                OnKilledChampion?.Invoke(actorKilled, _championsKilled);
                break;
        }
    }

    public int GetLastHits() {
        return _lastHits;
    }

    public int GetChampionsKilled() {
        return _championsKilled;
    }

    public void Reset() {
        _lastHits = 0;
        _championsKilled = 0;
    }
}
