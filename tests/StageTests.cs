/*
 * Drives the stage select panel through the scene: the listed stages with their texts, markers,
 * prices and buttons; changing stage by paying coins or watching an ad; and the link to the coin
 * shop. Tests set stageIndex and coinOwned in SaveData before Launch, then read the
 * StageSelectItemController entries that Items collects from the panel's content.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Stage select and stage information, run through the scene.</summary>
public class StageTests : GameTest
{
    /// <summary>
    /// Looked up again on each use, in content order.
    /// </summary>
    static StageSelectItemController[] Items => Find<StageSelectController>().content.GetComponentsInChildren<StageSelectItemController>();

    [Fact]
    public void StageSelectListsTheStagesWithMarkersAndShortCoinsDimmed()
    {
        // Stage 1 is current, and 400 coins are less than the 1000 price, so every pay button is
        // disabled and the price text stays white.
        SaveData.SetInt("stageIndex", 1);
        SaveData.SetInt("coinOwned", 400);
        Launch();
        var safeArea = Find<ScreenController>().GetComponent<RectTransform>();
        // The safe area is shifted and narrowed before the panel opens, and each item's width is
        // then expected to be 288.
        safeArea.anchoredPosition = new Vector2(10, 0);
        safeArea.sizeDelta = new Vector2(-20, 0);
        Tap("stageButton");

        Assert.Equal(new[] { "STAGE_CITY", "STAGE_KITCHEN", "STAGE_PARK" }, Items.Select(i => i.image.sprite.name));
        Assert.Equal(new[] { "City", "Kitchen", "Park" }, Items.Select(i => i.title.text));
        Assert.Equal("March between the pots and plates.", Items[1].description.text);
        Assert.All(Items, i => Assert.Equal(360 - 32 - 40, i.GetComponent<RectTransform>().sizeDelta.x));
        // Only the current stage shows its marker and has no pay or ad buttons. Its paging marker
        // is opaque, while the others are at 0.2.
        Assert.Equal(new[] { false, true, false }, Items.Select(i => i.currentStage.activeSelf));
        Assert.Equal(new[] { true, false, true }, Items.Select(i => i.payCoinButton.gameObject.activeSelf));
        Assert.Equal(new[] { true, false, true }, Items.Select(i => i.watchAdButton.gameObject.activeSelf));
        Assert.All(Items, i => Assert.False(i.payCoinButton.interactable));
        Assert.Equal(Color.white, Items[0].cost.color);
        Assert.Equal("1000", Items[0].cost.text);
        var markers = Find<StageSelectController>().GetComponentsInChildren<Image>().Where(i => i.name == "pagingMarker(Clone)").ToList();
        Assert.Equal(new[] { 0.2f, 1f, 0.2f }, markers.Select(m => m.color.a));
        Assert.Equal("400", Named<Text>("ownedCoinBottomBar").text);
    }

    [Fact]
    public void PayingChangesTheStageAndShowsItsInformation()
    {
        SaveData.SetInt("coinOwned", 1500);
        Launch();
        Tap("stageButton");
        // With 1500 coins the price is no longer white. The first visible pay button belongs to
        // Kitchen, since City is current.
        Assert.NotEqual(Color.white, Items[1].cost.color);
        Tap("payCoinButton");

        // Paying 1000 out of 1500 leaves 500. The new stage is saved and shown, with close to a
        // day left until it changes.
        Assert.Equal(500, Find<PointManager>().CoinOwned.Value);
        Assert.Equal(1, SaveData.GetInt("stageIndex", 0));
        Assert.False(Host.Shows(Find<StageSelectController>().gameObject));
        Assert.Equal("Kitchen", Named<Text>("stageTitle").text);
        Assert.Matches("^(24h 0m|23h 59m) until the next change$", Named<Text>("timeUntil").text);
    }

    [Fact]
    public void WatchingTheAdChangesTheStageForFree()
    {
        Launch();
        Tap("stageButton");
        // The second visible ad button belongs to Park, so the stage changes to index 2 without
        // spending coins.
        Tap("watchAdButton", 2);
        Assert.Equal(2, SaveData.GetInt("stageIndex", 0));
        Assert.Equal(0, Find<PointManager>().CoinOwned.Value);
        Assert.Equal("Park", Named<Text>("stageTitle").text);
    }

    [Fact]
    public void StageSelectOpensTheCoinShopAndCloses()
    {
        Launch();
        Tap("stageButton");
        Tap("coinShopButton");
        Assert.True(Host.Shows(Find<CoinShopController>().gameObject));
        Tap("closeButton");
        Tap("backButton");
        Assert.False(Host.Shows(Find<StageSelectController>().gameObject));
    }
}
