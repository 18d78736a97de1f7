/*
 * Receives native VK callback strings of the form name~payload, splits them at the first tilde and
 * publishes the pair on VkEvents; a string without a tilde is logged and dropped.
 */
using System;
using UniRx;
using UnityEngine;

public class Callbacks : MonoBehaviour
{
	public Subject<UniRx.Tuple<string, string>> VkEvents = new Subject<UniRx.Tuple<string, string>>();

	public void Event(string text)
	{
		var idx = text.IndexOf("~");
		if (idx < 0)
		{
			Debug.LogError("android vk callback error ~ not found: " + text);
			return;
		}
		Debug.Log("callback event: " + text);

		VkEvents.OnNext(UniRx.Tuple.Create(text.Substring(0, idx), text.Substring(idx + 1)));
	}
}
