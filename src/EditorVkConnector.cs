/*
 * IVkConnector that needs no native SDK: login and logout only flip the Connected property,
 * joining a group always succeeds, posts are only logged, and profiles and friend lists are built
 * from fixed and random values.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class EditorVkConnector : IVkConnector
{
    public EditorVkConnector()
    {
        Connected = new BoolReactiveProperty();
        VkProfile = new ReactiveProperty<VKProfileInfo>();
    }

    public ReactiveProperty<bool> Connected { get; private set; }
    public ReactiveProperty<VKProfileInfo> VkProfile { get; private set; }

    public void JoinGroup(Action<bool> joinResult)
    {
        joinResult(true);
    }

    public void GetUserProfile(Action<VKProfileInfo> doWithProfile)
    {
        // The profile is filled only while connected; otherwise the callback receives null.
        if (Connected.Value)
        {
            VkProfile.Value = new VKProfileInfo()
            {
                country = "Russia",
                age = 30,
                firstName = "Name",
                gender = VKProfileInfo.Gender.Male,
                lastName = " last name",
                town = "town",
                vkId = "234234"
            };
            doWithProfile(VkProfile.Value);
        }
           else doWithProfile(null);
    }

    public void Login()
    {
        Connected.Value = true;
    }

    public void WallPost(string text, string url)
    {
        Debug.Log("Vk wall post: " + text + " url: " + url);
    }

    public void PostAchievement(AchievementDescription achievementDescription)
    {
        Debug.Log("Achievement posted: " + string.Format(LocalizationManager.GetString("achievement_fb_share_template"), " ", LocalizationManager.GetString(achievementDescription.nameStringId), " ", LocalizationManager.GetString(achievementDescription.descriptionStringId)) 
            + LocalizationManager.GetString(achievementDescription.urlVkImage) + ","
            + Params.Resolve("link_to_vk"));
    }

    /// <summary>
    /// Does nothing, so Connected changes only through Login and Logout.
    /// </summary>
    public void CheckLoginStatus()
    {
    }

    public void InviteFriend(string friendId, Action<bool> succesfull)
    {
        Debug.Log("Friend invited " + friendId);
        // Integer Random.Range(0, 2) returns 0 or 1, so about half of all invites report success.
        succesfull(Random.Range(0,2) < 1);
    }

    public void GetFriends(Action<List<FriendInfo>> withFriends, List<string> exceptIds)
    {
        var friends = new List<FriendInfo>();
        // Twelve friends with ids drawn from 10000 to 999998, so the same id can appear twice.
        for (int i = 0; i < 12; i++)
        {
            var fi = new FriendInfo()
            {
                id = Random.Range(10000, 999999).ToString(),
                name = "Sigourney Weaver",
                photoId = "https://photos.example/friend_photo.jpg"
            };
            friends.Add(fi);
        }
        withFriends(friends);
    }

    public void Logout()
    {
        Connected.Value = false;
    }
}
