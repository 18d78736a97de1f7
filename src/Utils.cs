using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game: wall-clock seconds, the short money form, line wrapping and
/// colours written as hex.
/// </summary>
public static class Utils
{
	/// <summary>
	/// The screen the layouts were made for; CameraAdjuster scales the cameras from it.
	/// </summary>
	public static readonly Vector2 defaultScreenSize = new Vector2(640, 1136);

	private static readonly string[] tierLetters = { "K", "M", "B" };

	/// <summary>
	/// Unix time in whole seconds.
	/// </summary>
	public static long GetCurrentTime()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	/// <summary>
	/// Short form: the number is divided by the largest power 1000^t it reaches and cut (not
	/// rounded) to three significant digits, then the tier's letters follow. Tiers 1, 2 and 3 are
	/// K, M and B; above that the letters repeat with one more B per three tiers: KB (10^12), MB,
	/// BB (10^18), KBB (10^21) and so on. Examples: 950 gives "950", 1234 gives "1.23K", 2e6 gives
	/// "2M", 0.5 gives "0.5". The holder art names are these strings in lower case.
	/// </summary>
	public static string GetNumberRepresentation(this double number)
	{
		if (double.IsNaN(number) || double.IsInfinity(number))
		{
			return number.ToString(CultureInfo.InvariantCulture);
		}
		if (number < 0)
		{
			return "-" + GetNumberRepresentation(-number);
		}

		int tier = 0;
		while (number >= TierSize(tier + 1))
		{
			tier++;
		}

		return CutToThreeDigits(number / TierSize(tier)) + TierSuffix(tier);
	}

	/// <summary>
	/// 1000^tier as a single-precision Mathf.Pow, as the holder names were made: 10^21 as a float is
	/// a little above 10^21, so 1e21 stays "1000BB" and 2e21 reads "1.99KBB". Past the float range
	/// the double power is used.
	/// </summary>
	private static double TierSize(int tier)
	{
		float size = Mathf.Pow(10, 3 * tier);
		return float.IsInfinity(size) ? Math.Pow(10, 3 * tier) : size;
	}

	private static string TierSuffix(int tier)
	{
		if (tier == 0)
		{
			return string.Empty;
		}
		int bs = (tier - 1) / 3;
		return tierLetters[tier - 1 - 3 * bs] + new string('B', bs);
	}

	/// <summary>
	/// Keeps the whole part and as many decimals as make three digits, cutting the rest: 12.345
	/// gives "12.3", 1.9999 gives "1.99", 1000.00001 gives "1000". The decimal conversion drops
	/// binary noise first, so 2.3 stays 2.3.
	/// </summary>
	private static string CutToThreeDigits(double value)
	{
		decimal exact = (decimal) value;
		decimal scale = exact >= 100 ? 1m : exact >= 10 ? 10m : 100m;
		decimal cut = Math.Truncate(exact * scale) / scale;
		return cut.ToString("0.##", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Wraps the text at spaces into lines of at most lineLength characters. A word longer than a
	/// line gets a line of its own; line breaks already in the text are kept.
	/// </summary>
	public static string FormatString(this string text, int lineLength)
	{
		if (text == null)
		{
			return null;
		}

		var lines = new List<string>();
		foreach (var paragraph in text.Split('\n'))
		{
			string line = null;
			foreach (var word in paragraph.Split(' '))
			{
				if (line == null)
				{
					line = word;
				}
				else if (line.Length + 1 + word.Length > lineLength)
				{
					lines.Add(line);
					line = word;
				}
				else
				{
					line += " " + word;
				}
			}
			lines.Add(line);
		}

		return string.Join("\n", lines);
	}

	/// <summary>
	/// "rrggbb" to an opaque colour, e.g. "a1e66f".
	/// </summary>
	public static Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		return new Color(r / 255f, g / 255f, b / 255f, 1f);
	}
}
