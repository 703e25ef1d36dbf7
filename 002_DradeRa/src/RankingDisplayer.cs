using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;


/// <summary>
/// Controller for the leaderboard view. It displays the ranking and the
/// player's own entry under it.
/// </summary>
public class RankingDisplayer : MonoBehaviour
{
    [Header("Header")]
    public TextMeshProUGUI scoreTMP;
    public GameObject typeText;
    public GameObject championText;

    [Space(10)]
    [Tooltip("The player's row under the list, shown while their entry is off the page and while their result is being submitted. With a Button on it, it takes them to their neighbourhood.")]
    public RankingItem myRanking;
    [Space(10)]
    public Transform scrollContent;
    public GameObject rankingItemPrefab;

    [Tooltip("Champion icons of the rows and of the champion filter.")]
    [SerializeField] private ChampionIconsListSO _championIconsList;

    [Header("Pages (optional: without them only the first page is shown)")]
    [Tooltip("Scroll the list and move page by page with previous and next. Off: a page is the rows that fit in the list and only Top and Me change it.")]
    [SerializeField] private bool _browsePages;
    [SerializeField] private Button _previousPageButton;
    [SerializeField] private Button _nextPageButton;
    [Tooltip("Back to position 1; shown while the page starts lower.")]
    [SerializeField] private Button _topButton;
    [Tooltip("Optional: a separate button to the player's neighbourhood, shown while their entry is off the page. Not needed when the player's row has a Button.")]
    [SerializeField] private Button _myPositionButton;
    [Tooltip("\"Calculating your position…\", shown while the result is still being submitted.")]
    [SerializeField] private GameObject _calculatingPosition;

    [Tooltip("Placeholder rows shown while a board loads, and the rows of a page, when the list cannot be measured. Otherwise both are the rows that fit.")]
    [Header("Loading (optional)")]
    [SerializeField] private int _skeletonRows = 12;

    [Header("New best (optional)")]
    [SerializeField] private RankingClimbAnimation _climbAnimation;

    private const string NOT_AVAILABLE_KEY = "COMMON.RANKING_NOT_AVAILABLE";

    private TrainingTitle _trainingTitle;
    private bool _isMyEntry;
    private ScrollRect _scrollRect;
    private Button _myRowButton;

    // Pager's source and the page shown
    private System.Func<string, bool, int, Task<LeaderBoardPage>> _loadPage;
    private LeaderBoardPage _page;

    // Climb of the player's entry: its row, and what they had
    private RankingItem _myRow;
    private LeaderBoardEntry _previousBest;

    private bool _isLoadingPage;
    // Bumped on every reset, so pages in flight from an older board are dropped.
    private int _boardVersion;


    private void Awake()
    {
        LocalizationManager.instance.OnChangeLanguage += SetTexts;

        // The row starts hidden because _isMyEntry is false until a page places the player's entry
        // off the page.
        myRanking.gameObject.SetActive(_isMyEntry);
        
        _scrollRect = scrollContent.GetComponentInParent<ScrollRect>();
        if (_scrollRect && !_browsePages)
        {
            // Without page browsing a page is exactly the rows that fit, so scrolling would only
            // show empty space.
            _scrollRect.vertical = false;
        }

        if (_previousPageButton)
        {
            _previousPageButton.onClick.AddListener(() => LoadPage(_page?.prevCursor, false));
        }
        if (_nextPageButton)
        {
            _nextPageButton.onClick.AddListener(() => LoadPage(_page?.nextCursor, false));
        }
        if (_topButton)
        {
            _topButton.onClick.AddListener(() => LoadPage(null, false));
        }
        if (_myPositionButton)
        {
            _myPositionButton.onClick.AddListener(() => LoadPage(null, true));
        }

        // The player's row is the button to their neighbourhood, unless a button
        // of its own was set apart.
        _myRowButton = myRanking.GetComponent<Button>();
        if (_myRowButton)
        {
            _myRowButton.onClick.AddListener(() => LoadPage(null, true));
        }

        RefreshPageButtons();
    }


