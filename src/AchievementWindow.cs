/*
 * Shows an unlocked achievement and lets the player share it to VK or Facebook. Awake fills the
 * fixed title and prompt texts. Init must then be called with the achievement, which shows its
 * name and description and stores it. Both share handlers read that stored achievement and then
 * close the topmost window through managerInstance.
 */
using System;
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using DG.Tweening;

public class AchievementWindow : WindowBase
{
    public Text title;
    public Text youGot;
    public Text name;
    public Text wannaShare;

    AchievementDescription achievement;

    [Inject]
    public BarygaVkController BarygaVkController;

    [Inject]
    public FbController FbController;

    public void Awake()
    {
        title.text = LocalizationManager.GetString("achievement_window_name");
        wannaShare.text = LocalizationManager.GetString("achievement_window_wanna_share");
    }

    public void Init(AchievementDescription ad)
    {
        // Init must run before either click handler, since both read fields from this achievement.
        achievement = ad;
        name.text = LocalizationManager.GetString(achievement.nameStringId);
        youGot.text = LocalizationManager.GetString(achievement.descriptionStringId);
    }

    public void ClickVK()
    {
        // The VK controller logs in if needed and posts only once connected, so the window closes
        // without waiting for the post.
        BarygaVkController.ReportAchievement(achievement);

        managerInstance.CloseTopmost();
    }

    public void ClickFB ()
    {
        // The heading and name are passed as English text while the description is localized;
        // urlFbImage must be an absolute URI, otherwise the Uri constructor throws before anything
        // is shared.
        FbController.AchivShareFB ("Achievement unlocked", achievement.NameEn, 
                                   LocalizationManager.GetString(achievement.descriptionStringId),
                                   new Uri(achievement.urlFbImage)
                                  );
        Debug.Log("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
        Debug.Log("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
        Debug.Log("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
        Debug.Log("++++++++++++++++++++++++++++++" + "/n " + achievement.urlFbImage + " /n" +  "+++++++++++++++++++++++++++++++++++++++++++++++");
        Debug.Log("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
        Debug.Log("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
        Debug.Log("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");

        managerInstance.CloseTopmost();
    }
}
