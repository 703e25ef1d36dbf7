/*
 * Builds a daily routine by walking the structure's sets in order and appending, for each set, the
 * requested number of trainings drawn from the pool that TrainingDispatcher returns for that set's
 * query. Each draw is a weighted random pick where a training's chance is proportional to the
 * inverse of its weight. A pick raises that training's weight, which makes an immediate repeat
 * less likely. Once every candidate has been picked, all weights reset. The weights belong to a
 * single set and are rebuilt for the next one.
 */
using System.Collections.Generic;
using System.Linq;

public static class DailyRoutineGenerator {

    private class TrainingSelectionData
    {
        private const float INITIAL_WEIGHT = 1f;
        /// <summary>
        /// A picked training goes from weight 1 to 6, so its share of the draw drops to one sixth
        /// of an unpicked training's share.
        /// </summary>
        private const float SELECTION_WEIGHT = 5f;
        public readonly TrainingKey TrainingKey;
        public float Weight;

        public TrainingSelectionData(TrainingKey trainingKey)
        {
            this.TrainingKey = trainingKey;
            this.Weight = INITIAL_WEIGHT;
        }

        public void AddWeight()
        {
            this.Weight += SELECTION_WEIGHT;
        }

        public void ResetWeight()
        {
            this.Weight = INITIAL_WEIGHT;
        }
    }
    
    public static DailyRoutine GenerateDailyRoutine(TrainingSkillV2 skillToTrain, Role role, DailyRoutineStructure routineStructure)
    {
        DailyRoutine dailyRoutine = new DailyRoutine();
        dailyRoutine.SetRoutineSkill(skillToTrain);
        
        // Trainings are appended set by set, so the routine keeps the order of
        // routineStructure.Sets.
        foreach (RoutineTrainingSet set in routineStructure.Sets)
        {
            AddTrainingSet(skillToTrain, role, set.GetTask(), set.Survival, set.NumberOfTrainings, dailyRoutine, set.NumberOfSkills);
        }

        return dailyRoutine;
    }

    private static void AddTrainingSet(TrainingSkillV2 skillToTrain, Role role, TrainingTaskV2 task, bool survival, int numberOfTrainings, Routine routine, int numberOfSkills = -1)
    {
        // numberOfSkills is forwarded unchanged into the query parameters; the default of -1 is
        // what callers get when they omit it.
        List<TrainingKey> trainings = GenerateRandomTrainingsByWeight(new TrainingQueryParameters(skillToTrain, task, survival, role, numberOfSkills), numberOfTrainings);
        routine.AddTrainings(trainings);
    }

    private static List<TrainingKey> GenerateRandomTrainingsByWeight(TrainingQueryParameters queryParameters, int numberOfTrainings) 
    {
        var trainings = new List<TrainingKey>();

        var allTrainings = TrainingDispatcher.GetAvailableTrainingsFiltered(queryParameters);
        var trainingsWeightList = new List<TrainingSelectionData>();

        foreach (TrainingKey trainingKey in allTrainings)
        {
            trainingsWeightList.Add(new TrainingSelectionData(trainingKey));
        }

        for (int i = 0; i < numberOfTrainings; i++)
        {
            // Only a training that has been picked has a weight above 1, so this resets the pool
            // once every candidate has appeared. With three trainings, picks A, B, C raise all
            // weights to 6, and the fourth draw starts again at equal odds.
            if (trainingsWeightList.All(training => training.Weight > 1))
            {
                foreach (var trainingData in trainingsWeightList)
                {
                    trainingData.ResetWeight();
                }
            }
            
            var training = SelectTrainingByWeights(trainingsWeightList);
            training.AddWeight();
            trainings.Add(training.TrainingKey);
        }

        return trainings;
    }

    private static TrainingSelectionData SelectTrainingByWeights(List<TrainingSelectionData> trainings)
    {
        //the base will be the sum of the inverses of the weights
        float sumBase = trainings.Sum(trainingWeightData => 1 / trainingWeightData.Weight);
        //then, the random number range will be defined by the sumBase variable instead of 0 - 1
        float randomNumber = UnityEngine.Random.Range(0, sumBase);

        // Walks the list adding each share until the running total reaches the roll. With weights
        // 1, 6 and 1, sumBase is about 2.167. A roll of 1.1 passes the first entry at 1.0 and
        // stops at the second at about 1.167.
        float cumulativeProbability = 0;
        foreach (TrainingSelectionData training in trainings)
        {
            cumulativeProbability += 1 / training.Weight;
            if (cumulativeProbability >= randomNumber)
            {
                return training;
            }
        }
        return trainings.Last(); //in case it is not selected yet, select the last one
    }
}
