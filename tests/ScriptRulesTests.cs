/*
 * Checks script rules directly, without going through the scene: SaveData round trips and
 * clearing, Korean subject particles, the login bonus and coin-ad timers, and how coins are saved.
 * Each test starts from the data folder that GameTest supplies as data. Pointing
 * Application.persistentDataPath at another folder and back makes SaveData read its file again, so
 * a value that is still there after that switch must have reached the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The rules of the scripts that the first commit calls but did not hold.</summary>
public class ScriptRulesTests : GameTest
{
    [Fact]
    public void SaveDataKeepsEveryKindOfValueAcrossAReloadOfItsFile()
    {
        SaveData.SetInt("coinOwned", 42);
        SaveData.SetFloat("volumeSE", 0.25f);
        SaveData.SetList("purchasedCharacter", new List<string> { "older" });
        SaveData.SetClass("dog", new ListItemData { ownedNum = 2 });

        // Under a folder with no save file the key falls back to its default of 7, which shows
        // that reads follow the current path and do not come from the writes above.
        Application.persistentDataPath = data + "-other";
        Assert.Equal(7, SaveData.GetInt("coinOwned", 7));
        Application.persistentDataPath = data;

        Assert.Equal(42, SaveData.GetInt("coinOwned", 0));
        Assert.Equal(0.25f, SaveData.GetFloat("volumeSE", 1f));
        Assert.Equal(new List<string> { "older" }, SaveData.GetList("purchasedCharacter", new List<string>()));
        Assert.Equal(2, SaveData.GetClass("dog", new ListItemData()).ownedNum);

        // After Clear and a reload, playerId must return the caller's default "boy", so the
        // cleared state reached the file.
        SaveData.Clear();
        Application.persistentDataPath = data + "-other";
        Application.persistentDataPath = data;
        Assert.Equal("boy", SaveData.GetString("playerId", "boy"));
    }

    [Fact]
    public void KoreanSubjectParticleFollowsTheLastSyllable()
    {
        SaveData.SetString("localizeLang", "localizeKr");
        var localization = new GameObject("localization").AddComponent<LocalizationManager>();

        // Korean uses 이 after a final consonant, as in 곰, and 가 after a vowel, as in 강아지.
        Assert.Equal("곰이", localization.GetLocalizedValueParticle("bear", LocalizationManager.ParticleType.Subjective, false));
        Assert.Equal("강아지가", localization.GetLocalizedValueParticle("dog", LocalizationManager.ParticleType.Subjective, false));
        // With the last argument true, only the particle comes back, without the word.
        Assert.Equal("이", localization.GetLocalizedValueParticle("bear", LocalizationManager.ParticleType.Subjective, true));
        // A key that is missing from the table comes back unchanged.
        Assert.Equal("NO_SUCH_KEY", localization.GetLocalizedValue("NO_SUCH_KEY"));
    }

    [Fact]
    public void LoginBonusGrowsWithTheTimeAwayUpToItsLimit()
    {
        var camera = new GameObject("camera");
        camera.AddComponent<TimeManager>();
        var points = camera.AddComponent<PointManager>();

        // With no lastBonusTime saved, the full 500 is offered. Four hours away is expected to
        // give half of that, and the range allows for the time that passes between writing and
        // reading. Thirty hours away stays at the 500 cap.
        Assert.Equal(500, points.GetLoginBonus());
        SaveData.SetString("lastBonusTime", DateTime.Now.AddHours(-4).ToString(CultureInfo.InvariantCulture));
        Assert.InRange(points.GetLoginBonus(), 249, 250);
        SaveData.SetString("lastBonusTime", DateTime.Now.AddHours(-30).ToString(CultureInfo.InvariantCulture));
        Assert.Equal(500, points.GetLoginBonus());
        // Saving the bonus time as now leaves nothing to collect.
        camera.GetComponent<TimeManager>().SaveLastBonusTime();
        Assert.Equal(0, points.GetLoginBonus());
    }

    [Fact]
    public void CoinAdIsReadyUntilTakenThenWaitsAnHour()
    {
        var time = new GameObject("camera").AddComponent<TimeManager>();

        // A negative wait means the ad is ready. Once the ad is taken, the wait is just under or
        // exactly an hour.
        Assert.True(time.GetTimeToGetCoinAd() < TimeSpan.Zero);
        time.SaveGetCoinAdTime();
        Assert.InRange(time.GetTimeToGetCoinAd().TotalMinutes, 59, 60);
    }

    [Fact]
    public void CoinsOwnedAreSavedOnEveryChange()
    {
        var points = new GameObject("camera").AddComponent<PointManager>();
        // Only the change is made here, with no explicit save, so finding the value in a fresh
        // PointManager after the reload proves that the change itself was written.
        points.CoinOwned.Value += 300;

        Application.persistentDataPath = data + "-other";
        Application.persistentDataPath = data;
        Assert.Equal(300, new GameObject("again").AddComponent<PointManager>().CoinOwned.Value);
    }
}
