/// <summary>
/// Three end conditions a training can poll through CheckFinalTraining: a counter reaching its
/// maximum, lives running out, or a timer finishing. The lives handler counts mistakes itself by
/// subscribing to the training's mistake event, dropping one life per mistake and stopping at zero.
/// </summary>
public class CounterTrainingEndHandler : ITrainingEndHandler
{
    private CounterController _counter;
    private TrainingParent _trainingParent;


    public CounterTrainingEndHandler(CounterController counter, TrainingParent trainingParent)
    {
        _counter = counter;
        _trainingParent = trainingParent;
    }

    public bool CheckFinalTraining()
    {
        return _counter.IsMaxValue();
    }
}

public class LivesTrainingEndHandler : ITrainingEndHandler
{
    private TrainingParent _trainingParent;

    private int _maxLives;
    private int _currentLives;

    public int MaxLives
    {
        get => _maxLives;
    }

    public int CurrentLives
    {
        get => _currentLives;
    }

    public LivesTrainingEndHandler(int lives, TrainingParent training)
    {
        _maxLives = lives;
        _trainingParent = training;
        _currentLives = _maxLives;
        
        // Subscribes at construction, so mistakes raised before this handler exists are not
        // counted.
        training.SubscribeToMistakeEvent(SubstractLive);
    }

    public bool CheckFinalTraining()
    {
        // Example: with 3 lives, the third mistake leaves 0 and ends the training.
        return _currentLives < 1;
    }

    private void SubstractLive()
    {
        if (_currentLives > 0)
        {
            _currentLives--;
        }
    }
}

public class TimerTrainingEndHandler : ITrainingEndHandler
{
    private TimerBase _timer;
    private TrainingParent _trainingParent;

    public TimerTrainingEndHandler(TimerBase timer, TrainingParent trainingParent)
    {
        _timer = timer;
        _trainingParent = trainingParent;
    }

    public bool CheckFinalTraining()
    {
        return _timer.IsFinished;
    }
}
