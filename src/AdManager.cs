using UnityEngine;
using UnityEngine.Advertisements;
using UniRx;

/// <summary>
/// Shows rewarded ads; a finished ad pushes its name on rewardedStream.
/// </summary>
public class AdManager : MonoBehaviour
{
	public enum AdName { EarnCoin, TwiceLoginBonus, TwiceGotCoin, ChangeStage }

	public Subject<AdName> rewardedStream = new Subject<AdName>();

	string placementId = "rewardedVideo";

	public void ShowAd(AdName adName)
	{
		Advertisement.Show(placementId, new ShowOptions {
			resultCallback = result => {
				if (result == ShowResult.Finished) {
					rewardedStream.OnNext(adName);
				} else if (adName == AdName.EarnCoin) {
					FindObjectOfType<CoinShopController>().FailedWatchAd();
				}
			}
		});
	}
}
