/*
 * Builds a scrollable grid of selectable characters in two sections: people from the player id
 * list (free, sold through IAP, or already bought), and animals from the member id list, which
 * unlock by player level. Start caches ids, names and sprites from ResourceManager, and
 * DrawItemList reads those arrays, so Start must run before ShowCharacterSelect. Tapping a tile
 * either selects it at once or starts an IAP purchase, and SuccessPurchased or FailedPurchased
 * ends that purchase. Selecting moves the highlight border, publishes the id on playerChanged and
 * hides the popup after a short delay. The hide tween is kept so that reopening the popup can
 * cancel a pending hide.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;
using DG.Tweening;
using UniRx;
using TapticPlugin;

public class CharacterSelectController : MonoBehaviour
{
    // ======================================
    // PUBLIC
    // ======================================
    public GameObject preCharacterItem;
    public GameObject subTitle;
    public GameObject popup;
    public GameObject content;
    public GameObject cover;
    /// <summary>
    /// Receives the chosen id from SelectCharacter, both for a direct tap and after a successful
    /// purchase.
    /// </summary>
    public Subject<string> playerChanged = new Subject<string>();
    Sprite[] playerSprites;
    Sprite[] memberSprites;
    string[] playerNames;
    string[] memberNames;
    string[] playerId;
    /// <summary>
    /// Ids sold through IAP; a tile in this set that is not yet in the saved purchase list shows
    /// its price instead of a name.
    /// </summary>
    string[] playerIdPurchased;
    /// <summary>
    /// Ids that TapItem lets the player select without buying.
    /// </summary>
    string[] playerIdFree;
    string[] memberId;
    /// <summary>
    /// Holds only the scale-down tween from HideCharacterSelect, because its OnComplete is what
    /// disables the Canvas.
    /// </summary>
    Tween hideTween;
    // ======================================

    // ======================================
    // ATTACHABLE
    // ======================================
    public Button closeButton;
    // ======================================

    void Start()
    {
        ResourceManager resourceManager = Camera.main.GetComponent<ResourceManager>();

        playerId = resourceManager.GetIdPlayers();
        playerIdFree = resourceManager.GetIdPlayersFree();
        playerIdPurchased = resourceManager.GetIdPlayersPurchased();
        playerNames = resourceManager.GetNamePlayers();
        playerSprites = resourceManager.GetImagePlayers();

        memberId = resourceManager.GetIdMembers();
        // The member arrays are sized and filled in memberId order, so index i of memberId,
        // memberNames and memberSprites always refers to the same member.
        memberNames = new string[memberId.Length];
        memberSprites = new Sprite[memberId.Length];
        for (int i = 0; i < memberId.Length; ++i)
        {
            memberNames[i] = resourceManager.GetNameMemberDictionary()[memberId[i]];
            memberSprites[i] = resourceManager.GetSpriteMemberDictionary()[memberId[i]];
        };

        closeButton.onClick.AddListener(() => {
            HideCharacterSelect();
            TapticManager.Impact(ImpactFeedback.Light);
        });
    }

    public void ShowCharacterSelect()
    {
        // Without this kill, a hide still running would disable the Canvas through its OnComplete
        // right after the popup reopens.
        hideTween?.Kill();
        GetComponent<Canvas>().enabled = true;
        // The popup starts at 0.9 scale and zero alpha, so the tweens below grow it to full size
        // over 0.5 s and fade it in over 0.3 s.
        popup.GetComponent<RectTransform>().localScale = Vector3.one * 0.9f;

        GetComponent<CanvasGroup>().alpha = 0;
        DOTween.To(() => GetComponent<CanvasGroup>().alpha, size => GetComponent<CanvasGroup>().alpha = size, 1, 0.3f);
        DOTween.To(() => popup.GetComponent<RectTransform>().localScale, size => popup.GetComponent<RectTransform>().localScale = size, Vector3.one, 0.5f).SetEase(Ease.OutCubic);
        // The list is rebuilt on every show, so purchase labels, level locks and the selected
        // border follow the current save data.
        DrawItemList();
    }
    public void HideCharacterSelect()
    {
        DOTween.To(() => GetComponent<CanvasGroup>().alpha, size => GetComponent<CanvasGroup>().alpha = size, 0, 0.3f);
        // The Canvas is switched off only when this 0.5 s scale tween ends, after the 0.3 s fade
        // has already finished.
        hideTween = DOTween.To(() => popup.GetComponent<RectTransform>().localScale, size => popup.GetComponent<RectTransform>().localScale = size, Vector3.one * 0.9f, 0.5f).SetEase(Ease.OutCubic).OnComplete(() => {
            GetComponent<Canvas>().enabled = false;
        });
    }
    void DrawItemList()
    {
        // Unity defers Destroy until the end of the frame, so childCount and GetChild stay stable
        // during this loop.
        for (int i = 0; i < content.transform.childCount; ++i) {
            Destroy(content.transform.GetChild(i).gameObject);
        }
        int playerLevel =  SaveData.GetInt("playerLevel", 0);
        // With no saved selection, the tile whose id is "boy" gets the border.
        string selectedId = SaveData.GetString("playerId", "boy");

        // man
        float posYThisLine = 0;
        GameObject objForSubTitle1 = Instantiate(subTitle, content.transform);
        objForSubTitle1.GetComponent<RectTransform>().anchoredPosition = new Vector3(12, 0, 0);
        objForSubTitle1.GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("SUBTITLE_PEOPLE");
        var iap = Camera.main.GetComponent<GameManager>().iap;

        for (int i = 0; i < playerId.Length; ++i)
        {
            GameObject playerItem = Instantiate(preCharacterItem, content.transform);
            // Four-column grid with 4 px gaps; i / 4 is integer division and gives the row. For a
            // 60x70 tile at i = 5: column 1, row 1, x = 8 + 64 = 72, y = -26 - 74 = -100.
            float x = 8f + (i % 4) * (playerItem.GetComponent<RectTransform>().sizeDelta.x + 4);
            float y = -26f - Mathf.Floor(i / 4) * (playerItem.GetComponent<RectTransform>().sizeDelta.y + 4);        
            playerItem.GetComponent<RectTransform>().anchoredPosition = new Vector3(x, y, 0);

            playerItem.GetComponent<CharacterSelectorItem>().id = playerId[i];
            playerItem.GetComponent<CharacterSelectorItem>().thumbnail.sprite = playerSprites[i];
            string label = LocalizationManager.instance.GetLocalizedValue(playerNames[i]);

            // Label order: an id already in the saved purchase list shows its IAP name, an
            // unbought IAP id shows its cost, and any other id shows its localized name with the
            // first letter in upper case.
            if (SaveData.GetList("purchasedCharacter", new List<string>()).Contains(playerId[i])) {
                playerItem.GetComponent<CharacterSelectorItem>().label.text = iap.GetCharacterName(playerId[i]);
            } else if (playerIdPurchased.Contains(playerId[i])) {
                playerItem.GetComponent<CharacterSelectorItem>().label.text = iap.GetCharacterCost(playerId[i]);
            } else {
                playerItem.GetComponent<CharacterSelectorItem>().label.text = char.ToUpper(label[0]) + label.Substring(1);
            } 
            playerItem.GetComponent<CharacterSelectorItem>().selectedBorder.GetComponent<Canvas>().enabled = playerId[i] == selectedId;

            // playerItem is declared inside the loop, so each listener captures its own tile.
            playerItem.GetComponent<CharacterSelectorItem>().button.onClick.AddListener(() => {
                TapItem(playerItem, iap);
                TapticManager.Impact(ImpactFeedback.Light);
                Camera.main.GetComponent<AudioManager>().PlayButtonOn();
            });
            // Tracks the bottom edge of the last row placed; in the example above it is -100 - 74
            // = -174. It stays 0 if there are no players.
            posYThisLine = y - (playerItem.GetComponent<RectTransform>().sizeDelta.y + 4);
        }

        // animal
        posYThisLine -= 12;
        
        GameObject objForSubTitle2 = Instantiate(subTitle, content.transform);
        objForSubTitle2.GetComponent<RectTransform>().anchoredPosition = new Vector3(12, posYThisLine, 0);
        objForSubTitle2.GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("SUBTITLE_ANIMAL");

        float animalY = posYThisLine;

        for (int i = 0; i < memberId.Length; ++ i) { 
            GameObject playerItem = Instantiate(preCharacterItem, content.transform);
            float x = 8f + (i % 4) * (playerItem.GetComponent<RectTransform>().sizeDelta.x + 4);
            // Same grid formula as the people section, shifted down by the animal subtitle's
            // position.
            float y = animalY - 26f - Mathf.Floor(i / 4) * (playerItem.GetComponent<RectTransform>().sizeDelta.y + 4);        
            playerItem.GetComponent<RectTransform>().anchoredPosition = new Vector3(x, y, 0);

            playerItem.GetComponent<CharacterSelectorItem>().id = memberId[i];
            playerItem.GetComponent<CharacterSelectorItem>().thumbnail.sprite = memberSprites[i];
            string label = LocalizationManager.instance.GetLocalizedValue(memberNames[i]);
            playerItem.GetComponent<CharacterSelectorItem>().label.text = char.ToUpper(label[0]) + label.Substring(1);

            // A locked member is dimmed to 20 % alpha and its button disabled, so TapItem never
            // receives it. The label shows the threshold plus one; for i = 7 the threshold is 10,
            // the label reads "Lv.11", and the tile stays locked while the saved level is below
            // 10.
            if (playerLevel < GetAvailableLevel(i)) {
                playerItem.GetComponent<CharacterSelectorItem>().thumbnail.color = new Color(1, 1, 1, 0.2f);
                playerItem.GetComponent<CharacterSelectorItem>().label.text = $"Lv.{GetAvailableLevel(i)+1}";
                playerItem.GetComponent<CharacterSelectorItem>().button.interactable = false;
            }
            playerItem.GetComponent<CharacterSelectorItem>().selectedBorder.GetComponent<Canvas>().enabled = memberId[i] == selectedId;

            playerItem.GetComponent<CharacterSelectorItem>().button.onClick.AddListener(() => {
                TapItem(playerItem, iap);
                TapticManager.Impact(ImpactFeedback.Light);
                Camera.main.GetComponent<AudioManager>().PlayButtonOn();
            });
            posYThisLine = y - (playerItem.GetComponent<RectTransform>().sizeDelta.y + 4);
        }
 
        // update contents height
        float contentsWidth = content.GetComponent<RectTransform>().sizeDelta.x;
        // The content height is the negated bottom edge, so the scroll area covers every row while
        // the width is kept.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentsWidth, posYThisLine * -1);
    }

    void TapItem(GameObject go, InAppPurchase iap)
    {
        string id = go.GetComponent<CharacterSelectorItem>().id;
        // Free players, bought players and every member are selected at once. Any other id shows
        // the cover, which blocks input while the purchase runs.
        if (playerIdFree.Contains(id) || SaveData.GetList("purchasedCharacter", new List<string>()).Contains(id) || memberId.Contains(id)) {
            SelectCharacter(id);
        } else {
            cover.GetComponent<Canvas>().enabled = true;
            iap.PurchaseCharacter(id, this);
        }
    }

    public void SuccessPurchased(string id)
    {
        // The id is appended and the whole list saved back; an id already in the list is added
        // again.
        List<string> ids = SaveData.GetList("purchasedCharacter", new List<string>());
        ids.Add(id);
        SaveData.SetList("purchasedCharacter", ids);
        SelectCharacter(id);
        cover.GetComponent<Canvas>().enabled = false;
    }
    public void FailedPurchased()
    {
        Debug.Log("Fail Purchased Character");
        cover.GetComponent<Canvas>().enabled = false;
    }

    void SelectCharacter(string id) 
    {
        for (int i = 0; i < content.transform.childCount; ++i) {
            // Subtitle objects have no CharacterSelectorItem and are skipped by this check.
            if (content.transform.GetChild(i).GetComponent<CharacterSelectorItem>() != null) {
                bool flg = content.transform.GetChild(i).GetComponent<CharacterSelectorItem>().id == id;
                content.transform.GetChild(i).GetComponent<CharacterSelectorItem>().selectedBorder.GetComponent<Canvas>().enabled = flg;
            }
        } 
        playerChanged.OnNext(id);   
        // The 0.1 s wait lets the new border show before the hide animation starts.
        StartCoroutine(DelayClose());    
    }
    IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(0.1f);
        HideCharacterSelect();
    }

    /// <summary>
    /// Maps a member index to the level it needs, in blocks of six: 0–5 need 4, 6–11 need 10, 12–17
    /// need 17, 18–23 need 25 and 24–29 need 30. Index 30 and above gets 0, which any level of 0 or
    /// more meets.
    /// </summary>
    int GetAvailableLevel(int index)
    {
        int result =  0;
        if (index < 6) {
            result = 4;
        } else if (index < 12) {
            result = 10;
        } else if (index < 18) {
            result = 17;
        } else if (index < 24) {
            result = 25;
        } else if (index < 30) {
            result = 30;
        }
        return result;
    }
}
