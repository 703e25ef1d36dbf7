/*
 * Fills a card for a routine. A finished routine gets a completed title and a button that opens
 * the training screen. Otherwise the card shows the next unresolved training, tinted by its task
 * color, with a button that starts or continues the routine.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NextTrainingRoutineUIPanel : MonoBehaviour
{
    [SerializeField] TMP_Text       _nextTrainingTitle;
    [SerializeField] Image          _headerImage;
    [SerializeField] Image          _backgroundImage;
    [SerializeField] LocalizedTMP   _trainButtonText;
    [SerializeField] Button         _trainButton;

    private Routine _routine;
     
    /// <summary>
    /// Call once per panel: listeners are added to the button and never removed here, and _routine
    /// is stored only on the unfinished path, which OnStartTrainingRoutine relies on.
    /// </summary>
    public void Initialize ( Routine routine )
    {
        if( routine.IsRoutineCompleted() )
        {
            _nextTrainingTitle.text = LocalizationManager.instance.GetLocalizedValue("COMMON.ROUTINE.COMPLETED_ROUTINE");
            _trainButtonText.SetKey( "COMMON.KEEP_TRAINING" );
            _trainButton.onClick.AddListener(OnSeeMoreTasks);
            return;
        }
        
        // Not null here: an empty list counts as completed and returns above, so at least one item
        // is still unresolved.
        RoutineItem nextRoutineItem = routine.GetNextRoutineItem();

        _nextTrainingTitle.text = LocalizationManager.instance.GetLocalizedValue("COMMON.TRAINING_"+EasingUtil.GetBaseTrainingKey(nextRoutineItem.GetTrainingKey).ToString().ToUpper()).ToUpper();

        _headerImage.color = ColorPalette.GetTaskColor(nextRoutineItem.GetTrainingData.trainingTitle.trainingTaskV2);
        _backgroundImage.color = _backgroundImage.color.FromRGB( ColorPalette.GetTaskColor(nextRoutineItem.GetTrainingData.trainingTitle.trainingTaskV2) );

        _routine = routine;
        _trainButtonText.SetKey( routine.IsRoutineStarted() ? "COMMON.ROUTINE.CONTINUE_ROUTINE" : "COMMON.ROUTINE.START_ROUTINE");
        _trainButton.onClick.AddListener(OnStartTrainingRoutine);
    }

    public void OnStartTrainingRoutine ()
    {
        _routine.StartRoutine();
    }

    public void OnSeeMoreTasks ()
    {
        MainManager.instance.LoadBody( MainManager.Bodies.Training );
    }

    public void OnPremiumButton ()
    {
        GetPremiumPopUpGenerator.instance.OpenGetPremiumPopUp( PaywallSource.tailoredNextTraining );
    }
}
