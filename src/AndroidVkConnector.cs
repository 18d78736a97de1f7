/*
 * Android version of the VK connector base: each override calls the static Java method of the same
 * name through JavaClassWrapper.instance, passing any arguments as an object array, and IsLoggedIn
 * reads back a bool. The constructor attaches the current thread to the JVM before any such call.
 */
using UnityEngine;

public class AndroidVkConnector : VkConnectorBase
{
    public AndroidVkConnector()
    {
        AndroidJNI.AttachCurrentThread();
    }

    protected override void CallUserProfile()
    {
        JavaClassWrapper.instance.CallStatic("GetUserProfile");
    }

	protected override void CallPostAchievement(string text, string url)
	{
		JavaClassWrapper.instance.CallStatic("PostAchievement", new object[] { text, url});
	}


	protected override bool IsLoggedIn()
	{
		return JavaClassWrapper.instance.CallStatic<bool>("IsLoggedIn");
	}

	protected override void CallLogin()
	{
		JavaClassWrapper.instance.CallStatic("Login");
	}

	protected override void CallJoinGroup(string groupId)
	{
		JavaClassWrapper.instance.CallStatic("JoinGroup", new object[] { groupId });
	}


	protected override void CallGetFriendList()
	{
		JavaClassWrapper.instance.CallStatic("GetFriendList");
	}

	protected override void CallInviteFriend(string friendId)
	{
		JavaClassWrapper.instance.CallStatic("InviteFriend", new object[] {friendId});
	}

    protected override void CallLogout()
    {
        JavaClassWrapper.instance.CallStatic("Logout");
    }
}
