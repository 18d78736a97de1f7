/*
 * Handles a VK social connection on top of platform calls left to subclasses. Each request method
 * fires an abstract Call method, then takes the first reply from Callbacks.VkEvents that carries
 * the matching tag and treats a reply containing "error" or "timeout" as failure. Connected is
 * refreshed every 0.3 s from IsLoggedIn, and the profile, login and logout results are written
 * into GlobalStat. Successful replies are parsed with MiniJSON into dictionaries and lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements.MiniJSON;
using Zenject;
using UniRx;
using System.Linq;



public abstract class VkConnectorBase : IVkConnector
{
	[Inject] 
	private IVkConnector vkConnector;

	[Inject] 
	public GlobalStat GlobalStat;

	[Inject]
	public AnalyticsController AnalyticsController;

	[Inject]
	public Callbacks Callbacks;

	public ReactiveProperty<bool> Connected { get; private set; }
	public ReactiveProperty<VKProfileInfo> VkProfile { get; private set; }

	protected VkConnectorBase()
	{
		Connected = new BoolReactiveProperty();
		VkProfile = new ReactiveProperty<VKProfileInfo>();
		// Polling keeps Connected matching IsLoggedIn even when the login state changes outside
		// Login and Logout.
		Observable.Interval(TimeSpan.FromSeconds(0.3f))
			.Subscribe(_ => CheckLoginStatus());
	}

	public void GetUserProfile(Action<VKProfileInfo> doWithProfile)
	{
		Debug.Log("Call in ProfileInfo");
		// A profile already fetched while connected is handed over at once, without a request.
		// When not connected, nothing is requested and doWithProfile is not called.
		if (Connected.Value && VkProfile.Value != null)
		{
			Debug.Log("GetUsrProfile "); 
			doWithProfile(VkProfile.Value);
			Debug.Log("vcConnected " + VkProfile.Value);
			GlobalStat.vkProfile = VkProfile.Value;
		}
		else
		{
			Debug.Log("Connected " + Connected.Value);
			if (Connected.Value)
			{
				CallUserProfile();
				Debug.Log("GetUsrProf 2");		
				// First takes only the first "user_profile" reply, so each call handles exactly
				// one reply.
				Callbacks.VkEvents 
					.First(tuple => tuple.Item1 == "user_profile")
					.Subscribe(t =>
					{
						string reply = t.Item2;
						if (reply.Contains("timeout") || reply.Contains("error"))
						{
							Debug.LogError(reply);
							return;
						}
						Debug.Log("MetodThashel lol");
						VKProfileInfo profile = ParseProfile(t.Item2);
						VkProfile.Value = profile;
						doWithProfile(profile);		
						GlobalStat.vkProfile = profile;

						//Analytics
						if (GlobalStat.EventSocial == null || GlobalStat.LocalizationStr == null || GlobalStat.LocalizationStr == "en")
						{
							GlobalStat.EventSocial = GlobalStat.vkProfile.vkId;
							GlobalStat.LocalizationStr = "ru";
						}

						AnalyticsController.Social = "vk";
					});
			}
		}
	}

    public void PostAchievement(AchievementDescription a)
    {
        // The template gets four arguments: a space, the localized name, a space and the localized
        // description. The URL argument joins the image and the group link with a comma.
        string postText =
            string.Format(LocalizationManager.GetString("achievement_fb_share_template"),
                              " ",
                              LocalizationManager.GetString(a.nameStringId),
                              " ",
                              LocalizationManager.GetString(a.descriptionStringId));
        Debug.Log("Achievement posted: " + postText + LocalizationManager.GetString(a.urlVkImage) + "," + Params.Resolve("link_to_vk"));
        CallPostAchievement(postText, a.urlVkImage + "," + Params.Resolve("link_to_vk"));
    }

	public void WallPost(string text, string url)
	{
		CallPostAchievement(text, url);
	}

	public void CheckLoginStatus()
	{
		Connected.Value = IsLoggedIn();
	}

	public void Login()
	{
		// When already connected, only the social id is recorded and no login request is sent.
		if (Connected.Value)
		{
			GlobalStat.SocialId = "vk";
			return;
		}
		CallLogin();
		Callbacks.VkEvents.
			First(tuple => tuple.Item1 == "login")
			.Subscribe(tuple =>
			{
				string response = tuple.Item2;
				// Any reply without "error" or "timeout" counts as a successful login.
				bool success = !response.Contains("error") && !response.Contains("timeout");
				Connected.Value = success;
				if (success) GlobalStat.SocialId = "vk";
				UnityEngine.Debug.Log("vk connection status: " + success);
			});
	}

	public void JoinGroup(Action<bool> joinResult)
	{
		CallJoinGroup(Params.Resolve("vk_group_id"));
		Callbacks.VkEvents
			.First(tuple => tuple.Item1 == "join_group")
			.Subscribe(tuple =>
			{
				var reply = tuple.Item2;
				var success = !reply.Contains("timeout") && !reply.Contains("error");
				joinResult(success);
			});
	}

	public void GetFriends(Action<List<FriendInfo>> withFriends, List<string> exceptIds)
	{
		CallGetFriendList();

		// WhenAll waits for both replies; tuples[0] is then the friend list and tuples[1] the ids
		// of friends who already use the app.
		var getFriendsCallback = Callbacks.VkEvents
			.First(tuple => tuple.Item1 == "friends");
		var friendsAppCallback = Callbacks.VkEvents.
			First(tuple => tuple.Item1 == "friends_app");

		List<FriendInfo> newFriends = new List<FriendInfo>();
		Observable.WhenAll(getFriendsCallback,
				friendsAppCallback)
			.Subscribe(tuples =>
			{
				var reply1 = tuples[0].Item2;
				var reply2 = tuples[1].Item2;
				// As with the profile, a failed request is logged and withFriends is not called.
				if (reply1.Contains("timeout") || reply1.Contains("error") || reply2.Contains("timeout") || reply2.Contains("error"))
				{
					Debug.LogError(reply1 + " " + reply2);
					return;
				}
				var deserialized = Json.Deserialize(reply1) as Dictionary<string, object>;
				var response = deserialized["response"] as Dictionary<string, object>;
				var items = response["items"] as List<object>;
				var deserialized2 = Json.Deserialize(reply2) as Dictionary<string, object>;
				var response2 = deserialized2["response"] as List<object>;
				var friendsIndexesWithApp = response2.Select(o => o.ToString()).ToList();
				// Friends already using the app or listed in exceptIds are skipped. Example:
				// friends 1, 2 and 3 with app ids [2] and exceptIds [3] give a list holding only
				// friend 1.
				foreach (var item in items)
				{
					FriendInfo newFriend = new FriendInfo();
					var friend = item as Dictionary<string, object>;
					var userId = friend["id"].ToString();
					var includedIntoApp = friendsIndexesWithApp.Any(id => id == userId);
					var isExcluded = exceptIds.Any(id => id == userId);
					if (includedIntoApp || isExcluded)
						continue;
					newFriend.id = userId;
					newFriend.name = friend["first_name"].ToString() + " " + friend["last_name"].ToString();
					newFriend.photoId = friend["photo_100"].ToString();
					newFriends.Add(newFriend);
				}
				withFriends(newFriends);
			});
	}

	public void InviteFriend(string friendId, Action<bool> succesfull)
	{
		CallInviteFriend(friendId);
		Callbacks.VkEvents.
			First(tuple => tuple.Item1 == "invite_friend")
			.Subscribe(t =>
			{
				string reply = t.Item2;
				// A failed invite still calls the callback, with false, unlike the profile and
				// friend requests.
				if (reply.Contains("timeout") || reply.Contains("error"))
				{
					Debug.LogError(reply);
					succesfull(false);
					return;
				}
				succesfull(true);
			});
	}

	public void Logout()
	{
		// Logout sets Connected directly instead of waiting for the next poll.
		CallLogout();
		GlobalStat.SocialId = "None";
		Connected.Value = false;
	}

	private string GetSafeKey(Dictionary<string, object> dict, string key)
	{
		// A missing key gives an empty string instead of throwing.
		return dict.ContainsKey(key) ? dict[key].ToString() : string.Empty;
	}

	private VKProfileInfo ParseProfile(string profileResponse)
	{
		VKProfileInfo res = new VKProfileInfo();
		// The country defaults to empty so that it is never null when it is absent.
		res.country = string.Empty;

		Dictionary<string, object> deserialized = Json.Deserialize(profileResponse) as Dictionary<string, object>;
		List<object> response = deserialized["response"] as List<object>;
		Dictionary<string, object> userInfo = response[0] as Dictionary<string, object>;
		res.vkId = GetSafeKey(userInfo, "id");
		res.firstName = GetSafeKey(userInfo, "first_name");
		res.lastName = GetSafeKey(userInfo, "last_name");
		// The sex field "1" maps to Female and "2" to Male; anything else, including a missing
		// field, maps to Unknown.
		switch (GetSafeKey(userInfo, "sex"))
		{
			case "1":
				res.gender = VKProfileInfo.Gender.Female;
				break;
			case "2":
				res.gender = VKProfileInfo.Gender.Male;
				break;
			default:
				res.gender = VKProfileInfo.Gender.Unknown;
				break;
		}
		// The raw text is checked before userInfo["country"] is indexed, since a missing key would
		// throw; a country without a title keeps the empty default.
		if (profileResponse.Contains("country")) {
			Dictionary<string, object> countryInfo = userInfo["country"] as Dictionary<string, object>;
			if (countryInfo != null && countryInfo.ContainsKey("title"))
			{
				res.country = (string)countryInfo["title"];
			}
		}

		try
		{
			// The year is the third dot-separated part: "12.5.1990" gives 1990, so age is current
			// year minus 1990. With the year hidden ("12.5") or no bdate, this throws and leaves age
			// unset.
			string year = userInfo["bdate"].ToString().Split('.')[2];
			res.age = DateTime.Now.Year - Int32.Parse(year);
		} catch {}
		return res;

	}

	/// <summary>
	/// Platform hooks: each one only sends a request, and the caller waits on Callbacks.VkEvents
	/// for the reply with its tag.
	/// </summary>
	protected abstract void CallUserProfile();
	protected abstract void CallPostAchievement(string text, string url);
	protected abstract bool IsLoggedIn();
	protected abstract void CallLogin();
	protected abstract void CallJoinGroup(string groupId);
	protected abstract void CallGetFriendList();
	protected abstract void CallInviteFriend(string friendId);
	protected abstract void CallLogout();
}
