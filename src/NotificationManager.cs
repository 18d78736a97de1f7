/*
 * Two INotificationManager implementations: the editor one only logs warnings, and the iOS one
 * passes body and delay to native functions. Neither uses title or groupId. The iOS calls are
 * skipped when running in the macOS editor.
 */
using System.Runtime.InteropServices;
using UnityEngine;

internal class EditorNotificationManager : INotificationManager
{
	public void SetNotification(string body, int delay,string title,int groupId=-1)
    {
        Debug.LogWarning("Cannot register localnotification in editor!");
    }

    public void CancelAllNotification()
    {
        Debug.LogWarning("Cannot cancel localnotification in editor!");
    }
}

internal class IOSNotificationManager : INotificationManager
{
    /// <summary>
    /// "__Internal" binds to native code linked statically into the player, as on iOS builds.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void setNotification(string body, int delay);

    [DllImport("__Internal")]
    private static extern void cancelAllNotification();

	public void SetNotification(string body, int delay, string title, int groupId = -1)
    {
        if ( CanCallMethod()) {
            setNotification(body, delay);
        }
    }

    public void CancelAllNotification()
    {
        if ( CanCallMethod()) {
            cancelAllNotification();
        }
    }

    private bool CanCallMethod()
    {
        // Only the macOS editor is excluded; other platforms reach the native call.
        return  !( Application.platform == RuntimePlatform.OSXEditor );
    }
}
