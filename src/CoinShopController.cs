/*
 * Shows a coin shop popup whose row 0 is a rewarded-ad offer and whose later rows are IAP coin
 * packs, listed only when IAP is available. TimeManager's cooldown gates the ad row, and AdTimer
 * counts it down once a second. An EarnCoin reward from AdManager's stream adds adCoin and
 * restarts the cooldown. Purchase results arrive through SuccessPurchased or FailedPurchased,
 * which clear the input-blocking cover and close the shop. Start sets gameManager, so it must run
 * before ShowCoinShop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;
using DG.Tweening;
using UniRx;
using TapticPlugin;

public class CoinShopController : MonoBehaviour
{
    // ======================================
    // PUBLIC
    // ======================================
    public GameObject popup;
    public GameObject contents;
    public GameObject coinShopItem;
    public GameObject disable;
    public GameObject cover;
    // ======================================
    // PRIVATE
    // ======================================
    int adCoin = 1000;
    /// <summary>
    /// Keeps the row-0 tile so SuccessWatchAd can restart its countdown.
    /// </summary>
    GameObject adItem;
    GameManager gameManager;
    string oneceAnHour;
    Tween hideTween;
    // ======================================

    // ======================================
    // ATTACHABLE
    // ======================================
    public Button closeButton;
    // ======================================

    void Start()
    {
        closeButton.onClick.AddListener(() => {
            HideCoinShop();
            TapticManager.Impact(ImpactFeedback.Light);
            Camera.main.GetComponent<AudioManager>().PlayButtonOff();
        });

        var adManager = Camera.main.GetComponent<AdManager>();
        // Only EarnCoin rewards from the shared stream grant coins here.
        adManager.rewardedStream.Where(n => n == AdManager.AdName.EarnCoin).Subscribe(_ => {
            SuccessWatchAd();
        });

        gameManager = Camera.main.GetComponent<GameManager>();
    }

    public void ShowCoinShop()
    {
        hideTween?.Kill();
        GetComponent<Canvas>().enabled = true;
        popup.GetComponent<RectTransform>().localScale = Vector3.one * 0.9f;

        GetComponent<CanvasGroup>().alpha = 0;
        DOTween.To(() => GetComponent<CanvasGroup>().alpha, size => GetComponent<CanvasGroup>().alpha = size, 1, 0.3f);
        DOTween.To(() => popup.GetComponent<RectTransform>().localScale, size => popup.GetComponent<RectTransform>().localScale = size, Vector3.one, 0.5f).SetEase(Ease.OutCubic);
        AnalyticsEvent.StoreOpened(StoreType.Soft, null);
        DrawItemList();
    }
    void DrawItemList()
    {
        for (int i = 0; i < contents.transform.childCount; ++i) {
            Destroy(contents.transform.GetChild(i).gameObject);
        }
        int itemCount = 1;
        // The disable overlay appears when IAP is unavailable, and then only the ad row is built.
        disable.SetActive(!gameManager.iap.IAPAvailable());
        if (gameManager.iap.IAPAvailable()) {
            // One row per pack plus the ad row; with 3 packs this gives 4 rows.
            itemCount  = gameManager.iap.LengthOfShop() + 1 ;
        } else {
            itemCount  = 1;
        }
        TimeSpan timeToGetCoinAd = Camera.main.GetComponent<TimeManager>().GetTimeToGetCoinAd();

        // Only a negative remaining time enables the button here. At exactly zero it starts
        // disabled, but AdTimer's loop condition fails at once and enables it.
        bool isPossibleAd = timeToGetCoinAd < TimeSpan.FromSeconds(0);

        oneceAnHour = LocalizationManager.instance.GetLocalizedValue("COINSHOP_ONCEANHOUR");

        // TimeSpan.Minutes is the 0–59 component, so 12 min 5 s shows "12:05" and whole hours are
        // not shown.
        string adButtonText = isPossibleAd ? oneceAnHour : $"{timeToGetCoinAd.Minutes:D2}:{timeToGetCoinAd.Seconds:D2}";

        for (int i = 0; i < itemCount; ++i) {
            GameObject item = Instantiate(coinShopItem, contents.transform);
            // Rows stack downward by the prefab height plus a 4 px gap.
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -(coinShopItem.GetComponent<RectTransform>().sizeDelta.y + 4f) * i);
            item.GetComponent<CoinShopItem>().index = i;
            if (i != 0) {
                // Rows after 0 read pack data at i - 1, because row 0 is the ad.
                item.GetComponent<CoinShopItem>().amount.text = gameManager.iap.GetCoinNum()[i-1];
            } else {
                item.GetComponent<CoinShopItem>().amount.text = adCoin.ToString();
            }

            // Both buttons get listeners on every row, but only the ad button is visible on row 0
            // and only the pay button on the other rows.
            item.GetComponent<CoinShopItem>().adButton.gameObject.SetActive(i == 0);
            item.GetComponent<CoinShopItem>().adButtonText.text = adButtonText;

            item.GetComponent<CoinShopItem>().adButton.interactable = isPossibleAd;

            item.GetComponent<CoinShopItem>().adButton.onClick.AddListener(() => {
                TapAdButton();
                TapticManager.Impact(ImpactFeedback.Light);
                Camera.main.GetComponent<AudioManager>().PlayButtonOn();
            });
            if (i == 0) {
                adItem = item;
                StartCoroutine(AdTimer(item));
            }

            item.GetComponent<CoinShopItem>().payButton.gameObject.SetActive(i != 0);
            item.GetComponent<CoinShopItem>().payButton.onClick.AddListener(() => {
                TapPayButton(item);
                TapticManager.Impact(ImpactFeedback.Light);
                Camera.main.GetComponent<AudioManager>().PlayButtonOn();
            });
            if (i != 0) {
                item.GetComponent<CoinShopItem>().cost.text = gameManager.iap.GetCost()[i-1];
            }
        }
    }

    IEnumerator AdTimer(GameObject item)
    {
        // Polls the cooldown once a second to update the text. Once the remaining time is no
        // longer positive, the button is enabled and the label returns to the once-an-hour text.
        while (TimeSpan.FromSeconds(0) < Camera.main.GetComponent<TimeManager>().GetTimeToGetCoinAd()) {
            var addDiff = Camera.main.GetComponent<TimeManager>().GetTimeToGetCoinAd();
            var adButtonText = $"{addDiff.Minutes:D2}:{addDiff.Seconds:D2}";
            item.GetComponent<CoinShopItem>().adButtonText.text = adButtonText;
            yield return new WaitForSeconds(1);
        }
        item.GetComponent<CoinShopItem>().adButton.interactable = true;
        item.GetComponent<CoinShopItem>().adButtonText.text = oneceAnHour;
    }

    void TapAdButton()
    {
        Camera.main.GetComponent<AdManager>().ShowAd(AdManager.AdName.EarnCoin);
    }
    void TapPayButton(GameObject item)
    {
        cover.GetComponent<Canvas>().enabled = true;
        int id = item.GetComponent<CoinShopItem>().index;
        // Converts the row index back to the pack index used by GetCoinNum and GetCost.
        gameManager.iap.PurchaseCoin(id -1, this);
    }

    public void HideCoinShop()
    {
        DOTween.To(() => GetComponent<CanvasGroup>().alpha, size => GetComponent<CanvasGroup>().alpha = size, 0, 0.3f);
        hideTween = DOTween.To(() => popup.GetComponent<RectTransform>().localScale, size => popup.GetComponent<RectTransform>().localScale = size, Vector3.one * 0.9f, 0.5f).SetEase(Ease.OutCubic).OnComplete(() => {
            GetComponent<Canvas>().enabled = false;
        });
    }

    void SuccessWatchAd()
    {
        Camera.main.GetComponent<PointManager>().CoinOwned.Value += adCoin;
        // Saving the reward time restarts the cooldown that AdTimer counts down.
        Camera.main.GetComponent<TimeManager>().SaveGetCoinAdTime();

        StartCoroutine(AdTimer(adItem));
        // StartCoroutine runs AdTimer up to its first wait, so the countdown text is set before
        // the button is disabled here.
        adItem.GetComponent<CoinShopItem>().adButton.interactable = false;
    }
    public void FailedWatchAd()
    {
        // A failed ad simply closes the shop.
        HideCoinShop();
    }

    public void SuccessPurchased(int coin) {
        cover.GetComponent<Canvas>().enabled = false;
        // The coin amount comes from the caller and is added to the reactive CoinOwned value.
        Camera.main.GetComponent<PointManager>().CoinOwned.Value += coin;
        HideCoinShop();
    }
    public void FailedPurchased() {
        cover.GetComponent<Canvas>().enabled = false;
        HideCoinShop();
    }
}
