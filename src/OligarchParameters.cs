using System;
using UnityEngine;

/// <summary>
/// Per-scene settings of the character, set in the scene like inspector fields.
/// </summary>
[Serializable]
public class OligarchParameters
{
	public OligarchType OligarchType;
	public bool UseMoneyParent;
	public bool BucketIsActive;
	public string MoneySymbol;
	public Material UiGrayMaterial;

	/// <summary>
	/// A tablet-like screen: width at least 0.7 of the height (3:4 is 0.75, phones are near 0.56).
	/// </summary>
	public bool IsIpad()
	{
		return (float) Screen.width / Screen.height >= 0.7f;
	}
}
