/*
 * A row that shows one challenge's description, progress, reward and claim state. Initialize
 * stores the challenge, subscribes Display to its update event and draws once. OnDestroy removes
 * that subscription and the language-change handler that Awake registered, which redraws only the
 * description.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeItem : MonoBehaviour
{
	#region SERIALIZABLE
	[SerializeField] protected Image		_claimedImage;
	[SerializeField] protected Text			_descriptionText;
	[SerializeField] protected Image 		_progressImage;
	[SerializeField] protected Text 		_progressText;
	[SerializeField] protected Text 		_rewardText;
    [SerializeField] GameObject             _claimGO;

    [Space(10)]
    // [SERIALIZABLE SFX]
    [SerializeField] protected AudioClip _audioClip;
	#endregion

	#region PRIVATES
	protected ChallengeClass _challengeClass;
	#endregion

	#region UNITY CALLS
    void Awake()
    {
        // The claim object stays hidden until Display finds the challenge complete and unclaimed.
        _claimGO.SetActive(false);
        LocalizationManager.instance.OnChangeLanguage += SetTexts;
    }

    void OnDestroy()
    {
        if (_challengeClass != null)
        {
            _challengeClass.OnUpdateChallenge -= Display;
        }
        LocalizationManager.instance.OnChangeLanguage -= SetTexts;
    }
    #endregion

    #region METHODS

    public virtual void Initialize(ChallengeClass challengeClass)
    {
        _challengeClass = challengeClass;
        challengeClass.OnUpdateChallenge += Display;
        Display( );
    }

    public virtual void Display( )
    {
        // Achievements are tinted grey below 100 progress and orange at 100 or more; other
        // challenges show or hide the image by whether the reward was claimed.
        if (_challengeClass is Achievement)
            _claimedImage.color = _challengeClass.Challenge.progress < 100 ? new Color(0.725f, 0.725f, 0.725f) : new Color(0.98f, 0.635f, 0.000f);
        else
            _claimedImage.gameObject.SetActive(_challengeClass.IsClaimedReward);

        _descriptionText.text = _challengeClass.Challenge.GetDescription();
        _progressText.text = string.Format("{0}%", _challengeClass.Challenge.progress);
        // Progress is a percentage, so 45 gives a fill of 0.45 and 100 fills the bar.
        _progressImage.fillAmount = _challengeClass.Challenge.progress * 0.01f;
        _rewardText.text = "+" + _challengeClass.GetReward().value + "xp";
        // Shown only when complete and unclaimed: progress 100 with the reward unclaimed shows it,
        // and claiming hides it on the next Display.
        _claimGO.SetActive(_challengeClass.Challenge.progress >= 100 && !_challengeClass.IsClaimedReward);
    }

    public void OnClaimReward()
    {
        // The sound plays only when ClaimReward returns true; a false result throws.
        if (_challengeClass.ClaimReward(null))
        {
            //SFX
            AudioManager.instance.PlayEffectUp(_audioClip, 1f);
        }
       else throw new System.Exception(">>> ClaimReward: TODO (value of reward is null)");
    }

    void SetTexts()
    {
        _descriptionText.text = _challengeClass.Challenge.GetDescription();
    }


    #endregion
}
