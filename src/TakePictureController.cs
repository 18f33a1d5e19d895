/*
 * Captures a square photo from the screen. The shot button hides the finder and the button. After
 * the frame renders, a coroutine copies a square of pixels into photoTexture and writes it as
 * get.png in persistent data. It then restores the UI and signals tapShotButoton. GetTexture
 * returns the texture from the last capture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UniRx;

public class TakePictureController : MonoBehaviour
{
    public Button shotButton;

    public GameObject finderMark;

    public Canvas rootCanvas;

    int screenBottomOffset;

    public Subject<Unit> tapShotButoton = new Subject<Unit>();

    public Texture2D photoTexture;

    private void Start()
    {
        shotButton.onClick.AddListener(() =>
        {
            TapShotButton();
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);
        });

        RectTransform finderRect = finderMark.GetComponent<RectTransform>();

        // Converts the finder's bottom offset from canvas units to pixels using the scaler's
        // factor, then floors it.
        screenBottomOffset = Mathf.FloorToInt(finderRect.offsetMin.y * rootCanvas.GetComponent<CanvasScaler>().scaleFactor);
    }

    private void TapShotButton()
    {
        finderMark.SetActive(false);

        shotButton.gameObject.SetActive(false);

        Camera.main.GetComponent<AudioManager>().PlayShutter();

        StartCoroutine(LoadScreenshot());

        Debug.Log("TapShotButton");
    }

    private IEnumerator LoadScreenshot()
    {
        // ReadPixels has to wait until rendering is done, and by then the hidden finder and button
        // are already gone from the frame.
        yield return new WaitForEndOfFrame();
        // Frees the previous texture before a new one replaces it.
        Destroy(photoTexture);

        if (Screen.width < Screen.height)
        {
            //比率の取得
            photoTexture = new Texture2D(Screen.width, Screen.width);
            // Portrait: captures a square as wide as the screen, centred in the area above the
            // offset. For example, 1080x1920 with an offset of 200 gives y = (1920-200-1080)/2 +
            // 200 = 520.
            photoTexture.ReadPixels(new Rect(0,( (Screen.height - screenBottomOffset - Screen.width)/ 2) + screenBottomOffset, Screen.width, Screen.width), 0, 0);
            photoTexture.Apply();
            byte[] bytes = photoTexture.EncodeToPNG();
            File.WriteAllBytes(Application.persistentDataPath + "/get.png", bytes);
        }
        else
        {
            //スクリーン横比調整
            photoTexture = new Texture2D(Screen.height - screenBottomOffset, Screen.height - screenBottomOffset);
            // Landscape: the square's side is the height minus the offset, centred horizontally.
            // For example, 1920x1080 with an offset of 100 gives a side of 980 and x = 960 - 490 =
            // 470.
            photoTexture.ReadPixels(new Rect(Screen.width / 2 - (Screen.height - screenBottomOffset) / 2, screenBottomOffset, Screen.height - screenBottomOffset, Screen.height - screenBottomOffset), 0, 0);
            photoTexture.Apply();
            byte[] bytes = photoTexture.EncodeToPNG();
            File.WriteAllBytes(Application.persistentDataPath + "/get.png", bytes);
        }

        // Waits briefly before the UI returns and subscribers are notified that the photo is
        // ready.
        yield return new WaitForSeconds(0.1f);

        finderMark.SetActive(true);

        shotButton.gameObject.SetActive(true);

        tapShotButoton.OnNext(Unit.Default);
    }

    public Texture2D GetTexture()
    {
        return photoTexture;
    }

}
