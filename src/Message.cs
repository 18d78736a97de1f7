/*
 * Shows short pop-up messages one at a time from a queue of text and optional icon pairs.
 * ShowMessage is combined with the queue's count. Whenever the message is hidden and the queue is
 * not empty, the next item is taken off the queue and slid across. When the slide finishes,
 * ShowMessage is set back to false, which fades the background and shows the next message.
 * ShowUpgradeWin opens a separate window instead of using the queue.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class Message : MonoBehaviour
{
    [Inject]  public OligarchParameters OligarhParameters;
    [Inject]  public IconsProvider IconsProvider;
    public Image Back;
    public Image Icon;
    public Text CenterText;
    public Text IconText;
    public BoolReactiveProperty ShowMessage = new BoolReactiveProperty();
    
    private readonly ReactiveCollection<Tuple<string, Sprite>> _messages = new ReactiveCollection<Tuple<string, Sprite>>();

    public void Show(string text)
    {
        _messages.Add(new Tuple<string, Sprite>(text, null));
    }

    public void Show(string text, Sprite sprite)
    {
        _messages.Add(new Tuple<string, Sprite>(text, sprite));
    }

    [PostInject]
    public void PostInject()
    {
        // On iPad the panel is resized to 710 by 88.
        if (OligarhParameters.IsIpad())
        {
            transform.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(710, 88f);
        }

        ShowMessage.Subscribe(b =>
        {
            // Stops any fade still running, so quick toggles do not leave one fade finishing after
            // the other.
            Back.DOKill();
            if (b)
            {
                gameObject.SetActive(true);
                Back.enabled = true;
                Back.DOFade(0.9f, 0.3f);
            }
            else
            {
                // The object is deactivated only after the 0.3-second fade-out ends.
                Back.DOFade(0, 0.3f).OnComplete(() =>
                {
                    Back.enabled = false;
                    gameObject.SetActive(false);
                });
            }
        });


        var iconRectTransform = Icon.GetComponent<RectTransform>();
        var textRectTransform = IconText.GetComponent<RectTransform>();
        
        

        // Starts transparent and inactive, so the first true value fades in from zero.
        Back.color = new Color(1, 1, 1, 0);
        gameObject.SetActive(false);

        ShowMessage.CombineLatest(_messages.ObserveCountChanged(), (b, i) => new {b, i})
            .Subscribe((obj) =>
            {
                // Runs only while no message is showing. Setting ShowMessage to true and removing
                // the item both emit again, but with b true they do nothing. When ShowMessage
                // returns to false with items still waiting, the next one starts.
                if (!obj.b && obj.i > 0)
                {
                    ShowMessage.Value = true;

                    var message = _messages[0];
                    _messages.RemoveAt(0);
                    IconText.text = message.Item1;
                    Icon.enabled = message.Item2 != null;
                    Icon.sprite = message.Item2;

                    iconRectTransform.DOKill();
                    textRectTransform.DOKill();

                    // Each message enters from x=519. It reaches 0 at 0.4 seconds, stays until 1.4
                    // seconds, and leaves to x=-519 by 1.8 seconds.
                    SetAnchoredPositionX(iconRectTransform, 519);
                    SetAnchoredPositionX(textRectTransform, 519);

                    iconRectTransform.DOAnchorPosX(0, 0.4f);
                    iconRectTransform.DOAnchorPosX(-519, 0.4f).SetDelay(1.4f);


                    textRectTransform.DOAnchorPosX(0, 0.4f);

                    // Only the text tween's end hides the message. The icon uses the same timing.
                    textRectTransform.DOAnchorPosX(-519, 0.4f).SetDelay(1.4f).OnComplete(() =>
                    {
                        ShowMessage.Value = false;
                    });
                }
            });
    }

    private static void SetAnchoredPositionX(RectTransform rectTransform, int x)
    {
        var position = rectTransform.anchoredPosition;
        position.x = x;
        rectTransform.anchoredPosition = position;
    }

    public void ShowErrorMessage()
    {
        Show(LocalizationManager.GetString("error_connect"));
    }

    public void ShowUpgradeWin(Sprite sp, string name)
    {
        var wm = GameObject.FindObjectOfType<WindowManager>();
        var goodJobWindows = wm.GetWindow<GoodJobWindows>();
        goodJobWindows.Init(sp, name);
        wm.ShowWindow(goodJobWindows);
    }

    /// <summary>
    /// Показывает сообщение о покупке с текстом, указанным аргументом upgradeText
    /// </summary>
    /// <param name="lasUpgrade">Название покупки вида 'safe_N', 'bill_N' или 'passive_N'</param>
    /// <param name="upgradeText">Текст покупки</param>
    public void ShowUpgrade(string lasUpgrade, string upgradeText)
    {
        string prefix = "Textures/icons/purchasesIcons/";
        string[] split = lasUpgrade.Split('_');
        var lasUpgradeIndex = int.Parse(split[1]);
        switch (split[0])
        {
            case "safe":
                prefix = "safeUpgradeIcon" + lasUpgradeIndex;
                break;
            case "bill":
                prefix = "billUpgradeIcon" + lasUpgradeIndex;
                break;
            case "passive":
                prefix = "passiveUpgradeIcon" + lasUpgradeIndex;
                break;
        }
        var sp = IconsProvider.Get(prefix);
        Show(Utils.FormatString(LocalizationManager.GetString("message_bought") + " " + upgradeText, 20), sp);
    }
}
