/*
 * Shows the current stage's localized title and the time left until the next stage change, using
 * the STAGE_UNTIL_TIME format.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StageInfoController : MonoBehaviour {

	public Text stageTitle;

	public Text timeUntil;

	public void SetText()
	{
		int stageIndex = SaveData.GetInt("stageIndex", 0);
		string key = Camera.main.GetComponent<ResourceManager>().GetNameStage()[stageIndex];
		stageTitle.text = LocalizationManager.instance.GetLocalizedValue(key);

		TimeSpan span = Camera.main.GetComponent<TimeManager>().GetTimeToNexchange();
		// Adds one minute so the display, which drops seconds, rounds up; for example, 1:59:30
		// becomes 2:00:30 and is shown as 2 hours and 0 minutes.
		span = span + TimeSpan.FromMinutes(1);
		string format = LocalizationManager.instance.GetLocalizedValue("STAGE_UNTIL_TIME");
		this.timeUntil.text = string.Format(format, (int)span.TotalHours, span.Minutes);
	}
}
