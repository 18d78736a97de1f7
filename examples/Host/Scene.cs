/*
 * Builds the game's whole scene in code and starts it: Load resets the engine, sets the screen
 * size, registers store prices, then calls Build, which creates every camera, controller, world
 * object, canvas panel and window, wires them to each other and fills the GameInstaller's fields.
 * SceneContext.Run then takes that installer and returns the container, and Load wraps both in a
 * Game. Small helpers (Go, Ui, Label, Button, Sprite, PrefabSprite, Drop, Window) do the repeated
 * object creation, and every BottomButton made through Build's local Named function is collected
 * into one list that the installer receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tacticsoft;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Host
{
    /// <summary>The running game: the scene's main objects and the container that joined them.</summary>
    public class Game
    {
        /// <summary>
        /// Set by Load from what SceneContext.Run returns; the resolving properties below depend on
        /// it.
        /// </summary>
        public DiContainer Container;
        public GameInstaller Installer;
        /// <summary>
        /// Resolved from the container on every read and never kept, unlike the four properties
        /// after it, which read fields Build filled in on the installer.
        /// </summary>
        public GlobalStat GlobalStat => Container.Resolve<GlobalStat>();
        public GameController GameController => Installer.GameController;
        public TutorialPlayer TutorialPlayer => Installer.TutorialPlayer;
        public WindowManager WindowManager => Installer.WindowManager;
        public TableButtons TableButtons => Installer.TableButtons;
        public GuiController GuiController => Container.Resolve<GuiController>();
        public IVkConnector VkConnector => Container.Resolve<IVkConnector>();
    }

    /// <summary>
    /// Builds the game's scene as the scene file would hold it (objects, components and inspector fields), then
    /// runs the scene context with the game's installer.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Layout size in canvas units; the canvas, full-screen backgrounds and panels are sized
        /// from these, whatever the device screen is.
        /// </summary>
        public const int Width = 640, Height = 1136;

        /// <summary>The device's screen in pixels; the canvas keeps the layout size above.</summary>
        public static int ScreenWidth = Width, ScreenHeight = Height;

        /// <summary>
        /// Steps run in a fixed order: reset, device screen size, BeginLoad, store prices, scene
        /// build, then the scene context run with the built installer; the returned Game holds the
        /// container and installer from the last two.
        /// </summary>
        public static Game Load(OligarchType type = OligarchType.Tramp, bool tutorial = true)
        {
            Engine.Reset();
            // The device size comes from ScreenWidth and ScreenHeight, which default to the layout
            // size but can be changed before Load.
            Screen.width = ScreenWidth;
            Screen.height = ScreenHeight;
            Engine.BeginLoad();
            FillStore();
            var installer = Build(type, tutorial);
            var container = SceneContext.Run(installer);
            return new Game { Container = container, Installer = installer };
        }

        /// <summary>The device's store catalogue: what each product costs there.</summary>
        static void FillStore()
        {
            // USD prices for each product id, registered with the purchasing layer before the
            // scene is built.
            var prices = new Dictionary<string, decimal>
            {
                ["DOUBLE_MONEY"] = 2.99m, ["DOUBLE_REVENUE"] = 1.99m, ["LOTS_OF_MONEY"] = 4.99m, ["MMM"] = 0.99m,
                ["CUT_A_MELON"] = 1.99m, ["LOTTERY"] = 0.99m, ["MALL"] = 9.99m, ["CELL"] = 9.99m, ["PRESS"] = 9.99m,
                ["HARD_PACK1"] = 0.99m, ["HARD_PACK2"] = 2.99m, ["HARD_PACK3"] = 4.99m, ["HARD_PACK4"] = 9.99m,
                ["HARD_PACK5"] = 2.99m, ["HILLARY"] = 29.99m, ["BLESSING"] = 7.99m
            };
            // Each of these five also gets a "_SELL" id at 30% of its price, rounded to cents:
            // HILLARY 29.99 × 0.3 = 8.997 gives 9.00, CUT_A_MELON 1.99 × 0.3 = 0.597 gives 0.60,
            // LOTTERY 0.99 × 0.3 = 0.297 gives 0.30.
            foreach (var sale in new[] { "CUT_A_MELON", "LOTTERY", "LOTS_OF_MONEY", "HILLARY", "BLESSING" })
                prices[sale + "_SELL"] = Math.Round(prices[sale] * 0.3m, 2);
            foreach (var p in prices)
                UnityEngine.Purchasing.UnityPurchasing.SetPrice(p.Key, p.Value, "USD");
        }

        /// <summary>
        /// Creates a named object with the given components; a null parent leaves it at the root.
        /// </summary>
        static GameObject Go(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            // Passing false keeps the local position, rotation and scale as set, rather than
            // keeping the world values under the new parent.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Puts a RectTransform first in the component list, so the object is created with a
        /// RectTransform as its transform and the cast below holds.
        /// </summary>
        static RectTransform Ui(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
        {
            var go = Go(name, parent, components.Prepend(typeof(RectTransform)).ToArray());
            var rt = (RectTransform)go.transform;
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(w, h);
            return rt;
        }

        /// <summary>
        /// Every label is 200 by 40 and starts with the given text, empty by default.
        /// </summary>
        static Text Label(string name, Transform parent, float x, float y, string text = "")
        {
            var t = Ui(name, parent, x, y, 200, 40, typeof(Text)).GetComponent<Text>();
            t.text = text;
            // Labels take no raycasts, so a label over a button does not swallow its click.
            t.raycastTarget = false;
            return t;
        }

        /// <summary>
        /// Every button gets an Image and a Button; asking for RectTransform returns the rect
        /// itself, otherwise the first component of type T on it, added when there is none (as for
        /// BottomButton or DiscountScript).
        /// </summary>
        static T Button<T>(string name, Transform parent, float x, float y, float w = 120, float h = 80) where T : Component
        {
            var rt = Ui(name, parent, x, y, w, h, typeof(Image), typeof(Button));
            return typeof(T) == typeof(RectTransform) ? (T)(Component)rt : rt.gameObject.GetComponent<T>() ?? rt.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// A sprite at a local position; z sets its depth under its parent.
        /// </summary>
        static GameObject Sprite(string name, Transform parent, float x, float y, float z = 0)
        {
            var go = Go(name, parent, typeof(SpriteRenderer));
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>
        /// Template objects made through Engine.Prefab, each with a blank sprite named after the
        /// template.
        /// </summary>
        static GameObject PrefabSprite(string name, params Type[] components)
        {
            var go = Engine.Prefab(name, components.Prepend(typeof(SpriteRenderer)).ToArray());
            go.GetComponent<SpriteRenderer>().sprite = UnityEngine.Sprite.Blank(name);
            return go;
        }

        /// <summary>
        /// Drop templates add a Rigidbody and a 0.5 by 0.5 by 1 box collider to the sprite.
        /// </summary>
        static GameObject Drop(string name)
        {
            var go = PrefabSprite(name, typeof(Rigidbody), typeof(BoxCollider));
            go.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 1);
            return go;
        }

        /// <summary>
        /// Every window is 560 by 700 at the canvas centre, with an Image and an Animator before
        /// the window component of type T.
        /// </summary>
        static T Window<T>(string name, Transform parent) where T : WindowBase
        {
            var rt = Ui(name, parent, 0, 0, 560, 700, typeof(Image), typeof(Animator));
            return rt.gameObject.AddComponent<T>();
        }

        static AudioClip Clip(string name) => new AudioClip { name = name };

        static GameInstaller Build(OligarchType type, bool tutorial)
        {
            var buttons = new List<BottomButton>();
            // Builds a BottomButton and records it in the buttons list, which becomes
            // installer.Buttons at the end; buttons made directly with Button are not recorded.
            BottomButton Named(string name, Transform parent, float x, float y, float w = 120, float h = 80)
            {
                var b = Button<BottomButton>(name, parent, x, y, w, h);
                buttons.Add(b);
                return b;
            }

            // Cameras and the event system.
            var camera = Go("Main Camera", null, typeof(Camera), typeof(CameraAdjuster));
            // The tag marks this camera as the main one for lookups by tag.
            camera.tag = "MainCamera";
            camera.transform.localPosition = new Vector3(0, 0, -10);
            // The camera of the "money" layer (the bills), sized for the layout's screen.
            var moneyCamera = Go("Money Camera", null, typeof(Camera));
            // The money camera is put on the layer named "money".
            moneyCamera.layer = LayerMask.NameToLayer("money");
            moneyCamera.transform.localPosition = new Vector3(0, 0, -10);
            Go("EventSystem", null, typeof(EventSystem));

            // The game's controllers.
            var game = Go("Game", null, typeof(InputManager), typeof(GameController), typeof(TutorialPlayer), typeof(AdsManager),
                typeof(Purchaser), typeof(AchievementController), typeof(BarygaVkController), typeof(TableButtons));
            // The installer lives on the same object as the controllers it is handed at the end of
            // Build.
            var installer = game.AddComponent<GameInstaller>();
            var analytics = Go("Analytics", null, typeof(AnalyticsController)).GetComponent<AnalyticsController>();
            var callbacks = Go("Callbacks", null, typeof(Callbacks)).GetComponent<Callbacks>();
            var audio = Go("Audio", null, typeof(AudioController)).GetComponent<AudioController>();
            audio.BgMusicSource = Go("BgMusic", audio.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            audio.BoostMusicSource = Go("BoostMusic", audio.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            // The boost track starts silent while the background track keeps its default volume.
            audio.BoostMusicSource.volume = 0;
            audio.duration = 1;
            audio.wooshSounds = new[] { Clip("woosh1"), Clip("woosh2"), Clip("woosh3") };
            audio.purchaseSound = Clip("purchase");
            audio.multiplierSound = Clip("multiplier");
            audio.mmmSound = Clip("mmm");
            audio.mmmCountdown60Sound = Clip("countdown60");
            audio.mmmCountdown5Sound = Clip("countdown5");

            // The world: city, money holder, the bill and the money rain.
            var world = Go("World", null);
            var gc = game.GetComponent<GameController>();
            // The tutorial flag comes straight from Load's parameter.
            gc.tutorial = tutorial;
            gc.tapTimeout = 0.5f;
            gc.content = Go("content", world.transform).transform;
            // The holder sits in the content object at (0, -2.44) with z -5.
            gc.holder = Sprite("holder", gc.content, 0, -2.44f, -5).GetComponent<SpriteRenderer>();
            var moneyParent = Go("moneyParent", world.transform);
            var pack = Go("pack", moneyParent.transform, typeof(MoneyPack));
            gc.packSprite = pack.GetComponent<MoneyPack>();
            // The three pack layers step up 0.05 in y and from z 6 to 5.5 to 5.2, so each later
            // layer sits nearer the camera at z -10.
            gc.packSprite.back = Sprite("back", pack.transform, 0, 0, 6).GetComponent<SpriteRenderer>();
            gc.packSprite.middle = Sprite("middle", pack.transform, 0, 0.05f, 5.5f).GetComponent<SpriteRenderer>();
            gc.packSprite.front = Sprite("front", pack.transform, 0, 0.1f, 5.2f).GetComponent<SpriteRenderer>();
            var city = Go("city", world.transform, typeof(CityNode));
            gc.cityNode = city.GetComponent<CityNode>();
            // Ten levels, level1 to level10, all at the same place (0, 2.5, 9) under the city.
            for (int i = 1; i <= 10; i++)
                gc.cityNode.levels.Add(Sprite("level" + i, city.transform, 0, 2.5f, 9));
            gc.cityNode.scrollingPart = Go("road", city.transform).transform;
            var label = Go("city_label", city.transform, typeof(MeshRenderer), typeof(TextMesh), typeof(SetLayer), typeof(LocalizedProfitSetter));
            label.GetComponent<TextMesh>().text = "+ сек";
            label.GetComponent<SetLayer>().layer = 5;
            city.AddComponent<ScaleAdjuster>();
            gc.mmm_countdown_5s = Go("mmm_countdown_5s", world.transform).transform;
            // Both countdown objects start inactive.
            gc.mmm_countdown_5s.gameObject.SetActive(false);
            gc.mmm_countdown_60s = Go("mmm_countdown_60s", world.transform).transform;
            gc.mmm_countdown_60s.gameObject.SetActive(false);
            gc.goldCash = Go("goldCash", world.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            var destroyer = Go("DropsDestroyer", world.transform, typeof(BoxCollider), typeof(DropsDestroyer));
            // A trigger slab 40 by 40 across and 2 thick, 9 units below the world's origin.
            destroyer.transform.localPosition = new Vector3(0, -9, 7);
            destroyer.GetComponent<BoxCollider>().isTrigger = true;
            destroyer.GetComponent<BoxCollider>().size = new Vector3(40, 2, 40);
            var counter = Go("MoneyCounter", world.transform, typeof(MoneyCounter));
            gc.moneyCounter = counter.GetComponent<MoneyCounter>();
            // Counters are made from a template with a TextMesh and a Counter component.
            gc.moneyCounter.counterSample = Engine.Prefab("counter", typeof(TextMesh), typeof(Counter));

            gc.billSample = PrefabSprite("bill");
            gc.goldBillSample = PrefabSprite("gold_bill");
            gc.dropSample0 = Drop("drop0");
            gc.dropSample1 = Drop("drop1");
            gc.mmmDrop0 = Drop("mmm_drop0");
            gc.mmmDrop1 = Drop("mmm_drop1");
            gc.goldDrop = Drop("gold_drop");
            gc.diamondDrop = Drop("diamond_drop");
            gc.popTextSample = Engine.Prefab("pop_text", typeof(TextMesh), typeof(PopText));
            GameObject Mult(string text)
            {
                // Each multiplier template is named "smult_" plus its text and shows that text, so
                // Mult("x5") gives "smult_x5" showing "x5".
                var go = Engine.Prefab("smult_" + text, typeof(TextMesh), typeof(PopMult));
                go.GetComponent<TextMesh>().text = text;
                return go;
            }
            gc.smult_x2 = Mult("x2");
            gc.smult_x3 = Mult("x3");
            gc.smult_x5 = Mult("x5");
            gc.smult_x20 = Mult("x20");
            gc.mult_X2 = PrefabSprite("mult_X2");
            gc.mult_X3 = PrefabSprite("mult_X3");
            gc.mult_X5 = PrefabSprite("mult_X5");
            gc.mult_MMM = PrefabSprite("mult_MMM");

            // The canvas: a screen-space overlay whose root sits at the screen's centre.
            var canvas = Ui("Canvas", null, Width / 2f, Height / 2f, Width, Height, typeof(Canvas));
            // The canvas is at (320, 568), half the layout size, and points at the main camera.
            canvas.GetComponent<Canvas>().worldCamera = camera.GetComponent<Camera>();
            var canvasFon = Ui("canvasFon", canvas, 0, 0, Width, Height, typeof(Image)).GetComponent<Image>();
            // The full-screen background takes no raycasts.
            canvasFon.raycastTarget = false;

            // Top panel: crystals, income, money digits, the discount banner.
            var top = Ui("TopPanel", canvas, 0, 500, Width, 136, typeof(TopPanel));
            var topBack = Ui("topBack", top, 0, 0, Width, 136, typeof(Image)).GetComponent<Image>();
            var hard = Label("HardCurrency", top, -220, 30);
            var display = Go("MoneyDisplay", top, typeof(MoneyDisplay)).GetComponent<MoneyDisplay>();
            display.MoneyIncome = Label("MoneyIncome", top, 0, -40);
            var tramp = Go("TrampMoney", top, typeof(TrampMoney)).GetComponent<TrampMoney>();
            // Sixteen digit labels, each inside its own 20 by 40 slot; slot i sits at x = -150 +
            // 20i, so slots run from -150 to 150.
            tramp.Digits = Enumerable.Range(0, 16).Select(i => Label("digit", Ui("slot" + i, top, -150 + i * 20, 30, 20, 40), 0, 0)).ToArray();
            var discount = Button<DiscountScript>("discount", canvas, 500, 380, 120, 60);
            var discountText = Label("DiscountText", discount.transform, 0, -30);

            // Bottom panel: the four menu tabs, settings and the bucket.
            // Anchored to the screen's bottom edge (the panel's own bottom on it), the bucket to the right edge, as the
            // game's slides (GuiController) expect.
            var bottom = Ui("BottomPanel", canvas, 0, 0, Width, 120, typeof(Image), typeof(BottomPanel));
            // Anchors and pivot at the bottom middle with a zero offset put the panel's bottom
            // edge on the canvas's bottom edge.
            bottom.anchorMin = bottom.anchorMax = bottom.pivot = new Vector2(0.5f, 0);
            bottom.anchoredPosition = Vector2.zero;
            var panel = bottom.GetComponent<BottomPanel>();
            panel.bottomCase = Named("case", bottom, -240, 0).gameObject;
            panel.bottomAbacus = Named("abacus", bottom, -110, 0).gameObject;
            panel.bottomSafe = Named("safe", bottom, 20, 0).gameObject;
            panel.bottomToilet = Named("toilet", bottom, 150, 0).gameObject;
            panel.settingMenu = Named("Settings", bottom, 260, 0, 80, 80).gameObject;
            var bucket = Named("bucket", canvas, 0, 0, 100, 100);
            var bucketRect = (RectTransform)bucket.transform;
            // With the anchor at the right edge's middle and the offset (100, -380), the bucket's
            // centre sits 100 units right of the canvas's right edge and 380 below its middle.
            bucketRect.anchorMin = bucketRect.anchorMax = new Vector2(1, 0.5f);
            bucketRect.anchoredPosition = new Vector2(100, -380);
            // The bucket's Bucket component gets a 60 by 21 image as its content.
            bucket.gameObject.AddComponent<Bucket>().Content = Ui("content", bucket.transform, 0, 0, 60, 21, typeof(Image)).GetComponent<Image>();
            Label("bucket_name", bucket.transform, 0, -60).gameObject.AddComponent<SAfeNameLocal>();

            // The shop table, closed under the screen until a menu button opens it.
            var tableParent = Ui("tableParent", canvas, 0, -60, Width, 900, typeof(Image));
            // The table view is built under tableParent and passed to the installer as TableView.
            var tableView = TablePrefabs.BuildTableView(tableParent);
            Named("closeMenu", tableParent, 260, 420, 80, 60);
            var tableButtons = game.GetComponent<TableButtons>();
            // The shared table templates are handed to the TableButtons component on the Game
            // object.
            TablePrefabs.Assign(tableButtons);

            // Tutorial: the character, its text box, the dimmed background, the hand and the arrow.
            var tutor = Go("TutorchikPanel", canvas, typeof(TutorchikPanel)).GetComponent<TutorchikPanel>();
            tutor.Fon = Ui("Fon", tutor.transform, 0, 0, Width, Height, typeof(Image)).GetComponent<Image>();
            tutor.Character = Ui("Character", tutor.transform, -200, -250, 240, 400, typeof(Image));
            tutor.TextBack = Ui("TextBack", tutor.transform, 80, -250, 480, 224, typeof(Image));
            tutor.Text = Label("Text", tutor.TextBack, 0, 0);
            // Two blank character sprites for the tutorial panel.
            tutor.PacanchickImages = new List<UnityEngine.Sprite> { UnityEngine.Sprite.Blank("character1"), UnityEngine.Sprite.Blank("character2") };
            var hand = Ui("Hand", tutor.transform, 259, -100, 100, 100);
            Ui("handImage", hand, 0, 0, 100, 100, typeof(Image)).GetComponent<Image>().raycastTarget = false;
            tutor.Hand = hand.gameObject;
            // TutRot gets the same hand, text box and text objects the panel uses.
            var rot = tutor.gameObject.AddComponent<TutRot>();
            rot.hand = hand.gameObject;
            rot.back = tutor.TextBack.gameObject;
            rot.text = tutor.Text.gameObject;
            // The background, character and text box start inactive; the hand stays active.
            tutor.Fon.gameObject.SetActive(false);
            tutor.Character.gameObject.SetActive(false);
            tutor.TextBack.gameObject.SetActive(false);
            // The arrow starts at x 10000, far outside the 640-wide canvas.
            var arrow = Ui("TutorialArrow", canvas, 10000, 0, 60, 60, typeof(Image), typeof(TutorialArrow));
            arrow.GetComponent<Image>().raycastTarget = false;

            // Windows and their dark backdrop.
            var windows = Ui("Windows", canvas, 0, 0, Width, Height);
            // Darken is the first child of Windows, so every window created after it is layered
            // above it.
            var darken = Ui("Darken", windows, 0, 0, Width, Height, typeof(Image)).GetComponent<Image>();
            var manager = windows.gameObject.AddComponent<WindowManager>();
            // Starts empty; the windows are added in one step once all of them are built.
            manager.windows = new List<WindowBase>();

            var rate = Window<RateScreen>("RateScreen", windows);
            Named("rate_now", rate.transform, -100, -250);
            Named("rate_later", rate.transform, 100, -250);
            Label("yes", rate.transform, -100, -300).gameObject.AddComponent<Yesl18n>();
            Label("no", rate.transform, 100, -300).gameObject.AddComponent<NoL18n>();

            var video = Window<ShowVideoWindow>("ShowVideoWindow", windows);
            video.title = Label("title", video.transform, 0, 300);
            video.youGot = Label("youGot", video.transform, 0, 200);
            video.name = Label("name", video.transform, 0, 100);
            video.wannaShare = Label("wannaShare", video.transform, 0, 0);
            video.PlayText = Label("PlayText", video.transform, 0, -200);
            Label("watch", video.transform, 0, -300).gameObject.AddComponent<Localithator>();
            // The play button calls the window's Click directly.
            Button<Button>("play", video.transform, 0, -250).onClick.AddListener(video.Click);

            var safe = Window<SafeWindow>("SafeWindow", windows);
            safe.SavingsText = Label("SavingsText", safe.transform, 0, 100);
            safe.IncomeText = Label("IncomeText", safe.transform, 0, 50);
            Named("close_safe", safe.transform, 240, 300, 60, 60);
            Named("safe_get_bigger", safe.transform, -120, -250);
            Named("safe_grab", safe.transform, 120, -250);
            var progressGreen = Ui("progress_green", safe.transform, 0, 0, 374, 28);
            // Ten 34 by 28 cells 37 apart, from x -168 to 165, inside the 374-wide bar.
            for (int i = 0; i < 10; i++)
                Ui("cell" + i, progressGreen, -168 + i * 37, 0, 34, 28, typeof(Image));
            // The gold bar starts with zero width and a height of 27.4.
            var progressGold = Ui("safe_progress_gold", safe.transform, 0, -40, 0, 27.4f, typeof(Image)).GetComponent<Image>();

            var achievement = Window<AchievementWindow>("AchievementWindow", windows);
            achievement.title = Label("title", achievement.transform, 0, 300);
            achievement.youGot = Label("youGot", achievement.transform, 0, 100);
            achievement.name = Label("name", achievement.transform, 0, 200);
            achievement.wannaShare = Label("wannaShare", achievement.transform, 0, 0);
            // The share group is created with a RectTransform so it can hold UI buttons.
            var share = Go("share", achievement.transform, typeof(RectTransform));
            var vk = Button<Button>("vk", share.transform, -100, -250);
            vk.onClick.AddListener(achievement.ClickVK);
            // Both share buttons carry ENG_NOT_VK as well as their click listeners.
            vk.gameObject.AddComponent<ENG_NOT_VK>();
            var fb = Button<Button>("fb", share.transform, 100, -250);
            fb.onClick.AddListener(achievement.ClickFB);
            fb.gameObject.AddComponent<ENG_NOT_VK>();

            // The iOS build's own achievement and leaderboard buttons.
            var ios = Go("AchievControlIOS", achievement.transform, typeof(RectTransform), typeof(AchievControlIOS)).GetComponent<AchievControlIOS>();
            Button<Button>("ios_achievements", ios.transform, -100, -320).onClick.AddListener(ios.OnAchiev);
            Button<Button>("ios_leaderboards", ios.transform, 100, -320).onClick.AddListener(ios.OnLider);

            var goodJob = Window<GoodJobWindows>("GoodJobWindows", windows);
            goodJob.title = Label("title", goodJob.transform, 0, 200);
            goodJob.description = Label("description", goodJob.transform, 0, 0);
            goodJob.img = Ui("img", goodJob.transform, 0, 100, 100, 100, typeof(Image)).GetComponent<Image>();
            goodJob.BtnText = Label("BtnText", goodJob.transform, 0, -250);

            var invite = Window<InviteFriendsWindow>("InviteFriendsWindow", windows);
            invite.content = Ui("content", invite.transform, 0, 0, 500, 600);
            // Rows are laid out at height 50, the same height as the entry template below.
            invite.content.gameObject.AddComponent<FastVerticalLayoutWithContentSizeFitter>().Height = 50;
            // Each friend entry is a 480 by 50 template with an Image, a Button and a name label.
            invite.entrySample = Engine.Prefab("friend", typeof(RectTransform), typeof(Image), typeof(Button));
            ((RectTransform)invite.entrySample.transform).sizeDelta = new Vector2(480, 50);
            Label("name", invite.entrySample.transform, 0, 0);

            var more = Window<MoreMoneyWindow>("MoreMoneyWindow", windows);
            more.packText = Label("packText", more.transform, 0, 0);
            more.buyButton = Button<Button>("buy_pack", more.transform, 0, -250);
            // The close button on this window is wired straight to the manager's CloseTopmost.
            Button<Button>("close_more", more.transform, 240, 300, 60, 60).onClick.AddListener(manager.CloseTopmost);

            var speedUp = Window<SpeedUpWindow>("SpeedUpWindow", windows);
            Named("speed_up_close", speedUp.transform, 240, 300, 60, 60);
            Named("speed_up_do", speedUp.transform, 0, -250);
            var speedUpCost = Label("speed_up_cost", speedUp.transform, 0, -300);

            var join = Window<JoinGroupWindows>("JoinGroupWindows", windows);
            Named("j_up_close", join.transform, 240, 300, 60, 60);
            Named("j_up_do", join.transform, 0, -250);

            var wall = Window<WallPostWindow>("WallPostWindow", windows);
            wall.postButton = Button<Button>("post", wall.transform, 0, -250);
            wall.closeButton = Button<Button>("close_post", wall.transform, 240, 300, 60, 60);

            // This one never runs WindowBase's PostInject (its override skips it), so the scene holds it off.
            join.gameObject.SetActive(false);
            // The manager's list follows this order, rate first and wall last, and includes the
            // inactive join window.
            manager.windows.AddRange(new WindowBase[] { rate, video, safe, achievement, goodJob, invite, more, speedUp, join, wall });

            // Messages, the purchase effect and the two UI hiders.
            var message = Ui("Message", canvas, 0, 300, 560, 88, typeof(Message)).GetComponent<Message>();
            message.Back = Ui("Back", message.transform, 0, 0, 560, 88, typeof(Image)).GetComponent<Image>();
            message.Icon = Ui("Icon", message.transform, 519, 0, 80, 80, typeof(Image)).GetComponent<Image>();
            message.IconText = Label("IconText", message.transform, 519, 0);
            message.CenterText = Label("CenterText", message.transform, 0, 0);
            var fx = Go("InappBayFx", canvas, typeof(FXObservibleLoop));
            // The purchase effect starts inactive.
            fx.SetActive(false);
            gc.InappBayFx = fx;
            gc.BoottomUIHider = Go("BottomUIHider", canvas, typeof(UIHidder)).GetComponent<UIHidder>();
            // Both hiders get the same multiplier of 3.
            gc.BoottomUIHider.multiplier = 3;
            gc.TopUIHider = Go("TopUIHider", canvas, typeof(UIHidder)).GetComponent<UIHidder>();
            gc.TopUIHider.multiplier = 3;

            installer.GameController = gc;
            installer.WindowManager = manager;
            installer.TutorialPlayer = game.GetComponent<TutorialPlayer>();
            installer.TutorchikPanel = tutor;
            installer.TutorialArrow = arrow.GetComponent<TutorialArrow>();
            installer.DiscountScript = discount;
            installer.AnalyticsController = analytics;
            installer.Message = message;
            installer.AudioController = audio;
            installer.BarygaVkController = game.GetComponent<BarygaVkController>();
            installer.BottomPanel = panel;
            installer.TopPanel = top.GetComponent<TopPanel>();
            installer.AchievementController = game.GetComponent<AchievementController>();
            installer.Callbacks = callbacks;
            installer.TableView = tableView;
            installer.TableButtons = tableButtons;
            // The oligarch type comes from Load's parameter; the other values are fixed for every
            // load.
            installer.OligarchParameters = new OligarchParameters
            {
                OligarchType = type,
                UseMoneyParent = true,
                BucketIsActive = true,
                MoneySymbol = "$",
                UiGrayMaterial = new Material("UiGray")
            };
            // Every BottomButton made through Named, including the close and action buttons inside
            // windows.
            installer.Buttons = buttons;
            installer.TopBack = topBack;
            installer.Darken = darken;
            installer.CanvasFon = canvasFon;
            installer.SafeProgressGold = progressGold;
            installer.DiscountText = discountText;
            installer.HardCurrency = hard;
            installer.SpeedUpCost = speedUpCost;
            installer.MoneyParent = moneyParent;
            installer.TableParent = tableParent.gameObject;
            // The progress bar goes to the installer as its game object, with the gold bar passed
            // separately as an Image.
            installer.ProgressGreen = progressGreen.gameObject;
            return installer;
        }
    }
}
