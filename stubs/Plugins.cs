// Stand-ins for the plug-ins that reach a service or a device, not rebuilt: UnityEngine.Advertisements
// (plays no ad and reports it finished, or what a test sets), UnityEngine.Analytics (logs each
// event), GoogleMobileAds.Api (the namespace only), TapticPlugin (the vibration motor: nothing to
// do) and SocialConnector (the phone's share sheet: logs what is shared).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>What the next ad reports; a test may make it skipped or failed.</summary>
        public static ShowResult result = ShowResult.Finished;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("ad: " + placementId + " " + result);
            showOptions.resultCallback?.Invoke(result);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum StoreType { Soft, Premium }
    public enum AcquisitionType { Soft, Premium }
    public enum ShareType { Image }
    public enum SocialNetwork { None }

    public static class AnalyticsEvent
    {
        static void Log(string name, params object[] values) => Debug.Log("analytics: " + name + " " + string.Join(" ", values));

        public static void StoreOpened(StoreType storeType, IDictionary<string, object> eventData = null) => Log("StoreOpened", storeType);
        public static void StoreItemClick(StoreType storeType, string itemId) => Log("StoreItemClick", storeType, itemId);
        public static void ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount, string itemId) =>
            Log("ItemAcquired", currencyType, itemId, amount);
        public static void SocialShare(ShareType shareType, SocialNetwork socialNetwork) => Log("SocialShare", shareType, socialNetwork);
        public static void Custom(string customEventName, IDictionary<string, object> eventData) =>
            Log(customEventName, eventData.Select(p => p.Key + "=" + p.Value).ToArray());
    }
}

namespace GoogleMobileAds.Api
{
    class Namespace { }
}

namespace TapticPlugin
{
    public enum ImpactFeedback { Light }

    public static class TapticManager
    {
        public static void Impact(ImpactFeedback feedback) { }
    }
}

namespace SocialConnector
{
    public static class SocialConnector
    {
        public static void Share(string text, string url, string textureUrl) =>
            Debug.Log("share: " + text + " | " + url + " | " + textureUrl);
    }
}
