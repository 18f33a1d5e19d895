/*
 * Drives the game's popup layer: a capture prompt, the new-member result card, a join snackbar,
 * the daily login bonus, an info panel and a notification prompt, plus sharing a cropped
 * screenshot of the result card. Most popups are shown by enabling a Canvas and firing an Animator
 * trigger, and hidden by firing the opposite trigger and then disabling the Canvas after a short
 * coroutine delay. The info panel uses DOTween tweens instead. Start wires the buttons and the
 * rewarded-ad stream and caches the PointManager, so the coin-related Show methods must run after
 * it. enemyName is shared state: ShowNewFace or ShowSnackbarGetMember sets it, and Share reads it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using DG.Tweening;
using TapticPlugin;
using UniRx;

public class PopupController : MonoBehaviour
{
	public GameObject successPopup;
	public GameObject failedPopup;
	public GameObject successMessage;
	public Text successAnimalName;
	public GameObject takePicturePopup;
	public Text snackbarText;

	public PhotoController photoSuccess;
	public PhotoController photoFailedRight;
	public PhotoController photoFailedLeft;

	public Subject<Unit> tapFailedContinueButton = new Subject<Unit>();
	/// <summary>
	/// Emits once per tap of continueButtonSuccess, after HideNewFace has already been called.
	/// </summary>
	public Subject<Unit> tapSuccessContinueButton = new Subject<Unit>();

	public Button continueButtonSuccess;
	public Button shareButton;
	public Button continueButtonFailed;
	public Button retryButton;

	public MemberLevelController memberLevelController;

	public ScreenController screenController;

	public GameObject loginPopups;
	public GameObject loginBonus;

	public Button getCoinButton;
	public Button getCoinTwiceButton;
	public Button getCoinCloseButton;

	public Text ernedCoin;
	public Text ernedCoinDescription;

	public Image coinLimit;

	public CoinShopController coinShopController;
	public ProfileController profileController;
	public CameraModeController photoModeController;

	public GameObject photoSuccessGO;
	public GameObject appInfo;
	public GameObject appInfoPopup;
	Tween hideAppInfoTween;
	public Button closeAppInfoButton;


	public GameObject notiAppeal;
	public GameObject notiAppealPopup;
	public Button okButton;

	/// <summary>
	/// Trigger names are hashed once so that SetTrigger skips string lookups. Each name must match
	/// a trigger in this object's Animator controller.
	/// </summary>
	private int hashShowNewFace = Animator.StringToHash("ShowNewFace");
	private int hashHideNewFace = Animator.StringToHash("HideNewFace");
	private int hashShowSnackBar = Animator.StringToHash("ShowSnackbar");

	private int hashShowLoginBonus = Animator.StringToHash("ShowLoginBonus");
	private int hashHideLoginBonus = Animator.StringToHash("HideLoginBonus");

	private int hashShowNotiAppeal = Animator.StringToHash("ShowNotificationAppeal");
	private int hashHideNotiAppeal = Animator.StringToHash("HideNotificationAppeal");

	/// <summary>
	/// Localized member name kept for the share text; it holds whichever of ShowNewFace or
	/// ShowSnackbarGetMember ran last.
	/// </summary>
	private string enemyName;
	private PointManager pointManager;
	/// <summary>
	/// Bonus amount read in ShowLoginPopup. SuccessWatchAdLG doubles this stored value rather than
	/// querying the bonus again.
	/// </summary>
	private int coinNum;
	/// <summary>
	/// Copied from TakePictureController in Start, so it is null until Start has run.
	/// </summary>
	public Subject<Unit> tapShotButton;

	// Start is called before the first frame update
	void Start()
	{
		// ShowLoginPopup and the coin handlers dereference this, so they must not run before
		// Start.
		pointManager = Camera.main.GetComponent<PointManager>();
		continueButtonSuccess.onClick.AddListener(() =>
		{
			HideNewFace();
			tapSuccessContinueButton.OnNext(Unit.Default);
			TapticManager.Impact(ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager>().PlayButtonOn();
		});

		shareButton.onClick.AddListener(() =>
		{
			TapShareButton();
			TapticManager.Impact(ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager>().PlayButtonOn();
		});

		getCoinButton.onClick.AddListener(() =>
		{
			// Adds a freshly queried bonus, not coinNum, then records the claim time before hiding
			// the popup and starting the game.
			pointManager.CoinOwned.Value += pointManager.GetLoginBonus();
			Camera.main.GetComponent<TimeManager>().SaveLastBonusTime();
			HideLoginPopup();
			Camera.main.GetComponent<GameManager>().StartGame();
			TapticManager.Impact(ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager>().PlayButtonOn();
		});

		getCoinTwiceButton.onClick.AddListener(() =>
		{
			TapTwiceLoginBonus();
			TapticManager.Impact(ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager>().PlayButtonOn();
		});

		// Only SuccessWatchAdLG makes this button visible, after the doubled bonus is already
		// paid, so it adds no coins.
		getCoinCloseButton.onClick.AddListener(() =>
		{
			HideLoginPopup();
			Camera.main.GetComponent<GameManager>().StartGame();
			TapticManager.Impact(ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager>().PlayButtonOff();
		});

		closeAppInfoButton.onClick.AddListener(() =>
		{
			HideAppInfo();
			TapticManager.Impact(ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager>().PlayButtonOff();
		});

		okButton.onClick.AddListener(() =>
		{
			HideNotificaitonAppeal();
			TapticManager.Impact(ImpactFeedback.Light);
			Camera.main.GetComponent<AudioManager>().PlayButtonOff();
		});

		var ad = Camera.main.GetComponent<AdManager>();
		// Only the TwiceLoginBonus reward is handled here. It records the claim time just as the
		// single-claim button does, then pays double.
		ad.rewardedStream
			.Where(n => n == AdManager.AdName.TwiceLoginBonus)
			.Subscribe(_ => 
		{
			Camera.main.GetComponent<TimeManager>().SaveLastBonusTime();
			SuccessWatchAdLG();
            Camera.main.GetComponent<AudioManager>().PlayButtonOn();
		});
		// Exposes the shot button stream of the capture popup so other code can subscribe through
		// this controller.
		tapShotButton = takePicturePopup.GetComponent<TakePictureController>().tapShotButoton;
	}

	/// <summary>
	/// Capitalizes the first letter of the localized name, so "rabbit" becomes "Rabbit". After
	/// ShowFinder's 2-second wait, the message canvas is swapped for the capture canvas. An id
	/// missing from the name dictionary throws KeyNotFoundException, and an empty localized name
	/// throws on index 0.
	/// </summary>
	public void ShowTakePicture(string id)
	{
		screenController.SetActiveBattleUI(false, 2f);
		string defaultName = Camera.main.GetComponent<ResourceManager>().GetNameMemberDictionary()[id];
		string localizedName = LocalizationManager.instance.GetLocalizedValue($"{defaultName}");
		successAnimalName.text = char.ToUpper(localizedName[0]) + localizedName.Substring(1);

		successMessage.GetComponent<Canvas>().enabled = true;
		StartCoroutine(ShowFinder());
	}

	IEnumerator ShowFinder()
	{
		yield return new WaitForSeconds(2f);
		successMessage.GetComponent<Canvas>().enabled = false;
		takePicturePopup.GetComponent<Canvas>().enabled = true;
	}

	public void HideTakePicture()
	{
		takePicturePopup.GetComponent<Canvas>().enabled = false;
	}

	/// <summary>
	/// Closes the capture canvas, then builds the result card from the captured texture and the
	/// upper-cased localized name before playing the show animation.
	/// </summary>
	public void ShowNewFace(string id)
	{
		screenController.SetActiveBattleUI(false, 0f);
		takePicturePopup.GetComponent<Canvas>().enabled = false;

		// Each MaxHight child is sized against the parent RectTransform before the card is shown.
		var mhList = GetComponentsInChildren<MaxHight>();
		for (int i = 0; i < mhList.Length; i++)
		{
			mhList[i].SetHeight(transform.parent.GetComponent<RectTransform>());
		}


		// The sprite covers the full captured texture, with its pivot at the bottom-left corner.
		Sprite faceImage = Sprite.Create(takePicturePopup.GetComponent<TakePictureController>().GetTexture(), new Rect(0, 0, takePicturePopup.GetComponent<TakePictureController>().GetTexture().width, takePicturePopup.GetComponent<TakePictureController>().GetTexture().height), new Vector2(0, 0));
		photoSuccess.faceImage.sprite = faceImage;

		string defaultName = Camera.main.GetComponent<ResourceManager>().GetNameMemberDictionary()[id];
		photoSuccess.nameLocalized.text = LocalizationManager.instance.GetLocalizedValue($"{defaultName}").ToUpper();

		// Stored in upper case; Share lowercases it and then capitalizes only the first letter, so
		// "RABBIT" is shared as "Rabbit".
		enemyName = LocalizationManager.instance.GetLocalizedValue($"{defaultName}").ToUpper();

		successPopup.GetComponent<Canvas>().enabled = true;
		GetComponent<Animator>().SetTrigger(hashShowNewFace);
	}

	public void HideNewFace()
	{
		screenController.SetActiveBattleUI(true, 0f);
		GetComponent<Animator>().SetTrigger(hashHideNewFace);
		StartCoroutine(HideCanvas());
	}

	/// <summary>
	/// Disables both the success and the failed canvases 0.5 s after the hide trigger, so the
	/// canvas stays visible while the trigger takes effect.
	/// </summary>
	IEnumerator HideCanvas()
	{
		yield return new WaitForSeconds(0.5f);
		successPopup.GetComponent<Canvas>().enabled = false;
		failedPopup.GetComponent<Canvas>().enabled = false;
	}

	public void ShowSnackbarGetMember(string id)
	{
		string defaultName = Camera.main.GetComponent<ResourceManager>().GetNameMemberDictionary()[id];
		string localizedName = LocalizationManager.instance.GetLocalizedValue($"{defaultName}");
		// For the "localizeKr" language, the subjective-particle form of the name is used instead,
		// because the join phrase is appended directly after the name.
		if (SaveData.GetString("localizeLang", string.Empty) == "localizeKr")
		{
			localizedName = LocalizationManager.instance.GetLocalizedValueParticle($"{defaultName}", LocalizationManager.ParticleType.Subjective, false);
		}
		string joinToMember = LocalizationManager.instance.GetLocalizedValue("NEWCOMER_JOINTOMEMBER");
		snackbarText.text = localizedName + joinToMember;

		enemyName = localizedName;
		StartCoroutine(ShowSnackbar());
	}

	IEnumerator ShowSnackbar()
	{
		yield return new WaitForSeconds(1f);
		GetComponent<Animator>().SetTrigger(hashShowSnackBar);
	}

	string MakeCapitalName(string id)
	{
		return id.ToUpper();
	}

	public void ShowLoginPopup()
	{
		loginPopups.GetComponent<Canvas>().enabled = true;
		loginBonus.GetComponent<Canvas>().enabled = true;
		getCoinButton.gameObject.SetActive(true);
		getCoinTwiceButton.gameObject.SetActive(true);
		getCoinCloseButton.gameObject.SetActive(false);
		GetComponent<Animator>().SetTrigger(hashShowLoginBonus);

		// The same amount fills the label and the {0} slot of the description format. For example,
		// a bonus of 50 shows "50".
		coinNum = pointManager.GetLoginBonus();
		ernedCoin.text = coinNum.ToString();

		var format = LocalizationManager.instance.GetLocalizedValue($"LOGINBONUS_DESCRIPTION");
		ernedCoinDescription.text = string.Format(format, coinNum);

		// Image.fillAmount is clamped to the range 0 to 1, so the limit gauge shows the fraction
		// returned by TimeManager.
		coinLimit.fillAmount = Camera.main.GetComponent<TimeManager>().GetAmountOfLimit();
		ernedCoin.gameObject.GetComponent<AdjustRectWithText>().CheckBound(false);
	}

	void TapTwiceLoginBonus()
	{
		Camera.main.GetComponent<AdManager>().ShowAd(AdManager.AdName.TwiceLoginBonus);
	}

	/// <summary>
	/// Hides both claim buttons and reveals the close button, so the bonus cannot be claimed again.
	/// With a coinNum of 50, it adds 100 coins and shows "100".
	/// </summary>
	public void SuccessWatchAdLG()
	{
		getCoinButton.gameObject.SetActive(false);
		getCoinTwiceButton.gameObject.SetActive(false);
		getCoinCloseButton.gameObject.SetActive(true);
		int coin = coinNum * 2;
		pointManager.CoinOwned.Value += coin;
		ernedCoin.text = coin.ToString();

		var format = LocalizationManager.instance.GetLocalizedValue($"LOGINBONUS_TWICE_DESCRIPTION");
		ernedCoinDescription.text = string.Format(format, coin);
		ernedCoin.gameObject.GetComponent<AdjustRectWithText>().CheckBound(false);
	}

	void HideLoginPopup()
	{
		GetComponent<Animator>().SetTrigger(hashHideLoginBonus);
		StartCoroutine(LateHideLoginPopup());
	}

	/// <summary>
	/// Waits 0.5 s after the hide trigger before disabling both canvases, in the same pattern as
	/// HideCanvas.
	/// </summary>
	IEnumerator LateHideLoginPopup()
	{
		yield return new WaitForSeconds(0.5f);
		loginBonus.GetComponent<Canvas>().enabled = false;
		loginPopups.GetComponent<Canvas>().enabled = false;
	}

	public void ShowAppInfo()
	{
		// Kills a pending hide tween, so that its OnComplete cannot disable the canvas while the
		// panel is being reopened.
		hideAppInfoTween?.Kill();
		appInfo.GetComponent<Canvas>().enabled = true;
		// Resets the start state to 0.9 scale and zero alpha, so the panel fades in and grows to
		// full size.
		appInfoPopup.GetComponent<RectTransform>().localScale = Vector3.one * 0.9f;
		appInfo.GetComponent<CanvasGroup>().alpha = 0;
		DOTween.To(() => appInfo.GetComponent<CanvasGroup>().alpha,
				   (float size) => { appInfo.GetComponent<CanvasGroup>().alpha = size; },
				   1, 0.3f);
		DOTween.To(() => appInfoPopup.GetComponent<RectTransform>().localScale,
			       (Vector3 size) => { appInfoPopup.GetComponent<RectTransform>().localScale = size; },
				   Vector3.one, 0.5f).SetEase(Ease.OutCubic);
	}

	public void HideAppInfo()
	{
		DOTween.To(() => appInfo.GetComponent<CanvasGroup>().alpha,
				   (float size) => { appInfo.GetComponent<CanvasGroup>().alpha = size; },
		           0, 0.3f);
		// Stored so that ShowAppInfo can cancel it. The canvas is disabled only when this scale
		// tween completes.
		hideAppInfoTween = DOTween.To(() => appInfoPopup.GetComponent<RectTransform>().localScale,
				   (Vector3 size) => { appInfoPopup.GetComponent<RectTransform>().localScale = size; },
				   Vector3.one * 0.9f, 0.5f).SetEase(Ease.OutCubic)
		       .OnComplete(() => 
		{
			appInfo.GetComponent<Canvas>().enabled = false;
		});
	}

	public void ShowNotificaitonAppeal()
	{
		notiAppeal.GetComponent<Canvas>().enabled = true;
		GetComponent<Animator>().SetTrigger(hashShowNotiAppeal);
	}

	public void HideNotificaitonAppeal()
	{
		GetComponent<Animator>().SetTrigger(hashHideNotiAppeal);
		StartCoroutine(LateNotificationOn());
	}

	/// <summary>
	/// Disables the prompt's canvas 0.5 s after the hide trigger.
	/// </summary>
	IEnumerator LateNotificationOn()
	{
		yield return new WaitForSeconds(0.5f);
		notiAppeal.GetComponent<Canvas>().enabled = false;
	}

	/// <summary>
	/// The two coroutines run side by side. Share relies on its 1-second wait for the PNG to exist
	/// at imagePath, and nothing else orders the two.
	/// </summary>
	void TapShareButton()
	{
		StartCoroutine(LoadScreenshot());
		StartCoroutine(Share());
	}

	IEnumerator LoadScreenshot()
	{
		// ReadPixels needs the finished frame, so the read waits until the end of the frame.
		yield return new WaitForEndOfFrame();

		Vector2 canvasSize = GetComponent<RectTransform>().rect.size;
		// Converts canvas units to screen pixels. For example, a 750-wide canvas on a 1500-pixel
		// screen gives a resolution of 2.
		float resolution = Screen.width / canvasSize.x;
		Debug.Log("resolution: " + resolution);
		// Treats anchoredPosition as an offset from the canvas centre and subtracts the pivot
		// share of the scaled size to find the bottom-left corner. For example, a 750x1334 canvas
		// with the card at (0,100), pivot 0.5 and size 600x400 gives a rect of (75,567,600,400).
		Rect rect =
			new Rect(canvasSize.x / 2 + photoSuccessGO.GetComponent<RectTransform>().anchoredPosition.x - photoSuccessGO.GetComponent<RectTransform>().pivot.x * photoSuccessGO.GetComponent<RectTransform>().rect.width * photoSuccessGO.transform.localScale.x,
					 canvasSize.y / 2 + photoSuccessGO.GetComponent<RectTransform>().anchoredPosition.y - photoSuccessGO.GetComponent<RectTransform>().pivot.y * photoSuccessGO.GetComponent<RectTransform>().rect.height * photoSuccessGO.transform.localScale.y,
					 photoSuccessGO.GetComponent<RectTransform>().rect.width * photoSuccessGO.transform.localScale.x,
					 photoSuccessGO.GetComponent<RectTransform>().rect.height * photoSuccessGO.transform.localScale.y);
		Debug.Log("rect: (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ")");
		// The texture is one pixel smaller on each axis than the scaled rect. In the example, the
		// texture is 1199x799 and the read starts at (151,1135) in screen pixels, measured from
		// the bottom-left.
		Texture2D texture = new Texture2D((int)(rect.width * resolution) - 1, (int)(rect.height * resolution) - 1);
		texture.ReadPixels(new Rect(rect.x * resolution + 1, rect.y * resolution + 1, rect.width * resolution - 1, rect.height * resolution - 1), 0, 0);
		texture.Apply();
		byte[] bytes = texture.EncodeToPNG();
		// The PNG bytes are already encoded, so the texture is destroyed before the file write.
		Destroy(texture);

		yield return null;

		// Overwrites the single newface.png file on each share.
		System.IO.File.WriteAllBytes(Application.persistentDataPath + "/newface.png", bytes);

		yield return null;
	}

	IEnumerator Share()
	{
		// The text is the name with only its first letter capitalized, followed by the join phrase
		// and a hashtag. An empty enemyName throws on index 0.
		yield return new WaitForSeconds(1f);
		string joinToMember = LocalizationManager.instance.GetLocalizedValue("NEWCOMER_JOINTOMEMBER");
		enemyName = enemyName.ToLower();
		SocialConnector.SocialConnector.Share(char.ToUpper(enemyName[0]) + enemyName.Substring(1) + joinToMember + " #PARADE", "app.example/share", imagePath);

		yield return null;

		AnalyticsEvent.SocialShare(ShareType.Image, SocialNetwork.None);
	}
	/// <summary>
	/// The same path the screenshot is written to, rebuilt on each read.
	/// </summary>
	string imagePath { get{ return Application.persistentDataPath + "/newface.png"; } }

	/// <summary>
	/// Disables the canvases of the capture, result and login popups at once, without waiting for
	/// animations. It also closes the info panel, which fades out through its tween even if it was
	/// not open.
	/// </summary>
	public void RemoveAllPopup()
	{
		successMessage.GetComponent<Canvas>().enabled = false;
		takePicturePopup.GetComponent<Canvas>().enabled = false;
		successPopup.GetComponent<Canvas>().enabled = false;
		failedPopup.GetComponent<Canvas>().enabled = false;
		loginBonus.GetComponent<Canvas>().enabled = false;
		loginPopups.GetComponent<Canvas>().enabled = false;
		coinShopController.HideCoinShop();
		profileController.HideProfile();
		photoModeController.HideSharePhoto();
		HideAppInfo();
	}
}
