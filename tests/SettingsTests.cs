/*
 * Drives the settings panel through the scene host: volume sliders and the audio mixer, the
 * language dropdown and the language files, the tutorial flag, link buttons and the app-info
 * popup, the hidden developer block, and the cloud-save toggle with its sign-in and its choice
 * between cloud and device data. Most tests open the panel by launching and tapping settingButton,
 * then act through Host.Set and Tap. They check what is shown as well as what SaveData,
 * PlayerPrefs, Debug.lines or the cloud folder under data hold. Launch is called again wherever a
 * value must survive a restart.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

/// <summary>Settings, languages and cloud save, run through the scene.</summary>
public class SettingsTests : GameTest
{
    /// <summary>
    /// Looked up on every use, so after a scene reload it returns the new controller, which the
    /// reload tests compare against a copy taken earlier.
    /// </summary>
    static SettingController Setting => Find<SettingController>();

    void OpenSettings()
    {
        Launch();
        Tap("settingButton");
    }

    [Fact]
    public void VolumeSlidersSetTheMixerAndAreRememberedAfterARestart()
    {
        OpenSettings();
        // Host.Set returns an empty string on success. The expected mixer levels are -30 at 0.5
        // and -45 at 0.25, and both fit the slider value times 60 minus 60.
        Assert.Equal("", Host.Set("sliderFX", "0.5"));
        Assert.Equal("", Host.Set("sliderBGM", "0.25"));
        Assert.True(Setting.audioMixer.GetFloat("SE", out var se) && se == -30f);
        Assert.True(Setting.audioMixer.GetFloat("BGM", out var bgm) && bgm == -45f);

        // A fresh launch must restore both slider positions from the saved values.
        Launch();
        Assert.Equal(0.5f, Setting.sliderFX.value);
        Assert.Equal(0.25f, Setting.sliderBGM.value);
    }

    [Fact]
    public void ChosenLanguageIsSavedAndTheSceneReloadsInIt()
    {
        OpenSettings();
        var before = Setting;
        // Dropdown entry 11 is expected to select the Korean file, localizeKr.
        Assert.Equal("", Host.Set("localizeDropdown", "11"));

        Assert.Equal("localizeKr", SaveData.GetString("localizeLang", ""));
        // A different controller instance shows that choosing a language reloaded the scene.
        Assert.NotSame(before, Setting);
        Assert.Equal(11, Setting.localizeDropdown.value);
        Tap("profileButton");
        // The profile name now comes out in Korean, so the reloaded scene uses the new language.
        Assert.Equal("소년", Named<Text>("nameLabel").text);
    }

    [Fact]
    public void EveryLanguageFileHoldsEveryKeyTheGameAsksFor()
    {
        var resources = new GameObject("camera").AddComponent<ResourceManager>();
        // The keys the code asks for by literal name are joined with every player name, member
        // name, stage name and stage description that ResourceManager hands out.
        var asked = new[] { "COINSHOP_ONCEANHOUR", "NEWCOMER_JOINTOMEMBER", "RESULT_CLOSE", "RESULT_OPEN", "STAGE_UNTIL_TIME", "SUBTITLE_PEOPLE",
            "SUBTITLE_ANIMAL", "TOP", "DIIFFICULTY_EASY", "DIIFFICULTY_NORMAL", "DIIFFICULTY_HARD", "DIIFFICULTY_EXTREME", "LOGINBONUS_DESCRIPTION",
            "LOGINBONUS_TWICE_DESCRIPTION", "CHALLENGE_MEMBERS", "CHALLENGE_COINS", "CHALLENGE_POINTS" }
            .Concat(resources.GetNamePlayers()).Concat(resources.GetNameMemberDictionary().Values).Concat(resources.GetNameStage()).Concat(resources.GetDescriptionStage());
        var files = Directory.GetFiles(Application.streamingAssetsPath, "localize*.txt");
        // Thirteen language files are expected, and each one must contain every key asked for.
        Assert.Equal(13, files.Length);
        foreach (var file in files) {
            // A key is the text before the first '='. A line without '=' makes IndexOf return -1
            // and Substring throw, which fails the test.
            var keys = File.ReadAllLines(file).Select(l => l.Substring(0, l.IndexOf('='))).ToList();
            Assert.Empty(asked.Except(keys));
        }
    }

    [Fact]
    public void TutorialButtonClearsTheFlagAndReloads()
    {
        // The flag is set to 1 first, so reading 0 afterwards against a default of 1 proves that
        // the button wrote it.
        SaveData.SetInt("isTutorialDone", 1);
        OpenSettings();
        var before = Setting;
        Tap("buttonTutorial");
        Assert.Equal(0, SaveData.GetInt("isTutorialDone", 1));
        Assert.NotSame(before, Setting);
    }

    [Fact]
    public void LinkButtonsOpenTheirAddressesAndPopups()
    {
        OpenSettings();
        Tap("buttonTwitter");
        Tap("buttonMailer");
        Tap("buttonReview");
        // Opened addresses are logged as lines starting "open url: ", and Substring(10) strips
        // that ten-character prefix. The three taps are expected to appear in order.
        var urls = Debug.lines.Where(l => l.StartsWith("open url: ")).Select(l => l.Substring(10)).ToList();
        Assert.Equal("https://twitter.com/ExampleStudio", urls[0]);
        // The subject is upper-case letters followed by %21, an escaped '!'. The body carries
        // device and language lines, each escaped together with its newline.
        Assert.Matches("^mailto:info@studio.example[?]subject=[A-Z]+%21&body=", urls[1]);
        Assert.Contains(Uri.EscapeDataString("Device   : " + SystemInfo.deviceModel + "\n"), urls[1]);
        Assert.Contains(Uri.EscapeDataString("Language : English\n"), urls[1]);
        Assert.StartsWith("market://details?id=com.", urls[2]);

        Tap("buttonAppinfo");
        Assert.True(Host.Shows(Find<PopupController>().appInfo));
        Tap("closeAppInfoButton");
        Assert.False(Host.Shows(Find<PopupController>().appInfo));

        // The home canvas is switched off first, so seeing it shown after Back proves that Back
        // turned it on again.
        Find<ScreenController>().screenUI.GetComponent<Canvas>().enabled = false;
        Tap("buttonBack");
        Assert.False(Host.Shows(Setting.gameObject));
        Assert.True(Host.Shows(Find<ScreenController>().screenUI));
    }

    [Fact]
    public void CloudToggleUploadsTheDeviceSaveWhenTheCloudHasNone()
    {
        OpenSettings();
        // Setting isOn directly raises the toggle's change. The cover is up during sign-in and
        // gone after 0.1 seconds, by which time the empty cloud has received the device save.
        Setting.cloudToggle.isOn = true;
        Assert.True(Setting.cover.activeSelf);
        Wait(0.1f);
        Assert.False(Setting.cover.activeSelf);
        Assert.True(Social.localUser.authenticated);
        Assert.Contains("cloud: saved savegame", Debug.lines);
        Assert.False(Host.Shows(Find<ForceLoginPopup>().gameObject));

        // After a restart the toggle comes back on, and turning it off signs the user out.
        Launch();
        Tap("settingButton");
        Assert.True(Setting.cloudToggle.isOn);
        Assert.Equal("", Host.Set("cloudToggle", "off"));
        Assert.False(Social.localUser.authenticated);
    }

    [Fact]
    public void CloudSaveIsOfferedAndCanReplaceTheDeviceSave()
    {
        OpenSettings();
        // The cloud receives 100 on the first enable. Then 999 is set only on the device, and
        // toggling off and on again finds the cloud save and offers it, dated as yyyy/MM/dd HH:mm.
        Find<PointManager>().CoinOwned.Value = 100;
        Host.Set("cloudToggle", "on");
        Find<PointManager>().CoinOwned.Value = 999;
        Host.Set("cloudToggle", "off");
        Host.Set("cloudToggle", "on");
        Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d$", Named<Text>("lastSaveDate").text);

        // Taking the cloud data replaces both the live coins and the saved coinOwned with the
        // cloud's 100.
        Tap("buttonUseCloudData");
        Assert.Equal(100, Find<PointManager>().CoinOwned.Value);
        Assert.Equal(100, SaveData.GetInt("coinOwned", 0));
    }

    [Fact]
    public void DeviceSaveCanBeKeptOrTheOfferClosed()
    {
        OpenSettings();
        Host.Set("cloudToggle", "on");
        Host.Set("cloudToggle", "off");
        Find<PointManager>().CoinOwned.Value = 77;
        Host.Set("cloudToggle", "on");
        // Keeping the device data writes the device's 77 over the cloud file and closes the offer.
        Tap("buttonUseDeviceData");
        Assert.False(Host.Shows(Find<ForceLoginPopup>().gameObject));
        Assert.Contains("\"77\"", File.ReadAllText(Path.Combine(data, "cloud", "savegame")));

        Host.Set("cloudToggle", "off");
        Host.Set("cloudToggle", "on");
        // Closing the offer instead leaves cloud save off and the user signed out, and it stores 0
        // for saveInGooglePlay. The default of 1 in the read proves that a 0 was written.
        Tap("buttonClose");
        Assert.False(Setting.cloudToggle.isOn);
        Assert.False(Social.localUser.authenticated);
        Assert.Equal(0, PlayerPrefs.GetInt("saveInGooglePlay", 1));
    }

    [Fact]
    public void SignInFromTheRankingShowsInSettingsWithoutANewLogin()
    {
        Launch();
        Find<ResultController>().ShowResult(12, new[] { 2, 1, 3 }, 40, 5);
        Wait(3);
        // Sign-in happens here through the ranking button on the result screen rather than through
        // the settings toggle.
        Tap("rankingButton");
        Find<ResultController>().HideResult();
        // The log is cleared so that the check below sees only what opening settings writes, which
        // must contain no cloud or sound lines.
        Debug.lines.Clear();
        Tap("settingButton");
        Assert.True(Setting.cloudToggle.isOn);
        Assert.False(Setting.cover.activeSelf);
        Assert.DoesNotContain(Debug.lines, l => l.StartsWith("cloud:") || l.StartsWith("sound:"));
    }

    [Fact]
    public void RefusedSignInTurnsTheToggleOff()
    {
        OpenSettings();
        // When sign-in is refused, the toggle must fall back to off and drop its cover.
        LocalUser.refuseSignIn = true;
        Host.Set("cloudToggle", "on");
        Assert.False(Setting.cloudToggle.isOn);
        Assert.False(Setting.cover.activeSelf);
    }

    [Fact]
    public void DeveloperBlockStaysHidden()
    {
        OpenSettings();
        Assert.False(Setting.developerMode.activeInHierarchy);
        // A hidden button cannot be tapped, and the host answers with a message that starts with
        // "no visible button".
        Assert.StartsWith("no visible button", Host.Tap("buttonCoin"));
        Assert.Equal(500, Setting.contentRect.sizeDelta.y);
    }
}
