/*
 * Stands in for a pawn until _timeForSpawn seconds have passed since Initialize. It then spawns
 * the real pawn from _pawnPrefab at the target position, passes on its own data and its hit and
 * miss listeners, initializes that pawn and destroys itself.
 */
using UnityEngine;

public class AfterIndicationSpawnCasteablePawn : MonoBehaviour, ICasteablePawn
{
    [SerializeField] GameObject _pawnPrefab;
    [SerializeField] float _timeForSpawn;
    BaseCasteable _baseCasteable;
    CasteablePawnData _casteablePawnData;
    float _elapsedTime;
    bool _hasSpawned;
    public event Delegates.VoidVoidDelegate OnPawnHitEvent;
    public event Delegates.VoidVoidDelegate OnPawnMissedEvent;

    public void Initialize()
    {
        _elapsedTime = 0;
        _hasSpawned = false;
    }

    public void SetPawnData(BaseCasteable baseCasteable, CasteablePawnData casteablePawnData)
    {
        _baseCasteable = baseCasteable;
        _casteablePawnData = casteablePawnData;
    }

    void Update()
    {
        _elapsedTime += Time.deltaTime;
        // _hasSpawned keeps the spawn to one, even if Update runs again before Destroy takes
        // effect.
        if (_elapsedTime >= _timeForSpawn && _hasSpawned == false)
        {
            _hasSpawned = true;
            FinishedIndication();
        }
    }

    public void FinishedIndication()
    {
        Vector3 position = _casteablePawnData.targetPosition;
        GameObject instantiatedPawn = Instantiate(_pawnPrefab);
        instantiatedPawn.transform.position = position;
        ICasteablePawn skillshot = instantiatedPawn.GetComponent<ICasteablePawn>();

        if (skillshot == null)
        {
            Debug.LogError(">>>Spawned a skillshot without its component attached.");
            return;
        }

        // This forwards the listeners subscribed at this moment, because the event's current
        // delegate is what gets added; later subscribers here are not carried over.
        skillshot.OnPawnHitEvent += OnPawnHitEvent;
        skillshot.OnPawnMissedEvent += OnPawnMissedEvent;
        skillshot.SetPawnData(_baseCasteable, _casteablePawnData);
        skillshot.Initialize();
        Destroy(gameObject);
    }
}
