/*
 * Makes an actor wander around a lane. It roams through a getter built from the lane's full path.
 * Each time a timer fires, it walks to a random point near the lane, and it roams again once
 * within half a unit of that point. Entering the walk picks the point, moves the reached condition
 * there, drops a marker, and may schedule a later change to States.Evading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WanderInLaneAI : SimpleFiniteStateMachine
{
    private WanderInLaneAIProgressiveDefinition _definition;
    
    private Lane _lane;
    private Vector3[] _path;
    private Vector3[] _immediateLanePath;
    
    private GameObject _marker;

    private RandomPositionAroundLane _randomPositionAroundLane;

    private WalkToTargetPositionState _moveToPositionState;
    private Condition_AtDistanceFromPosition _reachedCondition;

    private RoamingState _roamingState;

    private const float DISTANCE_FROM_POINT = 0.5f;

    private void Awake()
    {
        _controller = GetComponent<Actor>();
        if(!_controller)
        {
            Debug.LogError(">>>WanderInLaneAI: Couldn't find an Actor component");
        }
    }

    public void Initialize(Lane lane, GameObject markerGO, WanderInLaneAIProgressiveDefinition definition)
    {
        _lane = lane;
        _marker = markerGO;

        _definition = definition;

        // Must exist before InitStates, because entering the walk state draws its points from it.
        _randomPositionAroundLane = new RandomPositionAroundLane(_lane, _controller.gameObject.transform, _definition.NodeDistanceFromCenter, _definition.DistanceFromNodeValues, _definition.TendencyToClosestNode);

        InitStates();
    }



    protected override void InitStates()
    {
        _moveToPositionState = new WalkToTargetPositionState(this, transform.position);

        // Vector3.zero is replaced by SetNewPosition on each entry into the walk state.
        _reachedCondition = new Condition_AtDistanceFromPosition (DISTANCE_FROM_POINT, Vector3.zero, transform);
        _moveToPositionState.transitions.Add(new Transition(Transitions.MoveToRoam, States.Roaming, _reachedCondition));
        if(states == null)
        {
            states = new List<SimpleState>();
        }
        states.Add(_moveToPositionState);

        // Delegates run in subscription order, so the destination is set before the fake-out roll.
        _moveToPositionState.OnEnterDelegate += SetNewPosition;
        _moveToPositionState.OnEnterDelegate += FakeOut;





        _path = LanePathUtils.GetPathCompleteTerrain(_lane);

        PerpendicularToLanePositionGetter perpendicularGetter = new PerpendicularToLanePositionGetter(_path, _controller, _definition.TimeToAlternateDirection);


        _roamingState = new RoamingState(this, perpendicularGetter, 1, States.Roaming);


        Condition_Timer _timerForRandomPosition = new Condition_Timer(_definition.TimeTillWander);
        // The roaming timer targets States.Evading, the same name that FakeOutInseconds changes
        // to.
        _roamingState.transitions.Add(new Transition(Transitions.RoamingToMove, States.Evading, _timerForRandomPosition));
        states.Add(_roamingState);

        ChangeState(_roamingState.StateName, 0.1f);
    }



    private void FakeOut()
    {
        // Rolls once per entry. With FakeOutProbability 0.25, a draw of 0.1 schedules a fake-out
        // and a draw of 0.4 does not.
        if(Random.Range(0f,1f) < _definition.FakeOutProbability.GetValue())
        {
            float timeToFakeOut = Random.Range(.2f, 1.5f);
            StartCoroutine(FakeOutInseconds(timeToFakeOut));
        }
    }

    private IEnumerator FakeOutInseconds(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // Acts only if the walk is still running after the 0.2 to 1.5 s delay. A walk that has
        // already reached its point and returned to roaming is left alone.
        if(_currentState == _moveToPositionState)
        {
            ChangeState(States.Evading, 0.1f);
        }
    }

    void SetNewPosition()
    {
        Vector3 receivedDestination = _randomPositionAroundLane.GetRandomPosition();
        _moveToPositionState.SetTarget(receivedDestination);

        _reachedCondition.UpdateTargetPosition(receivedDestination); 
        // Each call spawns another copy of the marker, 0.3 units above the point.
        Instantiate(_marker, receivedDestination + Vector3.up * .3f, _marker.transform.localRotation);
    }
}
