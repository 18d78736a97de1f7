// Builds what the scene file and the prefab assets would hold for the shop table: the three cell prefabs
// TableButtons instantiates (with every child object and inspector field their Awake and TableButtons use)
// and the Tacticsoft TableView with its ScrollRect and content.
//
// Names: TableButtons names each cell it shows after its icon sprite (billUpgradeIcon0..23,
// passiveUpgradeIcon0..23, safeUpgradeIcon0..23, mmm / lots_of_money / ... for the donate offers,
// settings_sound / settings_new_game / ... for the settings), and the cell's clickable object is its child
// "button", so "click billUpgradeIcon3/button" reaches a cell's button.
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class TablePrefabs
    {
        public const float Width = 600;

        /// <summary>Builds the three prefabs and sets them on TableButtons, as its inspector fields would be.</summary>
        public static void Assign(TableButtons tableButtons)
        {
            tableButtons.UpgradeCellPrefab = BuildUpgradeCell();
            tableButtons.SettingsCellPrefab = BuildSettingsCell();
            tableButtons.DonateCellPrefab = BuildDonateCell();
        }

        /// <summary>A TableView (with its ScrollRect and the ScrollRect's "Content") under the given parent.</summary>
        public static TableView BuildTableView(Transform parent, float height = 800)
        {
            var go = Child(parent, "TableView", Width, height);
            var scroll = go.AddComponent<ScrollRect>();
            scroll.content = (RectTransform)Child(go.transform, "Content", Width, 0).transform;
            return go.AddComponent<TableView>();
        }

        public static UpgradeCell BuildUpgradeCell()
        {
            var root = Root("UpgradeCell", 150);
            var back = Child(root.transform, "button", Width, 150);
            var cell = root.AddComponent<UpgradeCell>();
            cell.BackImage = back.AddComponent<Image>();
            back.AddComponent<Button>();
            cell.Icon = MakeImage(back, "Icon");
            cell.Circle = MakeImage(back, "Circle");
            cell.Title = MakeText(back, "Title");
            cell.Level = MakeText(back, "Level");
            cell.BillText = MakeText(back, "BillText");
            cell.UpgradeBoostText = MakeText(back, "UpgradeBoostText");
            cell.VmestimostText = MakeText(back, "VmestimostText");
            var priceButton = Child(back.transform, "PriceButton", 160, 60);
            cell.PriceButtonImage = priceButton.AddComponent<Image>();
            cell.Price = MakeText(priceButton, "Price");
            cell.PriceButtonSprites = new[] { Sprite.Blank("priceButton"), Sprite.Blank("priceButtonOff") };
            cell.TimerImage = MakeImage(back, "TimerImage");
            cell.TimerText = MakeText(cell.TimerImage.gameObject, "TimerText");
            cell.TimerCostText = MakeText(cell.TimerImage.gameObject, "TimerCostText");
            cell.TimerImage.gameObject.SetActive(false);
            return cell;
        }

        public static SettingsCell BuildSettingsCell()
        {
            var root = Root("SettingsCell", 100);
            var back = Child(root.transform, "button", Width, 100);
            var cell = root.AddComponent<SettingsCell>();
            cell.Back = back.AddComponent<Image>();
            back.AddComponent<Button>();
            cell.Icon = MakeImage(back, "Icon");
            cell.Sound = MakeImage(back, "Sound");
            cell.NewGame = MakeImage(back, "NewGame");
            cell.MiddleIcon = MakeImage(back, "MiddleIcon");
            cell.MiddleIcon.gameObject.SetActive(false);
            cell.SoloText = MakeText(back, "SoloText");
            cell.TitleText = MakeText(back, "TitleText");
            cell.DescriptionText = MakeText(back, "DescriptionText");
            cell.CostText = MakeText(back, "CostText");
            return cell;
        }

        public static DonateCell BuildDonateCell()
        {
            var root = Root("DonateCell", 150);
            var back = Child(root.transform, "button", Width, 150);
            var cell = root.AddComponent<DonateCell>();
            cell.Back = back.AddComponent<Image>();
            back.AddComponent<Button>();
            cell.Icon = MakeImage(back, "Icon");
            cell.NewGame = MakeImage(back, "NewGame");
            cell.Sound = MakeImage(back, "Sound");
            cell.MiddleIcon = MakeImage(back, "MiddleIcon");
            cell.NewGame.gameObject.SetActive(false);
            cell.Sound.gameObject.SetActive(false);
            cell.MiddleIcon.gameObject.SetActive(false);
            cell.TitleText = MakeText(back, "TitleText");
            cell.SoloText = MakeText(back, "SoloText");
            cell.DescriptionText = MakeText(back, "DescriptionText");
            var priceButton = Child(back.transform, "PriceButton", 160, 60);
            priceButton.AddComponent<Image>();
            cell.CostText = MakeText(priceButton, "CostText");
            cell.DiscountText = MakeText(priceButton, "DiscountText");
            cell.DiscountLine = MakeImage(priceButton, "DiscountLine").gameObject;
            cell.X3DiscountText = MakeText(back, "X3DiscountText");
            cell.DiscountLineX3 = MakeImage(back, "DiscountLineX3").gameObject;
            cell.DiscountIcon = MakeImage(back, "DiscountIcon");
            cell.DiscountTextType = MakeText(cell.DiscountIcon.gameObject, "DiscountTextType");
            cell.DiscountLayer = MakeImage(back, "DiscountLayer").gameObject;
            return cell;
        }

        /// <summary>A prefab root (no life cycle until instantiated) with a RectTransform of the row's height.</summary>
        static GameObject Root(string name, float height)
        {
            var root = Engine.Prefab(name, typeof(RectTransform));
            ((RectTransform)root.transform).sizeDelta = new Vector2(Width, height);
            return root;
        }

        static GameObject Child(Transform parent, string name, float width, float height)
        {
            var go = new GameObject(name, typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            go.transform.SetParent(parent, false);
            return go;
        }

        static Image MakeImage(GameObject parent, string name) =>
            Child(parent.transform, name, 100, 100).AddComponent<Image>();

        static Text MakeText(GameObject parent, string name) =>
            Child(parent.transform, name, 300, 40).AddComponent<Text>();
    }
}
