/*
 * Runs the game as a user would, through Host.Execute. On a first run, show lists the login bonus
 * popup, tapping getCoinButton clears it, and each home button then opens its panel. A successful
 * tap answers with an empty string, a hidden button answers "no visible button…", and an unknown
 * command returns Host.Usage.
 */
using Xunit;

/// <summary>The start as a user runs it: typed commands on a first run.</summary>
public class StartTests : GameTest
{
    [Fact]
    public void FirstRunOffersTheBonusThenEachHomeButtonOpensItsPanel()
    {
        Host.Start(data);
        Assert.Contains("loginBonus:\n  ernedCoin: 500\n", Host.Execute("show"));
        Assert.Equal("", Host.Execute("tap getCoinButton"));
        var home = Host.Execute("show");
        Assert.Contains("homeScreen:\n  [profileButton]\n  [settingButton]\n  [stageButton]\n  [shopButton]\n  [boostButton]\n", home);
        Assert.DoesNotContain("loginBonus:", home);

        foreach (var (button, panel) in new[] { ("profileButton", "profile:\n  nameLabel: Boy"), ("settingButton", "setting:\n  sliderFX = 1"),
            ("stageButton", "stageSelect:\n  title: City"), ("shopButton", "coinShop:\n  amount: 1000") }) {
            Assert.Equal("", Host.Execute("tap " + button));
            Assert.Contains(panel, Host.Execute("show"));
        }
        Assert.StartsWith("no visible button", Host.Execute("tap getCoinButton"));
        Assert.Equal(Host.Usage, Host.Execute("jump"));
    }
}
