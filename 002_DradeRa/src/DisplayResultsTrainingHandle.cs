/*
 * Ends a training on screen: clears popups, reports completion and score to analytics, then spawns
 * the results canvas and fills it with the result data.
 */
using System.Threading.Tasks;
using UnityEngine;

public class DisplayResultsTrainingHandle : MonoBehaviour
{
    [SerializeField] private GameObject _resultsCanvasPrefab;

    public void ShowResults(ResultData resultData, Task resultSaved = null)
    {
        PopupsManager.instance.Clear();
        AnalyticsUg.TaskFinished(TaskFinishedState.completed, resultData.score);
        ResultsCanvas resultsCanvas = Instantiate(_resultsCanvasPrefab).GetComponent<ResultsCanvas>();
        resultsCanvas.trainingResultsDisplayer.DisplayResultsData(resultData);
        resultsCanvas.SetResultData(resultData);
        if (PlayerDB.userData != null)
        {
            // Ranking gets the pending save task too, and runs only when user data is loaded.
            resultsCanvas.trainingResultsDisplayer.SetRanking(resultData, resultSaved);
        }
    }
}
