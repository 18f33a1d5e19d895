/*
 * Runs a button cooldown that alternates between a one-hour recovery countdown and a five-minute
 * rest countdown. Start times are saved through SaveData under keys that include the GameObject
 * name, so each item resumes its own countdown in Start. Two per-frame subscriptions each update
 * the fill images and the shared text while their flag is set. When one countdown runs out it
 * starts the other, so the cycle repeats until ResetTimer clears both flags.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Globalization;

public class BoostItemController : MonoBehaviour {

	public Text titleText;
	public Image recoveryTimer, restTimer;
	public Text timerText;
	/// <summary>
	/// Moments each countdown began; remaining seconds are always the total minus the time elapsed
	/// since these.
	/// </summary>
	DateTime timeForRecovery, timeForRest;
	bool enableRecoveryTimer, enableRestTimer;
	double recoveryTotalSec = 60*60;
	double restTotalSec = 60*5;

	// Use this for initialization
	void Start () {
		timeForRecovery = DateTime.Parse(SaveData.GetString("timeForRecovery" + name, "06/27/2017 01:08:08"), CultureInfo.InvariantCulture);
		timeForRest = DateTime.Parse(SaveData.GetString("timeForRest" + name, "06/27/2017 01:08:08"), CultureInfo.InvariantCulture);
		// A recovery that began 1000 s ago leaves 3600 - 1000 = 2600 s; zero or less means that
		// countdown is already over and its flag stays false.
		double recoverySec = recoveryTotalSec - (DateTime.Now - timeForRecovery).TotalSeconds;
		double restSec = restTotalSec - (DateTime.Now - timeForRest).TotalSeconds;

		if(recoverySec > 0) { enableRecoveryTimer = true; }
		if(restSec > 0) { enableRestTimer = true; }

		if(recoverySec > 0 || restSec > 0) { showTimer(); }

		var timerStream = Observable.EveryUpdate();
			timerStream
			.Where(_ => enableRecoveryTimer)
			.Subscribe(_ => {
				recoverySec = recoveryTotalSec - (DateTime.Now - timeForRecovery).TotalSeconds;
				// Fill falls from 1 to 0 as time passes, e.g. 2600 / 3600 ≈ 0.72.
				recoveryTimer.fillAmount = (float)(recoverySec / recoveryTotalSec);
				// Seconds are zero-padded: 125.7 s shows "2:05".
				timerText.text = ((int)Math.Floor(recoverySec / 60)).ToString() + ":" + ((int)recoverySec % 60).ToString("00");
				// Ending recovery starts rest with a fresh timestamp, so rest always counts its
				// full 300 s.
				if(recoverySec <= 0) { StartRestTimer(); enableRecoveryTimer = false; }
			}).AddTo(this.gameObject);

		timerStream
			.Where(_ => enableRestTimer)
			.Subscribe(_ => {
				restSec = restTotalSec - (DateTime.Now - timeForRest).TotalSeconds;
				if(restTimer != null){
					restTimer.fillAmount = (float)(restSec / restTotalSec);
				}
				timerText.text = ((int)Math.Floor(restSec / 60)).ToString() + ":" + ((int)restSec % 60).ToString("00");
				if(restSec <= 0) { StartRecoveryTimer(); enableRestTimer = false; }
			}).AddTo(this.gameObject);
	}

	public void StartRestTimer() {
		timeForRest = DateTime.Now;
		// Saved with ToString and read back with DateTime.Parse, both in the invariant culture.
		SaveData.SetString("timeForRest" + name, timeForRest.ToString(CultureInfo.InvariantCulture));
		enableRestTimer = true;
		showTimer();
	}

	public void StartRecoveryTimer() {
		timeForRecovery = DateTime.Now;
		SaveData.SetString("timeForRecovery" + name, timeForRecovery.ToString(CultureInfo.InvariantCulture));
		enableRecoveryTimer = true;
		showTimer();
	}

	/// <summary>
	/// Only the flags and the display are cleared; the saved start times remain, so the next Start
	/// recomputes from them and may show the timer again.
	/// </summary>
	public void ResetTimer() {
		enableRestTimer = false;
		enableRecoveryTimer = false;
		hideTimer();
	}

	void showTimer() {
		// Requires a Button on this GameObject; the restTimer image is optional but recoveryTimer
		// is not.
		GetComponent<Button>().interactable = false;
		recoveryTimer.gameObject.SetActive(true);
		if (restTimer != null){
			restTimer.gameObject.SetActive(true);
		}
		timerText.gameObject.SetActive(true);
	}

	void hideTimer() {
		GetComponent<Button>().interactable = true;
		recoveryTimer.gameObject.SetActive(false);
		if (restTimer != null){
			restTimer.gameObject.SetActive(false);
		}
		timerText.gameObject.SetActive(false);
	}

}
