/*
 * Public static delegate; null until a handler subscribes, so invoking it unguarded before then
 * throws.
 */
using UnityEngine;

public static class TrainingConfigCardSavedEvent
{
    public static Delegates.VoidTrainingKeyDelegate OnSavedTraining;
}