    private void OnDestroy()
    {
        LocalizationManager.instance.OnChangeLanguage -= SetTexts;
    }


    /// <summary>
    /// Set the texts of the game
    /// </summary>
    /// <param name="trainingTitle"></param>
    public void SetTrainingTitle(TrainingTitle trainingTitle)
    {
        _trainingTitle = trainingTitle;
        
        if (scoreTMP)
        {
            string title = LocalizationManager.instance.GetLocalizedValue("RESULT.SCORE").ToUpper();
            
            var scoreUnitsFunc = _trainingTitle.ScoreUnitsFunction;
            
            if (!string.IsNullOrEmpty(scoreUnitsFunc.Invoke()))
            {
                title += " (" + scoreUnitsFunc.Invoke() + ")";
            }
            
            scoreTMP.text = title;
        }

        if (typeText)
        {
            typeText.gameObject.SetActive(!(trainingTitle.trainingSkill == TrainingSkill.Warmup));
        }

        if (championText)
        {
            championText.SetActive(ShowsChampions(trainingTitle));
        }
    }


    /// <summary>
    /// Whether the leaderboard keeps one row set per champion, as every
    /// subject does unless the title is limited to one champion.
    /// </summary>
    public static bool ShowsChampions(TrainingTitle trainingTitle)
    {
        // Warmup titles and titles whose task is _MAX keep a single board without champions.
        return trainingTitle.trainingSkill != TrainingSkill.Warmup
            && trainingTitle.trainingTaskV2 != TrainingTaskV2._MAX;
    }


    /// <summary>
    /// The champion's name, as its title shows them.
    /// </summary>
    public static string ChampionName(string championKey)
    {
        string key = "CHAMPION." + championKey.ToUpper();
        string value = LocalizationManager.instance.GetLocalizedValue(key);

        // The localization lookup returns the key itself when there is no entry, so the raw
        // champion key is shown instead.
        return value == key ? championKey : value;
    }


    /// <summary>
    /// The champion's icon, or null when there is no list to take it from or the
    /// champion is not in it.
    /// </summary>
    public Sprite ChampionIcon(string championKey)
    {
        return !string.IsNullOrEmpty(championKey) && _championIconsList
            ? _championIconsList.GetSprite(championKey)
            : null;
    }


    /// <summary>
    /// Reset the board: clear its rows, the pager and any pending climb.
    /// </summary>
    public void CleanRanking()
    {
        // Any LoadPage still awaiting compares its captured version against this one and drops its
        // page, so a late response never draws over a newer board.
        _boardVersion++;

        if (_climbAnimation)
        {
            _climbAnimation.Cancel();
        }
        _page = null;
        _previousBest = null;

        // Cleared so the new board can load at once, even if an older page is still in flight;
        // that page is dropped by the version check.
        _isLoadingPage = false;
        DisplayMyRanking(false);
        SetActive(_calculatingPosition, false);
        ClearRows();
        RefreshPageButtons();
    }


    /// <summary>
    /// Show the board while the game's result is still being submitted.
    /// </summary>
    /// <param name="trainingTitle"></param>
    /// <param name="calculatingPosition">Whether the submission has not finished yet.</param>
    public void ShowPending(TrainingTitle trainingTitle, bool calculatingPosition)
    {
        CleanRanking();
        SetTrainingTitle(trainingTitle);
        SetActive(_calculatingPosition, calculatingPosition);
        AddSkeletonRows();
    }


    /// <summary>
    /// Load and show the first page of a board, with a placeholder until it is in.
    /// </summary>
    /// <param name="loadPage">The board's pager, asked a page at a time.</param>
    /// <param name="aroundMe">Open on the player's entry instead of on top.</param>
    public async Task ShowBoard(
        System.Func<string, bool, int, Task<LeaderBoardPage>> loadPage,
        bool aroundMe = false,
        LeaderBoardEntry previousBest = null)
    {
        CleanRanking();
        _loadPage = loadPage;
        _previousBest = previousBest;
        AddSkeletonRows();
        await LoadPage(null, aroundMe);
    }


