/*
 * Builds and runs the stage picker. Each call to ShowStageSelect rebuilds one page and one paging
 * marker per stage, scrolls to the saved stage and fades the canvas in. A player changes stage
 * either by paying coinToChange coins or by watching a rewarded ad. The ad path keeps the chosen
 * index in selectedStageIndex and finishes when rewardedStream reports ChangeStage. Both paths end
 * in ChangeStage, which saves the index and the time, tells GameManager and fades the panel out.
 * Start subscribes the coin bar to CoinOwned.
 */
using System.Collections.Generic;
using DG.Tweening;
using TapticPlugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

public class StageSelectController : MonoBehaviour
{
    public GameObject stageSelectItem;

    public RectTransform content;

    public Button backButton;

    public GameObject pagingMarker;

    /// <summary>
    /// The markers are created under this panel, not under content, so each rebuild has to destroy
    /// them separately.
    /// </summary>
    List<GameObject> markers = new List<GameObject>();

    private ResourceManager resourceManager;

    private PointManager pointManager;

    public Text ownedCoinBottomBar;

    public Button coinShopButton;

    public CoinShopController coinShopController;

    int coinToChange;

    int selectedStageIndex;

    Tween hideTween;

    private void Start()
    {
        resourceManager = Camera.main.GetComponent<ResourceManager>();
        pointManager = Camera.main.GetComponent<PointManager>();

        backButton.onClick.AddListener(() =>
        {
            HideStageSelect();
            TapticManager.Impact(ImpactFeedback.Light);
            Camera.main.GetComponent<AudioManager>().PlayButtonOff();
        });

        coinShopButton.onClick.AddListener(() =>
        {
            coinShopController.ShowCoinShop();
            TapticManager.Impact(ImpactFeedback.Light);
            Camera.main.GetComponent<AudioManager>().PlayButtonOn();
        });

        // Runs on every new coin value: updates the label and refits the coin button.
        pointManager.CoinOwned.Subscribe(n =>
        {
            ownedCoinBottomBar.text = n.ToString();
            coinShopButton.GetComponent<AdjustRectOfCoinButton>().AdjustCoinButtonRect();
        });

        var adManager = Camera.main.GetComponent<AdManager>();

        // Only rewards tagged ChangeStage trigger the switch.
        adManager.rewardedStream.Where(n => n == AdManager.AdName.ChangeStage).Subscribe(_ => {SuccessWatchAd();});
    }

