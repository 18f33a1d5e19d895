/*
 * Runs the settings panel. Start loads the saved volumes, language and cloud-save choice into the
 * controls, then wires each control to its action. ShowSetting and HideSetting fade the panel's
 * CanvasGroup in and out and switch the camera's mode off and on. Language changes, tutorial
 * reset, debug reset and restore all end by reloading scene 0, so the game starts again from the
 * newly saved state. The debug tools are wired only when isDebug is set; otherwise the developer
 * section is hidden and the scroll content is made shorter. hideTween links the two fades, so
 * showing the panel can cancel a hide that is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TapticPlugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class SettingController : MonoBehaviour
{
    /// <summary>
    /// Checked once in Start to choose between wiring the developer tools and hiding them.
    /// </summary>
    bool isDebug;

    public Slider sliderFX;

    public Slider sliderBGM;

    public Button buttonTwitter;

    public Button buttonMailer;

    public Button buttonBack;

    public Button buttonReset;

    public Button buttonFull;

    public Button buttonCoin;

    public Button buttonRestore;

    public Button buttonReview;

    public Button buttonAppinfo;

    public Button buttonTutorial;

    public GameObject dummy;

    public Slider sliderLevel;

    public Text textLevel;

    public GameObject cover;

    public GameObject message;

    public UnityEngine.Audio.AudioMixer audioMixer;

    public CameraController cameraController;

    public Dropdown localizeDropdown;

    private const string MAIL_ADRESS = "info@studio.example";

    private const string NEW_LINE_STRING = "\n";

    private const string CAUTION_STATEMENT = "---------Please don't delete---------\n";

    public Text textPlayGames;

    public Toggle cloudToggle;

    public GameObject developerMode;

    public RectTransform contentRect;

    public ForceLoginPopup forceLoginPopup;

    public ScreenController screenController;

    Tween hideTween;

    public PopupController popupController;

    private void Start()
    {
        // Looked up once on the main camera and captured by every listener below.
        var audioManager = Camera.main.GetComponent<AudioManager>();

        // The order must match the dropdown's option order, because the dropdown index is used
        // directly as an index into this list in both directions.
        List<string> localizeLanguages = new List<string>()
        {
                "localizeEn",
                "localizeGr",
                "localizeFr",
                "localizeSp",
                "localizeIt",
                "localizePr",
                "localizeRu",
                "localizeVi",
                "localizeTh",
                "localizeChKan",
                "localizeChHan",
                "localizeKr",
                "localizeJa"
        };

        // These values are set before any listener is added, so loading them does not trigger a
        // save or a mixer update.
        sliderFX.value = SaveData.GetFloat("volumeSE", 1.0f);
        sliderBGM.value = SaveData.GetFloat("volumeBGM", 1.0f);
        localizeDropdown.value = localizeLanguages.IndexOf(SaveData.GetString("localizeLang", "localizeEn"));

        sliderFX.onValueChanged.AddListener(delegate
        {
            // Maps the slider's 0..1 linearly onto a mixer value of -60..0; for example, 0.5 gives
            // -30 and 1 gives 0. The name "SE" must match a parameter exposed on the mixer.
            float vol = sliderFX.value * 60f - 60f;
            audioMixer.SetFloat("SE", vol);
            SaveData.SetFloat("volumeSE", sliderFX.value);
        });
        sliderBGM.onValueChanged.AddListener(delegate
        {
            float vol = sliderBGM.value * 60f - 60f;
            audioMixer.SetFloat("BGM", vol);
            SaveData.SetFloat("volumeBGM", sliderBGM.value);
        });

        localizeDropdown.onValueChanged.AddListener(delegate
        {
            // The selected index picks the language key; ChangeLocalization saves it and reloads
            // scene 0 once the text is ready.
            ChangeLocalization(localizeLanguages[localizeDropdown.value]);
            TapticManager.Impact(ImpactFeedback.Light);
            audioManager.PlayButtonOn();
        });

        buttonTutorial.onClick.AddListener(() =>
        {
            // Clears the saved completion flag before reloading scene 0, so startup reads it as
            // not done.
            SaveData.SetInt("isTutorialDone", 0);
            SceneManager.LoadScene(0);
        });

        buttonTwitter.onClick.AddListener(() =>
        {
            Application.OpenURL("https://twitter.com/ExampleStudio");
            TapticManager.Impact(ImpactFeedback.Light);
            audioManager.PlayButtonOn();
        });

        buttonMailer.onClick.AddListener(() =>
        {
            string subject = "PARADE!";
            var deviceModel = SystemInfo.deviceModel;

            // Leaves two blank lines for the user's message, then a marker line, then the device,
            // OS and system language details.
            string body = NEW_LINE_STRING + NEW_LINE_STRING + CAUTION_STATEMENT + NEW_LINE_STRING;
            body += "Device   : " + deviceModel + NEW_LINE_STRING;
            body += "OS       : " + SystemInfo.operatingSystem + NEW_LINE_STRING;
            body += "Language : " + Application.systemLanguage.ToString() + NEW_LINE_STRING;

            // Both the body and the subject are percent-escaped, because raw newlines, spaces or
            // ampersands would break the mailto query.
            body = Uri.EscapeDataString(body);
            subject = Uri.EscapeDataString(subject);
            Application.OpenURL("mailto:" + MAIL_ADRESS + "?subject=" + subject + "&body=" + body);
            TapticManager.Impact(ImpactFeedback.Light);
            audioManager.PlayButtonOn();
        });

        buttonBack.onClick.AddListener(() =>
        {
            HideSetting();
            screenController.ShowScreenUI();
            TapticManager.Impact(ImpactFeedback.Light);
            audioManager.PlayButtonOff();
        });

        buttonAppinfo.onClick.AddListener(() =>
        {
            popupController.ShowAppInfo();
            TapticManager.Impact(ImpactFeedback.Light);
            audioManager.PlayButtonOn();
        });

        buttonReview.onClick.AddListener(() =>
        {
            GetComponent<ReviewManager>().RequestReview();
            TapticManager.Impact(ImpactFeedback.Light);
            audioManager.PlayButtonOn();
        });

        // The toggle is set from storage only when the key exists; otherwise it keeps its scene
        // default.
        if (PlayerPrefs.HasKey("saveInGooglePlay"))
        {
            cloudToggle.isOn = PlayerPrefs.GetInt("saveInGooglePlay") == 1;
        }
        // Turning the toggle on stores 1, starts a login with this controller and the force-login
        // popup, and raises the cover. Turning it off signs out and stores 0.
        cloudToggle.onValueChanged.AddListener(delegate
        {
            if (cloudToggle.isOn)
            {
                PlayerPrefs.SetInt("saveInGooglePlay", 1);
                SaveToCloud.Login(true, this, forceLoginPopup);
                ShowCover();
            }
            else
            {
                SaveToCloud.SignOut();
                PlayerPrefs.SetInt("saveInGooglePlay", 0);
            }
            audioManager.PlayButtonOn();
        });

        // The restore button is hidden here, and the cloud toggle, its label and the dummy object
        // are shown instead.
        buttonRestore.gameObject.SetActive(false);
        dummy.SetActive(true);
        textPlayGames.gameObject.SetActive(true);
        cloudToggle.gameObject.SetActive(true);

        if (isDebug)
        {
            //リセット
            buttonReset.onClick.AddListener(() =>
            {
                // After clearing the save data, the reload waits for LateLoadScene's three frames.
                SaveData.Clear();
                TapticManager.Impact(ImpactFeedback.Light);
                StartCoroutine(LateLoadScene());
            });
            //フル
            buttonFull.onClick.AddListener(() =>
            {
                // Marks every member as owned and shown (2), unlocks and shows every building in
                // the three areas, records every purchasable player as purchased, sets the level
                // to 30, saves, then reloads.
                var idMembers = Camera.main.GetComponent<ResourceManager>().idMembers;

                foreach (var idMember in idMembers)
                {
                    var listData = SaveData.GetClass(idMember, new ListItemData());
                    listData.ownedNum = 2;
                    listData.showedNum = 2;
                    SaveData.SetClass(idMember, listData);
                }

                var idBuildingsCity = Camera.main.GetComponent<ResourceManager>().idBuildingsCity;
                var idBuildingsKitchen = Camera.main.GetComponent<ResourceManager>().idBuildingsKitchen;
                var idBuildingsPark = Camera.main.GetComponent<ResourceManager>().idBuildingsPark;
                string[][] idBuildings = { idBuildingsCity, idBuildingsKitchen, idBuildingsPark };

                for (int i = 0; i < idBuildings.Length; i++)
                {
                    for (int j = 0; j < idBuildings[i].Length; j++)
                    {
                        var listData = SaveData.GetClass(idBuildings[i][j], new ListItemData());
                        listData.isUnlockBuilding = true;
                        listData.isShowingBuilding = true;
                        SaveData.SetClass(idBuildings[i][j], listData);
                    }
                }

                List<string> idPlayersPurchased = new List<string>();
                var resourceManager = Camera.main.GetComponent<ResourceManager>();
                // Copies the purchased-player ids into a list, because SaveData.SetList takes a
                // list.
                for (int i = 0; i < resourceManager.GetIdPlayersPurchased().Length; i++)
                {
                    idPlayersPurchased.Add(resourceManager.GetIdPlayersPurchased()[i]);
                }
                SaveData.SetList("purchasedCharacter", idPlayersPurchased);

                SaveData.SetInt("playerLevel", 30);

                SaveData.Save();

                TapticManager.Impact(ImpactFeedback.Light);
                SceneManager.LoadScene(0);
            });
            //コイン
            buttonCoin.onClick.AddListener(() =>
            {
                // The coins are added through the reactive value, so subscribers such as the coin
                // bar update.
                Camera.main.GetComponent<PointManager>().CoinOwned.Value += 100000;
                TapticManager.Impact(ImpactFeedback.Light);
            });

            textLevel.text = SaveData.GetInt("playerLevel", 0).ToString();
            // Maps a level of 0..30 onto the slider's 0..1; for example, 15 gives 0.5. The
            // listener floors it back: 0.5 gives 15, the label shows 16, and reactiveLevel
            // receives 15.
            sliderLevel.value = SaveData.GetInt("playerLevel", 0) / 30f;
            sliderLevel.onValueChanged.AddListener(delegate
              {
                  int level = Mathf.FloorToInt(sliderLevel.value * 30f);
                  textLevel.text = (level + 1).ToString();
                  Camera.main.GetComponent<ChallengeManager>().reactiveLevel.Value = level;
              });

            // The taller scroll content (1000) makes room for the developer tools; without them it
            // is 500.
            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, 1000);
        }
        else
        {
            developerMode.SetActive(false);
            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, 500);
        }
    }

    public void ShowSetting()
    {
        // Kills any hide fade still running, so its OnComplete cannot disable the canvas after
        // this show.
        hideTween?.Kill();
        GetComponent<Canvas>().enabled = true;
        // Camera mode stays off while the panel is open; the end of HideSetting's fade turns it
        // back on.
        cameraController.isCameraMode = false;
        GetComponent<CanvasGroup>().alpha = 0;

        if (PlayerPrefs.HasKey("saveInGooglePlay"))
        {
            // SetIsOnWithoutNotify updates the toggle without firing its listener, so reopening
            // the panel does not log in or sign out again.
            cloudToggle.SetIsOnWithoutNotify(PlayerPrefs.GetInt("saveInGooglePlay") == 1);
        }

        // Fades alpha from 0 to 1 over 0.5 s. This tween is not stored, so HideSetting cannot stop
        // it.
        DOTween.To(() => GetComponent<CanvasGroup>().alpha, size => GetComponent<CanvasGroup>().alpha = size, 1f, 0.5f);
    }

    public void HideSetting()
    {
        // The canvas stays enabled and camera mode stays off until the 0.5 s fade finishes.
        hideTween = DOTween.To(() => GetComponent<CanvasGroup>().alpha, size => GetComponent<CanvasGroup>().alpha = size, 0f, 0.5f).OnComplete(() =>
        {
            GetComponent<Canvas>().enabled = false;
            cameraController.isCameraMode = true;
        });
    }

    public void ChangeLocalization(string language)
    {
        // Saved first, so the reloaded scene reads the new language key.
        SaveData.SetString("localizeLang", language);
        LocalizationManager.instance.LoadLocalizedText(language);
        StartCoroutine(ResetLocalization());
    }

    private IEnumerator ResetLocalization()
    {
        // Polls once per frame until the manager reports ready. If it never becomes ready, the
        // coroutine keeps waiting and the scene is not reloaded.
        while (!LocalizationManager.instance.GetIsReady())
        {
            yield return null;
        }
        SceneManager.LoadScene(0);
    }

    private IEnumerator LateLoadScene()
    {
        // Waits three frames before reloading scene 0.
        yield return null;
        yield return null;
        yield return null;
        SceneManager.LoadScene(0);
    }

    public void ShowCover()
    {
        cover.SetActive(true);
    }

    public void HideCover()
    {
        cover.SetActive(false);
    }

    public void SuccessRestore()
    {
        // Reloading scene 0 makes the game read the restored data from the start.
        SceneManager.LoadScene(0);
    }
}
