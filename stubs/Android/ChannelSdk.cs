// Stand-in for the Java side of the channel SDK that src/RALRARIO talks to through the Android
// bridge: com.unity3d.player.UnityPlayer (currentActivity), com.ralrario.channelSDK.Android.
// ChannelControl (exit, tips, store) and com.ralrario.channelAds.ChannelAdsClient (ads). Ads are
// "shown" at once, a reward video is watched to its end, and the store answers unpaid. Method
// names are the Java names, since the bridge finds them by name. Tests read ChannelSdkRecord.
using System.Collections.Generic;
using UnityEngine;

namespace ChannelSdkStandIn
{
    /// <summary>What the Java side received, for tests to read.</summary>
    public static class ChannelSdkRecord
    {
        /// <summary>Every call into the Java side in order, e.g. "ChannelControl.startWKP", "ChannelAdsClient.ShowChannelAds 3".</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>Texts passed to ChannelControl.ShowTips.</summary>
        public static readonly List<string> Tips = new List<string>();

        public static int ExitCalls { get; internal set; }

        /// <summary>Per ad type code ("1" banner ... "6" native interstitial): ads created, shown, destroyed.</summary>
        public static readonly Dictionary<string, int> AdCreates = new Dictionary<string, int>();
        public static readonly Dictionary<string, int> AdShows = new Dictionary<string, int>();
        public static readonly Dictionary<string, int> AdDestroys = new Dictionary<string, int>();

        public static int Shows(string typeCode) => AdShows.TryGetValue(typeCode, out int n) ? n : 0;

        public static void Reset()
        {
            Calls.Clear();
            Tips.Clear();
            ExitCalls = 0;
            AdCreates.Clear();
            AdShows.Clear();
            AdDestroys.Clear();
        }

        internal static void Count(Dictionary<string, int> counts, string typeCode)
        {
            typeCode ??= "";
            counts[typeCode] = counts.TryGetValue(typeCode, out int n) ? n + 1 : 1;
        }
    }

    [JavaClass("com.unity3d.player.UnityPlayer")]
    internal static class JavaUnityPlayer
    {
        public static readonly object currentActivity = new Activity();

        private sealed class Activity
        {
            public override string ToString() => "UnityPlayerActivity (stand-in)";
        }
    }

    /// <summary>A product as the Java side builds it from four strings.</summary>
    internal sealed class JavaProductInfo
    {
        private readonly string id, name, description, price;

        public JavaProductInfo(string id, string name, string description, string price)
        {
            this.id = id;
            this.name = name;
            this.description = description;
            this.price = price;
        }

        public string getProductID() => id;
        public string getProductName() => name;
        public string getProductDes() => description;
        public string getProductPrice() => price;
    }

    [JavaClass("com.ralrario.channelSDK.Android.ChannelControl")]
    internal sealed class JavaChannelControl
    {
        private const string Unpaid = "store unavailable (stand-in)";
        private readonly AndroidJavaProxy listener;

        public JavaChannelControl(object activity, AndroidJavaProxy listener) => this.listener = listener;

        public void startWKP() => Record("startWKP");

        public void OnExit()
        {
            ChannelSdkRecord.ExitCalls++;
            Record("OnExit");
        }

        public void ShowTips(string text)
        {
            ChannelSdkRecord.Calls.Add("ChannelControl.ShowTips");
            ChannelSdkRecord.Tips.Add(text);
            Debug.Log("[tip] " + text);
        }

        public void InitStoreClient()
        {
            Record("InitStoreClient");
            listener?.Invoke("onInitializeFailed", new object[] { Unpaid });
        }

        public void InitiatePurchase(string productId) => FailPurchase(productId);

        public void InitiatePurchase(JavaProductInfo product) => FailPurchase(product?.getProductID());

        public JavaProductInfo ConstructProductInfo(string id, string name, string description, string price)
        {
            Record("ConstructProductInfo " + id);
            return new JavaProductInfo(id, name, description, price);
        }

        public void ConstructItem(object product) => Record("ConstructItem");

        // No store can be reached, so no product is known.
        public JavaProductInfo GetProductInfo(string productId)
        {
            Record("GetProductInfo " + productId);
            return null;
        }

        public JavaProductInfo[] GetProductInfos()
        {
            Record("GetProductInfos");
            return null;
        }

        public void jumpLeisureSubject() => Record("jumpLeisureSubject");

        public void OPenSplash() => Record("OPenSplash");

        private void FailPurchase(string productId)
        {
            Record("InitiatePurchase " + productId);
            listener?.Invoke("onPurchaseFailed", new object[] { Unpaid });
        }

        private static void Record(string call)
        {
            ChannelSdkRecord.Calls.Add("ChannelControl." + call);
            Debug.Log("ChannelControl (stand-in): " + call);
        }
    }

    /// <summary>
    /// One ad slot. ShowChannelAds shows at once: a reward video ("3") is watched to its end and
    /// calls back onVideoCloseAfterComplete only; the interstitials ("2", "4", "6") are closed at
    /// once and call back onAdClosed; a banner ("1") or icon ("5") stays up with no callback.
    /// </summary>
    [JavaClass("com.ralrario.channelAds.ChannelAdsClient")]
    internal sealed class JavaChannelAdsClient
    {
        private readonly AndroidJavaProxy listener;
        private string typeCode, adId;
        private bool created;

        public JavaChannelAdsClient(object activity, AndroidJavaProxy listener) => this.listener = listener;

        public void CreateChannelAds(string typeCode, string adId)
        {
            this.typeCode = typeCode;
            this.adId = adId;
            created = true;
            ChannelSdkRecord.Count(ChannelSdkRecord.AdCreates, typeCode);
            Record("CreateChannelAds", $"{Kind} {adId}");
        }

        public void ShowChannelAds()
        {
            if (!created)
            {
                Record("ShowChannelAds", "no ad loaded, nothing shown");
                return;
            }
            ChannelSdkRecord.Count(ChannelSdkRecord.AdShows, typeCode);
            Record("ShowChannelAds", $"{Kind} {adId} shown");
            switch (typeCode)
            {
                case "3":
                    listener?.Invoke("onVideoCloseAfterComplete", new object[] { adId });
                    break;
                case "2":
                case "4":
                case "6":
                    listener?.Invoke("onAdClosed", new object[] { adId });
                    break;
            }
        }

        public void DestroyChannelAds()
        {
            created = false;
            ChannelSdkRecord.Count(ChannelSdkRecord.AdDestroys, typeCode);
            Record("DestroyChannelAds", $"{Kind} {adId}");
        }

        private string Kind => typeCode switch
        {
            "1" => "banner",
            "2" => "interstitial",
            "3" => "reward video",
            "4" => "interstitial video",
            "5" => "icon",
            "6" => "native interstitial",
            _ => "ad type " + typeCode,
        };

        private void Record(string call, string detail)
        {
            ChannelSdkRecord.Calls.Add($"ChannelAdsClient.{call} {typeCode}");
            Debug.Log($"ChannelAdsClient (stand-in): {call}: {detail}");
        }
    }
}
