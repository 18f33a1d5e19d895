using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Waits between rewards, from times saved as invariant-culture strings. A time never saved
/// counts as long ago, so its wait is over.
/// </summary>
public class TimeManager : MonoBehaviour
{
	TimeSpan coinAdInterval = TimeSpan.FromHours(1);
	TimeSpan loginBonusLimitTime = TimeSpan.FromHours(8);
	TimeSpan changeStageInterval = TimeSpan.FromHours(24);

	/// <summary>
	/// Negative once the hourly ad reward is ready.
	/// </summary>
	public TimeSpan GetTimeToGetCoinAd()
	{
		return LoadTime("getCoinAdTime") + coinAdInterval - DateTime.Now;
	}

	public void SaveGetCoinAdTime()
	{
		SaveNow("getCoinAdTime");
	}

	public void SaveLastBonusTime()
	{
		SaveNow("lastBonusTime");
	}

	/// <summary>
	/// Share of the login bonus limit reached, from 0 right after a bonus to 1 after 8 hours.
	/// </summary>
	public float GetAmountOfLimit()
	{
		return Mathf.Clamp01((float)((DateTime.Now - LoadTime("lastBonusTime")).TotalSeconds / loginBonusLimitTime.TotalSeconds));
	}

	public TimeSpan GetTimeToNexchange()
	{
		return LoadTime("changeStageTime") + changeStageInterval - DateTime.Now;
	}

	public void SaveChangeStageTime()
	{
		SaveNow("changeStageTime");
	}

	DateTime LoadTime(string key)
	{
		return DateTime.Parse(SaveData.GetString(key, DateTime.MinValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
	}

	void SaveNow(string key)
	{
		SaveData.SetString(key, DateTime.Now.ToString(CultureInfo.InvariantCulture));
	}
}
