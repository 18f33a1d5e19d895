/*
 * Drives the end-of-round result panel. ShowResult enables the button canvas, and SetResult fills
 * the texts, computes a weighted coin total, saves per-difficulty best scores and credits the
 * coins; OpenResult then slides the panel in. ShowEachPoint and AnimateText count the per-row
 * values up one row at a time, and finish with the coin counter. The fold button switches the
 * panel between OpenResult and FoldResult, which share the state in isShowingResult and foldTween.
 * Home and retry hide the panel and notify subscribers through the two subjects, and a completed
 * TwiceGotCoin rewarded ad credits the same coin total a second time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using DG.Tweening;
using UniRx;
using TapticPlugin;
using GoogleMobileAds.Api;
using System.Collections;
using System.Collections.Generic;

public class ResultController : MonoBehaviour
{
	public Text membersNum;
	public Text coinsNum;
	public Text topNum;

	public GameObject resultButtons;
	public GameObject[] eachPoints;
	public Text[] eachMemberNum;
	public Text[] eachCoinNum;
	public Text coinGotNum;
	public Text coinGotCoinNum;
	public Text trickNum;
	public Text trickCoinNum;
	public Text totalPointNum;
	public Button homeButton;
	public Button retryButton;
	public Button coinsButton;
	public Button rankingButton;
	public Button foldButton;
	public GameObject iconArrow;
	public Text foldText;

	public Button buttonCoinShop;

	/// <summary>
	/// Each one emits once per tap, after HideResult has already started folding the panel.
	/// </summary>
	public Subject<Unit> TapRetryButton = new Subject<Unit>();
	public Subject<Unit> TapHomeButton = new Subject<Unit>();

	public PopupController popupController;
	public ScreenController screenController;

	public Animator animator;

	public Text ownedCoinBottomBar;
	public Text difficultyText;
	public CoinShopController coinShopController;


	/// <summary>
	/// Coins credited for the round: battle coins plus trick points plus the weighted row sum.
	/// SuccessWatchAd credits this same amount again.
	/// </summary>
	private int gotCoinNum = 0;
	/// <summary>
	/// Battle coins alone; the coin counter in ShowEachPoint starts counting from this value.
	/// </summary>
	private int gotCoinInBattleNum = 0;
	/// <summary>
	/// True from OpenResult until FoldResult; TurnCloseButton reads it to choose which way to
	/// toggle.
	/// </summary>
	bool isShowingResult = false;
	/// <summary>
	/// Kept so OpenResult can kill a fold still in progress; otherwise that fold's OnComplete would
	/// disable the canvas of a panel that was just reopened.
	/// </summary>
	Tween foldTween;

	LeaderBoard leaderBoard;
	PointManager pointManager;





	/// <summary>
	/// Resolves the PointManager, wires each button to its action plus haptic feedback and a sound,
	/// and subscribes to the owned-coin value and to the rewarded-ad stream.
	/// </summary>
	void Start ()
	{
		pointManager = Camera.main.GetComponent<PointManager> ();

		leaderBoard = new LeaderBoard ();

		homeButton.onClick.AddListener (() => {
			HomeButton ();
			TapticManager.Impact (ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager> ().PlayButtonOff ();
		});
		retryButton.onClick.AddListener (() => {
			RetryButton ();
			TapticManager.Impact (ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager> ().PlayButtonPlay ();
		});
		coinsButton.onClick.AddListener (() => {
			CoinsButton ();
			TapticManager.Impact (ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager> ().PlayButtonOn ();
		});
		rankingButton.onClick.AddListener (() => {
			RankingButton ();
			TapticManager.Impact (ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager> ().PlayButtonOn ();
		});
		foldButton.onClick.AddListener (() => {
			TurnCloseButton ();
			TapticManager.Impact (ImpactFeedback.Light);
		});
		buttonCoinShop.onClick.AddListener (() => {
			coinShopController.ShowCoinShop ();
			TapticManager.Impact (ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager> ().PlayButtonOn ();
		});


		animator = GetComponent<Animator> ();

		// Runs on each change of the owned coins, so the bottom bar follows the credits made in
		// SetResult and SuccessWatchAd.
		pointManager.CoinOwned.Subscribe (n => { 
			ownedCoinBottomBar.text = n.ToString (); 
			buttonCoinShop.GetComponent<AdjustRectOfCoinButton>().AdjustCoinButtonRect();
			});
		var am = Camera.main.GetComponent<AdManager> ();
		// Only the TwiceGotCoin reward doubles the coins; other rewards on the same stream are
		// ignored here.
		am.rewardedStream.Where (n => n == AdManager.AdName.TwiceGotCoin).Subscribe (_ => SuccessWatchAd ());
	}


	/// <summary>
	/// Entry point after a round; the button group fades in 0.3 s after the panel starts sliding
	/// in.
	/// </summary>
	public void ShowResult (int memberNum, int[] eachRateNum, int coinNum, int trickPoint)
	{
		resultButtons.GetComponent<Canvas>().enabled = true;
		SetResult (memberNum, eachRateNum, coinNum, trickPoint);
		OpenResult ();
		DOTween.To (() => resultButtons.GetComponent<CanvasGroup> ().alpha, (float a) => { resultButtons.GetComponent<CanvasGroup> ().alpha = a; }, 1f, 0.5f)
			.SetEase (Ease.OutCubic)
			.SetDelay (0.3f);
	}


	void OpenResult ()
	{
		foldTween?.Kill ();
		isShowingResult = true;
		GetComponent<Canvas>().enabled = true;
		// On a parent shorter than 500 units the panel takes the whole parent height; otherwise
		// its height is fixed at 294. FoldResult uses this height as its slide distance.
		if (transform.parent.gameObject.GetComponent<RectTransform> ().rect.height < 500) {
			
			GetComponent<RectTransform> ().sizeDelta = new Vector2 (GetComponent<RectTransform> ().sizeDelta.x, transform.parent.gameObject.GetComponent<RectTransform> ().rect.height);

		} else {
			GetComponent<RectTransform> ().sizeDelta = new Vector2 (GetComponent<RectTransform> ().sizeDelta.x, 294);
		}

		DOTween.To (() => GetComponent<RectTransform> ().anchoredPosition, (Vector2 position) => { GetComponent<RectTransform> ().anchoredPosition = position; }, new Vector2 (0, 0), 0.5f)
			.SetEase (Ease.OutCubic);
		iconArrow.transform.DORotate (Vector3.zero, 0.5f, RotateMode.Fast).SetEase (Ease.InOutCubic);
		foldText.text = LocalizationManager.instance.GetLocalizedValue("RESULT_CLOSE");


	}


	/// <summary>
	/// Moves the panel down by its own height so it leaves the view, and disables its canvas only
	/// once that slide has finished.
	/// </summary>
	void FoldResult ()
	{
		isShowingResult = false;
		foldTween = DOTween.To (() => GetComponent<RectTransform> ().anchoredPosition, (Vector2 position) => { GetComponent<RectTransform> ().anchoredPosition = position; }, new Vector2 (0, - GetComponent<RectTransform>().sizeDelta.y), 0.5f)
			.SetEase (Ease.InCubic)
			.OnComplete (() => GetComponent<Canvas>().enabled = false);
		iconArrow.transform.DORotate (Vector3.forward * 180, 0.5f, RotateMode.Fast).SetEase (Ease.InOutCubic);
		foldText.text = LocalizationManager.instance.GetLocalizedValue("RESULT_OPEN");
	}


	/// <summary>
	/// The button canvas disappears at once, while the panel itself is still sliding away.
	/// </summary>
	public void HideResult () 
	{
		FoldResult ();
		resultButtons.GetComponent<Canvas>().enabled = false;
	}
		

	/// <summary>
	/// Fills every result text, sends both scores to the leaderboard, raises the saved best values
	/// for the current difficulty and credits gotCoinNum to the owned coins.
	/// </summary>
	void SetResult (int memberNum, int[] eachRateNum, int coinNum, int trickPoint)
	{
		// The copy means the coroutine reads its own array even if the caller reuses eachRateNum.
		var eachPoint = new int[eachRateNum.Length];

		Array.Copy(eachRateNum, eachPoint, eachRateNum.Length);

		membersNum.text = memberNum.ToString ();
		// Starts at zero; ShowEachPoint later counts it up from the battle coins to the total.
		coinsNum.text = "0";

		coinGotNum.text = coinNum.ToString ();
		coinGotCoinNum.text = coinNum.ToString ();
		trickNum.text = trickPoint.ToString ();
		trickCoinNum.text = trickPoint.ToString ();

		// The difficulty comes from saved data and defaults to Normal. A value matching none of
		// the four types leaves difficultyText and topNum unchanged and saves no best score.
		var diff = SaveData.GetInt ("difficulty", (int)JudgeAI.Difficulty_Type.Normal);

		if (diff == (int)JudgeAI.Difficulty_Type.Easy) {
			difficultyText.text = "- " + LocalizationManager.instance.GetLocalizedValue ("DIIFFICULTY_EASY") + " -";
		} else if (diff == (int)JudgeAI.Difficulty_Type.Normal) {
			difficultyText.text = "- " + LocalizationManager.instance.GetLocalizedValue ("DIIFFICULTY_NORMAL") + " -";
		} else if (diff == (int)JudgeAI.Difficulty_Type.Hard) {
			difficultyText.text = "- " + LocalizationManager.instance.GetLocalizedValue ("DIIFFICULTY_HARD") + " -";
		} else if (diff == (int)JudgeAI.Difficulty_Type.Naruhodo) {
			difficultyText.text = "- " + LocalizationManager.instance.GetLocalizedValue ("DIIFFICULTY_EXTREME") + " -";
		}

		gotCoinNum = coinNum + trickPoint;
		gotCoinInBattleNum = coinNum;

		var mNum = 0;
		var totalPoint = trickPoint + coinNum;
		DOTween.To (() => mNum, (int n) => { mNum = n; }, memberNum, 0.3f)
			.SetEase (Ease.Linear)
			.OnUpdate (() => membersNum.text = mNum.ToString ());

		// Row i is weighted by Length - i, so earlier rows count more. Example: rows {2, 3, 1}
		// give 2*3 + 3*2 + 1*1 = 13; with coinNum 5 and trickPoint 4, both gotCoinNum and
		// totalPoint become 22.
		for (int i = 0; i < eachPoint.Length; i++) {
			gotCoinNum += eachPoint [i] * (eachPoint.Length-i);
			totalPoint += eachPoint [i] * (eachPoint.Length-i);
		}
			
		StartCoroutine (ShowEachPoint (eachPoint));



		// Both scores go to the leaderboard on every result, whether or not they beat the saved
		// best.
		leaderBoard.SendScore (memberNum, diff);
		leaderBoard.SendTotalPoint (totalPoint, diff);

		// Each difficulty keeps its own best member count and best total. A saved value is only
		// ever raised, and a new best member count also sends a BestScore analytics event.
		if (diff == (int)JudgeAI.Difficulty_Type.Easy) {
			if (SaveData.GetInt ("topScoreEasy", 0) < memberNum) {
				SaveData.SetInt ("topScoreEasy", memberNum);
                            var p = new Dictionary<string, object> ();
                            p.Add ("score", memberNum);
                            p.Add ("difficluty",  SaveData.GetInt("difficulty", 0));
                            AnalyticsEvent.Custom ("BestScore", p);
			}
			topNum.text = LocalizationManager.instance.GetLocalizedValue("TOP") + " " + SaveData.GetInt("topScoreEasy", 0);
			if (SaveData.GetInt ("topTotalScoreEasy", 0) < totalPoint) {
				SaveData.SetInt ("topTotalScoreEasy", totalPoint);
			}
		} else if (diff == (int)JudgeAI.Difficulty_Type.Normal) {
			if (SaveData.GetInt ("topScoreNormal", 0) < memberNum) {
				SaveData.SetInt ("topScoreNormal", memberNum);
                            var p = new Dictionary<string, object> ();
                            p.Add ("score", memberNum);
                            p.Add ("difficluty", SaveData.GetInt("difficulty", 0));
                            AnalyticsEvent.Custom ("BestScore", p);
			}
			topNum.text = LocalizationManager.instance.GetLocalizedValue("TOP") + " " + SaveData.GetInt("topScoreNormal", 0);
			if (SaveData.GetInt ("topTotalScoreNormal", 0) < totalPoint) {
				SaveData.SetInt ("topTotalScoreNormal", totalPoint);
			}
		} else if (diff == (int)JudgeAI.Difficulty_Type.Hard) {
			if (SaveData.GetInt ("topScoreHard", 0) < memberNum) {
				SaveData.SetInt ("topScoreHard", memberNum);
                            var p = new Dictionary<string, object> ();
                            p.Add ("score", memberNum);
                            p.Add ("difficluty",  SaveData.GetInt("difficulty", 0));
                            AnalyticsEvent.Custom ("BestScore", p);
			}
			topNum.text = LocalizationManager.instance.GetLocalizedValue("TOP") + " " + SaveData.GetInt("topScoreHard", 0);
			if (SaveData.GetInt ("topTotalScoreHard", 0) < totalPoint) {
				SaveData.SetInt ("topTotalScoreHard", totalPoint);
			}
		} else if (diff == (int)JudgeAI.Difficulty_Type.Naruhodo) {
			
			if (SaveData.GetInt ("topScoreExtreme", 0) < memberNum) {
				SaveData.SetInt ("topScoreExtreme", memberNum);
                            var p = new Dictionary<string, object> ();
                            p.Add ("score", memberNum);
                            p.Add ("difficluty",  SaveData.GetInt("difficulty", 0));
                            AnalyticsEvent.Custom ("BestScore", p);
			}
			topNum.text = LocalizationManager.instance.GetLocalizedValue("TOP") + " " +SaveData.GetInt("topScoreExtreme", 0);

			if (SaveData.GetInt ("topTotalScoreExtreme", 0) < totalPoint) {
				SaveData.SetInt ("topTotalScoreExtreme", totalPoint);
			}
		}



		ownedCoinBottomBar.text = Camera.main.GetComponent<PointManager>().CoinOwned.ToString();
		totalPointNum.text = totalPoint.ToString();
		// Assigning Value notifies the subscription from Start, which rewrites the bottom bar with
		// the new total.
		pointManager.CoinOwned.Value += gotCoinNum;
		ShowCoinButton ();
	}


	void HomeButton ()
	{
		HideResult ();
		TapHomeButton.OnNext(Unit.Default);

	}


	void RetryButton ()
	{
		HideResult ();
		TapRetryButton.OnNext (Unit.Default);

	}

	void CoinsButton ()
	{
		Camera.main.GetComponent<AdManager> ().ShowAd (AdManager.AdName.TwiceGotCoin);
	}

	/// <summary>
	/// Called through the rewarded-ad stream. Crediting gotCoinNum a second time doubles the
	/// round's reward, and the counter animates from gotCoinNum up to twice that value.
	/// </summary>
	void SuccessWatchAd ()
	{
		pointManager.CoinOwned.Value += gotCoinNum;
		int coin = gotCoinNum;
		DOTween.To (()=> coin, (int n) => { coin = n; }, gotCoinNum * 2, 0.5f)
			.SetEase (Ease.Linear)
			.OnUpdate(()=> coinsNum.text = coin.ToString());

		// Hides the button so this result cannot be doubled again from it; ShowCoinButton enables
		// it again for the next result.
		coinsButton.GetComponent<Canvas>().enabled = false;
	}
		

	/// <summary>
	/// Requires point, eachMemberNum and eachCoinNum to have at least as many entries as
	/// eachPoints, because all of them are indexed up to eachPoints.Length. All rows are hidden and
	/// filled first, then faded in 0.1 s apart.
	/// </summary>
	IEnumerator ShowEachPoint (int[] point)
	{
		var cg = new CanvasGroup[eachPoints.Length];
		for (int i = 0; i < eachPoints.Length; i++) {
			cg [i] = eachPoints [i].GetComponent<CanvasGroup> ();
			cg [i].alpha = 0;

			// The member column shows the weighted value at once, while the coin column counts up
			// to the same value in AnimateText.
			eachMemberNum [i].text = (point [i] * (point.Length - i)).ToString();
			eachCoinNum [i].text = 0.ToString ();

		}

		for (int i = 0; i < eachPoints.Length; i++) {
			AnimateText (cg [i], eachCoinNum [i], point [i] * (point.Length - i));
			yield return new WaitForSeconds (0.1f);
		}

		// This starts only after every row has begun fading in, and counts from the battle coins
		// to the full reward over one second.
		int coin = gotCoinInBattleNum;
		DOTween.To (()=> coin, (int n) => { coin = n; }, gotCoinNum, 1f)
			.SetEase (Ease.Linear)
			.OnUpdate(()=> coinsNum.text = coin.ToString());
	}

	/// <summary>
	/// Fades the row in and counts its coin text from 0 to coinNum over half a second, checking the
	/// text bounds again at every step as the digits grow.
	/// </summary>
	void AnimateText(CanvasGroup cg, Text eachCoinText, int coinNum)
	{
		DOTween.To (() => cg.alpha, (float n) => { cg.alpha = n;}, 1f, 0.5f)
			.SetEase (Ease.Linear);
	
		var start = 0;
		DOTween.To (() => start, (int n) => { start = n; }, coinNum, 0.5f)
			.SetEase (Ease.Linear)
			.OnUpdate (() => { eachCoinText.text = start.ToString ();
				eachCoinText.gameObject.GetComponent<AdjustRectWithText>().CheckBound(false );
			});
	}


	/// <summary>
	/// Drops the coin button by 10 units and makes it transparent, then after 1.5 s slides it back
	/// up to its original height while fading it in.
	/// </summary>
	void ShowCoinButton ()
	{
		coinsButton.GetComponent<Canvas>().enabled = true;


		var coinRect = coinsButton.gameObject.GetComponent<RectTransform>();
		var canvas = coinsButton.gameObject.GetComponent<CanvasGroup> ();

		coinsButton.GetComponentInChildren<Text> ().gameObject.GetComponent<RectTransform> ().sizeDelta += Vector2.one;
		// Saved before the offset is applied, so the sequence returns the button to its original
		// height.
		var initPos = coinRect.anchoredPosition.y;
		coinRect.anchoredPosition = new Vector2 (coinRect.anchoredPosition.x, coinRect.anchoredPosition.y - 10f);
		canvas.alpha = 0;

		var seq = DOTween.Sequence ();
		seq.SetDelay (1.5f);
		seq.Append (DOTween.To (() => coinRect.anchoredPosition, (Vector2 pos) => coinRect.anchoredPosition = pos, new Vector2 (coinRect.anchoredPosition.x, initPos), 0.5f)
				.SetEase (Ease.OutCubic));
		seq.Join (DOTween.To (() => canvas.alpha, (float n) => { canvas.alpha = n; }, 1f, 0.5f));

	}

	/// <summary>
	/// Toggles the panel. When opening, the camera enters result mode only if the parent is taller
	/// than 500 units; closing always leaves result mode.
	/// </summary>
	void TurnCloseButton ()
	{
		if (isShowingResult) {
			FoldResult ();
			Camera.main.GetComponent<CameraController> ().ResultMode (false);
			Camera.main.GetComponent<AudioManager> ().PlayButtonOff ();
		} else {
			OpenResult ();
            Camera.main.GetComponent<CameraController> ().ResultMode(transform.parent.gameObject.GetComponent<RectTransform>().rect.height > 500);
			Camera.main.GetComponent<AudioManager> ().PlayButtonOn ();
		}
	}

	void RankingButton ()
	{
		leaderBoard.ShowLeaderBoard ();
	}

}
