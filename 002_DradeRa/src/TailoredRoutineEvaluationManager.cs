/*
 * Owns the evaluation routine used before a weekly routine is built. It restores that routine from
 * the stored document or generates a fresh one, and it records skill scores from finished survival
 * microgames. Once the routine reports completion, it moves the tailored routine to RoutineReady
 * and finalizes the evaluation.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using UnityEngine;

public class TailoredRoutineEvaluationManager : RoutineManager
{
    public enum EvaluationStatus
    {
        /// <summary>
        /// NotDone is -1, so InProgress and Done take the values 0 and 1.
        /// </summary>
        NotDone = -1,
        InProgress,
        Done
    }


    private EvaluationStatus _status = EvaluationStatus.NotDone;

    public EvaluationStatus Status => _status;
    
    private EvaluationRoutine _evaluationRoutine;
    public EvaluationRoutine EvaluationRoutine => _evaluationRoutine;

    /// <summary>
    /// A missing document, or one without an "EvaluationRoutine" entry, leads to a freshly
    /// generated evaluation and a performance reset instead of a load.
    /// </summary>
    public void Initialize(DocumentSnapshot routineDocumentSnapshot)
    {
        if (!routineDocumentSnapshot.Exists)
        {
            Reset();
            return;
        }
        
        Dictionary<string, object> data = routineDocumentSnapshot.ToDictionary();

        if (!data.ContainsKey("EvaluationRoutine"))
        {
            Reset();
            return;
        }
        
        Deserialize(data);
    }

    public void Reset()
    {
        _status = EvaluationStatus.NotDone;
        GenerateEvaluationRoutine();
        // Clears the player's current performance so scores from an earlier evaluation don't mix
        // into the new one.
        PlayerDB.userData.performance.ResetCurrentPerformance();
    }

    private void GenerateEvaluationRoutine()
    {
        Debug.Log(">>>Creating Evaluation Routine...");
        _evaluationRoutine =
            EvaluationRoutineGenerator.GenerateEvaluationRoutine(PlayerDB.userData.weeklyRoutineUserConfig, this);
        Debug.Log(">>>Created Evaluation Routine.");
    }

    public Dictionary<string, object> RetrieveDictionaryToSerialize()
    {
        Dictionary<string, object> dictionaryToSave = new Dictionary<string, object>();

        // Throws when no routine was generated or loaded yet; SaveCurrentStatus catches that and
        // saves the status alone.
        _evaluationRoutine.Serialize(dictionaryToSave);

        return dictionaryToSave;
    }

    public void ForceCompletion()
    {
        _evaluationRoutine.ForceComplete();
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        _evaluationRoutine = new EvaluationRoutine(this);
        _evaluationRoutine.Deserialize(FSConverter.ToDictionary("EvaluationRoutine", fs, true));
    }

    public override void OnRoutineItemCompleted(ResultData routineItemResultData)
    {
        // Only survival microgame results are recorded, using the first skill in the result's
        // flags and the training time as the value. A null result, as sent by MarkCompleted, skips
        // recording but still reaches the completion check.
        if (routineItemResultData != null
            && routineItemResultData.trainingTitle.trainingKey.IsSurvival()
            && routineItemResultData.trainingTitle.trainingTaskV2 == TrainingTaskV2.Microgame
           )
        {
            Debug.Log(
                $">>>Recording Skill Evaluation: Skill {routineItemResultData.trainingTitle.trainingSkillFlags.ToSkillsEnums()[0]}, Score: {routineItemResultData.score}");
            PlayerDB.userData.performance.RecordSkillEvaluation(new SkillEvaluation(routineItemResultData.trainingTitle.trainingSkillFlags.ToSkillsEnums()[0], routineItemResultData.trainingTime));
        }
        
        if (_evaluationRoutine.IsRoutineCompleted())
        {
             // Switching to RoutineReady regenerates the weekly routine and starts a status save
             // before the evaluation is finalized.
             TailoredRoutineManager.SetStatusManually(TailoredRoutineManager.Status.RoutineReady);
            PlayerDB.userData.performance.FinalizeCurrentEvaluation();
            FirebaseTrainingSerializer.RaiseToEvaluation();
            
            if (TutorialManager.IsTutorialDone(TutorialType.Routine_Generation))
            {
                NotificationSystem.QueuePopup(PopUpFactory.CreatePopUp(PopUpsListSO.PopUpType.GeneralInfo,
                            new PopUpContentData("COMMON.ROUTINE.EVALUATION_COMPLETED_POPUP_BODY",
                                "COMMON.ROUTINE.EVALUATION_COMPLETED_POPUP_TITLE")), "Lobby/Main");    
            }
        }
    }
}
