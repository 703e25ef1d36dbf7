/*
 * Shows the champion player's attack speed with two decimals and refreshes it whenever the
 * player's resolved stats change. When no player exists at Start, a coroutine waits for one before
 * subscribing.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AttackSpeedDisplayer : MonoBehaviour
{
    [SerializeField] private Text _attackSpeedText;


    void Start()
    {
        if (MobaTrainingParent.GetChampionPlayer() == null)
        {
            StartCoroutine(SubscribeToPlayerEventCoroutine());
            return;
        }

        MobaTrainingParent.GetChampionPlayer().OnActorResolvedStatsChanged += UpdateAttackSpeedText;
        UpdateAttackSpeedText();
    }

    private IEnumerator SubscribeToPlayerEventCoroutine()
    {
        // Checked at the end of each frame; once the player appears, the subscription and first
        // refresh happen and the loop condition ends the coroutine.
        while (MobaTrainingParent.GetChampionPlayer() == null)
        {
            yield return new WaitForEndOfFrame();
            if (MobaTrainingParent.GetChampionPlayer() != null)
            {
                MobaTrainingParent.GetChampionPlayer().OnActorResolvedStatsChanged += UpdateAttackSpeedText;
                UpdateAttackSpeedText();
            }
        }
    }

    private void UpdateAttackSpeedText()
    {
        _attackSpeedText.text = $"{MobaTrainingParent.GetChampionPlayer().GetAttackSpeed():0.00}";
    }
}
