/*
 * Shows a filterable list of training cards. On enable it subscribes to the filter dropdowns and
 * the training loader, and the first time it starts a coroutine that has the card factory deliver
 * cards one by one, hiding each card that fails the current filter as it arrives. A filter
 * combines task type, skill flags and task mode. The static selected filter carries choices
 * between openings and is reset to defaults once an initial build has used it. After building, the
 * card for the saved training is started, or failing that the first visible card.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainingBodyManager : MonoBehaviour {
	public static event BodyStateChangedEventClass.BodyStateChanged OnTrainingBodyOpened;

	[SerializeField]
	private SkillFilterDropdown _skillFilterDropdown;

	[SerializeField]
	private TaskTypeFilterDropdown _taskTypeFilterDropdown;

	[SerializeField]
	private LocalizedTMP _taskModeText;
	TrainingFilters _trainingFilter = DefaultTrainingFilter;
	
	/// <summary>
	/// Static, so it outlives this component; written by SaveSelectedFilters when a training loads
	/// and by OnFilterByMode.
	/// </summary>
	private static TrainingFilters _selectedTrainingFilter = new TrainingFilters { skillFilter = TrainingSkillFlags.All, taskFilter = TrainingTaskV2._MAX, taskMode = TaskModes.TRAINING };
	private static readonly TrainingFilters DefaultTrainingFilter = new TrainingFilters { skillFilter = TrainingSkillFlags.All, taskFilter = TrainingTaskV2._MAX, taskMode = TaskModes.TRAINING };
	/// <summary>
	/// Scratch title reused by PassesFilter, which overwrites its trainingKey on every call.
	/// </summary>
	private readonly TrainingTitle _filterTitle = new TrainingTitle();

	private List<TrainingCard> _trainingCards;
	private TrainingCardFactory _cardsFactory;

	[SerializeField]
	private UnityEngine.UI.ScrollRect _scrollRectCards;
	
	private bool _initializedBody;
	private Coroutine _buildRoutine;
	private bool _buildComplete;

	[SerializeField]
	private List<TaskModes> _availableTaskModes;

	void Awake() {
		_cardsFactory = GetComponent<TrainingCardFactory>();
		_trainingCards = new List<TrainingCard>();
	}
	
	void Start() {
		_initializedBody = true;
	}

	private void RestoreLastSelection() {
		if (_trainingCards == null || _trainingCards.Count == 0) return;
		// The saved training wins; the top-left card is only the fallback.
		var card = GetSavedVisibleCard() ?? GetTopLeftVisibleCard();
		if (card != null) card.OnStartTaskButton();
	}

	private TrainingCard GetSavedVisibleCard() {
		if (!PlayerPrefs.HasKey("LastSelectedTraining")) return null;
		var saved = (TrainingKey)PlayerPrefs.GetInt("LastSelectedTraining");
		foreach (var card in _trainingCards) {
			// Only active cards count, so a saved training hidden by the current filter falls
			// through to the top-left choice.
			if (card != null && card.gameObject.activeSelf && card.training == saved) return card;
		}
		return null;
	}

	private TrainingCard GetTopLeftVisibleCard() {
		TrainingCard best = null;
		// Starting at int.MaxValue lets any real index win; with visible cards at sibling indices
		// 3 and 1, the card at 1 is returned.
		int bestIndex = int.MaxValue;
		foreach (var card in _trainingCards) {
			if (card == null || !card.gameObject.activeSelf) continue;
			int idx = card.transform.GetSiblingIndex();
			if (idx < bestIndex) { bestIndex = idx; best = card; }
		}
		return best;
	}

	private void BuildCards(bool isInitial, bool restoreSelection) {
		// Stops any build in progress so two coroutines never add to _trainingCards at once.
		if (_buildRoutine != null) StopCoroutine(_buildRoutine);
		foreach (TrainingCard card in _trainingCards) {
			if (card != null) Destroy(card.gameObject);
		}
		_trainingCards.Clear();
		_buildComplete = false;
		_buildRoutine = StartCoroutine(BuildCardsRoutine(isInitial, restoreSelection));
	}

	private System.Collections.IEnumerator BuildCardsRoutine(bool isInitial, bool restoreSelection) {
		if (isInitial) {
			// Only an initial build takes the persisted filter; rebuilds keep the current one.
			_trainingFilter = _selectedTrainingFilter;
		}
		var filter = _trainingFilter;
		yield return _cardsFactory.CreateTrainingCardsProgressive(card => {
			_trainingCards.Add(card);
			card.gameObject.SetActive(PassesFilter(card, filter));
		});
		// Re-applies the filter to every card, and on an initial build also syncs the dropdowns to
		// it.
		DisplayTrainingsFiltered(filter, isInitial, isInitial);
		if (isInitial) _selectedTrainingFilter = DefaultTrainingFilter;
		if (restoreSelection) RestoreLastSelection();
		_buildRoutine = null;
		_buildComplete = true;
	}

	private bool PassesFilter(TrainingCard card, TrainingFilters filter) {
		_filterTitle.trainingKey = card.training;
		// A task filter of _MAX accepts any task type and a skill filter of None accepts any
		// skill, but the task mode must match exactly.
		return (_filterTitle.trainingTaskV2 == filter.taskFilter || filter.taskFilter == TrainingTaskV2._MAX) &&
			(_filterTitle.HasSkill(filter.skillFilter) || filter.skillFilter == TrainingSkillFlags.None) &&
			filter.taskMode == _filterTitle.trainingKey.GetTaskMode();
	}

	public void OnEnable() {
		OnTrainingBodyOpened?.Invoke();
		TrainingLoader.OnLoadTraining += SaveSelectedFilters;
		_skillFilterDropdown.OnSelected += OnFilterBySkill;
		_taskTypeFilterDropdown.OnSelected += OnFilterByTask;
		// Builds once. If the body is disabled mid-build, OnDisable clears _buildRoutine while
		// _buildComplete stays false, so the next enable rebuilds from scratch.
		if (!_buildComplete && _buildRoutine == null) {
			BuildCards(true, true);
		}
	}

	public void OnDisable() {
		TrainingLoader.OnLoadTraining -= SaveSelectedFilters;
		_skillFilterDropdown.OnSelected -= OnFilterBySkill;
		_taskTypeFilterDropdown.OnSelected -= OnFilterByTask;
		if (_buildRoutine != null) {
			StopCoroutine(_buildRoutine);
			_buildRoutine = null;
		}
	}
	
	private void SaveSelectedFilters()
	{
		// Runs when a training loads, so the next initial build reopens with the same filters.
		_selectedTrainingFilter = _trainingFilter;
	}

	/// <summary>
	/// For enabling from editor
	/// </summary>
	public void DisplayAllTrainings() {
		_trainingFilter = DefaultTrainingFilter;
		DisplayTrainingsFiltered(_trainingFilter, true);
	}

	private void DisplayTrainingsFiltered(TrainingFilters filter,
		bool updateFilterDropdownsManually = false, bool firstTimeDisplayed = false) {
		
        // Same test as PassesFilter, applied to every existing card.
        var title = new TrainingTitle();
		foreach (TrainingCard item in _trainingCards) {
            title.trainingKey = item.training;
			bool shouldBeDisplayed = title.trainingTaskV2 == filter.taskFilter || filter.taskFilter == TrainingTaskV2._MAX;
			shouldBeDisplayed &= title.HasSkill(filter.skillFilter) || filter.skillFilter == TrainingSkillFlags.None;
			shouldBeDisplayed &= filter.taskMode == title.trainingKey.GetTaskMode();
			item.gameObject.SetActive(shouldBeDisplayed);
		}

		if (_taskModeText != null) {
			// The key follows the mode name, for example COMMON.TRAINING.
			_taskModeText.SetKey($"COMMON.{filter.taskMode}");
		}
		
		if (updateFilterDropdownsManually) {
			SetFilterDropdownsManually(filter);
		}
    }

	/// <summary>
	/// Updates the filter drop-downs with the filtered values
	/// </summary>
	private void SetFilterDropdownsManually(TrainingFilters filter) {
		_skillFilterDropdown.SetSelectedWithoutNotify(filter.skillFilter);
		_taskTypeFilterDropdown.SetSelectedWithoutNotify(filter.taskFilter);
	}

    public void OnFilterByTask(TrainingTaskV2 taskFilter) {
	    _trainingFilter.taskFilter = taskFilter;
	    DisplayTrainingsFiltered(_trainingFilter);
	    AnalyticsUg.FilterType("filters_type", _trainingFilter.taskFilter);
	    // The visible set has changed, so the list is scrolled back to its start.
	    SetScrollViewTop();
	}
    
    public void OnFilterBySkill(TrainingSkillFlags skillFilter) {
	    _trainingFilter.skillFilter = skillFilter;
	    DisplayTrainingsFiltered(_trainingFilter);
	    AnalyticsUg.FilterSkill("filters_skill", _trainingFilter.skillFilter);
	    SetScrollViewTop();
	}
    
    private void SetScrollViewTop() {
	    // In ScrollRect a vertical normalized position of 1 is the top.
	    _scrollRectCards.verticalNormalizedPosition = 1;
    }
    
	public void OnFilterByMode(int value)
	{
		// value is a step through the modes: positive moves forward, otherwise backward, wrapping
		// at both ends.
		TaskModes newMode = _trainingFilter.taskMode;
		if (_availableTaskModes != null && _availableTaskModes.Count > 0) {
			// A current mode missing from the configured list jumps to the list's first entry.
			if (!_availableTaskModes.Contains(newMode)) {
				newMode = _availableTaskModes[0];
			} else {
				int currentIndex = _availableTaskModes.IndexOf(newMode);
				// C# remainder keeps the sign. With 3 modes, index 0 and value -1, -1 % 3 is -1,
				// and adding 3 gives index 2.
				int newIndex = (currentIndex + value) % _availableTaskModes.Count;
				if (newIndex < 0) newIndex += _availableTaskModes.Count;
				newMode = _availableTaskModes[newIndex];
			}
		} else if (value > 0) {
			// With no configured list, a mode whose integer equals the name count minus one wraps
			// forward to TRAINING.
			if (System.Enum.GetNames(typeof(TaskModes)).Length - 1 == (int)newMode) {
				newMode = TaskModes.TRAINING;
			} else {
				newMode = (TaskModes)(int)(newMode + value);
			}
		} else if ((int)newMode == 0) {
			newMode = (TaskModes)(System.Enum.GetNames(typeof(TaskModes)).Length - 1);
		} else {
			newMode = (TaskModes)(int)(newMode + value);
		}

		_trainingFilter.taskMode = newMode;
		// Also written to the static filter so the mode persists across openings.
		_selectedTrainingFilter.taskMode = newMode;
        DisplayTrainingsFiltered(_trainingFilter);
        AnalyticsUg.FilterMode("changed_mode", _trainingFilter.taskMode);
    }
}
