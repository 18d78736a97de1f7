/*
 * Connects VK social actions to in-game rewards. After injection it turns GlobalStat's reward
 * flags into reactive properties sampled every frame and polls the connector's login status every
 * 0.2 seconds. If the login reward was never paid, it pays it once the player is connected, out of
 * the tutorial and has played it. JoinGroup, ReportAchievement, InviteFriends and InviteFriend
 * forward to the injected IVkConnector and apply rewards, counters and messages in its callbacks.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;
 
public class BarygaVkController : MonoBehaviour
{
	private bool inviting;

	[NonSerialized]
	[Inject]
	public GlobalStat GlobalStat;

	[Inject]
	public TutorialPlayer TutorialPlayer;

	[NonSerialized]
	public ReadOnlyReactiveProperty<bool> JoinGroupRewardApplied;

	[NonSerialized]
	public ReadOnlyReactiveProperty<bool> vkWallPostRewardApplied;

	[NonSerialized]
	[Inject]
    public IVkConnector VkConnector;

	[Inject]
	public Message Message;

	[PostInject]
	private void PostInject()
	{
		// GlobalStat fields are plain values, so they are sampled every frame, and
		// DistinctUntilChanged emits only when a value changes.
		JoinGroupRewardApplied =
			Observable.EveryUpdate()
				.Select(_ => GlobalStat.vkJoinRewardApplied)
				.DistinctUntilChanged()
				.ToReadOnlyReactiveProperty();

		vkWallPostRewardApplied =
			Observable.EveryUpdate()
				.Select(_ => GlobalStat.vkWalPost)
				.DistinctUntilChanged()
				.ToReadOnlyReactiveProperty();
		
		Observable
			.Interval(TimeSpan.FromSeconds(.2f))
			.Subscribe(_ => VkConnector.CheckLoginStatus());
		if (!GlobalStat.vkLoginRewardApplied)
		{
			// First completes after the first match, so this subscription pays the login reward at
			// most once.
			Observable.CombineLatest(TutorialPlayer.Playing, VkConnector.Connected, (playing, connected) => !playing && connected)
				.First(b => b && GlobalStat.tutor_played != 0)
				.Subscribe(_ =>
				  {
					  var reward = GlobalStat.GetLoginReward();
					  GlobalStat.AddMoney(reward);
					  GlobalStat.money_inc_login_vk += reward;
					  GlobalStat.vkLoginRewardApplied = true;

				  });
		}
	}

	public void JoinGroup()
	{
		VkConnector.JoinGroup(ok =>
		{
			if (!ok)
			{
				Message.ShowErrorMessage();
				return;
			}
			if (!GlobalStat.vkJoinRewardApplied)
			{
				// The flag is set before the delayed payout, so a second successful join within
				// that second pays nothing.
				GlobalStat.vkJoinRewardApplied = true;
				var reward = GlobalStat.GetJoinReward();
				Observable.Timer(TimeSpan.FromSeconds(1))
					.Subscribe(l =>
					{
						GlobalStat.AddMoney(reward);
						GlobalStat.money_inc_join_group += reward;

						Message.Show(String.Format(LocalizationManager.GetString("vk_join_reward_template"), reward));
					});
			}
		});
	}

    public void ReportAchievement(AchievementDescription a)
	{
	    if (!VkConnector.Connected.Value)
	        VkConnector.Login();

		// First waits until Connected is true, and a ReactiveProperty that is already true emits
		// at once.
		Observable.First(VkConnector.Connected, b => b)
			.Subscribe(_ =>
			{
				VkConnector.PostAchievement(a);
			});
	}

	public void InviteFriends() {
		// The limit is checked only when the list is opened; each rewarded invite lowers it
		// separately.
		if (GlobalStat.friendInviteAvailable <= 0)
		{
			Message.Show(LocalizationManager.GetString("vk_invite_limit_reached"));
			return;
		}
		Observable
			.First(VkConnector.Connected, b => b)
			.Subscribe(_ =>
			{
				// The list of already-invited ids goes to the connector, with an empty list when
				// none exist yet.
				VkConnector.GetFriends(
					list =>
					{
						var windowManager = FindObjectOfType<WindowManager>();
						var window = windowManager.GetWindow<InviteFriendsWindow>();
						{
							window.gameObject.SetActive(true);
							window.inviteRequested = friend =>
							{
								InviteFriend(friend);
								windowManager.CloseTopmost();
							};
							window.Init(list);
							windowManager.ShowWindow(window);
						}
					}
					, GlobalStat.InvVkListOfId ?? new List<string>()
				);
			});
	}

	public void InviteFriend(FriendInfo friend)
	{
        Debug.Log("Poehal");
		VkConnector.InviteFriend(friend.id, ok =>
		{
            Debug.Log("zaehal");
		    if (!ok)
		    {
		        Message.ShowErrorMessage();
		        return;
		    }

		    if (GlobalStat.InvVkListOfId == null)
		    {
		        GlobalStat.InvVkListOfId = new List<string>();
		    }

		    // A repeat invite pays nothing; a new id is recorded even when no invites remain, but
		    // then no counter, reward or message changes.
		    if (!GlobalStat.InvVkListOfId.Contains(friend.id))
		    {
                Debug.Log(" Friend id" + friend.id);
		        GlobalStat.InvVkListOfId.Add(friend.id);
		        if (GlobalStat.friendInviteAvailable <= 0) return;
		        GlobalStat.friendInviteAvailable--;
		        GlobalStat.totalFriendsInvited++;
		        AnalyticsController.Instance.FriendInvetedChanged();

		        var reward = GlobalStat.GetFriendReward();
		        GlobalStat.AddMoney(reward);

		        Observable.Timer(TimeSpan.FromSeconds(1))
		                    .Subscribe(l =>
		                    {
		                        Message.Show(String.Format(LocalizationManager.GetString("vk_invite_reward_template"), reward));
		                    });

		        GlobalStat.money_inc_invite_friends += reward;
		    }

		});
	}
}
