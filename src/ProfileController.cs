/*
 * Drives a profile screen that fades a canvas in and out, shows the chosen character's image, name
 * and level with a list of challenge tasks, and rebuilds its content layout to suit the screen's
 * orientation. Start wires the buttons to hiding the screen, the coin shop and character select,
 * and subscribes to coin and character changes. A character change redraws the player info and is
 * re-sent through playerChanged. ShowProfile redraws, fades in and turns camera mode off, while
 * HideProfile turns camera mode on and fades out. Data comes from SaveData and from managers on
 * the main camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ProfileController : MonoBehaviour
{

    public CoinShopController coinShopController;
    public CharacterSelectController characterSelectController;
    /// <summary>
    /// Re-emits each id from characterSelectController, so listeners learn of a switch without
    /// subscribing to the select screen.
    /// </summary>
    public Subject<string> playerChanged = new Subject<string>();

    public Text ownedCoinBottomBar;
    public Image profileImage;
    public Text nameLabel;
    public Button changePlayerButton;
    public Text challengeLabel;
    public Text challengeLevel;
    public Text playerLevel;
    public Text[] taskLabels;
    public Button backButton;
    public Button coinShopButton;
    public GameObject content;
    public GameObject verticalLine;
    public GameObject horizontalLine;
    public GameObject preClearedLine;
    /// <summary>
    /// Kept so ShowProfile can kill a fade-out that is still running, whose OnComplete would
    /// otherwise disable the canvas it has just shown.
    /// </summary>
    Tween hideTween;
    // Use this for initialization
    void Start()
    {
        var pm = Camera.main.GetComponent<PointManager>();
        backButton.onClick.AddListener(() =>
        {
            HideProfile();
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);
            Camera.main.GetComponent<AudioManager>().PlayButtonOff();
        });
        coinShopButton.onClick.AddListener(() =>
        {
            coinShopController.ShowCoinShop();
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);
            Camera.main.GetComponent<AudioManager>().PlayButtonOn();
        });
        // Each new coin count updates the bottom bar text, then resizes the coin button to fit it.
        pm.CoinOwned.Subscribe(n =>
        {
            ownedCoinBottomBar.text = n.ToString();
            coinShopButton.GetComponent<AdjustRectOfCoinButton>().AdjustCoinButtonRect();
        });
        changePlayerButton.onClick.AddListener(() =>
        {
            characterSelectController.ShowCharacterSelect();
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);
            Camera.main.GetComponent<AudioManager>().PlayButtonOn();
        });
        characterSelectController.playerChanged.Subscribe(id =>
        {
            DrawPlayerInfo(id);
            playerChanged.OnNext(id);
        });
    }

    public void ShowProfile()
    {
        hideTween?.Kill();
        Camera.main.GetComponent<CameraController>().isCameraMode = false;
        DrawProfile();

        
        // Alpha is zeroed before the canvas is enabled, so the panel starts invisible and takes
        // 0.5 seconds to reach full opacity with an OutCubic ease.
        GetComponent<CanvasGroup>().alpha = 0f;
        GetComponent<Canvas>().enabled = true;
        DOTween.To(() => GetComponent<CanvasGroup>().alpha, size => GetComponent<CanvasGroup>().alpha = size, 1f, 0.5f).SetEase(Ease.OutCubic);


        StartCoroutine(DelayLayourGroup());
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so the one-frame yield lets the old
    /// layout group go before the new one is added.
    /// </summary>
    IEnumerator DelayLayourGroup()
    {
        if (content.GetComponent<VerticalLayoutGroup>() != null)
        {
            Destroy(content.GetComponent<VerticalLayoutGroup>());
        }
        if (content.GetComponent<HorizontalLayoutGroup>() != null)
        {
            Destroy(content.GetComponent<HorizontalLayoutGroup>());
        }
        yield return null;

        // In landscape, children sit side by side with the vertical divider and 88 bottom padding,
        // and they fill the height. In portrait they stack with the horizontal divider and 44
        // padding, and they fill the width.
        if (Screen.width > Screen.height)
        {

            verticalLine.GetComponent<Canvas>().enabled = true;
            horizontalLine.GetComponent<Canvas>().enabled = false;
            content.AddComponent<HorizontalLayoutGroup>();
            content.GetComponent<HorizontalLayoutGroup>().padding.bottom = 88;
            content.GetComponent<HorizontalLayoutGroup>().childControlWidth = true;
            content.GetComponent<HorizontalLayoutGroup>().childControlHeight = true;
            content.GetComponent<HorizontalLayoutGroup>().childForceExpandWidth = false;
            content.GetComponent<HorizontalLayoutGroup>().childForceExpandHeight = true;

        }
        else
        {
            verticalLine.GetComponent<Canvas>().enabled = false;
            horizontalLine.GetComponent<Canvas>().enabled = true;
            content.AddComponent<VerticalLayoutGroup>();
            content.GetComponent<VerticalLayoutGroup>().padding.bottom = 44;
            content.GetComponent<VerticalLayoutGroup>().childControlWidth = true;
            content.GetComponent<VerticalLayoutGroup>().childControlHeight = true;
            content.GetComponent<VerticalLayoutGroup>().childForceExpandWidth = true;
            content.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;
        }
        ownedCoinBottomBar.text = Camera.main.GetComponent<PointManager>().CoinOwned.ToString();
    }

    public void HideProfile()
    {
        Camera.main.GetComponent<CameraController>().isCameraMode = true;

        
        // The canvas is disabled only when the fade completes, so a fade killed by ShowProfile
        // leaves it enabled.
        hideTween = DOTween.To(() => GetComponent<CanvasGroup>().alpha, size => GetComponent<CanvasGroup>().alpha = size, 0f, 0.5f).OnComplete(() => { gameObject.GetComponent<Canvas>().enabled = false; });

    }
    void DrawProfile()
    {
        // With no saved choice, the "boy" character is drawn.
        string playerId = SaveData.GetString("playerId", "boy");

        DrawPlayerInfo(playerId);
        DrawChallenges();
    }
    void DrawPlayerInfo(string id)
    {
        int index = -1;
        // The saved level is zero-based, so a stored 0 shows as "1".
        playerLevel.text = (SaveData.GetInt("playerLevel", 0) + 1).ToString();
        ResourceManager rManager = Camera.main.GetComponent<ResourceManager>();
        // The scan has no break, so if an id appears twice, the last match wins. An index of -1
        // makes the code fall back to the member dictionaries keyed by id.
        for (int i = 0; i < rManager.GetIdPlayers().Length; i++)
        {
            if (rManager.GetIdPlayers()[i] == id)
            {
                index = i;
            }
        }
        if (index != -1)
        {
            profileImage.sprite = rManager.GetImagePlayers()[index];
            var name = LocalizationManager.instance.GetLocalizedValue(rManager.GetNamePlayers()[index]);
            // Only the first letter is upper-cased, so a localized "knight" shows as "Knight".
            nameLabel.text = char.ToUpper(name[0]) + name.Substring(1);
        }
        else
        {
            profileImage.sprite = rManager.GetSpriteMemberDictionary()[id];
            var name = LocalizationManager.instance.GetLocalizedValue(rManager.GetNameMemberDictionary()[id]);
            nameLabel.text = char.ToUpper(name[0]) + name.Substring(1);
        }
    }

    /// <summary>
    /// Each label i is paired with task text i and cleared flag i from ChallengeManager.
    /// </summary>
    void DrawChallenges()
    {
        ChallengeManager cManager = Camera.main.GetComponent<ChallengeManager>();
        for (int i = 0; i < taskLabels.Length; i++)
        {


            // Destroy is deferred, so childCount stays the same during this loop and indexing by j
            // reaches every old strike-through line.
            for (int j = 0; j < taskLabels[i].transform.childCount; j++)
            {
                Destroy(taskLabels[i].transform.GetChild(j).gameObject);
            }
            taskLabels[i].text = cManager.GetTaskLabels()[i];
            taskLabels[i].GetComponent<AdjustRectWithText>().CheckBound(false);

            if (cManager.GetIsCleared()[i])
            {
                var preClearedLineTemp = Instantiate(preClearedLine, taskLabels[i].gameObject.transform);
                // The line is 16 wider than the label and shifted left by half its width. A
                // 200-wide label gets a 216 by 2 line at x = -108.
                float size = taskLabels[i].gameObject.GetComponent<RectTransform>().sizeDelta.x + 16;
                preClearedLineTemp.GetComponent<RectTransform>().anchoredPosition = new Vector2(-size/2, 0);
                preClearedLineTemp.GetComponent<RectTransform>().sizeDelta = new Vector2(size, 2);
                preClearedLineTemp.GetComponent<Image>().color = Color.white;
                // Cleared tasks stay struck through at half opacity and skip the reset below.
                taskLabels[i].gameObject.GetComponent<CanvasGroup>().alpha = .5f;
                continue;
            }
            if (taskLabels[i].gameObject.transform.childCount > 0)
            {
                Destroy(taskLabels[i].gameObject.transform.GetChild(0).gameObject);
            }
            taskLabels[i].gameObject.GetComponent<CanvasGroup>().alpha = 1f;
        }
        challengeLabel.GetComponent<RectTransform>().sizeDelta += Vector2.one;
        challengeLevel.GetComponent<RectTransform>().sizeDelta += Vector2.one;
    }

}
