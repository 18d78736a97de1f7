using System.Text.Json;
using UnityEngine;

/// <summary>
/// Reads the balance data from Resources/gamedata.json; its field names are the GameData fields.
/// </summary>
public static class GameDataLoader
{
	private static readonly JsonSerializerOptions options = new JsonSerializerOptions
	{
		IncludeFields = true,
		ReadCommentHandling = JsonCommentHandling.Skip
	};

	/// <summary>
	/// A new object on each call; null with an error when the file is missing.
	/// </summary>
	public static GameData getGameData()
	{
		var asset = Resources.Load<TextAsset>("gamedata");
		if (asset == null)
		{
			Debug.LogError("Game data not found: Resources/gamedata");
			return null;
		}
		return JsonSerializer.Deserialize<GameData>(asset.text, options);
	}
}
