/*
 * Learning lists of a guide, filled by FirestoreGuideBackend.MapLearning.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GuideLearning
{
    public List<string> learningOutcomes;
    public List<string> prerequisites;
    public List<string> targetAudience;
}
