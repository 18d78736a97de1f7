using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Settings from Resources/params.xml: &lt;param key="..." value="..." android="..." ios="..."/&gt;.
/// Resolve reads value; ResolveForPlatform reads the attribute of the running platform and falls
/// back to value. An unknown key is returned as it is, with a warning.
/// </summary>
public static class Params
{
	private static Dictionary<string, XmlElement> entries;

	public static string Resolve(string key)
	{
		return Find(key, "value");
	}

	public static string ResolveForPlatform(string key)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				return Find(key, "android");
			case RuntimePlatform.IPhonePlayer:
				return Find(key, "ios");
			default:
				return Find(key, "value");
		}
	}

	private static string Find(string key, string attribute)
	{
		if (entries == null)
		{
			Load();
		}

		XmlElement param;
		if (key != null && entries.TryGetValue(key, out param))
		{
			if (param.HasAttribute(attribute))
			{
				return param.GetAttribute(attribute);
			}
			if (param.HasAttribute("value"))
			{
				return param.GetAttribute("value");
			}
		}

		Debug.LogWarning("No such param = " + key);
		return key;
	}

	private static void Load()
	{
		entries = new Dictionary<string, XmlElement>();

		var asset = Resources.Load<TextAsset>("params");
		if (asset == null)
		{
			Debug.LogWarning("Params file not found");
			return;
		}

		var doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(asset.text);
		foreach (XmlElement param in doc.DocumentElement.GetElementsByTagName("param"))
		{
			entries[param.GetAttribute("key")] = param;
		}
	}
}
