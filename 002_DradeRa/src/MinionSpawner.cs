/*
 * Spawns timed waves of lane minions along a path and keeps kill statistics for them.
 * SetParameters must run first to supply the prefabs, path and settings. StartSpawner then resets
 * the counters and launches wave 0, and each further wave needs its own GenerateWave call. Each
 * wave runs as a coroutine that instantiates minions one second apart and gives each a
 * LaneMinionAI with the remaining path. Deaths come back through OnMinionKilledByActor into
 * AddDeadMinion, which updates the totals, the per-type last-hit data and the matching WaveData.
 * An optional coroutine toggles health-bar visibility for minions with this spawner's faction tag,
 * and LateUpdate switches the particles' layer by the player's distance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Spawner of minions in mobas
/// </summary>
public class MinionSpawner : MonoBehaviour
{
    /// <summary>
    /// Lista de prefabs de minions.
    /// </summary>
    private MinionController[] minionsPrefabs;

    /// <summary>
    /// Path map
    /// </summary>
    private Vector3[] path;

    /// <summary>
    /// List of inherited minions SO
    /// </summary>
    private List<MinionSO> minionsSO;

    /// <summary>
    /// Spawner faction, if it is enemy or not
    /// </summary>
    private bool isEnemy;

    /// <summary>
    /// Percentage of health of the minions
    /// </summary>
    private IntProgression healthPercentage;

    /// <summary>
    /// Delay in seconds between two minion spawns
    /// </summary>
    private const float MINIONS_FREQUENCY = 1f;

    /// <summary>
    /// Flag to control no wave generation while another wave is going
    /// </summary>
    private bool isGeneratingWave = false;

    /// <summary>
    /// Time total of visibility activated
    /// </summary>
    private float visualTimeTotal = 0f;

    /// <summary>
    /// Time the the visibility is on before be deactivated
    /// </summary>
    private float visualTimeOn = 0f;

    /// <summary>
    /// flag to control visibility
    /// </summary>
    private bool visibility = false;

    /// <summary>
    /// Counter for living minions
    /// </summary>
    private int livingMinions;

    /// <summary>
    /// Counter for dead minions
    /// </summary>
    private int deadMinions;

    /// <summary>
    /// Counter for dead minions by attack
    /// </summary>
    private Dictionary<string, LastHitMinionData> deadMinionsByAttack;

    /// <summary>
    /// List with the waves already generated
    /// </summary>
    [HideInInspector]
    public List<WaveData> waves;

    /// <summary>
    /// Name of the first target
    /// </summary>
    private string firstTargetsName;

    /// <summary>
    /// Number of first targets
    /// </summary>
    private int firstTargetsNumber;

    /// <summary>
    /// Id of the first path point, of the path list, to spawn minions
    /// </summary>
    private int startPathId;

    /// <summary>
    /// The initial startPathId, since it will change dinamicaly
    /// </summary>
    private int _firstWaveStartPathId;
    /// <summary>
    /// Assigned to <see cref="MinionController.ActorLastHitEvent"/> of every minion at spawn time.
    /// </summary>
    public Delegates.VoidAttackResultDelegate VoidAttackResultDelegate;
    /// <summary>
    /// Invoked with each newly spawned minion's controller, after its death handler is hooked and
    /// before its LaneMinionAI is added.
    /// </summary>
    public Delegates.VoidActorDelegate OnActorSpawner;


    /// <summary>
    /// LateUpdate moves these together between layer 0 and layer 8, and the first element's layer
    /// stands for the state of the whole array.
    /// </summary>
    public GameObject[] particles = new GameObject[0];

    private void LateUpdate()
    {
        int count = particles.Length;

        if (count > 0)
        {
            float initialLayer = particles[0].layer;

            ChampionController controller = MobaTrainingParent.GetChampionPlayer();
            if (controller == null)
            {
                // Without a player champion there is no distance to compare, so the layers stay as
                // they are this frame.
                return;
            }

            float distance = controller.GetVisionRange();
            float distanceToPlayer = Vector3.Distance(transform.position, controller.transform.position);
            // Layers switch only on a crossing. Layer 0 with the player beyond vision range moves
            // all particles to 8, and layer 8 with the player within range moves them back to 0.
            // Any other layer is left alone. Example: vision range 10 with the player 12 away and
            // layer 0 makes every particle layer 8.
            if (initialLayer == 0f && distanceToPlayer > distance)
            {
                for (int i = 0; i < count; i++)
                {
                    particles[i].layer = 8;
                }
            }
            else if (initialLayer == 8f && distanceToPlayer <= distance)
            {
                for (int i = 0; i < count; i++)
                {
                    particles[i].layer = 0;
                }
            }
        }
    }

    /// <summary>
    /// Set the necessary parameters to the spawner
    /// </summary>
    public void SetParameters(MinionController[] minionsPrefabs, Vector3[] path, int firstWaveStartPathId, bool isEnemy, IntProgression healthPercentage, string firstTargetsName, int firstTargetsNumber)
    {
        // Requires at least two path points, because the spawner sits on the first and faces the
        // second.
        transform.position = path[0];
        transform.forward = path[1] - path[0];
        this.minionsPrefabs = minionsPrefabs;
        this.path = path;
        this.startPathId = firstWaveStartPathId;
        this._firstWaveStartPathId = firstWaveStartPathId;
        this.isEnemy = isEnemy;
        this.healthPercentage = healthPercentage;
        this.firstTargetsName = firstTargetsName;
        this.firstTargetsNumber = firstTargetsNumber;

        // Built in the same order as minionsPrefabs, because WaveCoroutine reads both arrays by
        // the same index.
        minionsSO = new List<MinionSO>();
        foreach(MinionController mc in minionsPrefabs)
        {
            minionsSO.Add(mc.GetMinionSO());
        }
    }

    /// <summary>
    /// Takes effect at the next StartSpawner, which starts the visibility cycle only when
    /// totalSeconds exceeds onSeconds.
    /// </summary>
    public void SetVisualTime(float totalSeconds, float onSeconds)
    {
        visualTimeTotal = totalSeconds;
        visualTimeOn = onSeconds;

    }

    /// <summary>
    /// Affects every GameObject with this faction's tag that has a MinionController, including
    /// minions from other spawners of the same faction. Passing true clears
    /// ForcedInvisibilityHealthBar.
    /// </summary>
    private void SetMinionsVisibility(bool visibility)
    {
        this.visibility = visibility;
        GameObject[] minions = GameObject.FindGameObjectsWithTag(isEnemy ? "Enemies" : "Allies");
        foreach (GameObject minion in minions)
        {
            MinionController minionController;
            if(minion.TryGetComponent(out minionController))
            {
                if(minionController.VisibilityHandler != null)
                {
                    minionController.VisibilityHandler.ForcedInvisibilityHealthBar = !visibility;
                }
            }
        }

    }

    public List<Vector3> GetPath()
    {
        // Returns a new list of the points from startPathId to the end. Example: 10 points with
        // startPathId 3 gives the 7 points at indices 3 to 9. Only the first wave after
        // StartSpawner uses the offset, because WaveCoroutine sets startPathId to 0 when a wave
        // ends.
        return path.ToList().GetRange(startPathId, path.Length - startPathId);
    }

    /// <summary>
    /// Start the spawner, first generate a wave and loop wave generation
    /// </summary>
    public void StartSpawner()
    {
        // Clears every counter and restores the first-wave path offset, so the spawner can start
        // again after ResetSpawner.
        livingMinions = 0;
        deadMinions = 0;
        deadMinionsByAttack = new Dictionary<string, LastHitMinionData>();
        startPathId = _firstWaveStartPathId;

        foreach (MinionSO mso in minionsSO)
        {
            // Dictionary.Add throws on a repeated keyName, so every minion type needs a distinct
            // key. AddDeadMinion looks up these entries by that key.
            deadMinionsByAttack.Add(mso.keyName, new LastHitMinionData()
            {
                minionKey = mso.keyName
            });
        }

        waves = new List<WaveData>();
        visibility = true;
        // When the on-time is equal to or above the total there is no hidden phase, so no cycle
        // starts.
        if(visualTimeTotal > visualTimeOn)
        {
            StartCoroutine(VisualTimeCoroutine());
        }

        GenerateWave(0, true);
    }

    /// <summary>
    /// Loops until ResetSpawner stops it, showing health bars for visualTimeOn seconds and hiding
    /// them for the rest of the period. Example: total 10 and on 3 gives 3 s shown and 7 s hidden.
    /// </summary>
    private System.Collections.IEnumerator VisualTimeCoroutine()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            SetMinionsVisibility(true);
            yield return new WaitForSeconds(visualTimeOn);
            yield return new WaitForEndOfFrame();
            SetMinionsVisibility(false);
            yield return new WaitForSeconds(visualTimeTotal - visualTimeOn);
        }
    }

    /// <summary>
    /// Generate a wave of minions
    /// </summary>
    public void GenerateWave(int waveId, bool waveOnFieldEmpty)
    {
        // A call made while a wave is still spawning is dropped with a warning and is not queued.
        if (isGeneratingWave == true)
        {
            Debug.LogWarning(">>> " + gameObject.name + " isGeneratingWave true");
            return;
        }

        this.isGeneratingWave = true;
        StartCoroutine(WaveCoroutine(waveId, waveOnFieldEmpty));
    }

    private System.Collections.IEnumerator WaveCoroutine(int waveId, bool attackFirstTargets)
    {
        int minionsAdded = 0;

        WaveData wd = new WaveData()
        {
            waveId = waveId,
        };
        
        // Read once per wave, so a change to the progression affects only waves started
        // afterwards.
        int currentHealthPercentage = healthPercentage.GetValue();

        //Count minions in wave
        for (int i = 0; i < minionsPrefabs.Length; i++)
        {
            MinionSO mso = minionsSO[i];
            int frequency = mso.waveFrequency;
            // A frequency of 0 puts the type only in wave 0. Otherwise the type appears in every
            // wave whose 1-based number is a multiple of the frequency. Example: frequency 3
            // selects wave ids 2, 5 and 8.
            if (frequency == 0)
            {
                if (waveId == 0)
                {
                    wd.minionsInWave += mso.numberByWave;
                }
            }
            else if ((waveId + 1) % frequency == 0)
            {
                wd.minionsInWave += mso.numberByWave;
            }
        }
        // Added before any minion exists, so minionsInWave holds the full count while
        // livingMinions grows during spawning. DestroyWave compares deadMinions against
        // minionsInWave.
        waves.Add(wd);

        // Computed once from the spawner's position, so every minion of the wave faces the same
        // way.
        Vector3 forward = path[1] - transform.position;

        for (int i = 0; i < minionsPrefabs.Length; i++)
        {
            MinionController mc = minionsPrefabs[i].GetComponent<MinionController>();
            MinionSO mso = minionsSO[i];

            // Uses the same selection rule as the counting loop above, so the number spawned
            // matches minionsInWave.
            minionsAdded = 0;

            int frequency = mso.waveFrequency;
            if (frequency == 0)
            {
                if (waveId == 0)
                {
                    minionsAdded = mso.numberByWave;
                }
            }
            else if ((waveId + 1) % frequency == 0)
            {
                minionsAdded = mso.numberByWave;
            }

            for (int j = 0; j < minionsAdded; j++)
            {
                GameObject m = Instantiate(minionsPrefabs[i].gameObject, transform);
                m.transform.forward = forward;
                mc = m.GetComponent<MinionController>();
                // The wave id goes in the second '_'-separated field. OnMinionKilledByActor and
                // DestroyWave read the wave id from that field of the GameObject name.
                string minionName = string.Format("{0}_{1}_{2}", minionsPrefabs[i].name, waveId, j);
                // After initialisation, health is set to a random share of mso.health. The int
                // overload of Random.Range excludes its upper bound, so the roll runs from
                // currentHealthPercentage to 100. Example: health 400 with a roll of 90 gives 360.
                mc.InitMinion(minionName, mso);

                //set health %
                mc.SetHealth((mso.health * UnityEngine.Random.Range(currentHealthPercentage, 101)) / 100);

                // Both handlers are attached per instance, and OnMinionKilledByActor is what feeds
                // AddDeadMinion.
                mc.ActorLastHitEvent += VoidAttackResultDelegate;

                mc.OnActorKilledByActor += OnMinionKilledByActor;
                OnActorSpawner?.Invoke(mc);

                LaneMinionAI laneMinionAi = mc.gameObject.AddComponent<LaneMinionAI>();
                // Each minion gets its own list from GetPath, starting at the current startPathId.
                laneMinionAi.Initialize(GetPath());

                livingMinions++;
                wd.livingMinions++;
                // Spawns are MINIONS_FREQUENCY seconds apart in scaled time, so a wave of n
                // minions takes about n seconds.
                yield return new WaitForSeconds(MINIONS_FREQUENCY);
            }
        }

        // Later waves start from the first path point until StartSpawner restores the first-wave
        // offset.
        this.startPathId = 0;
        isGeneratingWave = false;
    }

    private void OnMinionKilledByActor(Actor minion, Actor killer)
    {
        // The wave id comes from the name's second field, and int.Parse throws if that field is
        // not an integer.
        string[] data = minion.gameObject.name.Split('_');
        if (minion is MinionController mc)
        {
            // A killer tagged Player counts as a correct last hit.
            AddDeadMinion(int.Parse(data[1]), minion.GetGoldValue(), minion.GetKeyName(), killer.CompareTag("Player"));
            return;
        }

        Debug.LogError(">>>SpawnerController: OnMinionKilledByActor called on a non minion entity");
    }

    public void ResetSpawner()
    {
        // Also stops the visibility cycle and any wave still spawning. Clearing isGeneratingWave
        // lets the next GenerateWave run.
        StopAllCoroutines();
        isGeneratingWave = false;
        DestroyAllMinions();
    }

    public void DestroyAllMinions()
    {
        // Needs StartSpawner to have run first, because waves is created there. deadMinions and
        // the per-type data are kept.
        waves.Clear();
        livingMinions = 0;
        // Minions are found by faction tag, so same-faction minions from other spawners are killed
        // too.
        GameObject[] objs = GameObject.FindGameObjectsWithTag(isEnemy ? "Enemies" : "Allies");
        foreach (GameObject obj in objs)
        {
            if (obj.TryGetComponent(out MinionController m))
            {
                m.ToDie();
            }
        }
    }

    /// <summary>
    /// Add a dead minion in the wave
    /// </summary>
    public void AddDeadMinion(int waveId, int gold, string minionKeyName, bool killedByPlayer)
    {
        // The totals change even when the wave id is no longer in waves, for example after
        // DestroyWave removed it.
        livingMinions--;
        deadMinions++;
        // Indexing throws if minionKeyName was not registered in StartSpawner.
        LastHitMinionData data = deadMinionsByAttack[minionKeyName];
        data.totalDeadMinions++;
        if (killedByPlayer)
        {
            data.correctlyLastHitted++;
        }
        // Writing the entry back keeps the changes in case LastHitMinionData is a value type.
        deadMinionsByAttack[minionKeyName] = data;

        foreach (WaveData wd in waves)
        {
            if (wd.waveId == waveId)
            {
                // Only the first WaveData with this id is updated.
                wd.livingMinions--;
                wd.deadMinions++;
                break;
            }
        }
    }

    public int GetLivingMinions()
    {
        return livingMinions;
    }

    public int GetDeadMinions()
    {
        return deadMinions;
    }

    public List<LastHitMinionData> GetDeadMinionsByAttack()
    {
        // Builds a new list on each call, in the dictionary's enumeration order.
        List<LastHitMinionData> result = new List<LastHitMinionData>();
        foreach(var item in deadMinionsByAttack)
        {
            result.Add(item.Value);
        }

        return result;
    }

    public void DestroyWave(int waveId)
    {
        foreach (WaveData wd in waves)
        {
            if (wd.waveId == waveId)
            {
                // Minions are killed only while some of the wave are not yet counted dead, and
                // livingMinions drops by one for each minion found.
                if (wd.deadMinions != wd.minionsInWave)
                {
                    GameObject[] allMinions = GameObject.FindGameObjectsWithTag(isEnemy ? "Enemies" : "Allies");
                    for (int m = 0; m < allMinions.Length; m++)
                    {
                        if (allMinions[m].TryGetComponent(out MinionController mc))
                        {
                            string[] data = allMinions[m].name.Split('_');
                            if (waveId == int.Parse(data[1]))
                            {
                                mc.ToDie();
                                livingMinions--;
                            }
                        }
                    }
                }
                // The return comes right after the removal, so the foreach enumerator is never
                // advanced after the list has changed.
                waves.Remove(wd);
                return;
            }
        }

        Debug.LogError(string.Format(">>> AddDeadMinion({0}) Wave not found.", waveId));
    }
}
