/*
 * Runs the scripted first-play tutorial as a chain of coroutines. StartTutor sets its flags,
 * builds the task list and starts StartPlay, which walks the tasks in order. For each task it
 * shows the text until a tap, then waits in a helper chosen by TaskType: until money reaches a
 * target, until the player presses a pointed-at menu button and the highlighted cell, or until the
 * MMM phase clears. WaitForEnd clears the flags and writes the finished state into GlobalStat and
 * GameController. The small WaitFor helpers turn a predicate or a first event into a Coroutine to
 * yield on, and the two dialog methods reuse the same text panel outside the scripted tasks.
 */
using System;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using UniRx;
using Tacticsoft;
using Zenject;
using System.Collections.Generic;
using DG.Tweening;

public class TutorialPlayer : MonoBehaviour
{
    /// <summary>
    /// True from StartTutor until WaitForEnd finishes.
    /// </summary>
    public ReactiveProperty<bool> Playing = new BoolReactiveProperty();
    public List<TutorialTask> tasks;
    /// <summary>
    /// Set together with Playing at the start and cleared in WaitForEnd.
    /// </summary>
    public bool waitforcombo;
    /// <summary>
    /// Raised for most of the tutorial. It is lowered only while a Bill or MMM task waits for play,
    /// and while a dialog waits for its tap, where it stays lowered.
    /// </summary>
    public bool blockRaycast;

    public ConnectionCollector collector = new ConnectionCollector();

    public ReactiveProperty<bool> showMenu = new BoolReactiveProperty();

    [Inject]
    private TableButtons TableButtons;
    /// <summary>
    /// Start time of the current task, taken before its text appears, so each reported duration
    /// includes reading time.
    /// </summary>
    private DateTime lastStep;

    [Inject]
    private Message Message;

    [Inject]
    public OligarchParameters OligarchParameters;

    [Inject("closeMenu")] public BottomButton CloseTableButton;
    [Inject] public GuiController GuiController;
    [Inject("case")] public BottomButton CaseButton;
    [Inject("abacus")] public BottomButton AbacusButton;
    [Inject("safe")] public BottomButton SafeButton;
    [Inject("Settings")] public BottomButton SettingsButton;
    [Inject("toilet")] public BottomButton ToiletButton;

    [Inject] public TableView TableView;

    [NonSerialized, Inject]
    public GlobalStat GlobalStat;
    [Inject]
    public GameController GameController;

    [Inject]
    public TutorchikPanel TutorchikPanel;

    /// <summary>
    /// Never reset, so WaitForBill fades the hand at most once for this component, not once per
    /// Bill task.
    /// </summary>
    bool oneTimeAction = true;

    void TutorScenario()
    {
        // MenuButton values are read here, when the list is built, so the injected buttons must
        // already be set; the MenuOpen and BuyItem lambdas read their fields only when called.
        tasks = new List<TutorialTask>
        {
            new TutorialTask {TaskType = TutorialTask.Type.Bill, Text = LocalizationManager.GetString("tutor_1"), PressCount = 50},
            new TutorialTask {TaskType = TutorialTask.Type.CreateHand},
            new TutorialTask {TaskType = TutorialTask.Type.Bill, Text = LocalizationManager.GetString("tutor_5"), PressCount = 200},
            new TutorialTask {TaskType = TutorialTask.Type.Button, Text = LocalizationManager.GetString("tutor_6"), PressCount = 1, MenuButton = AbacusButton, MenuOpen = () =>
            {
                TableButtons.SetBillButtons();
            }, 
            BuyItem = () =>
            {
                // The upgrade is granted by the tutorial itself once the highlighted cell is
                // clicked; WaitForButton calls BuyItem.
                GlobalStat.BuyUpgrade(0, GlobalStat.UpgradeType.Bill);
                GameController.UpdateVisuals();
            }, ButtonSpriteName = "billUpgradeIcon0"},

           
            new TutorialTask {TaskType = TutorialTask.Type.Bill, Text = LocalizationManager.GetString("tutor_7"), PressCount = 80},
            new TutorialTask{TaskType = TutorialTask.Type.Button, Text = LocalizationManager.GetString("tutor_8"), PressCount = 1, MenuButton = CaseButton, MenuOpen = () =>
                {
                    TableButtons.SetPassiveButtons();
                }, BuyItem = () =>
                {
                    GlobalStat.BuyUpgrade(0, GlobalStat.UpgradeType.Passive);
                }, ButtonSpriteName = "passiveUpgradeIcon0"},


            new TutorialTask { TaskType = TutorialTask.Type.Text, Text = LocalizationManager.GetString("tutor_9")},

            new TutorialTask { TaskType = TutorialTask.Type.Bill, Text = LocalizationManager.GetString("tutor_10"),PressCount = 200},
            new TutorialTask { TaskType = TutorialTask.Type.Button, Text = LocalizationManager.GetString("tutor_11"), PressCount = 1, MenuButton = SafeButton, MenuOpen = () =>
                {
                    TableButtons.SetSafeButtons();
                }, BuyItem = () =>
                {   
                    GlobalStat.BuyUpgrade(0, GlobalStat.UpgradeType.Safe);
                }, ButtonSpriteName = "safeUpgradeIcon0"},
            new TutorialTask { TaskType = TutorialTask.Type.Bill, Text = LocalizationManager.GetString("tutor_12"), PressCount = 200},
            new TutorialTask { TaskType = TutorialTask.Type.Button, Text = LocalizationManager.GetString("tutor_13"), PressCount = 1, MenuButton = ToiletButton,MenuOpen =() =>
            {
                // This step only asks the player to open the donate list and click the cell whose
                // icon is named "mmm"; its BuyItem does nothing.
                TableButtons.SetDonateButtons("head_donate");
            }, BuyItem = () =>
            {
            }, ButtonSpriteName = "mmm"},

            new TutorialTask { TaskType = TutorialTask.Type.MMM,Text = LocalizationManager.GetString("tutor_14")},

            new TutorialTask{ TaskType = TutorialTask.Type.End, Text = LocalizationManager.GetString("tutor_15"), MenuButton = AbacusButton, MenuOpen = ()=>
            {
                TableButtons.SetBillButtons();
            } },
        };
    }

