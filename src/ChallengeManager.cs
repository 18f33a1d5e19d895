using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// The player's level, saved on every change, and the three challenges of that level.
/// </summary>
public class ChallengeManager : MonoBehaviour
{
	public ReactiveProperty<int> reactiveLevel;

	string[] taskKeys = { "CHALLENGE_MEMBERS", "CHALLENGE_COINS", "CHALLENGE_POINTS" };
	/// <summary>
	/// Targets at the first level; each level adds as much again.
	/// </summary>
	int[] taskTargets = { 5, 100, 300 };

	void Awake()
	{
		reactiveLevel = new ReactiveProperty<int>(SaveData.GetInt("playerLevel", 0));
		reactiveLevel.Subscribe(n => SaveData.SetInt("playerLevel", n)).AddTo(this);
	}

	public string[] GetTaskLabels()
	{
		return taskKeys.Select((key, i) => string.Format(LocalizationManager.instance.GetLocalizedValue(key), taskTargets[i] * (reactiveLevel.Value + 1))).ToArray();
	}

	/// <summary>
	/// The saved cleared flags of the current challenges.
	/// </summary>
	public bool[] GetIsCleared()
	{
		return taskKeys.Select((key, i) => SaveData.GetInt("challengeCleared" + i, 0) == 1).ToArray();
	}
}
