using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the friends that can be invited, one entry each; clicking an entry's button asks to invite
/// that friend.
/// </summary>
public class InviteFriendsWindow : WindowBase
{
	/// <summary>
	/// Entry template: a Button on the entry object and a Text child named "name".
	/// </summary>
	public GameObject entrySample;
	public RectTransform content;

	[NonSerialized]
	public Action<FriendInfo> inviteRequested;

	private List<GameObject> entries = new List<GameObject>();

	public void Init(List<FriendInfo> friends)
	{
		foreach (var entry in entries)
			Destroy(entry);
		entries.Clear();

		foreach (var friend in friends)
		{
			GameObject entry = Instantiate(entrySample);
			entry.transform.SetParent(content, false);
			entry.SetActive(true);
			entry.transform.Find("name").GetComponent<Text>().text = friend.name;
			entry.GetComponent<Button>().onClick.AddListener(() => inviteRequested(friend));
			entries.Add(entry);
		}
	}
}
