/*
 * Turns injected button-press subjects and two reactive flags, ShowTable and ShowBottomButtons,
 * into DOTween slides and fades of the bucket button, bottom panel, table, money display and a
 * background image, plus ad banner and ad calls. PostInject builds the merged menu stream, and
 * Initialize sets up all subscriptions before it sets the flags' starting values. Every button
 * subscription filters presses out while TutorialPlayer.Playing is true. UIHidder.hidden is
 * combined with these flags to move the same elements off screen.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System;
using DG.Tweening;
using UnityEngine.UI;
using Tacticsoft;

public class GuiController: IInitializable
{
	[Inject("toilet")]
	public Subject<Unit> ToiletPressed;
	[Inject("case")]
	public Subject<Unit> CasePressed;
	[Inject("abacus")]
	public Subject<Unit> AbacusPressed;
	[Inject("safe")]
	public Subject<Unit> SafePressed;
	[Inject("Settings")]
	public Subject<Unit> SettingsPressed;
	[Inject("bucket")]
	public Subject<Unit> BucketPressed;
	[Inject("closeMenu")]
	public Subject<Unit> CloseMenu;

	[Inject("bucket")]
	public BottomButton BucketButton;

	[InjectOptional("moneyParent")]
	public GameObject moneyParent;

	[Inject]
	public TableView TableView;

	[Inject]
	TableButtons TableButtons;

	public IObservable<Unit> MenuButtonPressed;



	[Inject]
	public WindowManager WindowManager;

	[Inject]
	public TutorialPlayer TutorialPlayer;

	[Inject]
	public BottomPanel BottomPanel;



	[Inject]
	public BarygaVkController BarygaVkController;

	[Inject]
	public GameController GameController;

	[Inject]
	public TopPanel TopPanel;

	[Inject]
	public AchievementController AchievementController;

	[Inject]
	[NonSerialized]
	public GlobalStat GlobalStat;



	public ReactiveProperty<bool> ShowTable = new BoolReactiveProperty(false);
	public ReactiveProperty<bool> ShowBottomButtons = new BoolReactiveProperty(false);

	[InjectOptional("tableParent")]
	public GameObject TableParent;
	[InjectOptional("canvasFon")]
	public Image CanvasFon;
    [Inject]
    public OligarchParameters OligarchParameters;

	[PostInject]
	public void PostInject()
	{
		// Merges five of the press subjects into one stream; SettingsPressed is not part of it.
		MenuButtonPressed = Observable.Merge(ToiletPressed, CasePressed, AbacusPressed, BucketPressed, SafePressed);
	}

	public void Initialize()
	{
        // A bucket press opens SafeWindow; the callback handed to ShowWindow does nothing.
        BucketPressed.Where(unit => !TutorialPlayer.Playing.Value).Subscribe(_ => {
            WindowManager.ShowWindow<SafeWindow>(() => {
                return;
            });
        });

		var bucketRectTransform = BucketButton.GetComponent<RectTransform>();

        // CombineLatest emits only after all four sources have produced a value, then again on any
        // change.
        Observable.CombineLatest(ShowTable, TutorialPlayer.Playing, ShowBottomButtons, UIHidder.hidden, (show, tutor, bottom, hidden) => { return new { show, tutor, bottom, hidden }; })
            .Subscribe(obj =>
                {
                    // BucketIsActive is read when one of the four streams fires, so changing it
                    // alone does not move the button.
                    var show = !obj.show && obj.bottom && !obj.hidden && OligarchParameters.BucketIsActive;
                    // Kills the running slide so a new target does not fight an unfinished tween.
                    bucketRectTransform.DOKill();
                    // SetSpeedBased turns 500 into units per second: sliding from 100 to -70
                    // covers 170 units in about 0.34 s.
                    bucketRectTransform.DOAnchorPosX(show ? -70 : 100, 500).SetSpeedBased().SetEase(Ease.Linear);
                });

		var topRectTransform = TopPanel.GetComponent<RectTransform>();

        // Skip(1) drops the value delivered on subscribe, so the banner toggles only on later real
        // changes.
        ShowTable.DistinctUntilChanged().Skip(1).Subscribe(b =>
            {
                if(b)
					AdsManager.instance.ShowBanner();
                else
					AdsManager.instance.HideBanner();
            });

		var bottomPanelRectTransform = BottomPanel.GetComponent<RectTransform>();

		Observable.CombineLatest(ShowBottomButtons, UIHidder.hidden, (show, hidden) => { return new { show, hidden }; })
			.Subscribe(obj =>
				{
					var show = obj.show && !obj.hidden;
					bottomPanelRectTransform.DOKill();
					// The hidden position is twice the panel height below the anchor, e.g. height
					// 120 gives y = -240.
					bottomPanelRectTransform.DOAnchorPosY(show ? 0 : -(bottomPanelRectTransform.sizeDelta.y * 2), 500).SetSpeedBased().SetEase(Ease.Linear);
				});


		var tableParentRectTransform = TableParent.GetComponent<RectTransform>();

		// Captured once as the shown position; the hidden position is startY minus the table's
		// rect height.
		var startY = tableParentRectTransform.anchoredPosition.y;

		// Makes the first ShowTable emission snap into place with zero duration instead of
		// animating.
		var first = true;

		// Polls currentCityLevel every frame and emits only when it changes; levels 1, 3 and 7 get
		// the brown tint, the rest blue.
		var cityColor = GlobalStat.EveryUpdate().Select(l => GlobalStat.currentCityLevel).DistinctUntilChanged().Select(i =>
			{
				if (i == 1 || i == 3 || i == 7)
				{
					return (Color)new Color32(102, 55, 27, 97);
				}
				else
				{
					return (Color)new Color32(40, 80, 101, 128);
				}
			}).ToReadOnlyReactiveProperty();

        if (OligarchParameters.OligarchType == OligarchType.Tramp)
        {
            // Copies the city colour but keeps the image's current alpha, so the fades below alone
            // control opacity.
            cityColor.Subscribe(color =>
            {
                color.a = CanvasFon.color.a;
                CanvasFon.color = color;
            });
            CanvasFon.enabled = false;
        }

		ShowTable.Subscribe(b =>
			{
                // Closing the table asks AdsManager to try showing an ad.
                if(!b)
					AdsManager.instance.TryShowAd();
			    tableParentRectTransform.DOKill();
				// The table is activated before sliding in, and deactivated in OnComplete after
				// sliding out. The DOKill above stops an unfinished slide-out, so its deactivation
				// does not run.
				if(b && !tableParentRectTransform.gameObject.activeSelf)
					tableParentRectTransform.gameObject.SetActive(true);
			    tableParentRectTransform.DOAnchorPosY(b ? startY : startY - tableParentRectTransform.rect.size.y, first ? 0 : 0.4f) .OnComplete(() =>
			        {
			            if (!b)
			                tableParentRectTransform.gameObject.SetActive(false);
			        });

				if (OligarchParameters.OligarchType == OligarchType.Tramp)
				{
					CanvasFon.DOKill();
					if(b)
						CanvasFon.enabled = true;
					if (!b)
					{
						// Closing the table clears CheckTrampDialog.
						GlobalStat.CheckTrampDialog = false;
					}
					// Fades to the city colour's alpha when shown (97/255, about 0.38, for levels
					// 1, 3, 7) or to 0, then disables the image.
					CanvasFon.DOFade(b ? cityColor.Value.a : 0, 0.4f).OnComplete(() =>
						{
							if (!b)
								CanvasFon.enabled = false;
						});
				}

				first = false;
			});

		Observable.CombineLatest(UIHidder.hidden, ShowTable, (hidden, showTable) => new { hidden, showTable })
			.Subscribe(obj =>
				{
					moneyParent.transform.DOKill();
					// While the table is open the money display moves to local y -7.
					if (obj.showTable)
					{
						moneyParent.transform.DOLocalMoveY(-7, 0.4f);
					}
					else
					{
						// With the table closed, hiding the UI uses a slower 1.25 s move; iPad
						// gets smaller x offsets and scale.
						var duration = obj.hidden ? 1.25f : 0.4f;
                        if(OligarchParameters.IsIpad())
                        {
                            moneyParent.transform.DOLocalMoveY(!obj.hidden ? 0.7f : 0.7f, duration);
                            moneyParent.transform.DOLocalMoveX(!obj.hidden ? 0.9f : 1.04f, duration);
                            moneyParent.transform.DOScale(!obj.hidden ? 0.7f : 0.8f, duration);
                        }
                        else
                        {
						    moneyParent.transform.DOLocalMoveY(!obj.hidden ? 0.7f : 0.7f, duration);
						    moneyParent.transform.DOLocalMoveX(!obj.hidden ? 1.14f : 1.29f, duration);
						    moneyParent.transform.DOScale(!obj.hidden ? 0.9503843f : 1.1f, duration);
                        }
					}
				});

		// CloseMenu only hides the table.
		CloseMenu.Where(unit => !TutorialPlayer.Playing.Value).Subscribe(_ =>
			{
				ShowTable.Value = false;
			});


        // Starting state, set after every subscription above is in place.
        TableButtons.StatusTableButtons.Value = TableButtons.StatkaPoTableViev.Unknow;
        ShowTable.Value = false;
        ShowBottomButtons.Value = true;
        // These presses change which buttons TableButtons shows; none of them sets ShowTable here.
        CasePressed.Where(unit => !TutorialPlayer.Playing.Value).Subscribe(_ =>
        {
            TableButtons.SetPassiveButtons();
        });
        AbacusPressed.Where(unit => !TutorialPlayer.Playing.Value).Subscribe(_ =>
        {
            TableButtons.SetBillButtons();
        });
        SafePressed.Where(unit => !TutorialPlayer.Playing.Value).Subscribe(_ =>
        {
            TableButtons.SetSafeButtons();

        });
        SettingsPressed.Where(unit => !TutorialPlayer.Playing.Value).Subscribe(_ =>
        {
            TableButtons.SetSettingsButtons();
        });
        ToiletPressed.Where(unit => !TutorialPlayer.Playing.Value).Subscribe(_ =>
        {
            TableButtons.SetDonateButtons("head_donate");
        });

    }

}
