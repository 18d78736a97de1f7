// Stand-in for the Localytics analytics SDK (LocalyticsUnity.Localytics): records each event, dimension and
// profile attribute it is given and logs it. Nothing is sent anywhere. Once the app has registered for
// analytics events, each tagged event is also reported back through OnLocalyticsDidTagEvent, as the SDK does;
// the session events are not raised (the stand-in keeps no session history to tell a first or resumed session).
using System.Collections.Generic;
using UnityEngine;

namespace LocalyticsUnity
{
    public static class Localytics
    {
        public delegate void LocalyticsSessionWillClose();
        public delegate void LocalyticsSessionWillOpen(bool isFirst, bool isUpgrade, bool isResume);
        public delegate void LocalyticsSessionDidOpen(bool isFirst, bool isUpgrade, bool isResume);
        public delegate void LocalyticsDidTagEvent(string eventName, Dictionary<string, string> attributes, long customerValueIncrease);

        public enum ProfileScope
        {
            Application
        }

#pragma warning disable CS0067 // the session events are never raised (see the top of the file)
        public static event LocalyticsSessionWillClose OnLocalyticsSessionWillClose;
        public static event LocalyticsSessionWillOpen OnLocalyticsSessionWillOpen;
        public static event LocalyticsSessionDidOpen OnLocalyticsSessionDidOpen;
#pragma warning restore CS0067
        public static event LocalyticsDidTagEvent OnLocalyticsDidTagEvent;

        /// <summary>Tagged events in order, with a copy of their attributes and the customer value increase.</summary>
        public static readonly List<(string name, Dictionary<string, string> attributes, long customerValueIncrease)> events =
            new List<(string, Dictionary<string, string>, long)>();

        /// <summary>Custom dimensions by index, as last set.</summary>
        public static readonly Dictionary<int, string> customDimensions = new Dictionary<int, string>();

        /// <summary>Profile attributes by name: a long, a string, or a set of strings (HashSet).</summary>
        public static readonly Dictionary<string, object> profileAttributes = new Dictionary<string, object>();

        static bool analyticsEvents;

        /// <summary>Null until the app sets a customer id (this game never does).</summary>
        public static string CustomerId { get; }

        public static bool PushDisabled { get; set; }
        public static bool TestModeEnabled { get; set; }
        public static bool LoggingEnabled { get; set; }
        public static double SessionTimeoutInterval { get; set; }

        public static void RegisterForMessagingEvents() => Debug.Log("Localytics: registered for messaging events");

        public static void RegisterForAnalyticsEvents()
        {
            analyticsEvents = true;
            Debug.Log("Localytics: registered for analytics events");
        }

        public static void OpenSession()
        {
            Debug.Log("Localytics: session opened");
        }

        public static void TagEvent(string eventName, Dictionary<string, string> attributes = null, long customerValueIncrease = 0)
        {
            var copy = new Dictionary<string, string>(attributes ?? new Dictionary<string, string>());
            events.Add((eventName, copy, customerValueIncrease));
            var text = "";
            foreach (var pair in copy)
                text += " " + pair.Key + "=" + pair.Value;
            Debug.Log("Localytics: event " + eventName + text + (customerValueIncrease != 0 ? " CLV=" + customerValueIncrease : ""));
            if (analyticsEvents)
                OnLocalyticsDidTagEvent?.Invoke(eventName, copy, customerValueIncrease);
        }

        public static void SetCustomDimension(int dimension, string value)
        {
            customDimensions[dimension] = value;
            Debug.Log("Localytics: custom dimension " + dimension + " = " + value);
        }

        public static void SetProfileAttribute(string attributeName, long attributeValue, ProfileScope scope = ProfileScope.Application) =>
            SetProfile(attributeName, attributeValue, scope);

        public static void SetProfileAttribute(string attributeName, string attributeValue, ProfileScope scope = ProfileScope.Application) =>
            SetProfile(attributeName, attributeValue, scope);

        public static void AddProfileAttributesToSet(string attributeName, string[] values, ProfileScope scope = ProfileScope.Application)
        {
            if (!(profileAttributes.TryGetValue(attributeName, out var current) && current is HashSet<string> set))
                profileAttributes[attributeName] = set = new HashSet<string>();
            set.UnionWith(values);
            Debug.Log("Localytics: profile " + scope + " " + attributeName + " += {" + string.Join(", ", values) + "}");
        }

        static void SetProfile(string name, object value, ProfileScope scope)
        {
            profileAttributes[name] = value;
            Debug.Log("Localytics: profile " + scope + " " + name + " = " + value);
        }
    }
}
