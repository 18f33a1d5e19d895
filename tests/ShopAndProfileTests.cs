/*
 * Drives the login bonus popup, the coin shop, the profile panel and character selection through
 * the scene, checking coins, saved values and what the visible UI shows. Advertisement.result and
 * StandardPurchasingModule.approvePurchases decide how ads and store purchases end, so each test
 * sets the outcome it needs before tapping. Tap with a number picks among buttons with the same
 * name, and the expected results fit a count from 1: for example, characterButton 3 selects the
 * third character.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Login bonus, coin shop, profile and character select, run through the scene.</summary>
public class ShopAndProfileTests : GameTest
{
    /// <summary>
    /// Read live from the scene's PointManager each time.
    /// </summary>
    static int Coins => Find<PointManager>().CoinOwned.Value;

    /// <summary>
    /// Collects the texts of every visible object with that name, in EngineLoop.Objects order. Each
    /// such object must carry a Text component.
    /// </summary>
    static List<string> Texts(string name) => EngineLoop.Objects.Where(o => o.name == name && Host.Shows(o)).Select(o => o.GetComponent<Text>().text).ToList();

    [Fact]
    public void LoginBonusIsAddedOnceAndStartsTheGame()
    {
        // With bonusTaken false, the launch stops at the login bonus, where the full 500 is
        // offered with its limit bar full.
        Launch(bonusTaken: false);
        Assert.Equal("500", Named<Text>("ernedCoin").text);
        Assert.Equal(1f, Named<Image>("coinLimit").fillAmount);

        Tap("getCoinButton");
        Assert.Equal(500, Coins);
        Assert.Equal(GameState.Playing, Find<GameManager>().gameState.Value);
        Assert.False(Host.Shows(Find<PopupController>().loginBonus));

        // Restarting the host on the same data must not offer the bonus again and must keep the
        // game in Playing.
        Host.Start(data);
        Assert.False(Host.Shows(Find<PopupController>().loginBonus));
        Assert.Equal(GameState.Playing, Find<GameManager>().gameState.Value);
    }

    [Fact]
    public void WatchedAdDoublesTheBonusAndLeavesOnlyClose()
    {
        Launch(bonusTaken: false);
        // By default the ad is watched to the end, which doubles the bonus to 1000 and hides both
        // take buttons so that only close is left.
        Tap("getCoinTwiceButton");
        Assert.Equal(1000, Coins);
        Assert.Equal("1000", Named<Text>("ernedCoin").text);
        Assert.False(Find<PopupController>().getCoinButton.gameObject.activeSelf);
        Assert.False(Find<PopupController>().getCoinTwiceButton.gameObject.activeSelf);

        // Closing adds nothing more.
        Tap("getCoinCloseButton");
        Assert.Equal(1000, Coins);
        Assert.Equal(GameState.Playing, Find<GameManager>().gameState.Value);
    }

    [Fact]
    public void SkippedAdGivesNoBonus()
    {
        Launch(bonusTaken: false);
        // A skipped ad pays nothing and keeps the plain take button available.
        Advertisement.result = ShowResult.Skipped;
        Tap("getCoinTwiceButton");
        Assert.Equal(0, Coins);
        Assert.True(Host.Shows(Find<PopupController>().getCoinButton.gameObject));
    }

    [Fact]
    public void CoinShopListsTheAdRewardAndTheStorePacks()
    {
        Launch();
        Tap("shopButton");
        // The ad reward comes first among the amounts but has no cost text, which gives six
        // amounts and five costs.
        Assert.Equal(new[] { "1000", "1000", "3500", "6000", "10000", "18000" }, Texts("amount"));
        Assert.Equal(new[] { "$0.99", "$2.99", "$4.99", "$7.99", "$12.99" }, Texts("cost"));
        Assert.Equal("Once an hour", Named<Text>("adButtonText").text);

        Tap("adButton");
        Assert.Equal(1000, Coins);
        Assert.False(Named<Button>("adButton").interactable);
        // The countdown to the next ad shows minutes and seconds, starting from just under an
        // hour.
        Assert.Matches("^(59:5[0-9]|60:00)$", Named<Text>("adButtonText").text);
    }

    [Fact]
    public void FailedCoinAdClosesTheShop()
    {
        Launch();
        Tap("shopButton");
        // A failed ad pays nothing and closes the shop.
        Advertisement.result = ShowResult.Failed;
        Tap("adButton");
        Assert.Equal(0, Coins);
        Assert.False(Host.Shows(Find<CoinShopController>().gameObject));
    }

    [Fact]
    public void UnpaidPackLeavesTheCoinsAndAnApprovedOneAddsThem()
    {
        Launch();
        Tap("shopButton");
        // Without approval, the second pack (3500 coins) is not paid. The shop closes and its
        // cover canvas is off again.
        Tap("payButton", 2);
        Assert.Equal(0, Coins);
        Assert.False(Host.Shows(Find<CoinShopController>().gameObject));
        Assert.False(Find<CoinShopController>().cover.GetComponent<Canvas>().enabled);

        // With approval, the same pack adds its 3500.
        StandardPurchasingModule.approvePurchases = true;
        Tap("shopButton");
        Tap("payButton", 2);
        Assert.Equal(3500, Coins);
    }

    [Fact]
    public void ProfileShowsThePlayerLevelChallengesAndCoins()
    {
        // A stored level of 2 shows as 3, and challengeCleared1 marks the second challenge, at
        // index 1, as done.
        SaveData.SetInt("playerLevel", 2);
        SaveData.SetInt("challengeCleared1", 1);
        Launch();
        Find<PointManager>().CoinOwned.Value = 1234;
        Tap("profileButton");

        Assert.Equal("boy", Named<Image>("profileImage").sprite.name);
        Assert.Equal("Boy", Named<Text>("nameLabel").text);
        Assert.Equal("3", Named<Text>("playerLevel").text);
        Assert.Equal(new[] { "Lead 15 members in one parade", "Collect 300 coins", "Score 900 points" }, Texts("taskLabel"));
        var tasks = Find<ProfileController>().taskLabels;
        // Only the cleared challenge has a child under its label, and only it is dimmed to half
        // alpha.
        Assert.Equal(new[] { 0, 1, 0 }, tasks.Select(t => t.transform.childCount));
        Assert.Equal(new[] { 1f, 0.5f, 1f }, tasks.Select(t => t.GetComponent<CanvasGroup>().alpha));
        Assert.Equal("1234", Named<Text>("ownedCoinBottomBar").text);

        // The bottom bar follows later changes to the coins.
        Find<PointManager>().CoinOwned.Value += 6;
        Assert.Equal("1240", Named<Text>("ownedCoinBottomBar").text);
        Tap("coinShopButton");
        Assert.True(Host.Shows(Find<CoinShopController>().gameObject));
        Tap("closeButton");
        Tap("backButton");
        Assert.False(Host.Shows(Find<ProfileController>().gameObject));
    }

    [Fact]
    public void CharacterSelectListsPlayersThenAnimalsWithPricesAndLocks()
    {
        // Owning child turns its price into the name Kid, while the unbought older character shows
        // $1.99. At the starting level, the animals show the levels that unlock them.
        SaveData.SetList("purchasedCharacter", new List<string> { "child" });
        Launch();
        Tap("profileButton");
        Tap("changePlayerButton");

        Assert.Equal(new[] { "People", "Animals" }, Texts("subTitle(Clone)"));
        Assert.Equal(new[] { "Boy", "Girl", "$1.99", "Kid", "Lv.5", "Lv.5", "Lv.5", "Lv.5", "Lv.5", "Lv.5", "Lv.11", "Lv.11" }, Texts("label"));
        var items = Find<CharacterSelectController>().content.GetComponentsInChildren<CharacterSelectorItem>();
        // Items sit four to a row, 76 apart starting at x 8. Item 4, the first animal, starts
        // again at x 8 on a lower row.
        Assert.Equal(new Vector2(8 + 3 * 76, -26), items[3].GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(new Vector2(8, -26 - 94 - 12 - 26), items[4].GetComponent<RectTransform>().anchoredPosition);
        // A locked item has a faint thumbnail and a button that cannot be pressed, while the
        // current character, Boy, is framed.
        Assert.Equal(0.2f, items[4].thumbnail.color.a);
        Assert.False(items[4].button.interactable);
        Assert.True(items[0].selectedBorder.GetComponent<Canvas>().enabled);
    }

    [Fact]
    public void SelectingACharacterSavesItAndShowsItInTheProfile()
    {
        // Level 4 shows as 5, which meets the animals' Lv.5. Button 5 is item 4, the white cat,
        // which is then the only framed item.
        SaveData.SetInt("playerLevel", 4);
        Launch();
        Tap("profileButton");
        Tap("changePlayerButton");
        Tap("characterButton", 5);

        Assert.Equal("whitecat", SaveData.GetString("playerId", "boy"));
        Assert.Equal("whitecat", Find<PlayerController>().id);
        Assert.Equal("White cat", Named<Text>("nameLabel").text);
        Assert.False(Host.Shows(Find<CharacterSelectController>().gameObject));
        var items = Find<CharacterSelectController>().content.GetComponentsInChildren<CharacterSelectorItem>();
        Assert.Equal(new[] { 4 }, Enumerable.Range(0, items.Length).Where(i => items[i].selectedBorder.GetComponent<Canvas>().enabled));
    }

    [Fact]
    public void PaidCharacterIsBoughtOnlyWhenTheStoreApproves()
    {
        Launch();
        Tap("profileButton");
        Tap("changePlayerButton");
        // Without store approval, the paid character is neither bought nor selected, and the cover
        // is taken down again.
        Tap("characterButton", 3);
        Assert.Equal("boy", SaveData.GetString("playerId", "boy"));
        Assert.False(Find<CharacterSelectController>().cover.GetComponent<Canvas>().enabled);

        // Approval adds older to the purchased list and selects it.
        StandardPurchasingModule.approvePurchases = true;
        Tap("characterButton", 3);
        Assert.Equal(new List<string> { "older" }, SaveData.GetList("purchasedCharacter", new List<string>()));
        Assert.Equal("older", SaveData.GetString("playerId", "boy"));
        Assert.Equal("Grandpa", Named<Text>("nameLabel").text);
    }
}
