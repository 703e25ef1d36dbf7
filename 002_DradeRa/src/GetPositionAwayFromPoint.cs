/*
 * Gives a flee point Distance away from this champion, heading away from PointToRunFrom and turned
 * by a random yaw whose spread narrows as CenterBias grows. A zero PointToRunFrom means no request
 * and fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Getters")]
public class GetPositionAwayFromPoint : Action
{
    public override TaskStatus OnUpdate()
    {
        if (PointToRunFrom.Value == Vector3.zero) // no point was requested, fail to select a position to run to
            return TaskStatus.Failure;

        var outwardDir = (ThisTransform.position - PointToRunFrom.Value).normalized;

        // Randomize angle (bias toward center if desired)
        float randomAngle = 0f;
        for (int i = 0; i < CenterBias.Value; i++)
            randomAngle += UnityEngine.Random.Range(-MaxAngleVariance.Value, MaxAngleVariance.Value);

        // Averaging CenterBias samples makes angles near zero more likely: with the default 2 and
        // variance 20, each sample falls in [-20,20] and their mean rarely reaches the ends.
        randomAngle /= CenterBias.Value;
        outwardDir = Quaternion.Euler(0, randomAngle, 0) * outwardDir;

        PointToRunTo.Value = ThisTransform.position + (outwardDir * Distance);
        return TaskStatus.Success;
    }

    public SharedChampionController ThisChampionController;
    [Header("Angle Variance")]

    public SharedFloat MaxAngleVariance = 20f;
    [Range(1, 5)] public SharedFloat CenterBias = 2f;


    public SharedVector3 PointToRunFrom;
    public float Distance;

    [Header("Output")] public SharedVector3 PointToRunTo;

    private Transform ThisTransform => ThisChampionController.Value.gameObject.transform;
}