    public void ShowStageSelect()
    {
        hideTween?.Kill();
        GetComponent<Canvas>().enabled = true;

        // Fetched again here so the fields are set even if this runs before Start.
        resourceManager = Camera.main.GetComponent<ResourceManager>();
        pointManager = Camera.main.GetComponent<PointManager>();

        GetComponent<CanvasGroup>().alpha = 0;

        // The cost of a stage change is fixed at 1000 coins.
        coinToChange = 1000;

        DOTween.To(() => GetComponent<CanvasGroup>().alpha, a => GetComponent<CanvasGroup>().alpha = a, 1, 0.5f).SetEase(Ease.OutCubic);

        // Destroy takes effect at the end of the frame, so childCount and the child indices stay
        // stable while this loop runs.
        for (int i = 0; i < content.transform.childCount; i++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }
        foreach (var oldMarker in markers)
        {
            Destroy(oldMarker);
        }
        markers.Clear();
        int stageCount = resourceManager.GetNameStage().Length;
        float singleItemWidth = 0;

        for (int i = 0; i < stageCount; i++)
        {
            var item = Instantiate(stageSelectItem, content.gameObject.transform);

            item.GetComponent<StageSelectItemController>().Resize(transform.parent.parent.GetComponent<RectTransform>());

            singleItemWidth = item.GetComponent<RectTransform>().sizeDelta.x;

            item.GetComponent<StageSelectItemController>().SetStageIndex(i);

            item.GetComponent<StageSelectItemController>().image.sprite = resourceManager.GetImageStage()[i];

            string informationName = LocalizationManager.instance.GetLocalizedValue(resourceManager.GetNameStage()[i]);
            item.GetComponent<StageSelectItemController>().title.text = informationName;

            string informationContent = LocalizationManager.instance.GetLocalizedValue(resourceManager.GetDescriptionStage()[i]);
            item.GetComponent<StageSelectItemController>().description.text = informationContent;

            // The current stage shows its current-stage mark instead of the pay and ad buttons.
            bool isChecking = SaveData.GetInt("stageIndex", 0) == i;

            item.GetComponent<StageSelectItemController>().payCoinButton.gameObject.SetActive(!isChecking);

            // Affordability is checked only when the page is built.
            item.GetComponent<StageSelectItemController>().payCoinButton.interactable = (coinToChange <= pointManager.CoinOwned.Value);

            if (coinToChange > pointManager.CoinOwned.Value)
            {
                item.GetComponent<StageSelectItemController>().cost.color = Color.white;
                item.GetComponent<StageSelectItemController>().coinIcon.color = Color.white;
            }

            // Each listener captures its own page, so a tap resolves that page's stage index.
            item.GetComponent<StageSelectItemController>().payCoinButton.onClick.AddListener(() =>
            {
                TapPayCoinButton(item);
                TapticManager.Impact(ImpactFeedback.Light);
                Camera.main.GetComponent<AudioManager>().PlayButtonOn();
            });

            item.GetComponent<StageSelectItemController>().cost.text = coinToChange.ToString();
            item.GetComponent<StageSelectItemController>().cost.gameObject.GetComponent<AdjustRectWithText>().CheckBound(false);

            item.GetComponent<StageSelectItemController>().watchAdButton.gameObject.SetActive(!isChecking);

            item.GetComponent<StageSelectItemController>().watchAdButton.onClick.AddListener(() =>
            {
                TapWatchAdButton(item);
                TapticManager.Impact(ImpactFeedback.Light);
                Camera.main.GetComponent<AudioManager>().PlayButtonOn();
            });

            item.GetComponent<StageSelectItemController>().currentStage.SetActive(isChecking);

            // for marker
            float markerX = i * 16 - 16 * (stageCount - 1) / 2;
            // The markerX above places markers 16 units apart around zero using integer math; for
            // example, with 4 stages 16*3/2 is 24, giving -24, -8, 8 and 24.
            GameObject marker = Instantiate(pagingMarker, transform);
            marker.GetComponent<RectTransform>().anchoredPosition = new Vector2(markerX, 60);
            markers.Add(marker);

        }

        ownedCoinBottomBar.text = Camera.main.GetComponent<PointManager>().CoinOwned.ToString();

        // Scrolls so the saved stage's page sits at the start. For example, stage 2 with a width
        // of 300 and spacing of 20 gives -640. This uses the width of the last page built.
        float contentX = -SaveData.GetInt("stageIndex", 0) * (singleItemWidth + content.gameObject.GetComponent<HorizontalLayoutGroup>().spacing);
        content.anchoredPosition = new Vector2(contentX, content.anchoredPosition.y);

        ChangeMarker(SaveData.GetInt("stageIndex", 0));

    }

    public void HideStageSelect()
    {
        // The canvas is disabled only after the fade ends; ShowStageSelect kills this tween if it
        // runs first.
        hideTween = DOTween.To(() => GetComponent<CanvasGroup>().alpha, size => GetComponent<CanvasGroup>().alpha = size, 0f, 0.5f).OnComplete(() =>
        {
            gameObject.GetComponent<Canvas>().enabled = false;
        });
    }

    private void TapPayCoinButton(GameObject item)
    {
        // The coins are deducted through the reactive value, so the coin bar updates before the
        // stage changes.
        pointManager.CoinOwned.Value -= coinToChange;
        ChangeStage(item.GetComponent<StageSelectItemController>().GetStageIndex());
    }

    private void TapWatchAdButton(GameObject item)
    {
        // Stored because the ad reward arrives later on rewardedStream without the index.
        selectedStageIndex = item.GetComponent<StageSelectItemController>().GetStageIndex();

        Camera.main.GetComponent<AdManager>().ShowAd(AdManager.AdName.ChangeStage);
    }

    private void SuccessWatchAd()
    {
        ChangeStage(selectedStageIndex);
    }

    public void ChangeMarker(int index)
    {
        // Dims every marker to 0.2 alpha, then fully lights the given index if it is in range; an
        // index out of range leaves them all dimmed.
        for (int i = 0; i < markers.Count; i++)
        {
            markers[i].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.2f);
        }

        if (index < markers.Count)
        {
            markers[index].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
    }

    private void ChangeStage(int stageIndex)
    {
        // The index and change time are saved before GameManager is told and the panel hides.
        SaveData.SetInt("stageIndex", stageIndex);
        // save the time of the exchange
        Camera.main.GetComponent<TimeManager>().SaveChangeStageTime();
        Camera.main.GetComponent<GameManager>().SetStage(stageIndex);
        HideStageSelect();
    }
}
