/*
 * Defines lane-wandering AI settings in a fixed form and a progressive form under a common
 * abstract base that only requires the serialize pair. WanderInLaneAIDefinition holds plain ranges
 * and floats, while WanderInLaneAIProgressiveDefinition replaces four of them with
 * RangeValuesProgression and FloatLogaritmic values. The progressive form can be built from a
 * fixed one, and it converts back implicitly by asking each progression for its value. Both forms
 * write the same key names, each value either added directly or serialized by its own type under
 * that name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets callers hold either form and serialize it without knowing which one it is.
/// </summary>
public abstract class BaseWanderInLaneAIDefinition : IFSSerializable
{
    public abstract void Serialize(Dictionary<string, object> fs);
    public abstract void Deserialize(Dictionary<string, object> fs);
}

public class WanderInLaneAIDefinition : BaseWanderInLaneAIDefinition
{
    public int NodeDistanceFromCenter;
    public RangeValues DistanceFromNodeValues;
    public RangeValues TimeToAlternateDirection;
    public RangeValues TimeTillWander;
    public float TendencyToClosestNode;
    public float FakeOutProbability;

    public WanderInLaneAIDefinition(int nodeDistanceFromCenter, RangeValues distanceFromNodeValues, RangeValues timeToAlternateDirection, RangeValues timeTillWander, float tendencyToClosestNode, float fakeOutProbability)
    {
        NodeDistanceFromCenter = nodeDistanceFromCenter;
        DistanceFromNodeValues = distanceFromNodeValues;
        TimeToAlternateDirection = timeToAlternateDirection;
        TimeTillWander = timeTillWander;
        TendencyToClosestNode = tendencyToClosestNode;
        FakeOutProbability = fakeOutProbability;
    }

    public WanderInLaneAIDefinition()
    {
    }

    /// <summary>
    /// The three range fields must be set, since each serializes itself under its key. The node
    /// distance and the two floats are added directly, so Add throws if those keys already exist.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("nodeDistanceFromCenter", NodeDistanceFromCenter);
        DistanceFromNodeValues.Serialize("distanceFromNodeValues", fs);
        TimeToAlternateDirection.Serialize("timeToAlternateDirection", fs);
        TimeTillWander.Serialize("timeTillWander", fs);
        fs.Add("tendencyToClosestNode", TendencyToClosestNode);
        fs.Add("fakeOutProbability", FakeOutProbability);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        NodeDistanceFromCenter = FSConverter.ToInt("nodeDistanceFromCenter", fs, 0, true);
        // Each range is created empty and then filled from its key, replacing whatever the field
        // held before.
        DistanceFromNodeValues = new RangeValues();
        DistanceFromNodeValues.Deserialize("distanceFromNodeValues", fs);
        TimeToAlternateDirection = new RangeValues();
        TimeToAlternateDirection.Deserialize("timeToAlternateDirection", fs);
        TimeTillWander = new RangeValues();
        TimeTillWander.Deserialize("timeTillWander", fs);
        TendencyToClosestNode = FSConverter.ToFloat("tendencyToClosestNode", fs, 0f, true);
        FakeOutProbability = FSConverter.ToFloat("fakeOutProbability", fs, 0f, true);
    }
}

public class WanderInLaneAIProgressiveDefinition : BaseWanderInLaneAIDefinition
{
    public int NodeDistanceFromCenter;
    public RangeValues DistanceFromNodeValues;
    public RangeValuesProgression TimeToAlternateDirection;
    public RangeValuesProgression TimeTillWander;
    public FloatLogaritmic TendencyToClosestNode;
    public FloatLogaritmic FakeOutProbability;

    public WanderInLaneAIProgressiveDefinition()
    {
    }

    /// <summary>
    /// The fourth parameter, timeValues, becomes TimeTillWander.
    /// </summary>
    public WanderInLaneAIProgressiveDefinition(int nodeDistanceFromCenter, RangeValues distanceFromNodeValues, RangeValuesProgression timeToAlternateDirection, RangeValuesProgression timeValues, FloatLogaritmic tendencyToClosestNode, FloatLogaritmic fakeOutProbability)
    {
        NodeDistanceFromCenter = nodeDistanceFromCenter;
        DistanceFromNodeValues = distanceFromNodeValues;
        TimeToAlternateDirection = timeToAlternateDirection;
        TimeTillWander = timeValues;
        TendencyToClosestNode = tendencyToClosestNode;
        FakeOutProbability = fakeOutProbability;
    }

    /// <summary>
    /// Assigning RangeValues to RangeValuesProgression fields and floats to FloatLogaritmic fields
    /// compiles only through conversions those types define, so each progressive field is built
    /// from the matching fixed value.
    /// </summary>
    public WanderInLaneAIProgressiveDefinition(WanderInLaneAIDefinition definition)
    {
        NodeDistanceFromCenter = definition.NodeDistanceFromCenter;
        DistanceFromNodeValues = definition.DistanceFromNodeValues;
        TimeToAlternateDirection = definition.TimeToAlternateDirection;
        TimeTillWander = definition.TimeTillWander;
        TendencyToClosestNode = definition.TendencyToClosestNode;
        FakeOutProbability = definition.FakeOutProbability;
    }

    /// <summary>
    /// Calls GetValue on the two range progressions and the two logarithmic values, while
    /// NodeDistanceFromCenter and DistanceFromNodeValues pass over as they are. The result is a new
    /// fixed definition built from those values.
    /// </summary>
    public static implicit operator WanderInLaneAIDefinition(WanderInLaneAIProgressiveDefinition progressive)
    {
        return new WanderInLaneAIDefinition(progressive.NodeDistanceFromCenter, progressive.DistanceFromNodeValues, progressive.TimeToAlternateDirection.GetValue(), progressive.TimeTillWander.GetValue(), progressive.TendencyToClosestNode.GetValue(), progressive.FakeOutProbability.GetValue());
    }

    /// <summary>
    /// Uses the same key names as the fixed form, but tendencyToClosestNode and fakeOutProbability
    /// are written by FloatLogaritmic.Serialize instead of a direct Add.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("nodeDistanceFromCenter", NodeDistanceFromCenter);
        DistanceFromNodeValues.Serialize("distanceFromNodeValues", fs);
        TimeToAlternateDirection.Serialize("timeToAlternateDirection", fs);
        TimeTillWander.Serialize("timeTillWander", fs);
        TendencyToClosestNode.Serialize("tendencyToClosestNode", fs);
        FakeOutProbability.Serialize("fakeOutProbability", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        NodeDistanceFromCenter = FSConverter.ToInt("nodeDistanceFromCenter", fs, 0, true);
        DistanceFromNodeValues = new RangeValues();
        DistanceFromNodeValues.Deserialize("distanceFromNodeValues", fs);
        // Progressive values are rebuilt through their (name, dictionary) constructors instead of
        // being filled in place like DistanceFromNodeValues.
        TimeToAlternateDirection = new RangeValuesProgression("timeToAlternateDirection", fs);
        TimeTillWander = new RangeValuesProgression("timeTillWander", fs);
        TendencyToClosestNode = new FloatLogaritmic("tendencyToClosestNode", fs);
        FakeOutProbability = new FloatLogaritmic("fakeOutProbability", fs);
    }
}
