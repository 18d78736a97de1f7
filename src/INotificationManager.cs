/// <summary>
/// Schedules local notifications on one platform.
/// </summary>
public interface INotificationManager
{
	void SetNotification(string body, int delay, string title, int groupId = -1);
	void CancelAllNotification();
}
