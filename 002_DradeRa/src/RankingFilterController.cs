/*
 * Loads a training title's leaderboard into the RankingDisplayer and rebuilds it whenever the
 * period or champion filter changes. Show resets the filters to all time and all champions, builds
 * the dropdown options, then calls LoadBoard. Each later filter change calls LoadBoard again.
 * LoadBoard hands the displayer a pager bound to the filter values of that call. The displayer's
 * ShowBoard resets the board first, so any page still loading for earlier filters is dropped when
 * it arrives.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using TMPro;
using UnityEngine;


/// <summary>
/// Shows a training title's leaderboard and takes its filters: the all-time
/// board by default, the month or the week from the period selector, and one
/// board per champion.
/// </summary>
public class RankingFilterController : MonoBehaviour
{
    private const string ALL_CHAMPIONS_KEY = "COMMON.RANKING_ALL_CHAMPIONS";

    [Space]
    [Tooltip("Optional: not interactable while a board loads.")]
    public CanvasGroup canvasGroup;
    public RankingPeriodDropdown periodDropdown;
    public TMP_Dropdown championDropdown;
    public RankingDisplayer rankingDisplayer;

    /// <summary>
    /// Level used in every leaderboard request; Show overwrites it.
    /// </summary>
    private int _level = 1;
    private TrainingTitle _trainingTitle;
    /// <summary>
    /// Kept from Show, so filter changes also reopen the board on the player's entry when Show
    /// asked for it.
    /// </summary>
    private bool _aroundMe;
    private LeaderBoardPeriod _period;
    /// <summary>
    /// Null means the board across all champions.
    /// </summary>
    private string _champion;
    /// <summary>
    /// Champions in the order of the dropdown: option i + 1 is _champions[i], and option 0 is all
    /// champions.
    /// </summary>
    private List<ChampionKey> _champions = new List<ChampionKey>();
    /// <summary>
    /// Present only when the champion dropdown also has an IconGridDropdown; it then takes over
    /// filling the options.
    /// </summary>
    private IconGridDropdown _championIcons;


    private void Awake()
    {
        LocalizationManager.instance.OnChangeLanguage += RefreshOptionTexts;

        if (periodDropdown)
        {
            periodDropdown.OnSelected += OnPeriodChanged;
        }

        if (championDropdown)
        {
            championDropdown.onValueChanged.AddListener(OnChampionChanged);
            _championIcons = championDropdown.GetComponent<IconGridDropdown>();
        }
    }


    private void OnDestroy()
    {
        LocalizationManager.instance.OnChangeLanguage -= RefreshOptionTexts;
    }


    /// <summary>
    /// Load and show the title's board at its all-time filter, and build the filters.
    /// </summary>
    /// <param name="trainingTitle">The training title of the leaderboard.</param>
    /// <param name="aroundMe">Open on the player's row instead of on top.</param>
    /// <param name="previousBest">The player's previous best, to animate a new best from.</param>
    public Task Show(TrainingTitle trainingTitle, int level, bool aroundMe = false, LeaderBoardEntry previousBest = null)
    {
        _trainingTitle = trainingTitle;
        _level = level;
        _aroundMe = aroundMe;
        _period = LeaderBoardPeriod.All;
        _champion = null;
        // Must be filled before BuildOptions, which hides the champion dropdown when the list is
        // empty and builds its options from it.
        _champions = ChampionsOf(trainingTitle);

        BuildOptions();

        return LoadBoard(previousBest);
    }


    private void OnPeriodChanged(LeaderBoardPeriod period)
    {
        _period = period;
        _ = LoadBoard();
    }


    private void OnChampionChanged(int index)
    {
        // Option 0 and any index past the list give null (all champions); index 2 gives
        // _champions[1].
        _champion = index > 0 && index <= _champions.Count
            ? _champions[index - 1].ToString()
            : null;

        _ = LoadBoard();
    }


    private async Task LoadBoard(LeaderBoardEntry previousBest = null)
    {
        if (_trainingTitle == null)
        {
            return;
        }

        // Filters stay locked until this load finishes.
        if (canvasGroup)
        {
            canvasGroup.interactable = false;
        }

        rankingDisplayer.SetTrainingTitle(_trainingTitle);

        // Copied into locals so the pager keeps these filters even if the fields change while
        // pages of this board are still loading.
        TrainingKey trainingKey = _trainingTitle.trainingKey;
        int level = _level;
        LeaderBoardPeriod period = _period;
        string champion = _champion;

        await rankingDisplayer.ShowBoard(
            (cursor, aroundMe, limit) => LeaderBoardClient.GetAsync(trainingKey, level, period, champion, cursor, limit, aroundMe),
            _aroundMe,
            previousBest);

        // The controller may be destroyed during the await; the check skips touching it then.
        if (this != null && canvasGroup)
        {
            canvasGroup.interactable = true;
        }
    }


    // ---------- Options ----------

    /// <summary>
    /// The champions a title keeps one leaderboard per.
    /// </summary>
    private static List<ChampionKey> ChampionsOf(TrainingTitle trainingTitle)
    {
        if (!RankingDisplayer.ShowsChampions(trainingTitle))
        {
            return new List<ChampionKey>();
        }

        // A non-empty forced list limits the choice to its champions; an empty one allows all
        // playable champions.
        var forced = trainingTitle.ForcedPlayableChampionList;

        // Playable champions whose key name parses as a ChampionKey, without duplicates, sorted by
        // their localized name.
        return ChampionManager.GetPlayableChampions()
            .Select((champion) => Enum.TryParse(champion.keyName, out ChampionKey key) ? key : (ChampionKey?)null)
            .Where((key) => key.HasValue && (forced.Count == 0 || forced.Contains(key.Value)))
            .Select((key) => key.Value)
            .Distinct()
            .OrderBy(ChampionName)
            .ToList();
    }


    private void BuildOptions()
    {
        if (periodDropdown)
        {
            // Set without notify, so resetting to all time does not start a second load through
            // OnPeriodChanged.
            periodDropdown.SetSelectedWithoutNotify(LeaderBoardPeriod.All);
        }

        if (championDropdown)
        {
            championDropdown.gameObject.SetActive(_champions.Count > 0);
            SetChampionOptions(0);
        }
    }


    private void RefreshOptionTexts()
    {
        if (_trainingTitle == null)
        {
            return;
        }

        if (championDropdown)
        {
            // Alphabetical order again, since the language may sort the names differently
            _champions = _champions.OrderBy(ChampionName).ToList();
            // FindIndex returns a list index, and + 1 turns it into the option index, because
            // option 0 is all champions.
            SetChampionOptions(_champion == null
                ? 0
                : _champions.FindIndex((c) => c.ToString() == _champion) + 1);
        }
    }


    private List<TMP_Dropdown.OptionData> ChampionOptions()
    {
        // Option 0 is the "all champions" entry; each champion follows with its localized name and
        // its icon from the displayer.
        var options = new List<TMP_Dropdown.OptionData> { new TMP_Dropdown.OptionData(Localized(ALL_CHAMPIONS_KEY)) };

        options.AddRange(_champions.Select((champion) =>
            new TMP_Dropdown.OptionData(ChampionName(champion), rankingDisplayer.ChampionIcon(champion.ToString()))));

        return options;
    }


    /// <summary>
    /// Sets the champion options, with icons in the closed dropdown when it has them.
    /// </summary>
    private void SetChampionOptions(int value)
    {
        var options = ChampionOptions();

        if (_championIcons)
        {
            _championIcons.SetOptions(options, value);
            return;
        }

        championDropdown.ClearOptions();
        championDropdown.AddOptions(options);
        // Without notify, so rebuilding the options does not fire OnChampionChanged and load the
        // board again.
        championDropdown.SetValueWithoutNotify(value);
    }


    private static string ChampionName(ChampionKey champion)
    {
        return RankingDisplayer.ChampionName(champion.ToString());
    }


    private static string Localized(string key)
    {
        return LocalizationManager.instance.GetLocalizedValue(key);
    }
}