    public void StartTutor()
    {
        // Flags go up before the task list is built and played, so they are already set when the
        // first text shows.
        blockRaycast = true;
        Playing.Value = true;
        waitforcombo = true;

        TutorScenario();
        StartCoroutine(StartPlay(tasks));
    }
    void End()
    {
        
    }
    IEnumerator StartPlay(List<TutorialTask> tasks)
    {
        Debug.Log("#TUTOR Start Play " + tasks.Count + " tasks");
        // 1-based step number sent to analytics after each task, CreateHand and Text included.
        int tasknum = 0;

        bool showHand = true;

        foreach (var task in tasks)
        {
            lastStep = DateTime.Now;
            // Tasks without text, such as CreateHand, go straight to their wait.
            if (!string.IsNullOrEmpty(task.Text))
                yield return StartCoroutine(ShowCharAndText(task));

            // The hand appears once, after the first task's text is tapped away.
            if(showHand)
            TutorchikPanel.Hand.SetActive(true);

            showHand = false;

            // Text and CreateHand have no case. A Text task ends when its text is tapped away, and
            // CreateHand ends at once.
            switch (task.TaskType)
            {
                case TutorialTask.Type.Bill:
                {
                    // While the money target is pending, any menu button press shows the locked
                    // message plus the target; PressCount 50 reads as the locked text, " 50" and
                    // the money symbol.
                    var disp = GuiController.MenuButtonPressed.Subscribe(
                        unit => { Message.Show(LocalizationManager.GetString("locked") + " " + task.PressCount + OligarchParameters.MoneySymbol); });
                    blockRaycast = false;
                    // Compares total GlobalStat.money with the target, so the task ends at once if
                    // the player already holds that much.
                    yield return StartCoroutine(WaitForBill(task.PressCount));
                    blockRaycast = true;
                    disp.Dispose();
                }
                    break;
                case TutorialTask.Type.Button:
                {
                    yield return StartCoroutine(WaitForButton(task));
                }
                    break;
                case TutorialTask.Type.MMM:
                {
                    blockRaycast = false;
                    yield return StartCoroutine(WaitForMMM());
                    blockRaycast = true;

                    break;
                }

                case TutorialTask.Type.End:
                {
                    yield return StartCoroutine(WaitForEnd(task));
                }
                    break;
            }

            // Duration runs from lastStep to now, covering both the text and the wait.
            AnalyticsController.Instance.SendTutorEvent(++tasknum, DateTime.Now.Subtract(lastStep));
        }

        // After the last task, a single "Tutorial"="Ended" event goes to AppsFlyer.
        Dictionary<string, string> purchaseEvent = new Dictionary<string, string>();
        purchaseEvent.Clear();
        purchaseEvent.Add("Tutorial", "Ended");
        Debug.Log(purchaseEvent);
        AppsFlyer.trackRichEvent("ts_TutorialStat", purchaseEvent);
    }
    /// <summary>
    /// The first click on any of the given buttons sets clicked, and WaitFor polls it each frame.
    /// At least one button is required, since buttons[0] is read.
    /// </summary>
    Coroutine WaitForPressBottomButton(params BottomButton[] buttons)
    {
        var clicked = false;
        // Several buttons are merged so a click on any of them counts; First stops listening after
        // that one click.
        if (buttons.Length > 1)
        {
            Observable.Merge(buttons[0].ClickSubject, buttons.Skip(1).Select(button=>button.ClickSubject).ToArray()).First()
                .Subscribe(unit => { clicked = true; });
        }
        else
        {
            buttons[0].ClickSubject.First().Subscribe(unit => { clicked = true; });
        }
        return WaitFor(() => clicked);
    }

