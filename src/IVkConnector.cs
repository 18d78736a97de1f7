using System;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// The VK link the game talks to: AndroidVkConnector on the device, EditorVkConnector elsewhere.
/// </summary>
public interface IVkConnector
{
	ReactiveProperty<bool> Connected { get; }
	ReactiveProperty<VKProfileInfo> VkProfile { get; }

	void JoinGroup(Action<bool> joinResult);
	void GetUserProfile(Action<VKProfileInfo> doWithProfile);
	void Login();
	void WallPost(string text, string url);
	void PostAchievement(AchievementDescription achievementDescription);
	void CheckLoginStatus();
	void InviteFriend(string friendId, Action<bool> succesfull);
	void GetFriends(Action<List<FriendInfo>> withFriends, List<string> exceptIds);
	void Logout();
}
