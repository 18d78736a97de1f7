using UnityEngine;

/// <summary>
/// Hands each notification call to the running platform's manager: iOS on the iPhone player, the
/// editor one (which only warns) elsewhere. Each call is logged with what it asks for.
/// </summary>
public static class LocalNotificationManager
{
	private static INotificationManager iosManager;
	private static INotificationManager editorManager;

	private static INotificationManager Manager
	{
		get
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
				return iosManager ?? (iosManager = new IOSNotificationManager());
			return editorManager ?? (editorManager = new EditorNotificationManager());
		}
	}

	public static void SetNotification(string body, int delay, string title, int groupId)
	{
		Debug.Log("LocalNotification: set group " + groupId + " in " + delay + " s: " + title + " / " + body);
		Manager.SetNotification(body, delay, title, groupId);
	}

	public static void CancelAllNotification()
	{
		Debug.Log("LocalNotification: cancel all");
		Manager.CancelAllNotification();
	}
}
