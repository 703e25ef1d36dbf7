/*
 * Base for routines that hold an ordered list of training items and a manager that hears about
 * completed items. Starting a routine copies its unresolved items into the global training list
 * and loads them. The same list drives the progress queries and is saved as a count followed by
 * one nested dictionary per item.
 */
using System.Collections.Generic;
using System.Linq;

public abstract class Routine : IFSSerializable
{
    public abstract string GetTitle ();
    public abstract List<RoutineSet> GetSets ();
    protected List<RoutineItem> _trainingsList = new List<RoutineItem> ();
	/// <summary>
	/// Must be set through the constructor or SetManager before any item completes, because
	/// completions are forwarded to it.
	/// </summary>
	protected RoutineManager _routineManager;
	
	public List<RoutineItem> GetRoutineList() => _trainingsList;
	
	protected Routine () { }
	
	protected Routine ( RoutineManager manager )
	{
		_routineManager = manager;
	}

	public void SetManager( RoutineManager manager )
	{
		_routineManager = manager;
	}
	
	public void SetRoutineAsTrainingList()
	{
		// Clears the global list first, so only this routine's unresolved trainings are queued, in
		// list order.
		TrainingConfig.ClearTrainingList();
		foreach( RoutineItem item in _trainingsList )
		{
			if(!item.IsResolved)
				TrainingConfig.AddTrainingToList( item.GetTrainingData );
		}
	}

	public void StartRoutine()
	{
		SetRoutineAsTrainingList();
		TrainingLoader.LoadTrainings( TrainingConfig.GetTrainingsList );
	}

	#region Trainings
	
	private void AddTraining ( RoutineItem item )
	{
		_trainingsList.Add( item );
	}

	public void AddTraining ( TrainingKey trainingKey )
	{
		AddTraining( new RoutineItem( trainingKey, this ) );
	}

	public void AddTrainings ( List<TrainingKey> trainings )
	{
		foreach( TrainingKey trainingKey in trainings )
		{
			AddTraining( trainingKey );
		}
	}
	
	#endregion

	#region Serialization
	/// <summary>
	/// Writes numberOfTrainings, then each item under Training_0, Training_1 and so on;
	/// Dictionary.Add throws if any of these keys already exists.
	/// </summary>
	public virtual void Serialize ( Dictionary<string, object> fs )
	{
		// Trainings
		fs.Add( "numberOfTrainings", _trainingsList.Count );
		for( int i = 0; i < _trainingsList.Count; i++ )
		{
			Dictionary<string, object> FStraining = new Dictionary<string, object>();
			_trainingsList[ i ].Serialize( FStraining );

			fs.Add( $"Training_{i}", FStraining );	
		}
	}

	public virtual void Deserialize ( Dictionary<string, object> fs )
	{
		// Trainings
		int trainingsCount = FSConverter.ToInt( "numberOfTrainings", fs, 0, true );	
		// Items are appended to whatever the list already holds, and each is built with this
		// routine as its owner.
		for( int i = 0; i < trainingsCount; i++ )
		{
			Dictionary<string, object> FStraining = (Dictionary<string, object>)fs[ $"Training_{i}" ];
			
			var trainingItem = new RoutineItem(this);
			trainingItem.Deserialize( FStraining );
			
			AddTraining( trainingItem );
		}
	}
	#endregion

	public void ForceComplete ()
	{
		foreach( RoutineItem item in _trainingsList)
		{
			item.MarkCompleted();
		}
	}

	public virtual void OnRoutineItemCompleted( ResultData routineItemResultData )
	{
		_routineManager.OnRoutineItemCompleted( routineItemResultData );
	}

	#region User Progress Bar Data
	
	public int TotalTasksCount() => _trainingsList.Count;
	/// <summary>
	/// Example: items that are resolved, unresolved, unresolved give 3 total, 1 completed, started
	/// true, completed false and the second item as next. An empty list counts as completed and has
	/// no next item.
	/// </summary>
	public int CompletedTasksCount() => _trainingsList.Count( x => x.IsResolved);
	public bool IsRoutineStarted() => _trainingsList.Any( x => x.IsResolved);
	public bool IsRoutineCompleted() => _trainingsList.All( x => x.IsResolved);
	public RoutineItem GetNextRoutineItem() => _trainingsList.FirstOrDefault( x => !x.IsResolved);
	
	#endregion
	
	public class RoutineSet
	{
		public string SetName = "";
		public List<RoutineItem> Items = new List<RoutineItem>();
		
		public RoutineSet( )
		{
			
		}

		public RoutineSet( string setName)
		{
			SetName = setName;
		}
		
		public RoutineSet( string name, List<RoutineItem> items )
		{
			SetName = name;
			Items = items;
		}
	}
}
