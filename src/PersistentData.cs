using System;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Saves [Serializable] objects field by field (NonSerialized skipped, OptionalField may be
/// missing) as XML under Application.persistentDataPath: key "data" is data.xml. The legacy load
/// reads key.dat instead, which the callers delete once it has been read.
/// </summary>
public static class PersistentData
{
	public static void Save<T>(T obj, string key)
	{
		string path = PathFor(key, false);
		try
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			using (var stream = File.Create(path))
			{
				new DataContractSerializer(typeof(T)).WriteObject(stream, obj);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Could not save " + key + ": " + e.Message);
		}
	}

	/// <summary>
	/// Returns default (null) when the file is missing or cannot be read.
	/// </summary>
	public static T Load<T>(string key, bool legacy)
	{
		string path = PathFor(key, legacy);
		if (!File.Exists(path))
		{
			Debug.Log("No saved " + key + " at " + path);
			return default(T);
		}

		try
		{
			using (var stream = File.OpenRead(path))
			{
				return (T) new DataContractSerializer(typeof(T)).ReadObject(stream);
			}
		}
		catch (Exception e)
		{
			Debug.Log("Could not read " + path + ": " + e.Message);
			return default(T);
		}
	}

	private static string PathFor(string key, bool legacy)
	{
		return Path.Combine(Application.persistentDataPath, key + (legacy ? ".dat" : ".xml"));
	}
}
