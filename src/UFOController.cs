/*
 * Moves a UFO relative to the player in phases. UpdatePosition advances it by walk speed × frame
 * time × cfSpeed, while Idle, ComingBehind, ComeOver and GoAway tween it to points that lead the
 * player by the distance the player walks during the tween. Coming the first time within 2 units
 * behind the player turns the spotlight on, and the finished grow-in sets IsReachPlayer.
 * ComeOver's finished tween sets IsOverPlayer and stops the drift.
 */
using UnityEngine;
using DG.Tweening;
using UniRx;

public class UFOController : MonoBehaviour {

	public PlayersManager playersManager;

	public ReactiveProperty<bool> IsReachPlayer = new ReactiveProperty<bool>(false);
	public ReactiveProperty<bool> IsOverPlayer = new ReactiveProperty<bool>(false);
	public GameObject spotlight;
	bool isReach = false;
	Sequence seq;
	/// <summary>
	/// Drift multiplier: 1 keeps pace with the player, 1.6 (Coming) catches up, 0 after ComeOver
	/// holds still.
	/// </summary>
	float cfSpeed = 1;

	// Use this for initialization
	void Start() {
		seq = DOTween.Sequence();
	}

	public void UpdatePosition(GameObject player) {
		transform.position += Vector3.forward * GameManager.WalkSpeed.Value * Time.deltaTime * cfSpeed;

		// Once within 2 units behind and not yet over the player, the drift drops back to player
		// speed.
		if(transform.position.z > player.transform.position.z - 2 && !IsOverPlayer.Value) { cfSpeed = 1; }

		// isReach makes the light turn on once per approach; Idle and GoAway clear it.
		if(transform.position.z > player.transform.position.z - 2 && !isReach) {
			isReach = true;
			SetLight(true);
		}
	}

	public void Idle(GameObject player) {
		cfSpeed = 1;
		IsReachPlayer.Value = false;
		IsOverPlayer.Value = false;
		isReach = false;
		SetLight(false);
		float time = GameManager.TimePer16Beat * 4;
		// Aims 8 units behind the player at height 7, shifted forward by the walk during the
		// tween, e.g. speed 10 over 2 s adds 20.
		Vector3 tipPoint = new Vector3(0, 7, player.transform.position.z) + Vector3.back * 8;
		Vector3 moveVec = Vector3.forward * GameManager.WalkSpeed.Value * time;
		var newPoint = tipPoint + moveVec;
		transform.DOMove(newPoint, time, false).SetEase(Ease.OutCubic);
	}

	public void Coming() {
		cfSpeed = 1.6f;
	}

	public void ComingBehind(GameObject player) {
		float time = GameManager.TimePer16Beat * 4;
		// 1.9 behind lies just inside the 2-unit reach check in UpdatePosition.
		Vector3 tipPoint = new Vector3(0, 5, player.transform.position.z - 1.9f);
		Vector3 moveVec = Vector3.forward * GameManager.WalkSpeed.Value * time;
		var newPoint = tipPoint + moveVec;
		transform.DOMove(newPoint, time, false).SetEase(Ease.OutCubic);
	}

	public void ComeOver(GameObject player) {
		float time = GameManager.TimePer16Beat * 2;
		Vector3 tipPoint = new Vector3(0, 7, player.transform.position.z);
		Vector3 moveVec = Vector3.forward * GameManager.WalkSpeed.Value * time;
		var newPoint = tipPoint + moveVec;
		transform.DOMove(newPoint, time, false).SetEase(Ease.OutCubic).OnComplete(() => {
			IsOverPlayer.Value = true;
			cfSpeed = 0;
		});

	}

	public void SetLight(bool isActive) {
		// Killing the previous sequence stops the on and off animations from fighting. On grows
		// the angle to 18 and the scale to 1 over 2 s, then sets IsReachPlayer. Off shrinks the
		// angle to 1 and flattens x and y over 0.2 s.
		seq.Kill(false);
		seq = DOTween.Sequence();
		if(isActive) {
			seq.Append(DOTween.To(() => spotlight.GetComponent<Light>().spotAngle,
											   size => spotlight.GetComponent<Light>().spotAngle = size,
											   18, 2).SetEase(Ease.Linear));
			seq.Join(spotlight.transform.DOScale(new Vector3(1, 1, 1), 2).SetEase(Ease.Linear))
				.OnComplete(() => {
					if(!IsReachPlayer.Value) {
						IsReachPlayer.Value = true;
					}
				});
		} else {
			seq.Append(DOTween.To(() => spotlight.GetComponent<Light>().spotAngle,
											   size => spotlight.GetComponent<Light>().spotAngle = size,
											   1, 0.2f).SetEase(Ease.Linear));
			seq.Join(spotlight.transform.DOScale(new Vector3(0, 0, 1), 0.2f).SetEase(Ease.Linear));
		}
	}

	public void GoAway(GameObject player) {
		cfSpeed = 1;
		IsReachPlayer.Value = false;
		IsOverPlayer.Value = false;
		isReach = false;
		float time = GameManager.TimePer16Beat * 4;
		// Sends it 100 units behind the player and 50 up, plus the walk lead.
		Vector3 tipPoint = new Vector3(0, 50, player.transform.position.z - 100);
		Vector3 moveVec = Vector3.forward * GameManager.WalkSpeed.Value * time;
		var newPoint = tipPoint + moveVec;
		transform.DOMove(newPoint, time, false).SetEase(Ease.OutCubic);
	}
}
