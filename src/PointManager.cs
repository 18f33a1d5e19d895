using UnityEngine;
using UniRx;

/// <summary>
/// The coins owned, saved on every change, and the login bonus.
/// </summary>
public class PointManager : MonoBehaviour
{
	public ReactiveProperty<int> CoinOwned;

	/// <summary>
	/// Coins of a full login bonus, reached when TimeManager's limit share is 1.
	/// </summary>
	int loginBonusLimit = 500;

	void Awake()
	{
		CoinOwned = new ReactiveProperty<int>(SaveData.GetInt("coinOwned", 0));
		CoinOwned.Subscribe(n => SaveData.SetInt("coinOwned", n)).AddTo(this);
	}

	/// <summary>
	/// Grows with the time since the last bonus, e.g. 250 after 4 of the 8 hours.
	/// </summary>
	public int GetLoginBonus()
	{
		return (int)(loginBonusLimit * GetComponent<TimeManager>().GetAmountOfLimit());
	}
}
