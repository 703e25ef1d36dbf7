/*
 * Collects a star rating and a feedback text with a live character counter. On send, it records
 * the feedback challenge, closes itself and shows a toast.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class FeedbackPopUp : PopupParent
{
    public GameObject                 starsParent;
    public TMP_InputField             feedbackInput;
    public TextMeshProUGUI            remainingCharactersTMP;
    private Toggle[] stars;
    private int starsSelected;

    void OnEnable()
    {
        starsSelected = 1;
        // The stars are the active Toggle children in hierarchy order, and that order defines the
        // rating.
        stars         = starsParent.GetComponentsInChildren<Toggle>();
        remainingCharactersTMP.text = feedbackInput.text.Length.ToString() + "/" + feedbackInput.characterLimit.ToString();
    }

    public void OnStarsChanged(Toggle changedStar)
    {
        int index = -1;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetIsOnWithoutNotify(false);
            if (changedStar == stars[i])
            {
                index = i;
            }
        }

        // Stars up to and including the clicked one are switched on without firing events. For
        // example, clicking the third star gives index 2, three stars on and starsSelected 3. A
        // toggle that is not in the list leaves all stars off and a count of 0.
        for (int i = 0; i <= index; i++)
        {
            stars[i].SetIsOnWithoutNotify(true);
        }

        starsSelected = index + 1;
    }

    public void OnInputTextChanged(string newInput)
    {
        remainingCharactersTMP.text = newInput.Length.ToString() + "/" + feedbackInput.characterLimit.ToString();
    }

    public void OnCancel()
    {
        PopupsManager.instance.Close();
    }

    public void OnSend()
    {
        PlayerDB.UpdateChallenges(ChallengeActivator.Feedback);

        PopupsManager.instance.Close();
        PopupsManager.instance.OpenToastPopUp("POPUP.SENT_FEEDBACK.EMAIL_SENT");
    }
}
