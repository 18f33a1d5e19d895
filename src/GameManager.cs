using System.Collections;
using UnityEngine;
using UniRx;

/// <summary>
/// Holds the game's state and tempo, starts the game after the login bonus, and answers the
/// result, profile and stage select screens.
/// </summary>
public class GameManager : MonoBehaviour
{
	// ======================================
	// ATTACHABLE
	// ======================================
	public PlayerController player;
	public PopupController popupController;
	public ResultController resultController;
	public ProfileController profileController;
	public ScreenController screenController;
	public StageInfoController stageInfoController;
	// ======================================

	// ======================================
	// PUBLIC
	// ======================================
	public static int BPM = 120;
	/// <summary>
	/// Seconds of one sixteenth note: 0.125 at 120 BPM.
	/// </summary>
	public static float TimePer16Beat { get { return 60f / BPM / 4f; } }
	public static ReactiveProperty<float> WalkSpeed = new ReactiveProperty<float>(0f);
	public static float NormalSpeed = 10f;

	public ReactiveProperty<GameState> gameState = new ReactiveProperty<GameState>(GameState.Idle);
	/// <summary>
	/// Beats counted while playing.
	/// </summary>
	public ReactiveProperty<int> BeatCounter = new ReactiveProperty<int>(0);
	/// <summary>
	/// The store connection is made once and kept across scene loads.
	/// </summary>
	public InAppPurchase iap { get { return store ?? (store = new InAppPurchase()); } }
	// ======================================

	static InAppPurchase store;
	float timeInBeat = 0f;

	void Start()
	{
		resultController.TapRetryButton.Subscribe(_ => StartGame()).AddTo(this);
		resultController.TapHomeButton.Subscribe(_ => {
			gameState.Value = GameState.Idle;
			screenController.ShowScreenUI();
		}).AddTo(this);
		profileController.playerChanged.Subscribe(id => {
			SaveData.SetString("playerId", id);
			player.id = id;
		}).AddTo(this);
		player.id = SaveData.GetString("playerId", "boy");

		StartCoroutine(DelayStart());
	}

	IEnumerator DelayStart()
	{
		// One frame later every Start has run, so the popup has its references.
		yield return null;
		if (GetComponent<PointManager>().GetLoginBonus() > 0) {
			popupController.ShowLoginPopup();
		} else {
			StartGame();
		}
	}

	void Update()
	{
		if (gameState.Value != GameState.Playing) { return; }
		timeInBeat += Time.deltaTime;
		// A beat is four sixteenth notes.
		while (timeInBeat >= TimePer16Beat * 4) {
			timeInBeat -= TimePer16Beat * 4;
			BeatCounter.Value += 1;
		}
	}

	public void StartGame()
	{
		gameState.Value = GameState.Playing;
		player.PlayWalk();
	}

	/// <summary>
	/// Shows the stage information for the stage just chosen; its index is saved before this.
	/// </summary>
	public void SetStage(int stageIndex)
	{
		stageInfoController.GetComponent<Canvas>().enabled = true;
		stageInfoController.SetText();
	}
}
