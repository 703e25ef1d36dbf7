/*
 * Three filter values; _MAX equals 3, their count.
 */
using System;

[Serializable]
public enum TrainingFilter
{
    TEST,
    WARMUP,
    MECHANIC,
    _MAX
}
