/*
 * Shows the custom panel at Awake only when current training data exists and its source is Custom,
 * and hides it otherwise; an unassigned panel is only logged. The check runs once, so later
 * changes to the training source are not reflected.
 */
using UnityEngine;

public class ManageCustomPanelState : MonoBehaviour
{
	[SerializeField]
	private GameObject _customPanel;

	private void Awake()
	{
		if (_customPanel == null)
		{
			Debug.Log(">>>ManageCustomPanelState: CustomPanel is null");
		}
		else if (IsCurrentModeCustom())
		{
			_customPanel.SetActive(value: true);
		}
		else
		{
			_customPanel.SetActive(value: false);
		}
	}

	private bool IsCurrentModeCustom()
	{
		TrainingConfigData currentTrainingData = TrainingConfig.GetCurrentTrainingData();
		if (currentTrainingData != null && currentTrainingData.trainingSource == TrainingSource.Custom)
		{
			return true;
		}
		return false;
	}
}
