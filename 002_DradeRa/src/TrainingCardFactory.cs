/*
 * Instantiates one training card per visible training, plus a survival variant where enabled,
 * either all at once or spread over frames. Specs are sorted by a priority rank before
 * instantiation, and each card is also filed into priority sets. SetPriorityCardsAtTop then moves
 * those cards to the top of the holder in enum order. RefreshPriorities rebuilds the Favourites
 * set from the favourites handler and reorders again; the handler calls it after its list changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Scripting;

/// <summary>
/// Creates TrainingCard instances based on valid TrainingKeys.
/// </summary>
public class TrainingCardFactory : MonoBehaviour
{
    [SerializeField] private FavouritesHandler _favouritesHandler;
    [SerializeField] private TrainingCard _cardPrefab;
    [SerializeField] private RectTransform _trainingCardHolder;
    [SerializeField] private TrainingCardsListSO _trainingCardsList;

    /// <summary>
    /// Cards of the latest build; PrepareBuild clears it and RefreshPriorities scans it for
    /// favourites.
    /// </summary>
    private HashSet<TrainingCard> _generatedCards = new();
    /// <summary>
    /// A card may sit in several sets; its final position comes from the lowest-valued priority it
    /// belongs to, because that set is moved last.
    /// </summary>
    private Dictionary<Priority, HashSet<TrainingCard>> _priorityCards = new();
    
    [Header("Progressive build")]
    [Tooltip("Cards built in the first frame (roughly a viewport-full); the rest stream in over later frames.")]
    [SerializeField] private int _firstBatchSize = 16;
    
    [Tooltip("Cards built per frame after the first batch.")]
    [SerializeField] private int _cardsPerFrame = 6;
    
    /// <summary>
    /// Declaration order is the display order: lower values end up higher in the list, and
    /// GetPriorityRank and SetPriorityCardsAtTop both rely on it.
    /// </summary>
    private enum Priority { Favourites, Featured, FreeTraining, NewTraining, BetaTraining, CustomTraining, Others }
    
    private void Awake()
    {
        if (_favouritesHandler == null)
        {
            _favouritesHandler = FindObjectOfType<FavouritesHandler>();
            if (_favouritesHandler == null)
            {
                Debug.LogWarning(">>> TrainingCardFactory: Missing FavouritesHandler!");
            }   
        }
    }
    
    /// <summary>
    /// Builds every card in one call and orders them by priority, but does not apply favourites;
    /// RefreshPriorities does that.
    /// </summary>
    public HashSet<TrainingCard> CreateTrainingCards()
    {
        bool subscriptionIsValid = PrepareBuild(out List<CardSpec> specs);

        foreach (CardSpec spec in specs)
        {
            CreateAndConfigureCard(spec.key, spec.info, subscriptionIsValid);
        }

        SetPriorityCardsAtTop();

        return _generatedCards;
    }
    
    /// <summary>
    /// Meant to run as a coroutine: onCardCreated receives each card as soon as it is configured,
    /// and favourites are applied only after the last card.
    /// </summary>
    public IEnumerator CreateTrainingCardsProgressive(Action<TrainingCard> onCardCreated)
    {
        bool subscriptionIsValid = PrepareBuild(out List<CardSpec> specs);

        int sinceYield = 0;
        for (int i = 0; i < specs.Count; i++)
        {
            TrainingCard card = CreateAndConfigureCard(specs[i].key, specs[i].info, subscriptionIsValid);
            onCardCreated?.Invoke(card);

            // With the defaults, sinceYield starts counting at the 16th card and first reaches 6
            // at the 21st, so the first frame builds 21 cards and each later frame builds 6.
            // Mathf.Max keeps a zero or negative per-frame count at 1.
            if (i + 1 >= _firstBatchSize && ++sinceYield >= Mathf.Max(1, _cardsPerFrame))
            {
                sinceYield = 0;
                yield return null;
            }
        }

        SetPriorityCardsAtTop();
        RefreshPriorities();
    }
    
    /// <summary>
    /// Resets the tracking collections and reads the subscription status once, so locking and
    /// ranking agree for every card in this build.
    /// </summary>
    private bool PrepareBuild(out List<CardSpec> specs)
    {
        _generatedCards.Clear();
        _priorityCards.Clear();
        
        bool subscriptionIsValid = SubscriptionHandler.HasValidSubscription();
        specs = BuildOrderedSpecs(subscriptionIsValid);

        return subscriptionIsValid;
    }

    /// <summary>
    /// Filters the card list and puts each survival spec right after its base spec, with the same
    /// info. It then sorts by rank, so instantiation already follows priority order.
    /// </summary>
    private List<CardSpec> BuildOrderedSpecs(bool subscriptionIsValid)
    {
        List<CardSpec> specs = new();
        foreach (TrainingCardInfo trainingCardInfo in _trainingCardsList.KeyToCardList)
        {
            if (!ShouldShowTrainingCard(trainingCardInfo))
            {
                continue;
            }

            specs.Add(new CardSpec { key = trainingCardInfo.TrainingKey, info = trainingCardInfo });
            if (trainingCardInfo.ShowSurvival)
            {
                specs.Add(new CardSpec { key = EasingUtil.GetSurvivalKeyFromTrainingKey(trainingCardInfo.TrainingKey), info = trainingCardInfo });
            }
        }

        // Key each spec once (in display order) so the comparer is cheap and deterministic.
        for (int i = 0; i < specs.Count; i++)
        {
            CardSpec spec = specs[i];
            // List.Sort is not stable, so this index is what keeps equal-ranked specs in list
            // order.
            spec.order = i;
            spec.rank = GetPriorityRank(spec.key, subscriptionIsValid);
            specs[i] = spec;
        }

        // Lowest rank wins; original order breaks ties.
        specs.Sort((a, b) => a.rank != b.rank ? a.rank.CompareTo(b.rank) : a.order.CompareTo(b.order));

        return specs;
    }

    // Mirrors AddToPriority: a card's earliest matching priority is what it is filed under.
    private int GetPriorityRank(TrainingKey key, bool subscriptionIsValid)
    {
        int rank = (int)Priority.Others;

        bool trainingIsFree = TrainingStatus.IsTrainingFree(key);
        bool trainingIsNew = TrainingStatus.IsTrainingNew(key) && !TutorialManager.IsTrainingTutorialDone(key);
        bool beta = TrainingStatus.IsTrainingBeta(key);
        bool trainingIsFeatured = TrainingStatus.IsTrainingFeatured(key);
        bool hasCustomMode = EasingUtil.GetTaskMode(key) == TaskModes.TRAINING &&
                             TrainingDatabase.HasCustomMode(key);

        if (hasCustomMode)
        {
            rank = Mathf.Min(rank, (int)Priority.CustomTraining);
        }

        if (beta)
        {
            rank = Mathf.Min(rank, (int)Priority.BetaTraining);
        }

        if (trainingIsNew)
        {
            rank = Mathf.Min(rank, (int)Priority.NewTraining);
        }

        if (trainingIsFeatured)
        {
            rank = Mathf.Min(rank, (int)Priority.Featured);
        }

        if (!subscriptionIsValid && trainingIsFree)
        {
            rank = Mathf.Min(rank, (int)Priority.FreeTraining);
        }

        return rank;
    }

    private struct CardSpec
    {
        public TrainingKey key;
        public TrainingCardInfo info;
        public int rank;
        public int order;
    }

    /// <summary>
    /// Cards flagged hidden appear only when the list has showAllTrainings set, and unavailable
    /// trainings only in development builds; a card must pass both checks.
    /// </summary>
    private bool ShouldShowTrainingCard(TrainingCardInfo trainingCardInfo)
    {
        if (!trainingCardInfo.ShowTrainingCard)
        {
            if (!_trainingCardsList.showAllTrainings)
            {
                return false;
            }
        }
        
        if (!TrainingStatus.IsTrainingAvailable(trainingCardInfo.TrainingKey))
        {
            if (!VersionUtilities.IsDevelopmentBuild())
            {
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Instantiates the card under the holder and sets its key before Initialize. It then files the
    /// card into the same priority sets whose conditions GetPriorityRank checks, so the later
    /// sibling reordering agrees with the spec order.
    /// </summary>
    private TrainingCard CreateAndConfigureCard(TrainingKey trainingKey, TrainingCardInfo trainingCardInfo, bool subscriptionIsValid)
    {
        TrainingCard card = Instantiate(_cardPrefab, _trainingCardHolder);
        card.training = trainingKey;
        card.Initialize();
        
        card.SetImage(trainingCardInfo.Image);
        card.name = $"TrainingCard-{trainingKey}";
        _generatedCards.Add(card);

        bool trainingIsFree = TrainingStatus.IsTrainingFree(trainingKey);
        bool trainingIsNew = TrainingStatus.IsTrainingNew(trainingKey) && !TutorialManager.IsTrainingTutorialDone(trainingKey);
        bool beta = TrainingStatus.IsTrainingBeta(trainingKey);
        bool trainingIsFeatured = TrainingStatus.IsTrainingFeatured(trainingKey);
        bool hasCustomMode = EasingUtil.GetTaskMode(trainingKey) == TaskModes.TRAINING && 
                             TrainingDatabase.HasCustomMode(trainingKey);

        // Without a valid subscription, every non-free training is shown locked.
        if (!subscriptionIsValid && !trainingIsFree)
        {
            card.SetLocked();
        }

        if (trainingIsNew)
        {
            AddToPriority(card, Priority.NewTraining);
        }
        
        if (beta)
        {
            AddToPriority(card, Priority.BetaTraining);
        }
        
        if (hasCustomMode)
        {
            card.SetBannerActive(BannerSource.Custom, true);
            AddToPriority(card, Priority.CustomTraining);
        }
        
        if (trainingIsFeatured)
        {
            AddToPriority(card, Priority.Featured);
        }
        
        if (!subscriptionIsValid && trainingIsFree)
        {
            AddToPriority(card, Priority.FreeTraining);
        }

        return card;
    }

    /// <summary>
    /// Creates a priority's set on first use; adding a card twice to one set has no effect.
    /// </summary>
    private void AddToPriority(TrainingCard card, Priority priority)
    {
        if (_priorityCards.TryGetValue(priority, out HashSet<TrainingCard> cardsOfPriority))
        {
            cardsOfPriority.Add(card);
        }
        else
        {
            _priorityCards[priority] = new HashSet<TrainingCard> { card };
        }
    }

    /// <summary>
    /// Moves sets from the highest enum value down to Favourites, each card to first sibling, so
    /// the set handled last ends on top. For example, Featured cards are moved first and Favourites
    /// cards then go above them.
    /// </summary>
    private void SetPriorityCardsAtTop()
    {
        // Ensures order of priority
        var orderedPriorities = _priorityCards.OrderByDescending(pair => (int)pair.Key);
        foreach (var priorityToCardsPair in orderedPriorities)
        {
            // Cards are taken from the highest sibling index down and each is moved to the top, so
            // their relative order is kept: indices 3 and 5 end with 3 above 5. The sort reads all
            // indices before the first move.
            foreach (TrainingCard trainingCard in priorityToCardsPair.Value.OrderByDescending(card => card.transform.GetSiblingIndex()))
            {
                trainingCard.gameObject.transform.SetAsFirstSibling();
            }
        }
    }

    /// <summary>
    /// Rebuilds the Favourites set from scratch so keys removed from the handler's list drop out,
    /// then reorders. If no handler can be found, it returns without changes.
    /// </summary>
    public void RefreshPriorities()
    {
        if (_favouritesHandler == null)
        {
            _favouritesHandler = FindObjectOfType<FavouritesHandler>();
            if (_favouritesHandler == null)
            {
                return;
            }
        }
        
        if (_priorityCards.ContainsKey(Priority.Favourites))
        {
            _priorityCards[Priority.Favourites].Clear();
        }
        else
        {
            _priorityCards[Priority.Favourites] = new HashSet<TrainingCard>();
        }
        
        foreach (TrainingCard generatedCard in _generatedCards)
        {
            if (_favouritesHandler != null && _favouritesHandler.Favourites.Contains(generatedCard.training))
            {
                AddToPriority(generatedCard, Priority.Favourites);
            }
        }
        
        SetPriorityCardsAtTop();
    }
}
