/*
 * Window offering a wall post through the connector. The post button publishes a localized title
 * and image text with a group link, marks the post done and closes the window. One second later it
 * pays half the join reward and shows a message. The close button only closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;


public class WallPostWindow : WindowBase
{

    [Inject]
    public WindowManager WindowManager;

    [Inject]
    public BottomPanel BottomPanel;

    public Button postButton;

    public Button closeButton;

    [Inject]
    public Message Message;

    [Inject]
    public IVkConnector vkConnector;

    [NonSerialized][Inject]
    public GlobalStat GlobalStat;

    [NonSerialized]
    public Cell<float> Cost = new Cell<float>();

    ConnectionCollector ConnectionCollector = new ConnectionCollector();

    [PostInject]
    protected override void PostInject()
    {
        base.PostInject();
    }
    
    public void Awake()
    {
        postButton.onClick.AsObservable().Subscribe(_ =>
        {
            AraWallpost();
        });
        closeButton.onClick.AsObservable().Subscribe(_ =>
        {
            Closes();
        });
    }

    public void AraWallpost()
    {
        // With no live connection the click does nothing and the window stays open.
        if (vkConnector.Connected.Value)
        {
            vkConnector.WallPost(string.Format(LocalizationManager.GetString("vk_wallPostTitle")), LocalizationManager.GetString("vk_wallPostLinkIMG")+", https://community.example/group");
            GlobalStat.vkWalPost = true;
            Debug.Log("postred");
            Closes();
            // The timer is started after Close and still fires once the window is gone. A join
            // reward of 1000 adds 500 and shows "500$".
            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(l =>
            {
                GlobalStat.AddMoney(GlobalStat.GetJoinReward()/2);
                GlobalStat.Message.Show(GlobalStat.GetJoinReward()/2+"$");
            });
        }
        
    }

    public void Closes()
    {
        Debug.Log("Closed");
        Close();
    }
}
