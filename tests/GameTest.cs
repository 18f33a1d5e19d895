using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test has its own data folder and starts the game through the example's host, as the
/// program does; no script may have thrown by its end.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string data = Path.Combine(Path.GetTempPath(), "parade-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Application.persistentDataPath = data;
        EngineLoop.Reset();
        StandardPurchasingModule.approvePurchases = false;
        Advertisement.result = ShowResult.Finished;
        LocalUser.refuseSignIn = false;
        Social.localUser.authenticated = false;
        Social.boards.Clear();
        Debug.lines.Clear();
    }

    /// <summary>Starts the game; with bonusTaken the login bonus was just taken, so none is offered.</summary>
    protected void Launch(bool bonusTaken = true)
    {
        if (bonusTaken) { SaveData.SetString("lastBonusTime", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        Host.Start(data);
    }

    protected static T Find<T>() where T : Component =>
        EngineLoop.Objects.Select(o => o.GetComponent<T>()).First(c => c != null);

    protected static GameObject Named(string name, int n = 1) =>
        EngineLoop.Objects.Where(o => o.name == name && Host.Shows(o)).Skip(n - 1).First();

    protected static T Named<T>(string name, int n = 1) where T : Component => Named(name, n).GetComponent<T>();

    protected static void Tap(string name, int n = 1) => Assert.Equal("", Host.Tap(name, n));

    protected static void Wait(float seconds) => EngineLoop.Run(seconds);

    public void Dispose()
    {
        var thrown = EngineLoop.exceptions.ToList();
        EngineLoop.Reset();
        if (Directory.Exists(data)) { Directory.Delete(data, true); }
        Assert.Empty(thrown);
    }
}