    /// <summary>
    /// Points the arrow at the menu button and waits for its press, highlights the target cell as
    /// WaitForButton does, then leaves the tutorial state for normal play.
    /// </summary>
    IEnumerator WaitForEnd(TutorialTask task)
    {
        TableView.GetComponent<ScrollRect>().enabled = false;
        TutorchikPanel.TutorialArrow.TargetGameObject.Value = task.MenuButton.gameObject;
        yield return WaitForPressBottomButton(task.MenuButton);

        TutorchikPanel.TutorialArrow.TargetGameObject.Value = null;
        // Watches filled table cells for the first whose icon sprite name matches, then moves the
        // arrow onto it 0.3 s later.
        TableViewCellBase.fillCell.Where(cell => cell.Icon.sprite.name == task.ButtonSpriteName).First().Subscribe(cell =>
        {
            Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
            {
                TutorchikPanel.TutorialArrow.TargetGameObject.Value = cell.gameObject;
            });
        });

        // The cell watch is already set up, so a cell filled by MenuOpen can match it.
        task.MenuOpen();

        TableView.GetComponent<ScrollRect>().enabled = true;

        // Ads timing is restarted only when an AdsManager instance exists.
        if (AdsManager.instance != null) {
            AdsManager.instance.SetStartWaitingTime ();
        }

