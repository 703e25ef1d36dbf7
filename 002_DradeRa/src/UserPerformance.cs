/*
 * Keeps a user's current performance evaluation and the history of finalized evaluations, derives
 * training levels from evaluated skill levels, and mirrors both to Firestore under
 * v3_Users/{PLAYER_KEY}/Performance/Evaluation and its EvaluationsHistory subcollection. Recording
 * a skill evaluation updates the current evaluation, fires OnPerformanceUpdated and saves it.
 * Finalizing wraps it in a timestamped record, appends that to the history and saves the record as
 * its own document. LoadEvaluation pulls both back from Firestore, while Serialize and Deserialize
 * handle the same data inside a larger dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;

[System.Serializable]
public class UserPerformance : IFSSerializable
{
    public Delegates.VoidVoidDelegate OnPerformanceUpdated;

    private List<PerformanceEvaluationRecord> _performanceEvaluationHistory = new List<PerformanceEvaluationRecord>();

    private PerformanceEvaluation _currentPerformanceEvaluation = new PerformanceEvaluation();

    public void ResetCurrentPerformance()
    {
        _currentPerformanceEvaluation = new PerformanceEvaluation();
        OnPerformanceUpdated?.Invoke();
    }

    /// <summary>
    /// Skills come from the role in the weekly routine config, or Role.Mid when no routine is set;
    /// PlayerDB.userData must already exist.
    /// </summary>
    public List<TrainingSkillV2> GetSkillsEvaluated()
    {
        if (!PlayerDB.userData.weeklyRoutineUserConfig.IsRoutineDataSet())
        {
            return SkillsByRole.GetSkillsByRole(Role.Mid, true).ToSkillsEnums();
        }
        return SkillsByRole.GetSkillsByRole(PlayerDB.userData.weeklyRoutineUserConfig.Role, true).ToSkillsEnums();
    }

    public int GetSkillStatisticPercentage(TrainingSkillV2 trainingSkill)
    {
        return _currentPerformanceEvaluation.GetSkillStatisticPercentage(trainingSkill);
    }

    public int GetSkillLevel(TrainingSkillV2 trainingSkill)
    {
        return _currentPerformanceEvaluation.GetSkillLevel(trainingSkill);
    }

    public string GetCurrentPerformanceId()
    {
        return _currentPerformanceEvaluation.Id;
    }

    public bool HasBeenEvaluatedBefore()
    {
        return _performanceEvaluationHistory.Any();
    }

    /// <summary>
    /// Example: a training covering Aim and Dodge, with Aim and LastHit evaluated, keeps only Aim;
    /// if the intersection is empty every evaluated skill is averaged instead. The result is
    /// clamped to 1–10, and a training with no skills returns 1.
    /// </summary>
    public int GetTrainingLevelBasedOnPerformance(TrainingKey trainingKey)
    {
        var training = new TrainingTitle(trainingKey);
        
        var skills = training.trainingSkillFlags.ToSkillsEnums();

        if (skills == null || skills.Count == 0)
        {
            Debug.LogError(">>>Couldn't find skills in training. Returning default level.");
            return 1;
        }
        
     
        skills = skills.Intersect(GetSkillsEvaluated()).ToList();
        
        if (skills.Count == 0) 
        { 
            Debug.LogWarning($">>>Training {trainingKey} doesn't train any evaluated skill");
            skills = GetSkillsEvaluated();
        }

        var currentLevel = Mathf.Clamp(GetAverageSkillLevel(skills), 1, 10);
        Debug.Log($"Calculated level based on performance for training: {trainingKey}: {currentLevel}");
        return currentLevel;
    }
    
    private int GetAverageSkillLevel(List<TrainingSkillV2> skills)
    {
        if (skills == null || skills.Count == 0)
        {
            return 1;
        }
        
        int sum = 0;

        foreach (var skill in skills)
        {
            sum += GetSkillLevel(skill);
        }
        
        // Integer division truncates: levels 3 and 4 give 7 / 2 = 3.
        var average = sum / skills.Count;
        return average;
    }

    /// <summary>
    /// The Task returned by the save is not awaited, so this returns before the Firestore write
    /// completes.
    /// </summary>
    public void RecordSkillEvaluation(SkillEvaluation evaluation)
    {
        _currentPerformanceEvaluation.RecordSkillEvaluation(evaluation);
        OnPerformanceUpdated?.Invoke();
        SaveCurrentEvaluationToFirebase();
    }

    /// <summary>
    /// The record carries the Unix end time in seconds and Application.version; the current
    /// evaluation is not replaced here, which is what ResetCurrentPerformance does.
    /// </summary>
    public void FinalizeCurrentEvaluation()
    {
        var endTime = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var performanceRecord = new PerformanceEvaluationRecord(_currentPerformanceEvaluation, endTime, Application.version);
        
        _performanceEvaluationHistory.Add(performanceRecord);
        OnPerformanceUpdated?.Invoke();
        SaveEvaluationHistoryRecordToFirebase(performanceRecord);
    }

    public List<PerformanceEvaluationRecord> GetPerformanceEvaluationHistory()
    {
        // Returns a new list so callers can't add or remove entries in the stored history; the
        // records inside are the same objects.
        return new List<PerformanceEvaluationRecord>(_performanceEvaluationHistory);
    }
    
    /// <summary>
    /// Add throws if fs already holds currentPerformanceEvaluation, while the history key is
    /// assigned with the indexer and simply overwritten.
    /// </summary>
    public void Serialize(Dictionary<string, object> fs)
    {
        var currentPerformanceEvaluationData = new Dictionary<string, object>();
        _currentPerformanceEvaluation.Serialize(currentPerformanceEvaluationData);
        fs.Add("currentPerformanceEvaluation", currentPerformanceEvaluationData);
        
        var performanceEvaluationHistoryData = new List<object>();
        foreach (var performanceEvaluation in _performanceEvaluationHistory)
        {
            var data = new Dictionary<string, object>();
            performanceEvaluation.Serialize(data);
            performanceEvaluationHistoryData.Add(data);
        }
        fs["evaluationHistory"] = performanceEvaluationHistoryData;
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        _currentPerformanceEvaluation = new PerformanceEvaluation();
        _currentPerformanceEvaluation.Deserialize(FSConverter.ToDictionary("currentPerformanceEvaluation", fs, true));
        
        _performanceEvaluationHistory.Clear();
        var performanceEvaluationHistoryData = FSConverter.ToList("evaluationHistory", fs, true);
        // Each entry is cast to Dictionary<string, object> by the foreach; an element of another
        // type throws InvalidCastException.
        foreach (Dictionary<string, object> performanceData in performanceEvaluationHistoryData)
        {
            var performance = new PerformanceEvaluationRecord(null, 0, null);
            performance.Deserialize(performanceData);
            _performanceEvaluationHistory.Add(performance);
        }
    }

    public async Task SaveCurrentEvaluationToFirebase()
    {
        var data = new Dictionary<string, object>();
        _currentPerformanceEvaluation.Serialize(data);
        
        var smartTask = FirebaseFirestore.DefaultInstance.Collection("v3_Users").Document(PlayerDB.PLAYER_KEY).Collection("Performance").Document("Evaluation").SetAsync(data);
        await smartTask;
    }
    
    public async Task SaveEvaluationHistoryRecordToFirebase(PerformanceEvaluationRecord record)
    {
        var data = new Dictionary<string, object>();
        record.Serialize(data);
        
        // Each history record is its own document keyed by its evaluation Id, so saving a record
        // with the same Id overwrites the earlier document.
        var smartTask = FirebaseFirestore.DefaultInstance.Collection("v3_Users").Document(PlayerDB.PLAYER_KEY).Collection("Performance").Document("Evaluation").Collection("EvaluationsHistory").Document(record.Evaluation.Id).SetAsync(data);
        await smartTask;
    }

    /// <summary>
    /// Fills the current evaluation only if its document exists, then appends every history
    /// document to the in-memory list without clearing it first.
    /// </summary>
    public async Task LoadEvaluation()
    {
        var smartTask = FirebaseFirestore.DefaultInstance.Collection("v3_Users").Document(PlayerDB.PLAYER_KEY).Collection("Performance").Document("Evaluation").GetSnapshotAsync();
        DocumentSnapshot documentSnapshot = await smartTask;
        if (documentSnapshot.Exists)
        {
            _currentPerformanceEvaluation.Deserialize(documentSnapshot.ToDictionary());
        }
        
        var smartTaskCollection = FirebaseFirestore.DefaultInstance.Collection("v3_Users").Document(PlayerDB.PLAYER_KEY).Collection("Performance").Document("Evaluation").Collection("EvaluationsHistory").GetSnapshotAsync();
        QuerySnapshot querySnapshot = await smartTaskCollection;
        foreach (DocumentSnapshot document in querySnapshot.Documents)
        {
            var record = new PerformanceEvaluationRecord(null, -1, "");
            record.Deserialize(document.ToDictionary());
            _performanceEvaluationHistory.Add(record);
        }
    }
}
