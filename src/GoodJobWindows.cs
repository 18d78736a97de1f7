/*
 * Shows queued notifications one at a time in a panel that slides in and back out. ShowWin and
 * Init queue text and sprite pairs. A combined stream of the visibility flag and the queue count
 * takes the next entry while the panel is hidden, and the closing tween clears the flag, which
 * brings up the following entry.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class GoodJobWindows : WindowBase
{
    public Text title;
    public Text description;
    public Image img;
    
    public Text BtnText;
    public BoolReactiveProperty showMes = new BoolReactiveProperty();
    readonly ReactiveCollection<UniRx.Tuple<string, Sprite>> Mes_ = new ReactiveCollection<UniRx.Tuple<string, Sprite>>();

    public void ShowWin(string text, Sprite sprite)
    {
        Mes_.Add(new UniRx.Tuple<string, Sprite>(text,sprite));
    }
    
    [PostInject]
    public void PostInject()
    {
        // Each change of the flag toggles the GameObject and calls Show or Close.
        showMes.Subscribe(b =>
        {
            gameObject.SetActive(b);
            if(!b)Close();
            if (b) Show();
        });
        gameObject.SetActive(false);
        Observable.CombineLatest(showMes, Mes_.ObserveCountChanged(),(b, i) => new dp<bool,int>(b,i)).Subscribe(obj =>
        {
            if(!obj.b && obj.i > 0)
            {
                // The flag is set before RemoveAt, so the count change that RemoveAt emits sees it
                // as true and does not take a second entry.
                showMes.Value = true;
                var tuple = Mes_[0];
                Mes_.RemoveAt(0);
                description.text = tuple.Item1;
                img.enabled = tuple.Item2 != null;
                img.sprite = tuple.Item2;
                gameObject.GetComponent<RectTransform>().DOKill();
                // Slides to y 0 over 0.4 s, then after a 1.4 s delay slides to -614 over 0.4 s.
                // DOKill first stops any tween still running.
                gameObject.GetComponent<RectTransform>().DOAnchorPosY(0, 0.4f);
                gameObject.GetComponent<RectTransform>().DOAnchorPosY(-614, 0.4f).SetDelay(1.4f).OnComplete(()=>
                {
                showMes.Value = false;
                });
                
            }
        });
    }
    
    public void Init(Sprite icon, string name)
    {
        title.text = LocalizationManager.GetString("dostavka_notif");
        BtnText.text = LocalizationManager.GetString("BtnGoodBay");
        ShowWin(name, icon);
    }
}