    /// <summary>
    /// Load a page of the board and show it when it is still the current one.
    /// </summary>
    /// <param name="cursor">Where the page starts; null opens on top, or on the player's entry when aroundMe is set.</param>
    /// <param name="aroundMe">Open on the player's entry instead; ignored when a cursor is given.</param>
    private async Task LoadPage(string cursor, bool aroundMe)
    {
        // A second press while a page loads is ignored, not queued, so only one request per board
        // is out at a time.
        if (_loadPage == null || _isLoadingPage)
        {
            return;
        }

        int boardVersion = _boardVersion;
        _isLoadingPage = true;
        RefreshPageButtons();

        LeaderBoardPage page = null;
        try
        {
            // Browsing asks for a fixed 50 rows to scroll through; otherwise a page is what fits,
            // which VisibleRows also caps at 50.
            page = await _loadPage(cursor, aroundMe, _browsePages ? 50 : VisibleRows());
        }
        catch (System.Exception exception)
        {
            Debug.LogWarning(">>>RankingDisplayer: Could not load the leaderboard page: " + exception.Message);
        }

        // A result was saved, another board was shown or the displayer went away
        // while the page was in flight: it belongs to a board that is not current.
        if (this == null || boardVersion != _boardVersion)
        {
            return;
        }

        // On a failed load the page shown before stays; the message replaces the rows only when no
        // page was ever shown.
        if (page != null)
        {
            var climb = TakeClimb(page, out var previousBest);

            // The entrance of the rows is skipped on a climb so the climb's own move is the only
            // motion on the board.
            ShowPage(page, animateRows: climb != RankingClimbKind.Climb);

            // The move of the climb on top of the board that was just drawn
            await PlayNewBest(climb, previousBest, page.me);
            // Checked again because the climb animation is awaited and the board may have been
            // reset meanwhile.
            if (this == null || boardVersion != _boardVersion)
            {
                return;
            }
        }
        else if (_page == null)
        {
            ClearRows();
            AddMessageItem(LocalizationManager.instance.GetLocalizedValue(NOT_AVAILABLE_KEY));
        }

        _isLoadingPage = false;
        RefreshPageButtons();
    }


    /// <summary>
    /// The climb of a loaded page, taking what it starts from.
    /// </summary>
    private RankingClimbKind TakeClimb(LeaderBoardPage page, out LeaderBoardEntry previousBest)
    {
        // The previous best is consumed by the first page only, so moving to later pages never
        // replays the climb.
        previousBest = _previousBest;
        _previousBest = null;

        if (!_climbAnimation || !page.IsAvailable)
        {
            return RankingClimbKind.None;
        }

        return RankingClimb.Decide(previousBest, page.me);
    }


    /// <summary>
    /// Play the move of a new best: in place on the row the page drew when it
    /// did not change position, up to the row of the page on a climb.
    /// </summary>
    private Task PlayNewBest(RankingClimbKind climb, LeaderBoardEntry previousBest, LeaderBoardEntry me)
    {
        if (climb == RankingClimbKind.None)
        {
            return Task.CompletedTask;
        }

        // Falls back to the pinned row under the list when the player's entry is not among the
        // drawn rows.
        var row = _myRow ? _myRow : myRanking;

        var request = new RankingClimbRequest
        {
            scrollRect = _scrollRect,
            content = (RectTransform)scrollContent,
            itemPrefab = rankingItemPrefab,
            row = row,
            start = (RectTransform)myRanking.transform,
            overlay = myRanking.transform.parent,
            trainingTitle = _trainingTitle,
            previous = previousBest,
            me = me,
            championIcon = ChampionIcon(me.championKey)
        };

        // A climb needs a row inside the list to move up to; with none it plays in place on the
        // pinned row.
        return climb == RankingClimbKind.Climb && _myRow
            ? _climbAnimation.PlayClimb(request)
            : _climbAnimation.PlayInPlace(request);
    }


