/*
 * In Awake, builds the training cards from the TrainingCardFactory on the same object and sets
 * launchOnClick on each one; raises OnTestsBodyOpened on every enable.
 */
using UnityEngine;

public class TestsBody : MonoBehaviour
{
    private TrainingCardFactory _cardsFactory;

    public static event BodyStateChangedEventClass.BodyStateChanged OnTestsBodyOpened;

    private void Awake()
    {
        _cardsFactory = GetComponent<TrainingCardFactory>();
        foreach (TrainingCard trainingCard in _cardsFactory.CreateTrainingCards())
        {
            trainingCard.launchOnClick = true;
        }
    }

    private void OnEnable()
    {
        OnTestsBodyOpened?.Invoke();
    }
}
