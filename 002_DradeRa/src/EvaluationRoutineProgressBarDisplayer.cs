/*
 * Sets a slider from a routine's progress and lays out one localized label for each skill the
 * player has had evaluated, replacing the labels from earlier calls.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EvaluationRoutineProgressBarDisplayer : MonoBehaviour
{
    [SerializeField] private Slider _slider;
    
    [SerializeField] private Transform _elementsInProgressBarLayout;
    [SerializeField] private GameObject _elementsInProgressBarPrefab;

    private int totalTrainings;
    public void DisplayRoutineProgress(Routine routine)
    {
        if(routine == null)
            return;
        totalTrainings = routine.GetRoutineList().Count;
        
        _slider.minValue = 0;
        // Each training takes four slider units and the value starts one unit in: with 3 trainings
        // and 1 completed, max is 12 and value is 5.
        _slider.maxValue = totalTrainings *2 * 2;
        _slider.SetValueWithoutNotify(1 + routine.CompletedTasksCount()*2*2);
        
        SpawnTexts();
    }
    
    private void SpawnTexts()
    {
        if(_elementsInProgressBarPrefab == null)
            return;
        // Destroy is deferred to the end of the frame, so the old children are still present while
        // this loop walks them.
        foreach(Transform item in _elementsInProgressBarLayout)
        {
            Destroy(item.gameObject);
        }

        for(int i = 0; i < PlayerDB.userData.performance.GetSkillsEvaluated().Count; i++)
        {
            var textElement = Instantiate(_elementsInProgressBarPrefab, _elementsInProgressBarLayout);
            var tmpText = textElement.GetComponent<TMP_Text>();
            // The key is COMMON.SKILL_ followed by the skill's name in upper case.
            tmpText.text = LocalizationManager.instance.GetLocalizedValue("COMMON.SKILL_"+PlayerDB.userData.performance.GetSkillsEvaluated()[i].ToString().ToUpper());
        }        
    }
}
