/*
 * Shows an aggro icon over an enemy minion while that minion's current target priority is a
 * champion that attacked an ally, and hides it otherwise. Initialize (from the canvas base) runs
 * first and records the actor as owner only when it is a MinionController. Start then removes the
 * component for the player's allies, hides the icon, and subscribes to the minion's
 * MinionTargetHandler priority changes and death. OnDestroy removes both subscriptions.
 */
using UnityEngine;

public class AggroUIElement : BaseUICanvasElement
{
    [SerializeField] private GameObject _aggroIcon;
    private Actor _owner;
    private MinionTargetHandler _targetHandler;

    protected override string AnchorStringName => "HealthBarAnchor";

    void Start()
    {
        DeactivateIfAllyWithPlayer();

        HandleInitialization();
    }

    #region Deactivate Functions
    private void DeactivateIfAllyWithPlayer()
    {
        ChampionController player = MobaTrainingParent.GetChampionPlayer();
        // Destroy on a component is deferred to the end of the frame, so HandleInitialization
        // still runs after this; OnDestroy then removes the subscriptions it makes.
        if (TargetValidationHelper.CheckTeam(_owner, player, TargetTeam.Ally))
        {
            Destroy(this);
        }
    }
    #endregion

    #region Initialization Functions
    private void HandleInitialization()
    {
        _aggroIcon.SetActive(false);

        // Non-minion actors never set _owner, so for them the icon simply stays hidden.
        if (_owner == null) return;

        if (!(_targetHandler = _owner.gameObject.GetComponent<MinionTargetHandler>()))
        {
            Debug.LogError(">>>AggroUIElement: actor does not have MinionTargetHandler");
            return;
        }

        // From here the icon is driven only by priority events, so it keeps its state until the
        // next change.
        _targetHandler.OnPriorityChanged += PriorityEvaluate;

        _owner.OnActorDead += OwnerDead;
    }

    private void OwnerDead()
    {
        DestroyElement();
    }

    public override void Initialize(Actor actor)
    {
        base.Initialize(actor);
        gameObject.name = "Aggro_" + actor.GetKeyName();

        // Any other actor type leaves _owner null, which HandleInitialization treats as nothing to
        // track.
        if (actor is MinionController)
        {
            _owner = actor;
        }
    }


    #endregion    

   
    private void OnDestroy()
    {
        if (_targetHandler)
            _targetHandler.OnPriorityChanged -= PriorityEvaluate;
        if (_owner != null)
            _owner.OnActorDead -= OwnerDead;
    }

    /// <summary>
    /// Only an ally-attacked priority whose attacker type is ChampionController or a subclass shows
    /// the icon; every other priority, including ally-attacked by a non-champion, hides it.
    /// </summary>
    void PriorityEvaluate(IMinionPriority priority)
    {
        if (priority is Priority_AllyAttacked priority_allyAttacker)
        {
            var attackerType = priority_allyAttacker.GetAttackerType();
            if (attackerType == typeof(ChampionController) || typeof(ChampionController).IsAssignableFrom(attackerType))
            {
                ShowAggro();
                return;
            }
        }

        DisableAggro();
    }

    #region display functions

    void ShowAggro()
    {
        _aggroIcon.SetActive(true);
    }

    void DisableAggro()
    {
        _aggroIcon.SetActive(false);
    }

    #endregion
}
