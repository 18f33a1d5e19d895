/*
 * Drives one player character. Each frame it moves forward at the shared walk speed and applies
 * simple gravity, and it watches height changes to fire landing animations. Swipe codes from
 * TouchManager and codes pushed into actionStream (2 kick, 4 or 6 hi-hat, 8 snare, 0 a four-step
 * cycle) play a sound, an animation and a movement, then pass the code on to a parent
 * PlayersManager. PlayFail and PlayWalk switch between a floating game-over state and normal
 * walking through the shared gravity, isGameOver and walk-speed values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using DG.Tweening;

public class PlayerController : MonoBehaviour {
	Animator animator;
	AudioPlayer audioPlayer;
	Vector3 moveDirection = Vector3.zero;
	public GameObject circleEffect;
	public GameObject sideStepPatricleFX;
	public GameObject halfTurnLineFX;
	public SkinnedMeshRenderer render;
	public GameObject bottomCircle;
	public string id;
	/// <summary>
	/// Subtracted from the vertical velocity each second while airborne; PlayFail sets it to 0 and
	/// PlayWalk restores 98.
	/// </summary>
	float gravity = 98f;
	bool isRightStep = false;
	public bool isBlinking = false;
	bool isDown = false;
	bool isGameOver = false;
	GameManager gameManager;
	TouchManager touchManager;
	/// <summary>
	/// Position in the kick, hi-hat, snare, hi-hat cycle used by action 0; reset whenever
	/// BeatCounter reaches a multiple of 8.
	/// </summary>
	int actionCounter = 0;

	int hashJumpSideStepRight = Animator.StringToHash("JumpSideStepRight");
	int hashJumpSideStepLeft = Animator.StringToHash("JumpSideStepLeft");
	int hashJumpFrontFlip = Animator.StringToHash("JumpFrontFlip");
	int hashLand = Animator.StringToHash("Land");
	int hashLandRoll = Animator.StringToHash("LandRoll");
	int hashFall = Animator.StringToHash("Fall");
	int hashSlide = Animator.StringToHash("Slide");
	int hashDown = Animator.StringToHash("Down");
	int hashWalk = Animator.StringToHash("Walk");
	int hashFloat = Animator.StringToHash("Float");
	int hashSpeed = Animator.StringToHash("Speed");

	public Subject<int> actionStream = new Subject<int>();

	/// <summary>
	/// Ground height that the vertical spring in the update loop pulls toward.
	/// </summary>
	float landPosy = 0.01f;

	// Use this for initialization
	void Start () {
		gameManager = Camera.main.GetComponent<GameManager>();
		animator = GetComponent<Animator>();
		audioPlayer = GetComponent<AudioPlayer>();
		// Animation stays frozen until DelayStart sets a tempo-scaled speed.
		animator.speed = 0;

		StartCoroutine(DelayStart());

		ReactiveProperty<bool> isLanding = new ReactiveProperty<bool>();
		bool isJumpHigh = false;
		// Read once here, so finishing the tutorial later does not change it for this object.
		bool isTutorial = SaveData.GetInt("isTutorialDone", 0) == 0;

		var upd = Observable.EveryUpdate();

		upd.Subscribe(_ => {
			moveDirection.z = GameManager.WalkSpeed.Value;
			transform.Translate(moveDirection * Time.deltaTime, Space.World);
			if(transform.position.y > landPosy) {
				moveDirection.y -= gravity * Time.deltaTime;
			} else if(isGameOver) {
				moveDirection.y -= gravity * Time.deltaTime;
			} else {
				// On or below the ground the velocity becomes ten times the gap, e.g. y = -0.09
				// gives (0.01 + 0.09) × 10 = 1 upward. After PlayFail the game-over branch applies
				// zero gravity, so the 0.5 set there keeps the player rising steadily.
				moveDirection.y = (landPosy - transform.position.y) * 10;
			}
		}).AddTo(this);

		// Emits only when the height changes. The ReactiveProperty notifies only when its value
		// changes, so Land fires once each time the height drops below 2.
		upd.Select(_ => transform.position.y)
			.DistinctUntilChanged()
			.Subscribe(y => {
			// A jump from the ground at 24 units per second peaks near 24² / (2 × 98) ≈ 2.9, so
			// passing 9 takes several snares chained in the air.
			if(y > 9) { isJumpHigh = true; }

			if(y < 2) { 
				isLanding.Value = true;
			} else {
				isLanding.Value = false;
			}
		}).AddTo(this);

		// Normal landing is skipped after a high jump, during game over, and while idle in the
		// tutorial.
		isLanding
			.Where(f => f && !isJumpHigh && !isGameOver && !(gameManager.gameState.Value == GameState.Idle && isTutorial))
			.Subscribe(_ => {
			animator.SetTrigger(hashLand);
		});


		isLanding
			.Where(f => f && isJumpHigh && !isGameOver)
			.Subscribe(_ => {
			isJumpHigh = false;
			animator.SetTrigger(hashLandRoll);
			});

		touchManager = Camera.main.GetComponent<TouchManager>();
		touchManager.swipeStream
			.Where(n => n == 2)
			.Where(_ => { return SaveData.GetInt("difficulty", 1) != 0 && gameManager.gameState.Value != GameState.GameOver && !(gameManager.gameState.Value == GameState.Idle && isTutorial);})
			.Subscribe(_ => {
				PlayKick();
			})
			.AddTo(this);

		touchManager.swipeStream
			.Where(n => n == 4 || n == 6)
			.Where(_ => { return SaveData.GetInt("difficulty", 1) != 0 && gameManager.gameState.Value != GameState.GameOver && !(gameManager.gameState.Value == GameState.Idle && isTutorial); })
			.Subscribe(n => {
				PlayHihat(n == 4 ? -1 : 1);
			})
			.AddTo(this);

		touchManager.swipeStream
			.Where(n => n == 8)
			.Where(_ => { return SaveData.GetInt("difficulty", 1) != 0 &&  gameManager.gameState.Value != GameState.GameOver && !(gameManager.gameState.Value == GameState.Idle && isTutorial); })
			.Subscribe(_ => {
				PlaySnare();
			})
			.AddTo(this);

		gameManager.BeatCounter
			.Where(n => n % 8 == 0)
			.Subscribe(_ => {
			actionCounter = 0;
		});

		// Unlike swipes, these codes are not gated on difficulty.
		actionStream
			.Where(_ => { return gameManager.gameState.Value != GameState.GameOver && !(gameManager.gameState.Value == GameState.Idle && isTutorial); })
			.Subscribe(n => {
				if(n == 0) {
					if(actionCounter == 0) {
						PlayKick();
					} else if(actionCounter == 1) {
						PlayHihat();
					} else if(actionCounter == 2) {
						PlaySnare();
					} else if(actionCounter == 3) {
						PlayHihat();
					}
					actionCounter += 1;
					if(actionCounter == 4) { actionCounter = 0; }
				} else if(n == 2) {
					PlayKick();
				} else if(n == 4) {
					PlayHihat(-1);
				} else if(n == 6) {
					PlayHihat(1);
				} else if(n == 8) {
					PlaySnare();
				}
			});


		// Speeds near zero are not forwarded, so the animator keeps its last Speed value when
		// walking stops.
		GameManager.WalkSpeed
			.Where(n => Mathf.Abs(n) > 0.01f)
			.Subscribe(n => {
			if(animator != null) {
				animator.SetFloat(hashSpeed, n);
			}
			}).AddTo(this);
	}

	IEnumerator DelayStart() {
		yield return new WaitForSeconds(0.3f);
		// Scales animation to tempo, e.g. 150 BPM gives 150 / 120 = 1.25.
		animator.speed = GameManager.BPM / 120f;
	}

	void PlayKick() {
		audioPlayer.PlayAudioKick();
		Down();
		// Assumes this object has a parent transform; without PlayersManager on it the code is not
		// forwarded.
		if(transform.parent.GetComponent<PlayersManager>() != null) {
			transform.parent.GetComponent<PlayersManager>().PlayMemberAction(2);
		}
	}

	void PlaySnare() {
		audioPlayer.PlayAudioSnare();
		animator.SetTrigger(hashJumpFrontFlip);
		Jump();
		if(transform.parent.GetComponent<PlayersManager>() != null) {
			transform.parent.GetComponent<PlayersManager>().PlayMemberAction(8);
		}
	}

	void PlayHihat(float _threshold = 100) {
		audioPlayer.PlayAudioHihat();

		// -1なら左、1なら右に、1か-1固定で移動
		float threshold = _threshold > 99 ? transform.position.x * 0.1f : _threshold;

		// Random.value - 0.5 lies in [-0.5, 0.5], so -1 always takes this branch and 1 never does.
		// With the default, x = 2 gives threshold 0.2 and a 30% chance here; from x = 5 upward
		// this branch is never taken.
		if(Random.value - 0.5f > threshold) {
			TurnTo(-360);
			animator.SetTrigger(hashJumpSideStepRight);

			if (transform.parent.GetComponent<PlayersManager>() != null)
			{
				transform.parent.GetComponent<PlayersManager>().PlayMemberAction(4);
			}
		} else {
			TurnTo(360);
			animator.SetTrigger(hashJumpSideStepLeft);
			if (transform.parent.GetComponent<PlayersManager>() != null)
			{
				transform.parent.GetComponent<PlayersManager>().PlayMemberAction(6);
			}
		}

		isRightStep = !isRightStep;
	}

	public void PlayBad() {
		audioPlayer.PlayAudioWo();
		animator.SetTrigger(hashFall);
		Blink(2);
	}

	public void Coin() {
		audioPlayer.PlayAudioCoin();
	}

	public void PlayFail() {
		isGameOver = true;
		animator.SetTrigger(hashFloat);
		// Moves the player to x = 0, y = 0 at the current z; zero walk speed stops forward motion.
		transform.position = new Vector3(0, 0, transform.position.z);
		GameManager.WalkSpeed.Value = 0;
		moveDirection.y = 0.5f;
		gravity = 0;
		touchManager.enableInteraction = false;
	}

	public void PlayWalk() {
		isGameOver = false;
		touchManager.enableInteraction = true;
		animator.SetTrigger(hashWalk);
		gravity = 98;
		GameManager.WalkSpeed.Value = GameManager.NormalSpeed;
	}

	void Jump() {
		// Launch speed shrinks with height, e.g. 24 at y = 0 and 19 at y = 10.
		moveDirection.y = 24f - transform.position.y / 2;
		var effect = Instantiate(circleEffect, transform.position, Quaternion.identity);
		Destroy(effect, 1);
	}

	void Down() {
		if(isDown) {
			animator.SetTrigger(hashSlide);
		} else {
			animator.SetTrigger(hashDown);
		}
			isDown = !isDown;
			var seq1 = DOTween.Sequence();
			// Squashes to 1.2 × 0.8 over 0.1 s, then returns to unit scale over 0.3 s.
			seq1.Append(DOTween.Sequence().Append(transform.DOScale(new Vector3(1.2f, 0.8f, 1.2f), 0.1f).SetEase(Ease.OutCubic)));
			seq1.Append(DOTween.Sequence().Append(transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutCubic)));
		var effect = Instantiate(sideStepPatricleFX, transform.position, Quaternion.Euler(0,180,0));
		Destroy(effect, 0.5f);
	}

	public void TurnTo(float n) {
		// Kills every tween on this transform without completing it, including a running squash
		// from Down, then turns a full 360 degrees starting from identity.
		transform.DOKill(false);
		transform.rotation = Quaternion.identity;
		transform.DORotate(Vector3.up * n, 0.3f, RotateMode.FastBeyond360).SetEase(Ease.OutCubic);
		var effect = Instantiate(halfTurnLineFX, transform.position, Quaternion.identity);
		// Parented so the effect follows the player for its 0.2 s life.
		effect.transform.parent = transform;
		Destroy(effect, 0.2f);
	}

	public void Blink(float sec) {
		StartCoroutine(OnOff(sec));
	}

	IEnumerator OnOff(float sec) {
		float counter = 0f;
		isBlinking = true;
		// Toggles the renderer every 0.1 s, about 20 times for Blink(2); isBlinking stays true
		// throughout.
		while(counter < sec) {
			yield return new WaitForSeconds(0.1f);
			render.enabled = !render.enabled;
			counter += 0.1f;
		}
		isBlinking = false;
	}

	public void Touched() {
		Camera.main.GetComponent<CameraModeController>().touchUpStream.OnNext(gameObject);
	}
}
