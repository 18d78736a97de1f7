// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics, GA_Progression, GA_Resource, Game):
// records each event it is given in GameAnalytics.events and logs it; nothing is sent anywhere.
// Event ids are joined with ':' as GameAnalytics builds them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GA_Progression
    {
        public enum GAProgressionStatus
        {
            GAProgressionStatusStart = 1,
            GAProgressionStatusComplete = 2
        }
    }

    public static class GA_Resource
    {
        public enum GAResourceFlowType
        {
            GAResourceFlowTypeSource = 1,
            GAResourceFlowTypeSink = 2
        }
    }

    /// <summary>A game of a studio in the GameAnalytics account (listed by Studio.GetGameNames).</summary>
    public class Game
    {
        public string Name { get; private set; }

        public Game(string name) => Name = name;
    }

    public static class GameAnalytics
    {
        /// <summary>
        /// Events in order: category ("design", "progression", "resource", "business"), the ':'-joined event id,
        /// and the value or amount (null for a design event without value and for progression events).
        /// Resource ids are flow:currency:itemType:itemId, business ids currency:itemType:itemId:cartType.
        /// </summary>
        public static readonly List<(string category, string id, float? value)> events = new List<(string, string, float?)>();

        /// <summary>Custom dimensions 01..03 as last set (index 0 is dimension 01).</summary>
        public static readonly string[] customDimensions = new string[3];

        public static void NewDesignEvent(string eventName) => Record("design", eventName, null);

        public static void NewDesignEvent(string eventName, float eventValue) => Record("design", eventName, eventValue);

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03) =>
            Record("progression", Join(Name(progressionStatus, "GAProgressionStatus"), progression01, progression02, progression03), null);

        public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) =>
            Record("resource", Join(Name(flowType, "GAResourceFlowType"), currency, itemType, itemId), amount);

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType) =>
            Record("business", Join(currency, itemType, itemId, cartType), amount);

        public static void SetCustomDimension01(string customDimension) => SetDimension(0, customDimension);

        public static void SetCustomDimension02(string customDimension) => SetDimension(1, customDimension);

        public static void SetCustomDimension03(string customDimension) => SetDimension(2, customDimension);

        static void SetDimension(int index, string value)
        {
            customDimensions[index] = value;
            Debug.Log("GameAnalytics: custom dimension 0" + (index + 1) + " = " + value);
        }

        static void Record(string category, string id, float? value)
        {
            events.Add((category, id, value));
            Debug.Log("GameAnalytics: " + category + " " + id + (value.HasValue ? " " + value.Value : ""));
        }

        static string Name(object value, string prefix) => value.ToString().Substring(value.ToString().StartsWith(prefix) ? prefix.Length : 0);

        static string Join(params string[] parts) => string.Join(":", parts.Where(p => !string.IsNullOrEmpty(p)));
    }
}