    /// <summary>
    /// Draw a loaded page over the current board and open it at its start.
    /// </summary>
    /// <param name="animateRows">Play the entrance of the rows of the page.</param>
    private void ShowPage(LeaderBoardPage page, bool animateRows)
    {
        _page = page;

        ClearRows();

        if (!page.IsAvailable)
        {
            AddMessageItem(LocalizationManager.instance.GetLocalizedValue(NOT_AVAILABLE_KEY));
            return;
        }

        // The player's entry is pinned under the list only while it is off the page; when it is in
        // the page its own row is highlighted instead.
        if (page.me != null && !page.me.inPage)
        {
            bool myRankingWasDisplayed = _isMyEntry;
            SetMyRanking(page.me);

            // The pinned row plays its entrance only when it was hidden before, so moving between
            // pages does not replay it.
            if (animateRows && !myRankingWasDisplayed)
            {
                myRanking.PlayEnter(0);
            }
        }
        else
        {
            DisplayMyRanking(false);
        }

        AddEntries(page.entries, animateRows);

        ScrollToMyRowOrTop(page.entries);
    }


    private void RefreshPageButtons()
    {
        bool available = _page != null && _page.IsAvailable;
        bool interactable = available && !_isLoadingPage;

        // A previous cursor means the page does not start at position 1, which is when Top is
        // shown.
        SetButton(_topButton, available && !string.IsNullOrEmpty(_page.prevCursor), interactable);

        // The row button is that same button when there is one
        if (_myPositionButton != _myRowButton)
        {
            SetButton(_myPositionButton, available && _page.me != null && !_page.me.inPage, interactable);
        }

        SetButton(_previousPageButton, _browsePages && available && !string.IsNullOrEmpty(_page.prevCursor), interactable);
        SetButton(_nextPageButton, _browsePages && available && !string.IsNullOrEmpty(_page.nextCursor), interactable);

        if (_myRowButton)
        {
            // Unlike the other buttons this one is never hidden, only made unpressable, because it
            // is the player's row itself.
            _myRowButton.interactable = interactable && _page.me != null && !_page.me.inPage;
        }
    }


    /// <summary>
    /// Show or hide a button and let it be pressed or not.
    /// </summary>
    private static void SetButton(Button button, bool shown, bool interactable)
    {
        if (!button)
        {
            return;
        }

        button.gameObject.SetActive(shown);
        button.interactable = interactable;
    }


    /// <summary>
    /// How many rows one page holds, so the list is filled even on the tallest
    /// window. Falls back to a fixed number when the list cannot be measured.
    /// </summary>
    private int VisibleRows()
    {
        // Without a viewport set, the ScrollRect's own rect is measured.
        RectTransform viewport = _scrollRect ? _scrollRect.viewport : null;
        if (_scrollRect && !viewport)
        {
            viewport = (RectTransform)_scrollRect.transform;
        }

        RectTransform prefab = rankingItemPrefab ? rankingItemPrefab.transform as RectTransform : null;
        float rowHeight = prefab ? prefab.rect.height : 0;

        if (!viewport || rowHeight <= 0)
        {
            return _skeletonRows;
        }

        // Layout is forced first so the viewport height reflects this frame and not a stale one.
        Canvas.ForceUpdateCanvases();

        var layout = scrollContent.GetComponent<VerticalLayoutGroup>();
        float spacing = layout ? layout.spacing : 0;
        float height = viewport.rect.height - (layout ? layout.padding.vertical : 0);

        // n rows take n*row + (n-1)*spacing, hence the spacing added to both sides. Example:
        // height 600, row 80, spacing 10 gives floor(610/90) = 6.
        int rows = Mathf.FloorToInt((height + spacing) / (rowHeight + spacing));

        return rows > 0 ? Mathf.Min(rows, 50) : _skeletonRows;
    }


