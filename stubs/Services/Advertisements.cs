// Stand-in for the Unity Ads service (UnityEngine.Advertisements: Advertisement, ShowOptions,
// ShowResult): no ad network. After Initialize every placement is ready, and Show "plays" the ad
// at once and reports it watched to the end (ShowResult.Finished) on the next frame.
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
            Pending.Add((options?.resultCallback, result));
        }

        // As on a device, the ad plays on after Show returns: its result comes on the next frame.
        internal static readonly List<(Action<ShowResult> callback, ShowResult result)> Pending = new List<(Action<ShowResult>, ShowResult)>();

        /// <summary>Called by the engine each frame: ends the ads shown since the last frame.</summary>
        internal static void DeliverResults()
        {
            if (Pending.Count == 0)
                return;
            var due = Pending.ToArray();
            Pending.Clear();
            isShowing = false;
            foreach (var (callback, result) in due)
            {
                try { callback?.Invoke(result); }
                catch (Exception e) { EngineHost.LogException(e); }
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
            Advertisement.Pending.Clear();
        }
    }
}
