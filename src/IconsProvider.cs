using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Icons by name from Resources/Textures/icons, loaded once per name. The sprite carries the name
/// it was asked for, because the tutorial matches shop cells by their icon's sprite name.
/// </summary>
public class IconsProvider
{
	private readonly Dictionary<string, Sprite> icons = new Dictionary<string, Sprite>();

	public Sprite Get(string name)
	{
		Sprite icon;
		if (!icons.TryGetValue(name, out icon))
		{
			icon = Resources.Load<Sprite>("Textures/icons/" + name);
			if (icon != null)
			{
				icon.name = name;
			}
			icons[name] = icon;
		}
		return icon;
	}
}
