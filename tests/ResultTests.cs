/*
 * Launches the game, calls ResultController.ShowResult as the battle code does and waits three
 * seconds for the counts to finish, then checks the labels, coins, leaderboards, best score and
 * analytics log, and what each result button does. Each test has a fresh data folder, so
 * difficulty starts at its default unless a test saves one; the ranking test shows that default to
 * be Normal.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The result screen after ShowResult, the call the battle code makes, and its buttons.</summary>
public class ResultTests : GameTest
{
    static ResultController Result => Find<ResultController>();
    static int Coins => Find<PointManager>().CoinOwned.Value;

    void ShowResult(int members = 12)
    {
        Launch();
        Result.ShowResult(members, new[] { 2, 1, 3 }, 40, 5);
        Wait(3);
    }

    [Fact]
    public void ResultCountsUpThePointsAndKeepsTheBestScore()
    {
        SaveData.SetInt("difficulty", 0);
        ShowResult();

        Assert.Equal("12", Result.membersNum.text);
        Assert.Equal(new[] { "6", "2", "3" }, Result.eachMemberNum.Select(t => t.text));
        Assert.Equal(new[] { "6", "2", "3" }, Result.eachCoinNum.Select(t => t.text));
        Assert.Equal(new[] { "40", "40", "5", "5" }, new[] { Result.coinGotNum, Result.coinGotCoinNum, Result.trickNum, Result.trickCoinNum }.Select(t => t.text));
        // The counts 2, 1 and 3 are weighted 3, 2 and 1: 6 + 2 + 3 = 11, plus 40 coins and 5
        // tricks gives 56, all of it paid out as coins.
        Assert.Equal("56", Result.totalPointNum.text);
        Assert.Equal("56", Result.coinsNum.text);
        Assert.Equal("- Easy -", Result.difficultyText.text);
        Assert.Equal("TOP 12", Result.topNum.text);
        Assert.Equal(56, Coins);
        Assert.Equal(12, Social.boards["YOUR_LEADERBOARD_ID_EASY"]);
        Assert.Equal(56, Social.boards["YOUR_LEADERBOARD_POINT_ID_EASY"]);
        Assert.Single(Debug.lines, l => l.StartsWith("analytics: BestScore score=12"));
        Assert.True(Result.coinsButton.GetComponent<Canvas>().enabled);
        Assert.Equal(1f, Result.coinsButton.GetComponent<CanvasGroup>().alpha);

        // A second round that only ties the best of 12 leaves the best, its save and the BestScore
        // log unchanged.
        Result.ShowResult(12, new[] { 1, 0, 0 }, 0, 0);
        Wait(1);
        Assert.Equal("TOP 12", Result.topNum.text);
        Assert.Single(Debug.lines, l => l.StartsWith("analytics: BestScore"));
        Assert.Equal(12, SaveData.GetInt("topScoreEasy", 0));
    }

    [Fact]
    public void FoldButtonFoldsAndOpensThePanelWithTheCamera()
    {
        ShowResult();
        var camera = Find<CameraController>();
        // Folding puts the camera back at this position; opening again moves it by resultOffset
        // from here.
        var home = camera.transform.position;

        Tap("foldButton");
        Assert.Equal("open", Result.foldText.text);
        Assert.False(Host.Shows(Result.gameObject));
        Assert.Equal(home, camera.transform.position);

        Tap("foldButton");
        Assert.Equal("close", Result.foldText.text);
        Assert.True(Host.Shows(Result.gameObject));
        Assert.Equal(home + camera.resultOffset, camera.transform.position);
    }

    [Fact]
    public void RetryStartsAgainAndHomeGoesIdle()
    {
        ShowResult();
        // Set to GameOver first, so Playing afterwards shows that retry restarted the game.
        Find<GameManager>().gameState.Value = GameState.GameOver;
        Tap("retryButton");
        Assert.False(Host.Shows(Result.resultButtons));
        Assert.Equal(GameState.Playing, Find<GameManager>().gameState.Value);

        Result.ShowResult(3, new[] { 1, 0, 0 }, 0, 0);
        // Hidden first, so seeing it afterwards proves that the home button shows it again.
        Find<ScreenController>().screenUI.GetComponent<Canvas>().enabled = false;
        Wait(1);
        Tap("homeButton");
        Assert.Equal(GameState.Idle, Find<GameManager>().gameState.Value);
        Assert.True(Host.Shows(Find<ScreenController>().screenUI));
        Assert.False(Host.Shows(Result.gameObject));
    }

    [Fact]
    public void CoinsButtonDoublesTheRoundsCoinsOnce()
    {
        ShowResult();
        Tap("coinsButton");
        // Doubles this round's 56 coins to 112 and hides the button, so it works once.
        Assert.Equal(112, Coins);
        Assert.Equal("112", Result.coinsNum.text);
        Assert.False(Host.Shows(Result.coinsButton.gameObject));
    }

    [Fact]
    public void RankingSignsInAndShowsTheSentScores()
    {
        ShowResult();
        Tap("rankingButton");
        Assert.True(Social.localUser.authenticated);
        // With no difficulty saved, the Normal boards receive the 12 members and the 56 points.
        Assert.Contains("leaderboard: YOUR_LEADERBOARD_ID_NORMAL 12, YOUR_LEADERBOARD_POINT_ID_NORMAL 56", Debug.lines);
        // The sign-in is remembered in PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("saveInGooglePlay", 0));

        Tap("buttonCoinShop");
        Assert.True(Host.Shows(Find<CoinShopController>().gameObject));
    }
}
