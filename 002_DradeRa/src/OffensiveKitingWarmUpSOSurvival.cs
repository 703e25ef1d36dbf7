/*
 * Survival form of the offensive kiting settings: target lifetime and movement speed become
 * FloatProgression values, while the initial target life stays an int. Unlike the FloatLogaritmic
 * fields elsewhere, each FloatProgression is flattened here by hand into three keys, made from its
 * name plus InitialValue, ProgressionValue and ProgressionCycle.
 */
using System.Collections.Generic;
using UnityEngine;


public class OffensiveKitingWarmUpSOSurvival : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;

    public int initialTargetLife;

    public FloatProgression targetLifeTime;

    public FloatProgression targetMovementSpeed;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);

        fs.Add("initialTargetLife", initialTargetLife);

        // For example, targetLifeTime produces targetLifeTimeInitialValue,
        // targetLifeTimeProgressionValue and targetLifeTimeProgressionCycle, and Deserialize must
        // build the same three names.
        fs.Add("targetLifeTimeInitialValue", targetLifeTime.initialValue);
        fs.Add("targetLifeTimeProgressionValue", targetLifeTime.progressionValue);
        fs.Add("targetLifeTimeProgressionCycle", targetLifeTime.progressionCycle);

        fs.Add("targetMovementSpeedInitialValue", targetMovementSpeed.initialValue);
        fs.Add("targetMovementSpeedProgressionValue", targetMovementSpeed.progressionValue);
        fs.Add("targetMovementSpeedProgressionCycle", targetMovementSpeed.progressionCycle);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();

        trainingDefinition.Deserialize(fs);


        initialTargetLife = FSConverter.ToInt("initialTargetLife", fs, 0);

       
        // The three stored values are read back and passed to the constructor by position, so
        // their argument order must match the FloatProgression constructor's parameters.
        targetLifeTime = new FloatProgression(
            FSConverter.ToFloat("targetLifeTimeInitialValue", fs, 0f),
            FSConverter.ToFloat("targetLifeTimeProgressionValue", fs, 0f),
            FSConverter.ToFloat("targetLifeTimeProgressionCycle", fs, 0f),
            null);


        targetMovementSpeed = new FloatProgression(
            FSConverter.ToFloat("targetMovementSpeedInitialValue", fs, 0f),
            FSConverter.ToFloat("targetMovementSpeedProgressionValue", fs, 0f),
            FSConverter.ToFloat("targetMovementSpeedProgressionCycle", fs, 0f),
            null);
    }
}
