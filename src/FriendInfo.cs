using System;

/// <summary>
/// A VK friend offered in the invite list.
/// </summary>
[Serializable]
public class FriendInfo
{
	public string id;
	public string name;
	public string photoId;
}
