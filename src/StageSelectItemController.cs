/*
 * Holds one stage page's widgets and its stage index, and sizes the page to the canvas width.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSelectItemController : MonoBehaviour {

    public Image image;

    public Text title;

    public Text description;

    public Button payCoinButton;

    public Text cost;

    public Image coinIcon;

    public Button watchAdButton;

    public GameObject currentStage;

    int stageIndex;

    public void SetStageIndex(int index)
    {
        stageIndex = index;
    }

    public int GetStageIndex()
    {
        return stageIndex;
    }

    public void Resize(RectTransform canvasRect)
    {
        // The left inset of the ScreenController's rect is used as the cutout size. The width
        // becomes the canvas width minus 32 minus twice that inset; for example, a canvas of 800
        // with an inset of 20 gives 728.
        float cutoutHeight = GetComponentInParent<ScreenController>().gameObject.GetComponent<RectTransform>().offsetMin.x;
        var rect = GetComponent<RectTransform>();
        var size = new Vector2(canvasRect.sizeDelta.x - 32 - cutoutHeight * 2, rect.sizeDelta.y);
        rect.sizeDelta = size;
    }
}