    /// <summary>
    /// Open the list on the player's row, highlighted, or on its top when the
    /// page holds no row of theirs.
    /// </summary>
    private void ScrollToMyRowOrTop(System.Collections.Generic.List<LeaderBoardEntry> entries)
    {
        if (!_scrollRect)
        {
            return;
        }

        int myRow = entries.FindIndex((e) => e.isMe);

        Canvas.ForceUpdateCanvases();
        // Normalized position 1 is the top. Example: row 3 of 11 gives 1 - 3/10 = 0.7; with fewer
        // than two rows it stays at the top to avoid dividing by zero.
        _scrollRect.verticalNormalizedPosition = myRow < 0 || entries.Count < 2
            ? 1f
            : 1f - (myRow / (float)(entries.Count - 1));
    }


    private void ClearRows()
    {
        // The old row reference is dropped with the rows so a climb never targets a destroyed row.
        _myRow = null;

        for (int i = scrollContent.childCount - 1; i > -1; i--)
        {
            // Destroyed immediately so childCount and layout are right when the new rows are added
            // in the same frame.
            DestroyImmediate(scrollContent.GetChild(i).gameObject);
        }
    }


    private void SetMyRanking(LeaderBoardEntry myEntry)
    {
        myRanking.SetValue(_trainingTitle, myEntry, ChampionIcon(myEntry.championKey));
        myRanking.SetHighlighted();
        DisplayMyRanking(true);
    }


    /// <summary>
    /// Fill the list with the entries of a page of the board.
    /// </summary>
    private void AddEntries(System.Collections.Generic.List<LeaderBoardEntry> entries, bool animate)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            var entry = entries[i];
            var rankingItem = Instantiate(rankingItemPrefab, scrollContent).GetComponent<RankingItem>();
            rankingItem.SetValue(_trainingTitle, entry, ChampionIcon(entry.championKey));

            if (entry.isMe)
            {
                rankingItem.SetHighlighted();

                // The climb is played on this row when the board shows it
                _myRow = rankingItem;
            }

            if (animate)
            {
                rankingItem.PlayEnter(i);
            }
        }
    }


    private void AddMessageItem(string message)
    {
        var rankingItem = Instantiate(rankingItemPrefab, scrollContent).GetComponent<RankingItem>();
        rankingItem.SetMessage(message);
    }


    /// <summary>
    /// Rows of a ranking whose entries are not here yet: the frame of a ranking
    /// while waiting for its first response.
    /// </summary>
    private void AddSkeletonRows()
    {
        int rows = VisibleRows();
        for (int i = 0; i < rows; i++)
        {
            Instantiate(rankingItemPrefab, scrollContent)
                .GetComponent<RankingItem>()
                .SetSkeleton(i);
        }
    }


    private static void SetActive(GameObject target, bool active)
    {
        if (target)
        {
            target.SetActive(active);
        }
    }


    /// <summary>
    /// Activate or deactivate the my ranking gameObject
    /// </summary>
    /// <param name="value"></param>
    private void DisplayMyRanking(bool value)
    {
        // Toggled only on a change, since ShowPage reads _isMyEntry to tell whether the pinned row
        // was just shown.
        if (_isMyEntry != value)
        {
            _isMyEntry = value;
            myRanking.gameObject.SetActive(value);
        }
    }


    private void SetTexts()
    {
        string title;

        if (scoreTMP && _trainingTitle != null)
        {
            title = LocalizationManager.instance.GetLocalizedValue("RESULT.SCORE").ToUpper();
            
            var scoreUnitsFunc = _trainingTitle.ScoreUnitsFunction;
            
            if (!string.IsNullOrEmpty(scoreUnitsFunc.Invoke()))
            {
                title += " (" + scoreUnitsFunc.Invoke() + ")";
            }
            
            scoreTMP.text = title;
        }
    }
}
