// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a sign-in service that
// lets the player in unless a test's own switch has the player cancel it. Authenticate answers so;
// ReportProgress and ReportScore succeed and are recorded and logged; the Show*UI screens are logged. Answers
// come back at once (synchronously). Each run of the engine (Engine.Reset) starts signed out.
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

        /// <summary>Test API: false while the player cancels the sign-in dialog.</summary>
        public static bool signInAccepted = true;

        internal static void Reset()
        {
            ((LocalUser)localUser).authenticated = false;
            platform = "Local";
        }

        public static void ShowAchievementsUI() => Debug.Log("Social(" + platform + "): ShowAchievementsUI");

        public static void ShowLeaderboardUI() => Debug.Log("Social(" + platform + "): ShowLeaderboardUI");

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = signInAccepted;
                Debug.Log("Social(" + platform + "): " + (authenticated ? "signed in" : "sign-in cancelled"));
                callback?.Invoke(authenticated);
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

        public Range(int fromValue, int valueCount)
        {
            from = fromValue;
        }
    }
}
