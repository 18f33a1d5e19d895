/*
 * Checks the game world and small UI parts in the running scene. It covers swipes turning into
 * drum moves for the player and members, when touch is ignored, the player's jump, land, blink and
 * float, the beat cycle, road pieces, UFO orders, the HP bar, the boost button's timers,
 * round-button scaling and canvas scale. Time moves through Wait and single 1/60-second
 * EngineLoop.Frame calls, and sounds and effects are checked through Debug.lines and named
 * objects. Animator.triggers keeps every trigger fired, so its last entry is the latest move.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The player, members, road, UFO, HP bar, boost timer and small UI parts.</summary>
public class WorldTests : GameTest
{
    /// <summary>
    /// Looked up on each use.
    /// </summary>
    static PlayerController Player => Find<PlayerController>();
    /// <summary>
    /// A member named dog, whose triggers are expected to repeat the player's moves.
    /// </summary>
    static Animator Member => Named<Animator>("dog");

    static string LastMove(Animator animator) => animator.triggers.LastOrDefault();

    // A swipe as the host makes it, without the second that the host runs after it.
    static void Swipe(float dx, float dy)
    {
        var centre = new Vector3(540, 960, 0);
        // Two frames are run: one with the press at the centre, and one with the release moved by
        // dx and dy.
        Input.Feed(true, centre);
        EngineLoop.Frame(1 / 60f);
        Input.Feed(false, centre + new Vector3(dx, dy, 0));
        EngineLoop.Frame(1 / 60f);
    }

    [Fact]
    public void SwipesPlayTheDrumMovesWithTheMembers()
    {
        Launch();
        // A downward swipe gives Down to both player and member, along with a kick and a side-step
        // particle. The player squashes to about 0.8 of its height and recovers within a second.
        Swipe(0, -300);
        Assert.Equal("Down", LastMove(Player.GetComponent<Animator>()));
        Assert.Equal("Down", LastMove(Member));
        Assert.Contains("sound: kick", Debug.lines);
        Assert.NotNull(Named("sideStepPatricleFX(Clone)"));
        Wait(0.08f);
        Assert.InRange(Player.transform.localScale.y, 0.8f, 0.82f);
        Wait(1);
        Assert.Equal(1f, Player.transform.localScale.y, 2);
        // A second downward swipe in a row becomes a Slide instead.
        Swipe(0, -300);
        Assert.Equal("Slide", LastMove(Player.GetComponent<Animator>()));

        // An upward swipe flips the member with a snare, and the player rises above 1 within 0.1
        // seconds.
        Swipe(0, 300);
        Assert.Equal("JumpFrontFlip", LastMove(Member));
        Assert.Contains("sound: snare", Debug.lines);
        Wait(0.1f);
        Assert.True(Player.transform.position.y > 1);

        // A left swipe triggers JumpSideStepRight with one half-turn line effect and turns the
        // player to -360 degrees. A right swipe gives the mirror move, ending at 360.
        Swipe(-300, 0);
        Assert.Equal("JumpSideStepRight", LastMove(Player.GetComponent<Animator>()));
        Assert.Equal("JumpSideStepRight", LastMove(Member));
        Assert.Single(Player.GetComponentsInChildren<Transform>(), t => t.name == "halfTurnLineFX(Clone)");
        Wait(0.5f);
        Assert.Equal(-360f, Player.transform.eulerAngles.y, 1);
        Swipe(300, 0);
        Assert.Equal("JumpSideStepLeft", LastMove(Member));
        Wait(0.5f);
        Assert.Equal(360f, Player.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void NoMoveWhileTouchIsOffDuringTheTutorialOrAtGameOver()
    {
        // Before the bonus is taken, a swipe plays no kick.
        Launch(bonusTaken: false);
        Swipe(0, -300);
        Assert.DoesNotContain("sound: kick", Debug.lines);

        Tap("getCoinButton");
        // Game over also blocks swipes, and so does PlayFail after StartGame.
        Find<GameManager>().gameState.Value = GameState.GameOver;
        Swipe(0, -300);
        Assert.DoesNotContain("sound: kick", Debug.lines);

        Find<GameManager>().StartGame();
        Player.PlayFail();
        Swipe(0, -300);
        Assert.DoesNotContain("sound: kick", Debug.lines);
    }

    [Fact]
    public void PlayerJumpsLandsWalksFloatsAndBlinks()
    {
        Launch();
        Assert.Equal(GameManager.NormalSpeed, GameManager.WalkSpeed.Value);
        // After one second the player has walked NormalSpeed units along z, checked to whole
        // units.
        var z = Player.transform.position.z;
        Wait(1);
        Assert.Equal(z + GameManager.NormalSpeed, Player.transform.position.z, 0);

        // Action 8 is a jump that lands after a second close to the ground.
        Player.actionStream.OnNext(8);
        Wait(1);
        Assert.Equal("Land", LastMove(Player.GetComponent<Animator>()));
        Assert.Equal(0.01f, Player.transform.position.y, 1);
        // Four jumps 0.23 seconds apart end in a LandRoll once they settle.
        for (int i = 0; i < 4; i++) {
            Player.actionStream.OnNext(8);
            Wait(0.23f);
        }
        Wait(2);
        Assert.Equal("LandRoll", LastMove(Player.GetComponent<Animator>()));

        // PlayBad after a coin plays Fall, with the wo sound logged after the coin sound. The
        // player blinks with its renderer off and stops blinking within two seconds.
        Player.Coin();
        Player.PlayBad();
        Assert.Equal("Fall", LastMove(Player.GetComponent<Animator>()));
        Assert.Equal(new[] { "sound: coin", "sound: wo" }, Debug.lines.TakeLast(2));
        Wait(0.15f);
        Assert.True(Player.isBlinking);
        Assert.False(Player.render.enabled);
        Wait(2);
        Assert.False(Player.isBlinking);

        // PlayFail makes the player float upward, stops the walk and turns off touch.
        Player.PlayFail();
        var y = Player.transform.position.y;
        Wait(1);
        Assert.Equal("Float", LastMove(Player.GetComponent<Animator>()));
        Assert.Equal(0f, GameManager.WalkSpeed.Value);
        Assert.True(Player.transform.position.y > y);
        Assert.False(Find<TouchManager>().enableInteraction);
    }

    [Fact]
    public void ActionCodeZeroCyclesTheDrumsAndRestartsEveryEightBeats()
    {
        Launch();
        var beats = Find<GameManager>().BeatCounter;
        // Starting from beat 1, five action-0 calls give kick, hihat, snare, hihat, kick, a
        // four-step cycle.
        beats.Value = 1;
        for (int i = 0; i < 5; i++) { Player.actionStream.OnNext(0); }
        Assert.Equal(new[] { "kick", "hihat", "snare", "hihat", "kick" }, Debug.lines.Where(l => l.StartsWith("sound: ") && l != "sound: buttonOn").Select(l => l.Substring(7)));
        // At beat 8 the cycle restarts with kick.
        beats.Value = 8;
        Player.actionStream.OnNext(0);
        Assert.Equal("sound: kick", Debug.lines.Last());
    }

    [Fact]
    public void RoadPiecesAreLaidAheadAsThePlayerWalks()
    {
        Launch();
        var road = Find<RoadStuffController>().transform;
        var count = road.childCount;
        // Pieces are 32 apart along z. After ten seconds the count is unchanged and the last piece
        // is three pieces (96 units) further ahead, so pieces are reused rather than added.
        Assert.Equal(32f, road.GetChild(1).position.z - road.GetChild(0).position.z);
        var last = road.GetChild(count - 1).position.z;
        Wait(10);
        Assert.Equal(count, road.childCount);
        Assert.Equal(last + 32 * 3, road.GetChild(count - 1).position.z);
    }

    [Fact]
    public void UfoFollowsItsOrdersAndLightsUpOnReachingThePlayer()
    {
        Launch();
        var ufo = Find<UFOController>();
        var player = Player.gameObject;
        // Calls UpdatePosition before each 1/60-second frame, for seconds × 60 frames, so orders
        // that steer by the player's position are updated on every frame.
        Action<float> follow = seconds => {
            for (int i = 0; i < seconds * 60; i++) {
                ufo.UpdatePosition(player);
                EngineLoop.Frame(1 / 60f);
            }
        };

        // Idle holds the UFO at height 7, 8 units behind the player. Coming then closes more than
        // 5 of those 8 units within a second.
        ufo.Idle(player);
        Wait(0.5f);
        Assert.Equal(7f, ufo.transform.position.y, 1);
        Assert.Equal(player.transform.position.z - 8, ufo.transform.position.z, 0);
        ufo.Coming();
        follow(1);
        Assert.True(ufo.transform.position.z > player.transform.position.z - 8 + 5);

        // Coming from behind reaches the player within 2.5 seconds and opens the spotlight to 18
        // degrees at full scale.
        ufo.ComingBehind(player);
        follow(2.5f);
        Assert.True(ufo.IsReachPlayer.Value);
        Assert.Equal(18f, ufo.spotlight.GetComponent<Light>().spotAngle);
        Assert.Equal(Vector3.one, ufo.spotlight.transform.localScale);

        // Once the UFO is over the player, its z stops changing even while it keeps being updated.
        ufo.ComeOver(player);
        follow(0.5f);
        Assert.True(ufo.IsOverPlayer.Value);
        var z = ufo.transform.position.z;
        follow(0.5f);
        Assert.Equal(z, ufo.transform.position.z);

        // Going away drops the reach flag and lifts the UFO to a height of 50.
        ufo.GoAway(player);
        Wait(0.5f);
        Assert.False(ufo.IsReachPlayer.Value);
        Assert.Equal(50f, ufo.transform.position.y, 1);
    }

    [Fact]
    public void HpBarGrowsOnSetupAndFollowsTheHp()
    {
        Launch();
        var hp = Find<HPController>();
        // The bar starts at width 0 and grows to 200 by 20 in half a second. At 30 of 120 HP it is
        // 30/120 × 200 = 50 wide.
        hp.SetupHP(120);
        Assert.Equal(0f, hp.bar.GetComponent<RectTransform>().sizeDelta.x);
        Wait(0.5f);
        Assert.Equal(new Vector2(200, 20), hp.bar.GetComponent<RectTransform>().sizeDelta);
        hp.UpdateHP(30);
        Assert.Equal("30", hp.hpNum.text);
        Wait(0.5f);
        Assert.Equal(50f, hp.bar.GetComponent<RectTransform>().sizeDelta.x);
    }

    [Fact]
    public void BoostCountsDownRecoveryThenRestAcrossRestarts()
    {
        var culture = CultureInfo.CurrentCulture;
        // Times are saved with the invariant culture. Switching to German, where dates are written
        // differently, checks that reading them does not depend on the current culture, and the
        // finally block restores the culture for other tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try {
            Launch();
            Assert.True(Named<Button>("boostButton").interactable);
            // Using the boost starts a one-hour recovery countdown in minutes and seconds, and the
            // countdown survives a relaunch.
            Tap("boostButton");
            Assert.False(Named<Button>("boostButton").interactable);
            Assert.Matches("^(59:59|59:58)$", Named<Text>("timerText").text);

            Launch();
            Assert.Matches("^59:5[0-9]$", Named<Text>("timerText").text);
            // Backdating the start by 3598 seconds leaves between 0:00 and 0:02 of recovery. A
            // real 2.6-second sleep, needed because the saved time is compared with DateTime.Now,
            // ends the recovery and starts a five-minute rest with its fill below 1.
            SaveData.SetString("timeForRecoveryboostButton", DateTime.Now.AddSeconds(-3598).ToString(CultureInfo.InvariantCulture));
            Launch();
            Assert.Matches("^0:0[0-2]$", Named<Text>("timerText").text);
            System.Threading.Thread.Sleep(2600);
            Wait(0.1f);
            Assert.Matches("^(4:59|5:00)$", Named<Text>("timerText").text);
            Assert.True(Named<Image>("restTimer").fillAmount < 1);

            // ResetTimer makes the button usable at once and hides the timer text.
            Named<BoostItemController>("boostButton").ResetTimer();
            Assert.True(Named<Button>("boostButton").interactable);
            Assert.False(Named("boostButton").GetComponent<BoostItemController>().timerText.gameObject.activeSelf);
        } finally {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void RoundButtonShrinksOnPressAndBouncesBackWhenTappable()
    {
        Launch();
        var button = Named<Button>("settingButton");
        // Pressing shrinks the button to 0.9. Releasing overshoots to 1.05 and settles at 1 by 0.3
        // seconds.
        button.OnPointerDown(new PointerEventData());
        Wait(0.2f);
        Assert.Equal(0.9f, button.transform.localScale.x, 2);
        button.OnPointerUp(new PointerEventData());
        Wait(0.1f);
        Assert.Equal(1.05f, button.transform.localScale.x, 2);
        Wait(0.2f);
        Assert.Equal(1f, button.transform.localScale.x, 2);

        // A button that cannot be tapped does not shrink.
        button.interactable = false;
        button.OnPointerDown(new PointerEventData());
        Wait(0.2f);
        Assert.Equal(1f, button.transform.localScale.x, 2);
    }

    [Fact]
    public void CanvasScaleFollowsTheScreenDpi()
    {
        // Each dpi gets a fresh launch: 150, 300 and 440 dpi give scales of 1, 2 and 3, and the
        // canvas width is 1080 divided by the scale.
        foreach (var (dpi, scale) in new[] { (150f, 1f), (300f, 2f), (440f, 3f) }) {
            Screen.dpi = dpi;
            Launch();
            Assert.Equal(scale, Find<CanvasScaler>().scaleFactor);
            Assert.Equal(1080 / scale, Find<CanvasScaler>().GetComponent<RectTransform>().rect.width, 1);
        }
    }
}
