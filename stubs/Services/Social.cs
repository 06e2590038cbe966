// Stand-in for Unity's Social API (sign-in, achievements, leaderboards): there is no game service.
// Social.localUser.Authenticate signs the local player in at once and answers true. Every report
// succeeds and is kept for tests to read back: Social.ReportedProgress (achievement id -> highest
// percent reported) and Social.ReportedScores (leaderboard id -> every score, in order); the
// screens shown are counted (AchievementsUIShown, LeaderboardUIShown). Social.Reset clears them.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("Social (stand-in): local player signed in");
                callback?.Invoke(true);
            }
        }

        private static readonly LocalUser user = new LocalUser();

        /// <summary>Achievement id to the highest progress reported, in percent (100 = unlocked).</summary>
        public static readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();

        /// <summary>Leaderboard id to every score reported to it, in order.</summary>
        public static readonly Dictionary<string, List<long>> ReportedScores = new Dictionary<string, List<long>>();

        public static int AchievementsUIShown { get; private set; }

        public static int LeaderboardUIShown { get; private set; }

        public static ILocalUser localUser => user;

        /// <summary>Progress never goes back, as on the service: a lower report keeps the higher value.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            ReportedProgress[achievementID] = ReportedProgress.TryGetValue(achievementID, out double old)
                ? Math.Max(old, progress)
                : progress;
            Debug.Log($"Social (stand-in): achievement {achievementID} at {progress}%");
            callback?.Invoke(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!ReportedScores.TryGetValue(board, out List<long> scores))
                ReportedScores[board] = scores = new List<long>();
            scores.Add(score);
            Debug.Log($"Social (stand-in): score {score} on leaderboard {board}");
            callback?.Invoke(true);
        }

        public static void ShowAchievementsUI()
        {
            AchievementsUIShown++;
            Debug.Log("Social (stand-in): achievements screen shown");
        }

        public static void ShowLeaderboardUI()
        {
            LeaderboardUIShown++;
            Debug.Log("Social (stand-in): leaderboards screen shown");
        }

        /// <summary>Signs the player out and forgets every report, for a test's fresh start.</summary>
        public static void Reset()
        {
            user.authenticated = false;
            ReportedProgress.Clear();
            ReportedScores.Clear();
            AchievementsUIShown = 0;
            LeaderboardUIShown = 0;
        }
    }
}
