/*
 * Sets localized share and play texts on Awake; when clicked, it shows a video ad through
 * AdsManager and closes the topmost window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowVideoWindow : WindowBase
{

     public Text title;
     public Text youGot;
    public Text name;
     public Text wannaShare;
     public Text PlayText;
     AchievementDescription achievement;

    public void Awake(){
        wannaShare.text = LocalizationManager.GetString("trener");
        PlayText.text=LocalizationManager.GetString("and_watchVideo");
    }

    public void Click()
    {
        AdsManager.instance.ShowVideo();
        managerInstance.CloseTopmost();
    }


}
