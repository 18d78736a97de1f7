/*
 * Loads a table of id-to-text strings from an XML TextAsset under Resources. The file is picked by
 * system language: Belarusian, Russian and Ukrainian get the ru file, and every other language
 * gets en. The root element must be named localization, and each of its children must be an
 * element with an id attribute, whose inner text becomes the value. GetString loads the table on
 * first use, and GetEngLocString keeps a second, English-only table beside it.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public static class LocalizationManager
{
    /// <summary>
    /// Table that GetString reads; it stays null until Initialize or InitializeOnlyEng runs.
    /// </summary>
    private static Dictionary<string, string> strings;
    /// <summary>
    /// English table for GetEngLocString, filled on that method's first call.
    /// </summary>
    private static Dictionary<string, string> engStrings;
    /// <summary>
    /// Holds "russian" or "english", set by either initializer from the system language.
    /// </summary>
    private static string language;
    public static void Initialize()
    {
        strings = new Dictionary<string, string>();

        TextAsset languageXMLAsset;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Belarusian:
            case SystemLanguage.Russian:
            case SystemLanguage.Ukrainian:

                languageXMLAsset = Resources.Load<TextAsset>("localization/ru");
                language = "russian";
                break;
            default:
                languageXMLAsset = Resources.Load<TextAsset>("localization/en");
                language = "english";
                break;
        }

        var doc = new XmlDocument();
        // With no resolver, XmlDocument fetches no external DTDs or entities while parsing.
        doc.XmlResolver = null;
        doc.LoadXml(languageXMLAsset.text);
        // If the root has another name, sn[0] is null and the loop below throws.
        var sn = doc.SelectNodes("localization");

        foreach (XmlNode item in sn[0].ChildNodes)
        {
            var id = item.Attributes.GetNamedItem("id").Value;
            // Removing before Add lets a repeated id keep its last value instead of making Add
            // throw.
            if (strings.ContainsKey(id))
            {
                strings.Remove(id);
            }
            strings.Add(id, item.InnerText.ToString());
        }
    }

    /// <summary>
    /// Only "ru" maps to the Russian path; any other id, null included, falls to English.
    /// </summary>
    public static string PathForLocalization(string langId)
    {
        switch (langId)
        {
            case "ru":
                return "localization/ru";
            default:
                return "localization/en";
        }
    }

    public static string GetLanguage()
    {
        return language;
    }
    //for vk
    public static bool UseVk() 
    {
        // Same three languages that make Initialize load the Russian table, so this result agrees
        // with that choice.
        switch (Application.systemLanguage) {
        case SystemLanguage.Belarusian:
        case SystemLanguage.Russian:
        case SystemLanguage.Ukrainian:
            return true;
        default:
            return false;
        }
    }
    public static string GetString(string id)
    {
        if (strings == null)
        {
            Initialize();
        }
        // A null id skips the lookup and falls through to the warning and the empty string.
        if (id != null)
        if (strings.ContainsKey(id))
        {
            return strings[id];
        }
        Debug.LogWarning("No such localization string = " + id);
        return String.Empty;
    }

    public static string GetEngLocString(string id)
    {
        if (strings == null)
        {
            InitializeOnlyEng();
        }
        // The English strings are read aside once; GetString keeps serving the device's language.
        if (engStrings == null)
        {
            // The current table is set aside while InitializeOnlyEng overwrites strings with
            // English, kept as engStrings, and then put back.
            var deviceStrings = strings;
            InitializeOnlyEng();
            engStrings = strings;
            strings = deviceStrings;
        }
        // A missing id gives an empty string with no warning, unlike GetString; a null id throws
        // from ContainsKey.
        return engStrings.ContainsKey(id) ? engStrings[id] : String.Empty;
    }

    public static void InitializeOnlyEng()
    {
        // Replaces the active table, so GetString reads whatever this method loads.
        strings = new Dictionary<string, string>();

        TextAsset languageXMLAsset;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Belarusian:
            case SystemLanguage.Russian:
            case SystemLanguage.Ukrainian:

                languageXMLAsset = Resources.Load<TextAsset>("localization/ru");
                language = "russian";
                break;
            default:
                languageXMLAsset = Resources.Load<TextAsset>("localization/en");
                language = "english";
                break;
        }
        
        // Whatever the switch picked, the en asset is parsed here; the switch only sets the
        // language field.
        languageXMLAsset =  Resources.Load<TextAsset>("localization/en");
        
        var doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(languageXMLAsset.text);
        var sn = doc.SelectNodes("localization");

        foreach (XmlNode item in sn[0].ChildNodes)
        {
            var id = item.Attributes.GetNamedItem("id").Value;
            if (strings.ContainsKey(id))
            {
                strings.Remove(id);
            }
            strings.Add(id, item.InnerText.ToString());
        }
    }
}
