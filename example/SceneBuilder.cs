// Builds scene 0 in code, as the engine would load it from the scene file: every script of src/
// in place with its references joined, panels and popups hidden as at launch, prefabs kept under
// an inactive object, art as blank placeholders. Objects are named after the fields that hold them.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class SceneBuilder
{
    /// <summary>
    /// Thirteen names that become the language dropdown's options in this order, so an option's
    /// index is its place in this array, with 0 for English.
    /// </summary>
    static readonly string[] languages = { "English", "Deutsch", "Français", "Español", "Italiano", "Português", "Русский", "Tiếng Việt", "ไทย", "简体中文", "繁體中文", "한국어", "日本語" };

    public static void Build(int sceneIndex)
    {
        // Templates are parented under this inactive object, so they stay out of the active
        // hierarchy and Host never finds or shows them.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        // ---- Main Camera with the managers
        var cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource)) { tag = "MainCamera" };
        // Eight units up and twelve back from the origin.
        cam.transform.position = new Vector3(0, 8, -12);
        // The managers all share the camera object; AudioManager plays through the AudioSource it
        // was created with.
        cam.AddComponent<LocalizationManager>();
        var resources = cam.AddComponent<ResourceManager>();
        // One blank sprite per id or name the ResourceManager lists, in the same order and named
        // after it.
        resources.imagePlayers = resources.GetIdPlayers().Select(Blank).ToArray();
        resources.imageMembers = resources.GetIdMembers().Select(Blank).ToArray();
        resources.imageStages = resources.GetNameStage().Select(Blank).ToArray();
        var game = cam.AddComponent<GameManager>();
        cam.AddComponent<PointManager>();
        cam.AddComponent<TimeManager>();
        cam.AddComponent<ChallengeManager>();
        cam.AddComponent<AdManager>();
        var audio = cam.AddComponent<AudioManager>();
        // Each clip is named after its field, so log lines about sounds show which one played.
        audio.buttonOn = new AudioClip("buttonOn");
        audio.buttonOff = new AudioClip("buttonOff");
        audio.buttonPlay = new AudioClip("buttonPlay");
        audio.shutter = new AudioClip("shutter");
        cam.AddComponent<TouchManager>();
        var cameraController = cam.AddComponent<CameraController>();
        var cameraMode = cam.AddComponent<CameraModeController>();

        // ---- the world: the player and its members, the UFO, the road
        var players = new GameObject("players", typeof(PlayersManager));
        // Animator, AudioSource and SkinnedMeshRenderer come with the object; the renderer is
        // stored in the controller two steps later.
        var player = Child("player", players.transform, typeof(Animator), typeof(AudioSource), typeof(SkinnedMeshRenderer)).AddComponent<PlayerController>();
        // A hundredth of a unit above its parent's origin.
        player.transform.localPosition = new Vector3(0, 0.01f, 0);
        var sounds = player.gameObject.AddComponent<AudioPlayer>();
        sounds.kick = new AudioClip("kick");
        sounds.snare = new AudioClip("snare");
        sounds.hihat = new AudioClip("hihat");
        sounds.wo = new AudioClip("wo");
        sounds.coin = new AudioClip("coin");
        player.render = player.GetComponent<SkinnedMeshRenderer>();
        player.bottomCircle = Child("bottomCircle", player.transform);
        // The three effects are templates under Prefabs, not live objects.
        player.circleEffect = Child("circleEffect", prefabs.transform);
        player.sideStepPatricleFX = Child("sideStepPatricleFX", prefabs.transform);
        player.halfTurnLineFX = Child("halfTurnLineFX", prefabs.transform);
        // The white cat and the dog stand two units to either side and two behind, with only an
        // Animator each.
        Child("whitecat", players.transform, typeof(Animator)).transform.localPosition = new Vector3(-2, 0, -2);
        Child("dog", players.transform, typeof(Animator)).transform.localPosition = new Vector3(2, 0, -2);

        var ufo = new GameObject("ufo").AddComponent<UFOController>();
        ufo.transform.position = new Vector3(0, 7, -8);
        ufo.playersManager = players.GetComponent<PlayersManager>();
        ufo.spotlight = Child("spotlight", ufo.transform, typeof(Light));
        // The spotlight starts with zero width and height and full depth.
        ufo.spotlight.transform.localScale = new Vector3(0, 0, 1);

        var roads = new GameObject("roads");
        // Five road pieces, each 40 long on z and 12 wide, centred at z 0, 40, 80, 120 and 160;
        // the last covers z 140 to 180.
        for (int i = 0; i < 5; i++) {
            Child("road", roads.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>().bounds = new Bounds(new Vector3(0, 0, i * 40), new Vector3(12, 0, 40));
        }
        var roadStuff = new GameObject("roadStuff").AddComponent<RoadStuffController>();
        roadStuff.player = player.gameObject;
        roadStuff.roads = roads;
        roadStuff.preRoadStuff = Child("preRoadStuff", prefabs.transform);
        // The template sits at x 7, just beyond the road's half-width of 6.
        roadStuff.preRoadStuff.transform.position = new Vector3(7, 0, 0);

        // ---- the root canvas and the safe area
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(CanvasScalerByDevice));
        // SafeArea fills the root canvas; every panel below hangs from it.
        var safeArea = Stretch(Ui("SafeArea", canvas.transform));
        var screen = safeArea.gameObject.AddComponent<ScreenController>();

        // Panel's third and fourth arguments are faded and shown; homeScreen is the only panel
        // enabled at launch, and it has no CanvasGroup.
        var home = Panel("homeScreen", safeArea, false, true);
        screen.screenUI = home;
        var profileButton = Round("profileButton", home.transform);
        var settingButton = Round("settingButton", home.transform);
        var stageButton = Round("stageButton", home.transform);
        var shopButton = Round("shopButton", home.transform);
        // The timer gauges and text start inactive; a tap on the boost button starts the recovery
        // timer.
        var boost = Round("boostButton", home.transform).gameObject.AddComponent<BoostItemController>();
        boost.titleText = Label("titleText", boost.transform, "Boost");
        // Gauge makes a Filled image, so Show reports its fill.
        boost.recoveryTimer = Gauge("recoveryTimer", boost.transform);
        boost.restTimer = Gauge("restTimer", boost.transform);
        boost.timerText = Label("timerText", boost.transform);
        boost.recoveryTimer.gameObject.SetActive(false);
        boost.restTimer.gameObject.SetActive(false);
        boost.timerText.gameObject.SetActive(false);
        boost.GetComponent<Button>().onClick.AddListener(boost.StartRecoveryTimer);

        var battle = Panel("battleUI", safeArea, false, false);
        screen.battleUI = battle;
        var hp = Ui("hpBar", battle.transform, typeof(HPController)).GetComponent<HPController>();
        // The bar's outer rect is 200 by 20.
        hp.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 20);
        // Fitted adds AdjustRectWithText, which sizes the rect to the text.
        hp.hpNum = Fitted(Label("hpNum", hp.transform));
        hp.nameLabel = Label("nameLabel", hp.transform);
        hp.bar = Ui("bar", hp.transform);

        var stageInfo = Panel("stageInfo", safeArea, false, false).AddComponent<StageInfoController>();
        stageInfo.stageTitle = Label("stageTitle", stageInfo.transform);
        stageInfo.timeUntil = Label("timeUntil", stageInfo.transform);

        // ---- panels
        var profile = Panel("profile", safeArea).AddComponent<ProfileController>();
        var characterSelect = Panel("characterSelect", safeArea).AddComponent<CharacterSelectController>();
        var stageSelect = Panel("stageSelect", safeArea).AddComponent<StageSelectController>();
        var result = Panel("result", safeArea, false, false, typeof(Animator)).AddComponent<ResultController>();
        var resultButtons = Panel("resultButtons", safeArea);
        var setting = Panel("setting", safeArea, true, false, typeof(ReviewManager)).AddComponent<SettingController>();
        var forceLogin = Panel("forceLoginPopup", safeArea, false, false).AddComponent<ForceLoginPopup>();
        // Not a panel: popups has no canvas of its own, so each popup under it is hidden through
        // its own canvas.
        var popups = Stretch(Ui("popups", safeArea, typeof(Animator))).gameObject.AddComponent<PopupController>();
        var coinShop = Panel("coinShop", safeArea).AddComponent<CoinShopController>();

        profile.coinShopController = coinShop;
        profile.characterSelectController = characterSelect;
        profile.profileImage = Image("profileImage", profile.transform);
        profile.nameLabel = Label("nameLabel", profile.transform);
        profile.changePlayerButton = Btn("changePlayerButton", profile.transform);
        profile.challengeLabel = Label("challengeLabel", profile.transform);
        profile.challengeLevel = Label("challengeLevel", profile.transform);
        profile.playerLevel = Label("playerLevel", profile.transform);
        profile.content = Ui("content", profile.transform);
        // Three labels under content, each fitted and given a CanvasGroup; they share one name, so
        // Host tells them apart by count.
        profile.taskLabels = Enumerable.Range(0, 3).Select(i => Fitted(Label("taskLabel", profile.content.transform), typeof(CanvasGroup))).ToArray();
        // The two lines carry their own canvas, so each can be hidden alone.
        profile.verticalLine = Ui("verticalLine", profile.transform, typeof(Canvas));
        profile.horizontalLine = Ui("horizontalLine", profile.transform, typeof(Canvas));
        // The template is stored as its GameObject, not its Image.
        profile.preClearedLine = Image("preClearedLine", prefabs.transform).gameObject;
        profile.backButton = Btn("backButton", profile.transform);
        // The out argument fills ownedCoinBottomBar with the count label that CoinButton creates
        // inside the button.
        profile.coinShopButton = CoinButton("coinShopButton", profile.transform, out profile.ownedCoinBottomBar);

        characterSelect.popup = Ui("popup", characterSelect.transform);
        characterSelect.content = Ui("content", characterSelect.popup.transform);
        // The content starts 316 wide and 0 high.
        characterSelect.content.GetComponent<RectTransform>().sizeDelta = new Vector2(316, 0);
        characterSelect.closeButton = Btn("closeButton", characterSelect.popup.transform);
        characterSelect.cover = Ui("cover", characterSelect.transform, typeof(Canvas));
        // With its canvas disabled, the cover and everything under it do not show at launch.
        characterSelect.cover.GetComponent<Canvas>().enabled = false;
        characterSelect.subTitle = Label("subTitle", prefabs.transform).gameObject;
        // The item template, 72 by 90, lives under Prefabs.
        var characterItem = Ui("preCharacterItem", prefabs.transform).AddComponent<CharacterSelectorItem>();
        characterItem.GetComponent<RectTransform>().sizeDelta = new Vector2(72, 90);
        characterItem.thumbnail = Image("thumbnail", characterItem.transform);
        characterItem.label = Label("label", characterItem.transform);
        characterItem.selectedBorder = Ui("selectedBorder", characterItem.transform, typeof(Canvas));
        characterItem.button = Btn("characterButton", characterItem.transform);
        characterSelect.preCharacterItem = characterItem.gameObject;

        var stageContent = Ui("content", stageSelect.transform, typeof(HorizontalLayoutGroup));
        // With items 300 wide and spacing 16, each stage card starts 316 after the one before.
        stageContent.GetComponent<HorizontalLayoutGroup>().spacing = 16;
        stageSelect.content = stageContent.GetComponent<RectTransform>();
        stageSelect.backButton = Btn("backButton", stageSelect.transform);
        stageSelect.coinShopButton = CoinButton("coinShopButton", stageSelect.transform, out stageSelect.ownedCoinBottomBar);
        stageSelect.coinShopController = coinShop;
        stageSelect.pagingMarker = Image("pagingMarker", prefabs.transform).gameObject;
        var stageItem = Ui("stageSelectItem", prefabs.transform).AddComponent<StageSelectItemController>();
        stageItem.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 400);
        stageItem.image = Image("image", stageItem.transform);
        stageItem.title = Label("title", stageItem.transform);
        stageItem.description = Label("description", stageItem.transform);
        stageItem.payCoinButton = Btn("payCoinButton", stageItem.transform);
        stageItem.cost = Fitted(Label("cost", stageItem.payCoinButton.transform));
        // The cost text and the coin icon share the same gold colour.
        stageItem.cost.color = new Color(1f, 0.8f, 0.2f);
        stageItem.coinIcon = Image("coinIcon", stageItem.payCoinButton.transform);
        stageItem.coinIcon.color = new Color(1f, 0.8f, 0.2f);
        stageItem.watchAdButton = Btn("watchAdButton", stageItem.transform);
        // Starts with a check mark as its text.
        stageItem.currentStage = Label("currentStage", stageItem.transform, "✔").gameObject;
        stageSelect.stageSelectItem = stageItem.gameObject;

        result.membersNum = Label("membersNum", result.transform);
        result.coinsNum = Label("coinsNum", result.transform);
        result.topNum = Label("topNum", result.transform);
        result.difficultyText = Label("difficultyText", result.transform);
        // Three point rows, each with a member count and a fitted coin count, all sharing names.
        result.eachPoints = Enumerable.Range(0, 3).Select(i => Ui("eachPoint", result.transform, typeof(CanvasGroup))).ToArray();
        result.eachMemberNum = result.eachPoints.Select(p => Label("eachMemberNum", p.transform)).ToArray();
        result.eachCoinNum = result.eachPoints.Select(p => Fitted(Label("eachCoinNum", p.transform))).ToArray();
        result.coinGotNum = Label("coinGotNum", result.transform);
        result.coinGotCoinNum = Label("coinGotCoinNum", result.transform);
        result.trickNum = Label("trickNum", result.transform);
        result.trickCoinNum = Label("trickCoinNum", result.transform);
        result.totalPointNum = Label("totalPointNum", result.transform);
        result.resultButtons = resultButtons;
        result.homeButton = Btn("homeButton", resultButtons.transform);
        result.retryButton = Btn("retryButton", resultButtons.transform);
        result.coinsButton = Btn("coinsButton", resultButtons.transform, typeof(Canvas), typeof(CanvasGroup));
        Label("coinsButtonText", result.coinsButton.transform);
        // The coins button has its own canvas, disabled here, so it does not show and Host cannot
        // tap it at launch.
        result.coinsButton.GetComponent<Canvas>().enabled = false;
        result.rankingButton = Btn("rankingButton", resultButtons.transform);
        result.foldButton = Btn("foldButton", resultButtons.transform);
        result.iconArrow = Ui("iconArrow", result.foldButton.transform);
        result.foldText = Label("foldText", result.foldButton.transform);
        // The result screen's coin shop button, with its own count label.
        result.buttonCoinShop = CoinButton("buttonCoinShop", resultButtons.transform, out result.ownedCoinBottomBar);
        result.popupController = popups;
        result.screenController = screen;
        result.coinShopController = coinShop;

        setting.sliderFX = Ui<Slider>("sliderFX", setting.transform);
        setting.sliderBGM = Ui<Slider>("sliderBGM", setting.transform);
        setting.localizeDropdown = Ui<Dropdown>("localizeDropdown", setting.transform);
        // Options are built from the language list in order.
        setting.localizeDropdown.options = languages.Select(l => new Dropdown.OptionData(l)).ToList();
        setting.textPlayGames = Label("textPlayGames", setting.transform, "Play Games");
        setting.cloudToggle = Ui<Toggle>("cloudToggle", setting.transform);
        setting.buttonTwitter = Btn("buttonTwitter", setting.transform);
        setting.buttonMailer = Btn("buttonMailer", setting.transform);
        setting.buttonReview = Btn("buttonReview", setting.transform);
        setting.buttonAppinfo = Btn("buttonAppinfo", setting.transform);
        setting.buttonTutorial = Btn("buttonTutorial", setting.transform);
        setting.buttonRestore = Btn("buttonRestore", setting.transform);
        setting.buttonBack = Btn("buttonBack", setting.transform);
        setting.dummy = Ui("dummy", setting.transform);
        setting.developerMode = Ui("developerMode", setting.transform);
        // The developer controls all sit under developerMode, so they show or hide with it.
        setting.buttonReset = Btn("buttonReset", setting.developerMode.transform);
        setting.buttonFull = Btn("buttonFull", setting.developerMode.transform);
        setting.buttonCoin = Btn("buttonCoin", setting.developerMode.transform);
        setting.sliderLevel = Ui<Slider>("sliderLevel", setting.developerMode.transform);
        setting.textLevel = Label("textLevel", setting.developerMode.transform);
        setting.contentRect = Ui("content", setting.transform).GetComponent<RectTransform>();
        setting.cover = Ui("cover", setting.transform);
        // This cover starts inactive, while the other covers start with a disabled canvas.
        setting.cover.SetActive(false);
        setting.message = Ui("message", setting.transform);
        setting.audioMixer = new AudioMixer { name = "audioMixer" };
        setting.cameraController = cameraController;
        setting.forceLoginPopup = forceLogin;
        setting.screenController = screen;
        setting.popupController = popups;

        forceLogin.settingController = setting;
        forceLogin.lastSaveDate = Label("lastSaveDate", forceLogin.transform);
        forceLogin.buttonUseCloudData = Btn("buttonUseCloudData", forceLogin.transform);
        forceLogin.buttonUseDeviceData = Btn("buttonUseDeviceData", forceLogin.transform);
        forceLogin.buttonClose = Btn("buttonClose", forceLogin.transform);

        coinShop.popup = Ui("popup", coinShop.transform);
        coinShop.contents = Ui("contents", coinShop.popup.transform);
        coinShop.closeButton = Btn("closeButton", coinShop.popup.transform);
        // The disable label starts active with its message, under the still-hidden shop.
        coinShop.disable = Label("disable", coinShop.popup.transform, "Store unavailable").gameObject;
        coinShop.cover = Ui("cover", coinShop.transform, typeof(Canvas));
        coinShop.cover.GetComponent<Canvas>().enabled = false;
        // The shop item template is 300 by 56, with a pay button and an ad button that each hold a
        // label.
        var shopItem = Ui("coinShopItem", prefabs.transform).AddComponent<CoinShopItem>();
        shopItem.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 56);
        shopItem.amount = Label("amount", shopItem.transform);
        shopItem.payButton = Btn("payButton", shopItem.transform);
        shopItem.cost = Label("cost", shopItem.payButton.transform);
        shopItem.adButton = Btn("adButton", shopItem.transform);
        shopItem.adButtonText = Label("adButtonText", shopItem.adButton.transform);
        coinShop.coinShopItem = shopItem.gameObject;

        // ---- popups
        popups.screenController = screen;
        popups.coinShopController = coinShop;
        popups.profileController = profile;
        popups.photoModeController = cameraMode;
        popups.successMessage = Panel("successMessage", popups.transform, false, false);
        popups.successAnimalName = Label("successAnimalName", popups.successMessage.transform);
        var takePicture = Panel("takePicturePopup", popups.transform, false, false).AddComponent<TakePictureController>();
        popups.takePicturePopup = takePicture.gameObject;
        // The popup gets the root canvas itself, not the SafeArea.
        takePicture.rootCanvas = canvas.GetComponent<Canvas>();
        takePicture.shotButton = Btn("shotButton", takePicture.transform);
        var finder = Stretch(Ui("finderMark", takePicture.transform));
        finder.anchoredPosition = new Vector2(0, 50);
        // Stretched, 100 shorter than its parent and raised by 50: with the default centre pivot,
        // its top meets the parent's top and its bottom sits 100 above the parent's bottom.
        finder.sizeDelta = new Vector2(0, -100);
        takePicture.finderMark = finder.gameObject;

        popups.successPopup = Panel("successPopup", popups.transform, false, false);
        popups.photoSuccessGO = Ui("photoSuccess", popups.successPopup.transform, typeof(MaxHight));
        // The photo card is 300 by 400 and carries MaxHight.
        popups.photoSuccessGO.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 400);
        // Photo adds a PhotoController with a face image and a name label inside the card.
        popups.photoSuccess = Photo(popups.photoSuccessGO);
        popups.memberLevelController = Ui("memberLevel", popups.successPopup.transform, typeof(MemberLevelController)).GetComponent<MemberLevelController>();
        popups.continueButtonSuccess = Btn("continueButtonSuccess", popups.successPopup.transform);
        popups.shareButton = Btn("shareButton", popups.successPopup.transform);
        popups.failedPopup = Panel("failedPopup", popups.transform, false, false);
        popups.photoFailedLeft = Photo(Ui("photoFailedLeft", popups.failedPopup.transform));
        popups.photoFailedRight = Photo(Ui("photoFailedRight", popups.failedPopup.transform));
        popups.continueButtonFailed = Btn("continueButtonFailed", popups.failedPopup.transform);
        popups.retryButton = Btn("retryButton", popups.failedPopup.transform);
        popups.snackbarText = Label("snackbarText", popups.transform);

        popups.loginPopups = Panel("loginPopups", popups.transform, false, false);
        // loginBonus sits inside loginPopups, so it shows only when both canvases are enabled,
        // since Shows checks every ancestor.
        popups.loginBonus = Panel("loginBonus", popups.loginPopups.transform, false, false);
        popups.ernedCoin = Fitted(Label("ernedCoin", popups.loginBonus.transform));
        popups.ernedCoinDescription = Label("ernedCoinDescription", popups.loginBonus.transform);
        // A Filled gauge, reported by its fill.
        popups.coinLimit = Gauge("coinLimit", popups.loginBonus.transform);
        popups.getCoinButton = Btn("getCoinButton", popups.loginBonus.transform);
        popups.getCoinTwiceButton = Btn("getCoinTwiceButton", popups.loginBonus.transform);
        popups.getCoinCloseButton = Btn("getCoinCloseButton", popups.loginBonus.transform);

        popups.appInfo = Panel("appInfo", popups.transform);
        popups.appInfoPopup = Ui("appInfoPopup", popups.appInfo.transform);
        Label("appInfoText", popups.appInfoPopup.transform, "Version 1.0");
        popups.closeAppInfoButton = Btn("closeAppInfoButton", popups.appInfoPopup.transform);
        popups.notiAppeal = Panel("notiAppeal", popups.transform, false, false);
        popups.notiAppealPopup = Ui("notiAppealPopup", popups.notiAppeal.transform);
        popups.okButton = Btn("okButton", popups.notiAppealPopup.transform);
        // The share panel belongs to the camera mode controller but hangs under popups.
        cameraMode.sharePhoto = Panel("sharePhoto", popups.transform, false, false);

        // ---- what the scene file wires to public methods, and the game manager's references
        profileButton.onClick.AddListener(profile.ShowProfile);
        settingButton.onClick.AddListener(setting.ShowSetting);
        stageButton.onClick.AddListener(stageSelect.ShowStageSelect);
        shopButton.onClick.AddListener(coinShop.ShowCoinShop);
        // The game manager gets its references last, once every controller exists.
        game.player = player;
        game.popupController = popups;
        game.resultController = result;
        game.profileController = profile;
        game.screenController = screen;
        game.stageInfoController = stageInfo;
    }

    /// <summary>
    /// A 1x1 texture with a zero pivot, named so lists of art show which entry it stands for.
    /// </summary>
    static Sprite Blank(string name)
    {
        var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    static GameObject Child(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        // With false, the new object keeps its local position, rotation and scale under the
        // parent, so later localPosition values are relative to it.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// RectTransform is put first among the types, so a bare Ui object has only a RectTransform.
    /// </summary>
    static GameObject Ui(string name, Transform parent, params Type[] types) => Child(name, parent, types.Prepend(typeof(RectTransform)).ToArray());

    static T Ui<T>(string name, Transform parent) where T : Component => Ui(name, parent, typeof(T)).GetComponent<T>();

    static RectTransform Stretch(GameObject go)
    {
        var rect = go.GetComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        // Full anchors and a zero size delta make the rect exactly fill its parent.
        rect.sizeDelta = Vector2.zero;
        return rect;
    }

    // A panel on its own canvas, hidden at launch unless shown; with a canvas group to fade it.
    static GameObject Panel(string name, Transform parent, bool faded = true, bool shown = false, params Type[] types)
    {
        // Every panel gets a Canvas; faded ones also get a CanvasGroup, and any extra types
        // follow.
        var extra = faded ? new[] { typeof(Canvas), typeof(CanvasGroup) } : new[] { typeof(Canvas) };
        var panel = Ui(name, parent, extra.Concat(types).ToArray());
        Stretch(panel);
        // Hiding works through Canvas.enabled, which is what Host's Shows checks.
        panel.GetComponent<Canvas>().enabled = shown;
        return panel;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Ui<Text>(name, parent);
        // With the default empty text, Show skips the label until something sets it.
        label.text = text;
        return label;
    }

    static T Fitted<T>(T component, params Type[] types) where T : Component
    {
        // Adds AdjustRectWithText, then the extra types, and gives back the same component so
        // calls can nest.
        component.gameObject.AddComponent<AdjustRectWithText>();
        foreach (var t in types) { component.gameObject.AddComponent(t); }
        return component;
    }

    static Image Image(string name, Transform parent) => Ui<Image>(name, parent);

    static Image Gauge(string name, Transform parent)
    {
        var image = Image(name, parent);
        image.type = UnityEngine.UI.Image.Type.Filled;
        return image;
    }

    /// <summary>
    /// Button comes first, then the extra types.
    /// </summary>
    static Button Btn(string name, Transform parent, params Type[] types) => Ui(name, parent, types.Prepend(typeof(Button)).ToArray()).GetComponent<Button>();

    static Button Round(string name, Transform parent) => Ui(name, parent, typeof(Image), typeof(RoundButtonPressed)).GetComponent<Button>();

    static Button CoinButton(string name, Transform parent, out Text count)
    {
        // The count label is the only Text inside, so AdjustRectOfCoinButton takes its width from
        // it: a label 60 wide gives a button 100 wide with the default padding of 40.
        var button = Btn(name, parent, typeof(AdjustRectOfCoinButton));
        count = Label("ownedCoinBottomBar", button.transform);
        return button;
    }

    static PhotoController Photo(GameObject card)
    {
        var photo = card.AddComponent<PhotoController>();
        photo.faceImage = Image("faceImage", card.transform);
        photo.nameLocalized = Label("nameLocalized", card.transform);
        return photo;
    }
}
