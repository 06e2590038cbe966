// Stand-in for the Unity Ads service (UnityEngine.Advertisements: Advertisement, ShowOptions,
// ShowResult): no ad network. After Initialize every placement is ready, and Show "plays" the ad
// at once and reports it watched to the end (ShowResult.Finished) before returning.
// UnityAdsRecord keeps what was asked, for tests.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            UnityAdsRecord.Initialized = true;
            UnityAdsRecord.GameId = gameId;
            UnityAdsRecord.TestMode = testMode;
            Debug.Log($"Unity Ads (stand-in): initialized for game {gameId}, test mode {testMode}");
        }

        public static bool IsReady(string placementId) => UnityAdsRecord.Initialized;

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            if (result == ShowResult.Finished)
                UnityAdsRecord.Shows.Add(placementId);
            Debug.Log($"Unity Ads (stand-in): show {placementId}: {result}");
            isShowing = result == ShowResult.Finished;
            try
            {
                options?.resultCallback?.Invoke(result);
            }
            finally
            {
                isShowing = false;
            }
        }
    }

    /// <summary>Test-only record of the stand-in ad service.</summary>
    public static class UnityAdsRecord
    {
        public static bool Initialized { get; internal set; }
        public static string GameId { get; internal set; }
        public static bool TestMode { get; internal set; }

        /// <summary>Placements shown to the end, in order.</summary>
        public static readonly List<string> Shows = new List<string>();

        public static void Reset()
        {
            Initialized = false;
            GameId = null;
            TestMode = false;
            Shows.Clear();
        }
    }
}
