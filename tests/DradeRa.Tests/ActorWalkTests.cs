// An actor of the MOBA microgames walking to a point through the Unity stand-in's frame loop: its pathfinder's agent
// runs ahead on the navmesh and the actor follows at its own speed, then stops on the point.
using UnityEngine;
using UnityEngine.AI;

public class ActorWalkTests
{
    const float Frame = 1f / 60f;

    /// <summary>An actor as the prefab holds it: the actor with its data, and its pathfinder on a child object.</summary>
    static Actor NewActor(int speed)
    {
        Actor actor = null;
        FrameLoop.Build(() =>
        {
            GameObject lane = new GameObject("Lane");
            GameObject body = new GameObject("Actor");
            body.transform.SetParent(lane.transform);
            GameObject pathfinder = new GameObject("Pathfinder");
            pathfinder.transform.SetParent(body.transform);
            pathfinder.AddComponent<NavMeshAgent>();
            pathfinder.AddComponent<ActorPathfinder>();
            body.AddComponent<CapsuleCollider>();
            actor = body.AddComponent<Actor>();
            ActorDataSO data = ScriptableObject.CreateInstance<ActorDataSO>();
            data.CollisionsData = new ActorCollisionsData { GameplayRadius = 0.5f };
            typeof(Actor).GetField("_actorDataSo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(actor, data);
        });
        actor.SetActor(new ActorSO { keyName = "walker", health = 100, speed = speed });
        FrameLoop.Tick(Frame);
        return actor;
    }

    [Fact]
    public void ActorWalksToThePointAtItsSpeedAndStops()
    {
        Actor actor = NewActor(322);
        Vector3 destination = new Vector3(8f, 0f, 0f);
        float unitsPerSecond = actor.GetSpeedInUnityUnits();

        actor.ToWalk(destination);
        FrameLoop.Run(1f, Frame);

        Assert.Equal(ActorMovementStates.Walking, actor.GetMovementState());
        Assert.InRange(actor.transform.position.x, unitsPerSecond * 0.9f, unitsPerSecond * 1.1f);
        Assert.True(actor.Pathfinder.IsMoving());

        FrameLoop.Run(8f / unitsPerSecond, Frame);

        Assert.Equal(0f, Vector3.Distance(actor.transform.position, destination), 2);
        Assert.NotEqual(ActorMovementStates.Walking, actor.GetMovementState());
        Assert.False(actor.Pathfinder.IsMoving());
    }
}
