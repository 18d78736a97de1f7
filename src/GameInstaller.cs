using System.Collections.Generic;
using Tacticsoft;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// The scene's installer: binds the save, the scene's controllers, the VK connector of the platform and the
/// click streams of the named buttons, then starts the game once everything is injected and awake.
/// </summary>
public class GameInstaller : MonoInstaller, IInitializable
{
	public GameController GameController;
	public WindowManager WindowManager;
	public TutorialPlayer TutorialPlayer;
	public TutorchikPanel TutorchikPanel;
	public TutorialArrow TutorialArrow;
	public DiscountScript DiscountScript;
	public AnalyticsController AnalyticsController;
	public Message Message;
	public AudioController AudioController;
	public BarygaVkController BarygaVkController;
	public BottomPanel BottomPanel;
	public TopPanel TopPanel;
	public AchievementController AchievementController;
	public Callbacks Callbacks;
	public TableView TableView;
	public TableButtons TableButtons;
	public OligarchParameters OligarchParameters;

	/// <summary>
	/// Buttons whose click streams the game injects by the button's object name ("toilet", "close_safe" ...).
	/// </summary>
	public List<BottomButton> Buttons;

	public Image TopBack;
	public Image Darken;
	public Image CanvasFon;
	public Image SafeProgressGold;
	public Text DiscountText;
	public Text HardCurrency;
	public Text SpeedUpCost;
	public GameObject MoneyParent;
	public GameObject TableParent;
	public GameObject ProgressGreen;

	private GlobalStat globalStat;

	public override void InstallBindings()
	{
		// GlobalStat is bound first, so its PostInject runs before the components that read its cells.
		globalStat = GlobalStat.LoadStats();
		Container.Bind<GlobalStat>().FromInstance(globalStat);
		var guiController = new GuiController();
		Container.Bind<GuiController>().FromInstance(guiController);
		Container.Bind<OligarchParameters>().FromInstance(OligarchParameters);
		Container.Bind<IconsProvider>().FromInstance(new IconsProvider());
		Container.Bind<FbController>().FromInstance(new FbController());
		Container.Bind<IVkConnector>().FromInstance(Application.platform == RuntimePlatform.Android
			? (IVkConnector) new AndroidVkConnector()
			: new EditorVkConnector());

		Container.Bind<GameController>().FromInstance(GameController);
		Container.Bind<WindowManager>().FromInstance(WindowManager);
		Container.Bind<TutorialPlayer>().FromInstance(TutorialPlayer);
		Container.Bind<TutorchikPanel>().FromInstance(TutorchikPanel);
		Container.Bind<TutorialArrow>().FromInstance(TutorialArrow);
		Container.Bind<DiscountScript>().FromInstance(DiscountScript);
		Container.Bind<AnalyticsController>().FromInstance(AnalyticsController);
		Container.Bind<Message>().FromInstance(Message);
		Container.Bind<AudioController>().FromInstance(AudioController);
		Container.Bind<BarygaVkController>().FromInstance(BarygaVkController);
		Container.Bind<BottomPanel>().FromInstance(BottomPanel);
		Container.Bind<TopPanel>().FromInstance(TopPanel);
		Container.Bind<AchievementController>().FromInstance(AchievementController);
		Container.Bind<Callbacks>().FromInstance(Callbacks);
		Container.Bind<TableView>().FromInstance(TableView);
		Container.Bind<TableButtons>().FromInstance(TableButtons);

		foreach (var button in Buttons)
		{
			Container.Bind<BottomButton>().WithId(button.name).FromInstance(button);
			Container.Bind<Subject<Unit>>().WithId(button.name).FromInstance(button.ClickSubject);
		}

		Container.Bind<Image>().WithId("topBack").FromInstance(TopBack);
		Container.Bind<Image>().WithId("Darken").FromInstance(Darken);
		Container.Bind<Image>().WithId("canvasFon").FromInstance(CanvasFon);
		Container.Bind<Image>().WithId("safe_progress_gold").FromInstance(SafeProgressGold);
		Container.Bind<Text>().WithId("DiscountText").FromInstance(DiscountText);
		Container.Bind<Text>().WithId("HardCurrency").FromInstance(HardCurrency);
		Container.Bind<Text>().WithId("speed_up_cost").FromInstance(SpeedUpCost);
		Container.Bind<GameObject>().WithId("moneyParent").FromInstance(MoneyParent);
		Container.Bind<GameObject>().WithId("tableParent").FromInstance(TableParent);
		Container.Bind<GameObject>().WithId("progress_green").FromInstance(ProgressGreen);

		Container.Bind<IInitializable>().FromInstance(guiController);
		Container.Bind<IInitializable>().FromInstance(this);
	}

	/// <summary>
	/// Runs after GuiController.Initialize, once every component is injected and awake: the level cells are
	/// built before anything can buy, then the game starts.
	/// </summary>
	public void Initialize()
	{
		globalStat.Init();
		GameController.Initialize();
	}
}
