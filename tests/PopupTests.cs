/*
 * Drives PopupController after Launch through its public calls and the taps that follow, then
 * checks what the host shows, the texts set, PNG files written to the data folder and the lines
 * logged for sounds and shares. TakePicture is the shared setup for the card tests, because
 * ShowNewFace and sharing use the photo that the shot writes. Screen size is static, so the test
 * that changes it puts it back.
 */
using System;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>PopupController's public calls, as the battle code makes them, and the buttons that follow.</summary>
public class PopupTests : GameTest
{
    static PopupController Popups => Find<PopupController>();

    /// <summary>
    /// Reads a PNG's size from its header: after the 8-byte signature (only its first 4 bytes are
    /// checked) come the IHDR chunk's length and type, so width and height are the big-endian ints
    /// at offsets 16 and 20.
    /// </summary>
    static (int width, int height) PngSize(string file)
    {
        var bytes = File.ReadAllBytes(file);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes.Take(4));
        int At(int i) => bytes[i] << 24 | bytes[i + 1] << 16 | bytes[i + 2] << 8 | bytes[i + 3];
        return (At(16), At(20));
    }

    void TakePicture()
    {
        Launch();
        // Turns the battle canvas on, as in a battle, so the picture popup has it to hide and the
        // later checks can see it return.
        Find<ScreenController>().battleUI.GetComponent<Canvas>().enabled = true;
        Popups.ShowTakePicture("dog");
        // The name message gives way to the finder popup within 2.1 s, so the shot button can be
        // tapped.
        Wait(2.1f);
        Tap("shotButton");
    }

    [Fact]
    public void TakePictureShowsTheNameThenTheFinderAndWritesASquarePhoto()
    {
        Launch();
        var shots = 0;
        Popups.ShowTakePicture("dog");
        Popups.tapShotButton.Subscribe(_ => shots++);
        Assert.Equal("Dog", Named<Text>("successAnimalName").text);
        Assert.False(Host.Shows(Popups.takePicturePopup));
        Wait(2.1f);
        Assert.False(Host.Shows(Popups.successMessage));
        Assert.True(Host.Shows(Popups.takePicturePopup));
        Assert.False(Host.Shows(Find<ScreenController>().battleUI));

        var finder = Popups.takePicturePopup.GetComponent<TakePictureController>().finderMark;
        // Invoked directly, with no frame run, so the hidden finder and the shutter sound are
        // checked before the photo is written.
        Named<Button>("shotButton").onClick.Invoke();
        Assert.False(finder.activeSelf);
        Assert.Contains("sound: shutter", Debug.lines);
        Wait(0.2f);
        // Portrait 1080×1920 gives a square of the full 1080 width.
        Assert.Equal((1080, 1080), PngSize(Path.Combine(data, "get.png")));
        Assert.True(finder.activeSelf);
        Assert.Equal(1, shots);

        Screen.width = 1920;
        Screen.height = 1080;
        try {
            Host.Start(data);
            Popups.ShowTakePicture("dog");
            Wait(2.1f);
            Tap("shotButton");
            // On 1920×1080 the square is the 1080 short side less 300, so 780 px.
            Assert.Equal((1080 - 300, 1080 - 300), PngSize(Path.Combine(data, "get.png")));
        } finally {
            (Screen.width, Screen.height) = (1080, 1920);
        }
    }

    [Fact]
    public void NewFaceCardShowsThePhotoAndContinuesToTheBattle()
    {
        TakePicture();
        var continued = 0;
        Popups.tapSuccessContinueButton.Subscribe(_ => continued++);
        Popups.ShowNewFace("dog");
        Wait(0.1f);
        Assert.Equal("DOG", Named<Text>("nameLocalized").text);
        Assert.Equal(1080, Popups.photoSuccess.faceImage.sprite.texture.width);
        Assert.Equal("ShowNewFace", Popups.GetComponent<Animator>().triggers.Last());

        Tap("continueButtonSuccess");
        Assert.False(Host.Shows(Popups.successPopup));
        Assert.True(Host.Shows(Find<ScreenController>().battleUI));
        Assert.Equal(1, continued);
    }

    [Fact]
    public void ShareWritesTheCardAndSharesItsName()
    {
        TakePicture();
        Popups.ShowNewFace("dog");
        Tap("shareButton");
        Assert.Equal((899, 1199), PngSize(Path.Combine(data, "newface.png")));
        // The logged share joins its text, a link and the card file's path with " | ".
        Assert.Contains(Debug.lines, l => l.StartsWith("share: Dog joined the parade! #") && l.EndsWith($" | app.example/share | {data}/newface.png"));
        Wait(0.1f);
        Assert.Contains("analytics: SocialShare Image None", Debug.lines);
    }

    [Fact]
    public void SnackbarNamesTheNewMemberWithTheKoreanParticle()
    {
        Launch();
        Popups.ShowSnackbarGetMember("fox");
        // English uses the name as passed, not capitalised as on the picture popup.
        Assert.Equal("fox joined the parade!", Popups.snackbarText.text);
        Wait(1.1f);
        Assert.Equal("ShowSnackbar", Popups.GetComponent<Animator>().triggers.Last());

        // The saved language takes effect only after a relaunch; the Korean text puts 이 after 곰
        // because that name ends in a consonant.
        SaveData.SetString("localizeLang", "localizeKr");
        Launch();
        Popups.ShowSnackbarGetMember("bear");
        Assert.Equal("곰이 퍼레이드에 합류했어요!", Popups.snackbarText.text);
    }

    [Fact]
    public void PopupsShowAndHideAndRemoveAllHidesEverything()
    {
        Launch();
        Popups.ShowNotificaitonAppeal();
        Assert.True(Host.Shows(Popups.notiAppeal));
        Tap("okButton");
        Assert.False(Host.Shows(Popups.notiAppeal));
        Popups.ShowAppInfo();
        Wait(1);
        Tap("closeAppInfoButton");
        Assert.False(Host.Shows(Popups.appInfo));

        Popups.ShowLoginPopup();
        Popups.ShowAppInfo();
        Tap("profileButton");
        Tap("shopButton");
        Find<CameraModeController>().sharePhoto.GetComponent<Canvas>().enabled = true;
        Popups.RemoveAllPopup();
        Wait(1);
        var panels = new[] { Popups.loginPopups, Popups.appInfo, Find<ProfileController>().gameObject, Find<CoinShopController>().gameObject, Find<CameraModeController>().sharePhoto };
        Assert.DoesNotContain(panels, Host.Shows);
    }
}
