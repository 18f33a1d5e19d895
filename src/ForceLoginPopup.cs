/*
 * Lets the player choose between cloud and device save data and shows the last save date passed to
 * ShowPopup. The popup is shown and hidden only by enabling its Canvas. Choosing device data
 * applies it and closes the popup. Choosing cloud data calls UseCloudData but leaves the popup
 * open. Closing without a choice turns the settings cloud toggle off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using TapticPlugin;

public class ForceLoginPopup : MonoBehaviour
{
    // ======================================
    // ATTACHABLE
    // ======================================    
    public Button buttonUseCloudData;
    public Button buttonUseDeviceData;
    public Button buttonClose;
    public SettingController settingController;
    public Text lastSaveDate;
    // ======================================

    void Start()
    {
        buttonUseCloudData.onClick.AddListener(() => {
            SaveToCloud.UseCloudData();
            TapticManager.Impact(ImpactFeedback.Light);
            Camera.main.GetComponent<AudioManager>().PlayButtonOn();
        });

        buttonUseDeviceData.onClick.AddListener(() => {
            SaveToCloud.UseDeviceData();
            TapticManager.Impact(ImpactFeedback.Light);
            Camera.main.GetComponent<AudioManager>().PlayButtonOn();
            HidePopup();
        });

        buttonClose.onClick.AddListener(() => {
            HidePopup();
            // Leaving without a choice switches cloud saving off in the settings screen.
            settingController.cloudToggle.isOn = false;
            TapticManager.Impact(ImpactFeedback.Light);
        });
    }

    public void ShowPopup(string lastDate)
    {
        this.GetComponent<Canvas>().enabled = true;
        lastSaveDate.text = lastDate;
    }

    void HidePopup() 
    {
        this.GetComponent<Canvas>().enabled = false;
    }
}
