// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a sign-in service that
// always lets the player in. Authenticate succeeds; ReportProgress and ReportScore succeed and are recorded
// and logged; the Show*UI screens are logged. Answers come back at once (synchronously).
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>The active social platform: Unity's local one until Google Play Games is activated.</summary>
        public static string platform { get; internal set; } = "Local";

        public static ILocalUser localUser { get; } = new LocalUser();

        /// <summary>Achievement progress reported, in order.</summary>
        public static readonly List<(string achievementID, double progress)> progressReports = new List<(string, double)>();

        /// <summary>Scores reported, in order.</summary>
        public static readonly List<(long score, string board)> scoreReports = new List<(long, string)>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            progressReports.Add((achievementID, progress));
            Debug.Log("Social(" + platform + "): ReportProgress " + achievementID + " " + progress);
            callback?.Invoke(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            scoreReports.Add((score, board));
            Debug.Log("Social(" + platform + "): ReportScore " + score + " to " + board);
            callback?.Invoke(true);
        }

        public static void ShowAchievementsUI() => Debug.Log("Social(" + platform + "): ShowAchievementsUI");

        public static void ShowLeaderboardUI() => Debug.Log("Social(" + platform + "): ShowLeaderboardUI");

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("Social(" + platform + "): signed in");
                callback?.Invoke(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>A range of indexes: the first and how many.</summary>
    public struct Range
    {
        public int from;
        public int count;

        public Range(int fromValue, int valueCount)
        {
            from = fromValue;
            count = valueCount;
        }
    }
}