        blockRaycast = false;
        Playing.Value = false;
        waitforcombo = false;
        // After the tutorial MMMTime becomes 60, where WaitForMMM set it to 30.
        GameController.MMMTime = 60;
        // Marks the tutorial as played and stamps the last purchase time with the end of the
        // tutorial.
        GlobalStat.tutor_played = 1;
        GlobalStat.IsFirst = true;
        GlobalStat.lastPurchaseTime = DateTime.Now;
        TutorchikPanel.Hand.SetActive(false);
        GameController .DiscountDisable ();
    }

    /// <summary>
    /// Sequence: point at the menu button and wait for it, open the list and point at the matching
    /// cell, wait for that cell's click and grant the item, then point back and wait until the menu
    /// is left. Scrolling is off the whole time.
    /// </summary>
    IEnumerator WaitForButton(TutorialTask task)
    {
        TableView.GetComponent<ScrollRect>().enabled = false;
        TutorchikPanel.TutorialArrow.TargetGameObject.Value = task.MenuButton.gameObject;
        yield return WaitForPressBottomButton(task.MenuButton);

        TutorchikPanel.TutorialArrow.TargetGameObject.Value = null;
        TableViewCellBase.fillCell.Where(cell => cell.Icon.sprite.name == task.ButtonSpriteName).First().Subscribe(cell =>
        {
            Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
            {
                TutorchikPanel.TutorialArrow.TargetGameObject.Value = cell.gameObject;
            });
        });

        task.MenuOpen();
        // The cell click subscription starts only after this delay, so clicks during the first 0.7
        // s do not count.
        yield return new WaitForSeconds(0.7f);
        // Only the first TutorialClickSubject value equal to this task's sprite name ends the
        // wait.
        yield return WaitForSubject(UpgradeCell.TutorialClickSubject.Where(s=>s == task.ButtonSpriteName));
        task.BuyItem();

        TutorchikPanel.TutorialArrow.TargetGameObject.Value = task.MenuButton.gameObject;
        // The player may leave with the same menu button or with the close button.
        yield return WaitForPressBottomButton(task.MenuButton, CloseTableButton);
        TutorchikPanel.TutorialArrow.TargetGameObject.Value = null;
        task.MenuOpen();

        yield return new WaitForSeconds(0.5f);

        TableView.GetComponent<ScrollRect>().enabled = true;
    }
    /// <summary>
    /// Waits for the first value the observable emits, whatever it is.
    /// </summary>
    Coroutine WaitForSubject(IObservable<string> observable)
    {
        var received = false;
        observable.First().Subscribe(_ => received = true);
        return WaitFor(() => received);
    }

    IEnumerator WaitForMMM()
    {
        Debug.Log("#TUTOR WaitForMMM ");
        // MMM is started with a 30 s time.
        GameController.MMMTime = 30;

        GlobalStat.mmm = true;
        // Checked every frame; it ends only when the revenue list is empty and GlobalStat.mmm has
        // been cleared elsewhere.
        while (GlobalStat.twenty_revenue_end_time_list.Count > 0 || GlobalStat.mmm)
        {
            yield return null;
        }
    }
    /// <summary>
    /// The returned Coroutine polls predicate once per frame; yielding it suspends the caller until
    /// the predicate is true.
    /// </summary>
    public Coroutine WaitFor(Func<bool> predicate) {
        return StartCoroutine(WaitForCorroutine(predicate));
    }

    public Coroutine WaitForTap() {
        // True on the frame the left mouse button goes down or the first touch begins; other
        // touches are ignored.
        return WaitFor(() => Input.GetMouseButtonDown(0) || (Input.touches.Length > 0 && Input.touches[0].phase == UnityEngine.TouchPhase.Began));
    }

    /// <summary>
    /// yield return 0 waits one frame, the same as yield return null.
    /// </summary>
    IEnumerator WaitForCorroutine(Func<bool> predicate) {
        while (!predicate())
            yield return 0;
    }

    IEnumerator WaitForBill(int money)
    {
        while (GlobalStat.money < money) {
            // Once the hand is visible and money passes 10, its image fades to alpha 0 over 0.4 s
            // and is then deactivated.
            if (TutorchikPanel.Hand.activeSelf && GlobalStat.money > 10 && oneTimeAction) {
                oneTimeAction = false;
                TutorchikPanel.Hand.GetComponentInChildren<Image> ().DOFade (0, 0.4f).OnComplete (()=>{
                    TutorchikPanel.Hand.SetActive (false);
                });
            }
            yield return null;
        }
    }

    IEnumerator ShowCharAndText(TutorialTask task)
    {
        TutorchikPanel.TutorialText.Value = task.Text.FormatString(10000);
        // Text stays at least 2 s; taps in that time are ignored, since WaitForTap starts only
        // afterwards.
        yield return new WaitForSeconds(2);
        yield return WaitForTap();
        TutorchikPanel.TutorialText.Value = string.Empty;
    }



    public void startShowTramp(string dialog)
    {
        StartCoroutine(ShowTrampDialog(dialog));
    }

    public IEnumerator ShowTrampDialog(string dialog)
    {
        // Nothing happens without a panel or its text property; a null dialog shows "none".
        if(TutorchikPanel == null || TutorchikPanel.TutorialText == null)
        yield break;
        string dia = "none";
        if (dialog != null) {
            dia = dialog;
        }
        // Raycasts are blocked only for the 2 s display, then released before waiting for the tap.
        blockRaycast = true;
        Debug.Log (dialog);
        TutorchikPanel.TutorialText.Value = dia.FormatString(10000);
        yield return new WaitForSeconds(2);
        blockRaycast = false;
        yield return WaitForTap();
        TutorchikPanel.TutorialText.Value = string.Empty;
    }

    public void startShowADSTramp(string dialog)
    {
        StartCoroutine(ShowTrampADSDialog(dialog));
    }

    /// <summary>
    /// Same flow as ShowTrampDialog, except the tap also opens the donate list before the text
    /// clears.
    /// </summary>
    public IEnumerator ShowTrampADSDialog(string dialog)
    {
        if(TutorchikPanel == null || TutorchikPanel.TutorialText == null)
        yield break;
        string dia = "none";
        if (dialog != null) {
            dia = dialog;
        }
        blockRaycast = true;
        Debug.Log (dialog);
        TutorchikPanel.TutorialText.Value = dia.FormatString(10000);
        yield return new WaitForSeconds(2);
        blockRaycast = false;
        yield return WaitForTap();
        TableButtons.SetDonateButtons ("head_donate");
        TutorchikPanel.TutorialText.Value = string.Empty;
    }
}
