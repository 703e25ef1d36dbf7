/*
 * Spawns the game's canvas UI in two groups. Floating feedback text for damage, gold and level-ups
 * goes onto the default canvas. Per-actor widgets (health bar, ability box, patience bar, aggro
 * marker) go under a CanvasGroup that is created lazily for each actor. Each per-actor widget is
 * initialized with its actor and added to that actor's spawnedCanvasElements. Callers reach the
 * spawner through the static instance, which is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasUIElementsSpawner : MonoBehaviour
{
    public static CanvasUIElementsSpawner instance;

    private ActorType _actorType = ActorType.Any;

    [SerializeField, Header("Transform groups")] private Transform _defaultCanvas;

    [SerializeField] private Transform _actorsContentCanvas;

    [SerializeField, Header("Attack UI prefabs")] private GameObject _attackDamageUI;
    [SerializeField] private GameObject _attackGoldUI;
    [SerializeField] private GameObject _levelUpUI;

    [SerializeField, Header("Health bar prefabs")] private GameObject _healthBarChampion;
    [SerializeField] private GameObject _healthBarMinion;
    [SerializeField] private GameObject _healthBarEpicMonster;
    [SerializeField] private GameObject _healthBarTower;

    [SerializeField, Header("Health bar prefab")] private GameObject _abilityBoxInfo;

    [SerializeField, Header("Patience bar prefab")] private GameObject _patienceBar;

    [SerializeField, Header("Minion Aggro prefab")] private GameObject _minionAggro;

    public void SetValidActorType(ActorType actorType)
    {
        _actorType = actorType;
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public TextUIElement InstantiateAttack(AttackResult attackResult, Vector3 position, Actor attacker = null)
    {
        // The prefab is spawned at the screen point of the world position, while Initialize also
        // receives the world position itself.
        GameObject instance = (GameObject)Instantiate(this._attackDamageUI, CameraController.MainCamera.WorldToScreenPoint(position), Quaternion.identity, this._defaultCanvas);
        TextUIElement component = instance.GetComponentInChildren<TextUIElement>();
        // Only the magnitude is shown and the sign picks the color: damage -15 shows "15" in
        // green, while 0 or 40 shows orange.
        component.Initialize(Mathf.Abs(attackResult.damage).ToString(), position);
        component.SetColor(attackResult.damage < 0 ? new Color(r: 0, g: 1, b: 0) : new Color(r: 1, g: 0.5f, b: 0));
        return component;
    }

    public TextUIElement InstantiateGold(int gold, Vector3 position, bool playAudio = true)
    {
        Color color = new Color();
        // Non-negative amounts get an explicit "+": 0 shows "+0" and 25 shows "+25", while -5
        // already carries its minus from ToString.
        string str = gold >= 0 ? "+" : "";
        GameObject instance = (GameObject)Instantiate(this._attackGoldUI, CameraController.MainCamera.WorldToScreenPoint(position), Quaternion.identity, this._defaultCanvas);
        TextUIElement component = instance.GetComponentInChildren<TextUIElement>();
        component.Initialize(str + gold.ToString(), position);

        // Only losses are recolored red; gains keep the prefab's own text color.
        if (gold < 0)
        {
            color = new Color(r: 1, g: 0, b: 0);
            component.SetColor(color);
        }

        if (playAudio)
            AudioManager.instance.PlayEffectUp(4);

        return component;
    }

    public TextUIElement InstantiateLvlUp(Vector3 position, bool playAudio = true)
    {
        // Spawned without a screen position; SetPosition then places it 5 world units above the
        // given point.
        GameObject instance = (GameObject)Instantiate(this._levelUpUI, this._defaultCanvas);
        TextUIElement component = instance.GetComponentInChildren<TextUIElement>();
        component.SetPosition(position + Vector3.up * 5);

        if (playAudio)
            AudioManager.instance.PlayEffectUp(13);

        return component;
    }

    public HealthBarUIElement InstantiateHealthBar(Actor actor)
    {
        HealthBarUIElement healthBar = null;
        // Each actor type maps to its own bar prefab, all parented under that actor's canvas
        // group.
        switch ((actor.ActorDataSo.ActorType))
        {
            case ActorType.Minion:
                healthBar = (Instantiate(_healthBarMinion, GetActorCanvasGroupParent(actor))).GetComponent<HealthBarUIElement>();
                break;
            case ActorType.Tower:
                healthBar = (Instantiate(_healthBarTower, GetActorCanvasGroupParent(actor))).GetComponent<HealthBarUIElement>();
                break;
            case ActorType.Monster:
                // A monster that is no minion (the smite microgame's target) takes the epic bar.
                if (actor is MinionController { epic: false })
                {
                    healthBar = Instantiate(_healthBarMinion, GetActorCanvasGroupParent(actor)).GetComponent<HealthBarUIElement>();
                }
                else
                {
                    healthBar = Instantiate(_healthBarEpicMonster, GetActorCanvasGroupParent(actor)).GetComponent<HealthBarUIElement>();
                    // The epic monster bar is scaled up sixfold after spawning.
                    healthBar.transform.localScale = Vector3.one * 6;
                }
                break;
            case ActorType.Champion:
            case ActorType.Dummy:
                healthBar = (Instantiate(_healthBarChampion, GetActorCanvasGroupParent(actor))).GetComponent<HealthBarUIElement>();
                break;
            default:
                // Unlisted types get no bar; healthBar stays null and the method returns null
                // below without registering anything.
                Debug.LogWarning(">>> AddHealthBar of " + actor.GetKeyName() + " type not processed");
                break;
        }

        if (healthBar == null)
            return null;

        // Initialize and registration run only after a prefab was chosen, so every registered bar
        // is bound to its actor.
        healthBar.Initialize(actor);

        actor.spawnedCanvasElements.Add(healthBar);

        return healthBar;
    }

    public AbilityBoxUIElement InstantiateAbilityController(Actor actor)
    {
        AbilityBoxUIElement abilityController = Instantiate(_abilityBoxInfo, GetActorCanvasGroupParent(actor)).GetComponent<AbilityBoxUIElement>();
        abilityController.Initialize(actor);

        actor.spawnedCanvasElements.Add(abilityController);

        return abilityController;
    }

    public PatienceBarUIElement InstantiatePatienceBar(Actor actor, PatienceDefinition patienceDefinition)
    {
        PatienceBarUIElement patienceBar = Instantiate(_patienceBar, GetActorCanvasGroupParent(actor)).GetComponent<PatienceBarUIElement>();
        patienceBar.Initialize(actor);
        // This overload feeds a PatienceDefinition through InitializeValues; the overload below
        // feeds a progression definition through InitializeSurvivalValues.
        patienceBar.PatienceBarHandler.InitializeValues(patienceDefinition);

        actor.spawnedCanvasElements.Add(patienceBar);

        return patienceBar;
    }

    public PatienceBarUIElement InstantiatePatienceBar(Actor actor, PatienceProgressionDefinition patienceProgressionDefinition)
    {
        PatienceBarUIElement patienceBar = Instantiate(_patienceBar, GetActorCanvasGroupParent(actor)).GetComponent<PatienceBarUIElement>();
        patienceBar.Initialize(actor);
        patienceBar.PatienceBarHandler.InitializeSurvivalValues(patienceProgressionDefinition);

        actor.spawnedCanvasElements.Add(patienceBar);

        return patienceBar;
    }

    #region CanvasUndefinedElements
    Transform GetActorCanvasGroupParent(Actor actor)
    {
        // The parent group is created on the first widget requested for an actor and reused for
        // every later one.
        if (actor.CanvasParent == null)
        {
            CreateCanvasGroupParent(actor);
        }

        return actor.CanvasParent.gameObject.transform;
    }

    private void CreateCanvasGroupParent(Actor actor)
    {
        // The group's name is built from the actor's key name plus a fixed suffix.
        CanvasGroup spawnedCanvasParent = new GameObject(actor.GetKeyName() + "_Element_Canvas_Parent_Group").AddComponent<CanvasGroup>();
        spawnedCanvasParent.transform.SetParent(_actorsContentCanvas);
        // SetParent keeps the world transform by default, which can leave a non-unit local scale
        // under the canvas, so the scale is reset here.
        spawnedCanvasParent.transform.localScale = Vector3.one;

        // Destroying the group when the actor raises OnSelfDestroy also removes every widget
        // parented under it.
        actor.OnSelfDestroy += () => Destroy(spawnedCanvasParent.gameObject);
        actor.SetCanvasElementsParent(spawnedCanvasParent);
    }

    #endregion
    public void AddAggroVisualizer(MinionController minionController)
    {
        // Unity's overloaded bool check also rejects objects that were destroyed but are still
        // referenced.
        if (!minionController)
        {
            // `is null` skips Unity's equality overload, so it matches only a true null reference;
            // a destroyed controller is logged with its key name instead.
            Debug.LogWarning(">>> AddAggroVisualizer of " + (minionController is null ? "null" : minionController.GetKeyName()) + " type not processed");
            return;
        }

        var aggroUIElement = (Instantiate(_minionAggro, GetActorCanvasGroupParent(minionController))).GetComponent<AggroUIElement>();
        aggroUIElement.Initialize(minionController);

        minionController.spawnedCanvasElements.Add(aggroUIElement);
    }
}
