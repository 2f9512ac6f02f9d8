// UI half of scene 1. Names a player uses (`click NAME`, `show NAME`):
//  show HUD | Designer | Characters | Shop | SheepPage | Options | Achievements | Orders | Notifications | PackWindow | DailyReward | ...
//  HUD: CoinBar (shop coins), GetButtons, DesignerButton, CharactersButton, ShopButton, SheepButton, OptionsButton,
//   AchievementsButton, DecorateButton, BoostButton, DoubleCoinsButton, Wool FineWool SuperFineWool Silk (wool store),
//   Slot1..Slot5 (queue: buy a slot; click a filled one twice to take its design out), Pack0..Pack4 (packs)
//  Designer: Range1..Range4, one button per design named by its id (de_woolsocks...), CloseDesigner
//  Characters: SelectMC SelectGrandpa SelectDad SelectGrandma SelectBrother SelectMum, LevelUp, LevelUp10,
//   BoostSlot1 BoostSlot2 (inventory: Boost1.., CloseInventory), CloseCharacters
//  Shop: BoostsTab SheepTab ButtonsTab CoinsTab PacksTab WoolStoreTab TapPowerTab, Boost1..Boost4, BuyWoolSheep BuyFineSheep
//   BuySuperFineSheep BuySilkSheep, BuyButtons1..4, CoinDeal1..3, ShopPack0..4, X2Coins, UpgradeWool UpgradeFineWool
//   UpgradeSuperFineWool UpgradeSilk, BuyTapPower, CloseShop
//  SheepPage: WoolSheep FineSheep SuperFineSheep SilkSheep, CloseSheepPage | ButtonWindow: MoreButtons, CloseButtonWindow
//  Queue purchase: BuySlotCoins BuySlotButtons CloseSlotWindow | DoubleCoinWindow: BuyDoubleCoins CloseDoubleCoins
//  Options: slide Music/Fx, ResetProgress, CloseOptions | Achievements: CloseAchievements
//  Orders (tap OrderBox): StartOrder, Collect, CollectX2, SkipWait, Minus30Mins, CloseOrders
//  Decorating: DecorWindow DecorCounter DecorWall DecorGarden DecorShopSign, Decoration1.., CloseDecorationPanel, ExitDecorate
//  Popups: Notification1.., NewItemOk, WatchAd CloseBoost, Rate Later, BuyPack ClosePack, CloseReward,
//   AllowNotifications DenyNotifications; world bars: <Worker>Level, <Worker>Skip, <Worker>SkipButtons, <Worker>SkipAd
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Lorlara;
using Lorlara.Characters;
using Lorlara.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SheepShop
{
    static partial class GameScene
    {
        /// <summary>
        /// Root for the templates that components instantiate (range button, design card, boost
        /// card, notification, decoration card, progress bar, speech bubble); it is built with the
        /// same false flag the hidden windows use.
        /// </summary>
        static GameObject prefabs;

        /// <summary>
        /// Every UI object made here goes through U, so each one has a RectTransform.
        /// </summary>
        static GameObject U(string n, GameObject p, bool a = true)
        {
            var g = Obj(n, p, a);
            Add<RectTransform>(g);
            return g;
        }

        static Text Txt(string n, GameObject p, string t = "")
        {
            var x = Add<Text>(U(n, p));
            x.text = t;
            return x;
        }

        static Image Img(string n, GameObject p, bool a = true) => Add<Image>(U(n, p, a));

        /// <summary>
        /// Each button also gets an Image; later code reads b.image from tab and boost-slot
        /// buttons.
        /// </summary>
        static Button Btn(string n, GameObject p, UnityAction on = null, bool a = true)
        {
            var g = U(n, p, a);
            Add<Image>(g);
            var b = Add<Button>(g);
            if (on != null) b.onClick.AddListener(on);
            return b;
        }

        /// <summary>
        /// Gets component T from the object that Find returns for name n.
        /// </summary>
        static T C<T>(string n) => Find(n).GetComponent<T>();

        // Sets field/value pairs; a component given for a GameObject field gives its gameObject.
        static void S(object o, params object[] kv)
        {
            // Arguments come in name/value pairs, names at even indexes. When the named field is a
            // GameObject and a Button or Text is given, its gameObject is stored instead, so
            // S(shop, "x2CoinsButton", x2) fits either field type.
            for (int i = 0; i < kv.Length; i += 2)
            {
                var v = kv[i + 1];
                if (v is Component c && FieldOf(o.GetType(), (string)kv[i]).FieldType == typeof(GameObject)) v = c.gameObject;
                Set(o, (string)kv[i], v);
            }
        }

        // Gives each still-empty serialized Text/Image/Button/GameObject/Transform field of c a child named after it.
        static void Auto(Component c, GameObject parent = null)
        {
            parent = parent ?? c.gameObject;
            // Walks from c's own type up through its base types, stopping before MonoBehaviour, so
            // serialized fields declared in game base classes get filled too.
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(Inst))
                {
                    var ft = f.FieldType;
                    // Fields already set, for example by an earlier S, are left alone, as are
                    // fields that are neither public nor marked SerializeField.
                    if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    // Other field types get nothing. A Text field called title gets a child
                    // "title" under parent; Auto(ph, packWin) puts the PacksHolder's children
                    // under the pack window.
                    object v = ft == typeof(Text) ? Txt(f.Name, parent) : ft == typeof(Image) ? Img(f.Name, parent)
                        : ft == typeof(Button) ? Btn(f.Name, parent) : ft == typeof(GameObject) ? U(f.Name, parent)
                        : ft == typeof(Transform) ? U(f.Name, parent).transform : null;
                    if (v != null) f.SetValue(c, v);
                }
        }

        static Slider Sld(string n, GameObject p, Action<Slider> on)
        {
            var s = Add<Slider>(U(n, p));
            // The listener hands over the slider itself, so the handler reads its current value.
            s.onValueChanged.AddListener(_ => on(s));
            return s;
        }

        // Keeps instantiated UI findable by name: list items numbered, design buttons named by design id,
        // the progress bars and speech bubbles the workers and sheep make named after them.
        class Namer : MonoBehaviour
        {
            /// <summary>
            /// Pairs of a parent and a base name whose matching children get numbered.
            /// </summary>
            public List<(Transform, string)> lists = new List<(Transform, string)>();
            /// <summary>
            /// Transforms whose freshly cloned children get renamed after them.
            /// </summary>
            public List<Transform> owners = new List<Transform>();

            /// <summary>
            /// Strips "(Clone)" and swaps the prefix from for to on t and all its descendants;
            /// under an owner "Dad", "Progress(Clone)" becomes "Dad" and a descendant "ProgressX"
            /// becomes "DadX".
            /// </summary>
            static void Rename(Transform t, string from, string to)
            {
                t.name = t.name.Replace("(Clone)", "");
                if (t.name.StartsWith(from)) t.name = to + t.name.Substring(from.Length);
                foreach (Transform c in t) Rename(c, from, to);
            }

            /// <summary>
            /// LateUpdate runs after the frame's Updates, so objects instantiated during the frame
            /// have their names before the next command looks them up.
            /// </summary>
            void LateUpdate()
            {
                foreach (var (p, b) in lists)
                {
                    // Numbering restarts for each parent and follows sibling order. Two
                    // "Boost(Clone)" children become "Boost1" and "Boost2", and removing one
                    // renumbers the rest; names already numbered still match the base and keep
                    // their places.
                    int k = 0;
                    foreach (Transform c in p)
                        if (c.name.StartsWith(b)) c.name = b + ++k;
                }
                // The true argument includes inactive cards. A card's button takes its design's
                // Id, and cards with no design yet are skipped.
                foreach (var d in GetComponentsInChildren<DesignUI>(true))
                    if (FieldOf(typeof(DesignUI), "design").GetValue(d) is Design x)
                        ((Button)FieldOf(typeof(DesignUI), "button").GetValue(d)).name = x.Id;
                foreach (var o in owners)
                    foreach (Transform c in o)
                        if (c.name.EndsWith("(Clone)")) Rename(c, c.name.StartsWith("Progress") ? "Progress" : "Speech", o.name);
            }
        }

        // Starts the GameManager after every other object of the scene has woken (it reads their instances in Awake),
        // then has the options open for the first frame, so they load the kept volumes and set the mixer, and closes them.
        class Starter : MonoBehaviour
        {
            public GameObject target, options;
            void Awake() { target.SetActive(true); options.SetActive(true); }
            void Update() { options.SetActive(false); enabled = false; }
        }

        /// <summary>
        /// Builds the whole canvas and wires each component's serialized fields by field name
        /// through S, Set and Auto. World objects such as GameManager, OrderBox, the stations,
        /// workers and sheep are looked up by name, so they must exist before this runs. Field
        /// names passed to S must match the components' fields exactly as they are spelled there.
        /// </summary>
        static void BuildUi()
        {
            prefabs = Obj("Prefabs", null, false);
            var gm = C<GameManager>("GameManager");
            var canvas = U("UI", null);
            Add<Canvas>(canvas);
            var namer = Add<Namer>(canvas);
            var ui = Add<UserInterface>(canvas);
            var loading = U("Loading", null);
            Add<Canvas>(loading);
            loading.tag = "MenuCanvas";
            Txt("LoadingText", loading, "LOADING...");
            // Opens the shop, then switches to tab t, where t indexes the tn order below: CoinBar
            // uses 3 (CoinsTab), MoreButtons 2 (ButtonsTab), the wool icons 5 (WoolStoreTab).
            UnityAction Tab(int t) => () => { ui.OpenShop(); ui.GetShop().ChangeTab(t); };
            var iap = Add<IapManager>(Obj("Iap"));
            Add<AdMobAdManager>(Obj("AdMob"));

            // HUD
            var hud = U("HUD", canvas);
            var coinBar = Btn("CoinBar", hud, Tab(3));
            var buttonBar = U("ButtonBar", hud);
            var xpBar = U("XpBar", hud);
            var woolIcons = U("WoolIcons", hud);
            string[] wn = { "Wool", "FineWool", "SuperFineWool", "Silk" };
            // Only the first wool icon starts active.
            var wool = wn.Select((n, i) => Btn(n, woolIcons, Tab(5), i == 0)).ToArray();
            var woolText = wool.Select(b => Txt(b.name + "Count", b.gameObject)).ToArray();
            var anim = wool.Select(b => Add<Animator>(b.gameObject)).ToArray();
            var queBar = U("Queue", hud);
            // Five queue slots. Slots 1 to 3 are charged in Coins and slots 4 and 5 in Buttons, so
            // Slot3 costs 500 coins and Slot5 50 buttons; only Slot1 starts active.
            int[] slotCost = { 0, 0, 500, 20, 50 };
            var slots = slotCost.Select((cost, i) =>
            {
                var b = Btn("Slot" + (i + 1), queBar, null, i == 0);
                Img("SlotItem", b.gameObject, false);
                var q = Add<Lorlara.Queue>(b.gameObject);
                S(q, "queueNumber", i, "userInterface", ui, "currency", i < 3 ? Currency.Coins : Currency.Buttons, "cost", cost,
                    "deleteIcon", Img("SlotRemove", b.gameObject));
                q.deleteIcon.enabled = false;
                return q;
            }).ToArray();
            // Links each slot to the next one; Slot5 has no nextQueue.
            for (int i = 0; i < 4; i++) slots[i].nextQueue = slots[i + 1].gameObject;
            var designBtn = Btn("DesignerButton", hud, ui.OpenDesigner);
            var charBtn = Btn("CharactersButton", hud, ui.OpenCharacters);
            var shopBtn = Btn("ShopButton", hud, ui.OpenShop);
            var sheepBtn = Btn("SheepButton", hud, ui.OpenSheepPage);
            var optBtn = Btn("OptionsButton", hud, ui.OpenOptionsWindow);
            Btn("AchievementsButton", hud, ui.OpenAchievmentsWindow);
            var decoBtn = Btn("DecorateButton", hud);
            var boostBtn = Btn("BoostButton", hud);
            Btn("DoubleCoinsButton", hud, ui.OpenDoubleCoinWindow);
            var packs = U("Packs", hud);
            var boostOn = U("BoostActive", hud, false);
            Txt("BoostActiveText", boostOn, "2X COINS ACTIVE!");

            var fade = Img("Fade", canvas, false);

            // Designer
            var des = U("Designer", canvas, false);
            var designer = Add<Designer>(des);
            var ranges = U("Ranges", des);
            var scroll = Add<ScrollRect>(U("Designs", des));
            var pages = U("DesignPages", scroll.gameObject);
            var closeDes = Btn("CloseDesigner", des, ui.CloseTabs);
            var rangeBtn = Btn("Range", prefabs);
            Txt("RangeTitle", rangeBtn.gameObject);
            Img("RangeBorder", rangeBtn.gameObject);
            var card = U("Design", prefabs);
            var dui = Add<DesignUI>(card);
            var locked = U("Locked", card);
            // S runs before Auto so that Auto only makes placeholders for the card fields S left
            // empty; the wool icons are sprites named after the four wools.
            S(dui, "lockedOverlay", locked, "lockedText", Txt("LockedText", locked), "button", Btn("Make", card), "showButton", Btn("Info", card), "woolIcons", wn.Select(Spr).ToArray());
            Auto(dui);
            S(designer, "scrollRect", scroll, "designRangeContent", U("DesignPage", prefabs), "rangeButtonUI", rangeBtn,
                "designRangeButtonParent", ranges.transform, "designUi", card, "designRangeConentParent", pages.transform, "uiManager", ui,
                "lockedColor", Color.gray, "rangeButtonBorderLines", Enumerable.Range(0, 4).Select(i => Spr("RangeBorder" + i)).ToArray());
            Auto(designer);
            // Range buttons the designer creates under Ranges come out as Range1, Range2 and so
            // on.
            namer.lists.Add((ranges.transform, "Range"));

            // Characters
            var ch = U("Characters", canvas, false);
            var ct = Add<CharacterTab>(ch);
            var sel = U("CharacterSelection", ch);
            string[] who = { "MC", "Grandpa", "Dad", "Grandma", "Brother", "Mum" };
            // Each selection button passes its index in who to LoadCharacter.
            var selBtn = who.Select((n, i) => Btn("Select" + n, sel, () => ct.LoadCharacter(i))).ToArray();
            // sheets, sheetField and up are parallel to who by index; reordering one of them pairs
            // a character with another character's data or sound.
            ScriptableObject[] sheets = { Asset<MC>("MC"), Asset<Grandpa>("Grandpa"), Asset<Dad>("Dad"), Asset<Grandma>("Grandma"), Asset<Brother>("Brother"), Asset<Mum>("Mum") };
            string[] sheetField = { "mcData", "grandpaData", "dadData", "grandmaData", "brotherData", "mumData" };
            FxClips[] up = { FxClips.LevelUp_Mc, FxClips.LevelUp_Grandad, FxClips.LevelUp_Dad, FxClips.LevelUp_Gran, FxClips.LevelUp_Brother, FxClips.LevelUp_Mum };
            ct.characters = who.Select((n, i) =>
            {
                var c = new Character
                {
                    name = i == 0 ? "Libby" : n, characterType = (CharacterType)Enum.Parse(typeof(CharacterType), i == 1 ? "Granddad" : n),
                    portrait = Spr(n), charcterInstane = C<Worker>(n), selectSound = FxClips.Select_Mc, levelupSound = up[i],
                    selectionUI = U("Selected", selBtn[i].gameObject)
                };
                Set(c, sheetField[i], sheets[i]);
                return c;
            }).ToArray();
            var inv = U("Inventory", ch, false);
            var invContent = U("InventoryContent", inv);
            // Hides the inventory directly instead of going through the UserInterface.
            Btn("CloseInventory", invContent, () => inv.SetActive(false));
            var boostCard = Btn("Boost", prefabs);
            Auto(Add<NewInventoryItem>(boostCard.gameObject));
            var lu = Btn("LevelUp", ch, ct.LevelUpCoins);
            var lu10 = Btn("LevelUp10", ch, ct.LevelUpButtons);
            var closeCh = Btn("CloseCharacters", ch, ui.CloseTabs);
            var boostSlots = new[] { 1, 2 }.Select(i => Btn("BoostSlot" + i, ch, ct.OpenInventory)).ToArray();
            foreach (var b in boostSlots) Img(b.name + "Icon", b.gameObject);
            // Each pulse targets the image of its own boost slot.
            ct.boostPrompt1 = Add<ImageLightPulse>(boostSlots[0].gameObject);
            ct.boostPrompt2 = Add<ImageLightPulse>(boostSlots[1].gameObject);
            ct.boostPrompt1.targetImage = boostSlots[0].image;
            ct.boostPrompt2.targetImage = boostSlots[1].image;
            S(ct, "inventoryParent", inv, "inventoryContent", invContent.transform, "inventoryUi", boostCard, "levelUpCoins", lu,
                "levelUpCoinsText", Txt("LevelUpCost", lu.gameObject), "levelUpButtons", lu10, "levelUpButtonsText", Txt("LevelUp10Cost", lu10.gameObject),
                "boostParticleEffect", Obj("BoostFx", prefabs), "boost1", boostSlots[0].image, "boost2", boostSlots[1].image);
            Auto(ct);
            namer.lists.Add((invContent.transform, "Boost"));

            // Shop
            var shopGo = U("Shop", canvas, false);
            var shop = Add<Shop>(shopGo);
            shop.tabsRoot = U("ShopTabs", shopGo);
            string[] tn = { "BoostsTab", "SheepTab", "ButtonsTab", "CoinsTab", "PacksTab", "WoolStoreTab", "TapPowerTab" };
            // Each tab button calls ChangeTab with its own index in tn.
            var tabs = tn.Select((n, i) => Btn(n, shop.tabsRoot, () => shop.ChangeTab(i))).ToArray();
            // Seven pages, one per tab and in tab order; only the boosts page starts active.
            var page = new[] { "ShopBoosts", "ShopSheep", "ShopButtons", "ShopCoins", "ShopPacks", "WoolStore", "TapPower" }.Select((n, i) => U(n, shopGo, i == 0)).ToArray();
            // Chooses which tab buttons go into the shop's tabs and highlights arrays, in this
            // order: 1 SheepTab, 5 WoolStoreTab, 6 TapPowerTab, 0 BoostsTab.
            int[] g = { 1, 5, 6, 0 };
            var boostContent = U("BoostContent", page[0]);
            // This list and the inventory list both number their children Boost1 and up, so a name
            // like Boost1 can exist twice; lookups by name pick the first active one.
            namer.lists.Add((boostContent.transform, "Boost"));
            string[] sheepName = { "WoolSheep", "FineSheep", "SuperFineSheep", "SilkSheep" };
            // A shop or sheep-page card: a button with an InventoryUI, a hidden "<name>Locked"
            // cover, and placeholders for its other fields.
            InventoryUI Card(string n, GameObject p)
            {
                var b = Btn(n, p);
                var c = Add<InventoryUI>(b.gameObject);
                S(c, "lockedCover", U(n + "Locked", b.gameObject, false));
                Auto(c);
                return c;
            }
            var shopSheep = sheepName.Select(n => Card("Buy" + n, page[1])).ToArray();
            var buyButtons = Enumerable.Range(0, 4).Select(i =>
            {
                // The name is 1-based but the index passed is 0-based, so BuyButtons1 calls
                // iap.BuyButtons(0).
                var b = Btn("BuyButtons" + (i + 1), page[2], () => iap.BuyButtons(i));
                foreach (var n in new[] { "Icon", "Amount", "Label" }) U("Bundle" + n, b.gameObject);
                Txt("BundlePrice", b.gameObject);
                return b.gameObject;
            }).ToArray();
            // Each tuple is (buttonsAmount, timesAmount); in all three the second value is a
            // quarter of the first.
            var deals = new[] { (10, 2.5f), (50, 12.5f), (200, 50f) }.Select((d, i) =>
            {
                var b = Btn("CoinDeal" + (i + 1), page[3]);
                var cp = Add<CoinPurchase>(b.gameObject);
                b.onClick.AddListener(cp.Buy);
                S(cp, "designer", designer, "title", Txt("CoinDealTitle", b.gameObject), "buttonsAmount", d.Item1, "timesAmount", d.Item2);
                return cp;
            }).ToArray();
            var shopPacks = U("ShopPackList", page[4]);
            var x2 = Btn("X2Coins", page[4], iap.Buy2xCoins);
            S(shop, "characterTab", ct, "boostUIElement", boostCard, "boostContentHolder", boostContent.transform, "iap", iap,
                "boostsTab", page[0], "sheepTab", page[1], "buttonsTab", page[2], "coinsTab", page[3], "packsTab", page[4], "woolStore", page[5], "tapPower", page[6],
                "tabs", g.Select(i => tabs[i].image).ToArray(), "highlights", g.Select(i => U("Highlight", tabs[i].gameObject)).ToArray(),
                "tabColors", new[] { Spr("TabOff"), Spr("TabOn") }, "buttonsPurchase", buyButtons, "coinPurchases", deals,
                "packsHolder", shopPacks.transform, "x2CoinsButton", x2, "x2CoinPrice", Txt("X2Price", x2.gameObject), "x2coinsDesc", Txt("X2Desc", page[4], "DOUBLE COINS FOREVER"));
            for (int i = 0; i < 4; i++)
            {
                // The card field is 1-based and the lock field 0-based: for i = 0 this sets sheep1
                // and sheep0Lock.
                S(shop, "sheep" + (i + 1), shopSheep[i].GetComponent<Button>(), "sheep" + i + "Lock", FieldOf(typeof(InventoryUI), "lockedCover").GetValue(shopSheep[i]));
                string p = new[] { "wool", "fine", "superFine", "silk" }[i];
                var row = U(wn[i] + "Store", page[5]);
                var upg = Btn("Upgrade" + wn[i], row);
                // Field names are built from the prefix, so i = 1 sets fineCoin, fineCoinCost,
                // fineMessage and so on; for i = 2 the arrow field is superArrow rather than
                // superFineArrow.
                S(shop, p + "Coin", upg, p + "CoinCost", Txt(wn[i] + "StoreCost", upg.gameObject), p + "Message", Txt(wn[i] + "StoreMessage", row),
                    p + "Locked", U(wn[i] + "StoreLocked", row, false), (i == 2 ? "super" : p) + "Arrow", U(wn[i] + "StoreArrow", row), p + "Count", Txt(wn[i] + "StoreCount", row));
            }
            var tp = Btn("BuyTapPower", page[6]);
            S(shop, "tapPowerPurchase", tp, "tapPowerUpCost", Txt("TapPowerCost", tp.gameObject), "multiplierToBuy", Txt("NextTapPower", page[6]), "curTapPower", Txt("TapPowerNow", page[6]));
            var closeShop = Btn("CloseShop", shopGo, ui.CloseTabs);

            // Packs
            var ph = Add<PacksHolder>(Obj("PacksHolder"));
            for (int i = 0; i < 5; i++)
            {
                // A for loop has one shared i, so without this per-pass copy every pack button
                // would call OpenPack(5) after the loop ends.
                int k = i;
                Btn("Pack" + i, packs, () => ph.OpenPack(k));
                Btn("ShopPack" + i, shopPacks, () => ph.OpenPack(k));
            }
            var packWin = U("PackWindow", canvas, false);
            Btn("ClosePack", packWin, () => packWin.SetActive(false));
            // The last argument fills chocolateBars, coffee and bananas alike, so GOLD PACK gives
            // 1000 buttons, 500000 coins and 8 of each.
            Pack P(string n, int b, long c, int k) => new Pack { packName = n, buttons = b, coins = c, chocolateBars = k, coffee = k, bananas = k };
            S(ph, "packs", new[] { P("LIMITED PACK", 100, 10000, 3), P("STARTER PACK", 50, 2000, 1), P("BRONZE PACK", 150, 20000, 2), P("SILVER PACK", 400, 100000, 4), P("GOLD PACK", 1000, 500000, 8) },
                "ui", ui, "iap", iap, "characterTab", ct, "packsList", packs, "packWindow", packWin, "packListHolder", packs.transform,
                "timedPackCountdown", Txt("PackTimer", packWin), "button", Btn("BuyPack", packWin, ph.BuyPack));
            Auto(ph, packWin);

            // Sheep page, button window, queue purchase, double coins
            var sheepPage = U("SheepPage", canvas, false);
            // The sheep page cards are named without the Buy prefix, so WoolSheep here and
            // BuyWoolSheep in the shop stay apart.
            Set(C<SheepManager>("GameManager"), "sheepCards", sheepName.Select(n => Card(n, sheepPage)).ToArray());
            Btn("CloseSheepPage", sheepPage, ui.CloseTabs);
            var buttonWin = U("ButtonWindow", canvas, false);
            Txt("ButtonWindowText", buttonWin, "GET MORE BUTTONS!");
            Btn("MoreButtons", buttonWin, Tab(2));
            Btn("CloseButtonWindow", buttonWin, ui.CloseTabs);
            var slotWin = U("SlotWindow", canvas, false);
            // Both purchase buttons start hidden and get no listener here.
            var slotCoins = Btn("BuySlotCoins", slotWin, null, false);
            var slotButtons = Btn("BuySlotButtons", slotWin, null, false);
            Btn("CloseSlotWindow", slotWin, ui.CloseQueuePurchaseWindow);
            var dcWin = U("DoubleCoinWindow", canvas, false);
            Txt("DoubleCoinText", dcWin, "DOUBLE ALL COINS FOREVER!");
            Btn("BuyDoubleCoins", dcWin, iap.Buy2xCoins);
            Btn("CloseDoubleCoins", dcWin, ui.CloseDoubleCoinWindow);

            // Options
            var optGo = U("Options", canvas, false);
            var opt = Add<Options>(optGo);
            opt.musicSlider = Sld("Music", optGo, opt.UpdateMusic);
            opt.fxSlider = Sld("Fx", optGo, opt.UpdateFx);
            opt.mixer = new AudioMixer();
            // Both sliders map onto the range -40 to 0.
            opt.minMusicVol = opt.minFxVol = -40;
            opt.maxMusicVol = opt.maxFxVol = 0;
            Btn("ResetProgress", optGo, gm.ResetProgress);
            Btn("CloseOptions", optGo, ui.CloseTabs);

            // Achievements
            var am = Add<AchievementManager>(Obj("AchievementManager"));
            am.root = U("Achievements", canvas, false);
            am.todoContent = U("ToDo", am.root).transform;
            am.completedContent = U("Completed", am.root).transform;
            am.showUI = false;
            var achCloser = Btn("CloseAchievements", am.root, am.CloseAchivementWindow);
            // Listeners run in the order added: the manager's own close first, then CloseTabs.
            achCloser.onClick.AddListener(ui.CloseTabs);
            am.cardTemplate = U("Achievement", prefabs);
            Auto(Add<AchievementCardEditor>(am.cardTemplate));
            Auto(am);
            // Reads achievements from the resources folder. A missing property throws, an unknown
            // enum name throws in Enum.Parse, and targetFloat and xpReward must be JSON numbers.
            var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(Engine.ResourcesFolder, "AchievementManager.json"))).RootElement;
            string Str(JsonElement e, string k) => e.GetProperty(k).GetString();
            foreach (var e in json.GetProperty("achievementList").EnumerateArray())
                am.achievementList.Add(new Achievement
                {
                    id = Str(e, "id"), title = Str(e, "title"), icon = Spr(Str(e, "icon")), targetKey = Enum.Parse<AchievementValues>(Str(e, "targetKey")),
                    targetFloat = e.GetProperty("targetFloat").GetSingle(), xpReward = e.GetProperty("xpReward").GetInt32()
                });
            foreach (var e in json.GetProperty("trackedData").EnumerateArray())
                am.trackedData.Add(new TrackedAchievementData { key = Enum.Parse<AchievementValues>(Str(e, "key")) });

            // Orders
            var orders = Add<Orders>(Obj("OrderManager"));
            var oTab = U("Orders", canvas, false);
            // All four order panels start hidden; indexes 0 to 3 are new, in progress, complete
            // and waiting, and OSet and S below rely on that order.
            var oGroups = new[] { "NewOrder", "OrderInProgress", "OrderComplete", "OrderWaiting" }.Select(n => U(n, oTab, false)).ToArray();
            var startOrder = Btn("StartOrder", oGroups[0], () => orders.StartOrder());
            void OSet(int grp, params string[] fields)
            {
                foreach (var f in fields)
                    Set(orders, f, FieldOf(typeof(Orders), f).FieldType == typeof(Image) ? Img(f, oGroups[grp]) : FieldOf(typeof(Orders), f).FieldType == typeof(Text) ? Txt(f, oGroups[grp]) : null);
            }
            OSet(0, "designIcon", "orderAmountNeeded", "orderPrice", "timeToCompleteWholeOrder");
            OSet(1, "inProgressDesignIcon", "inProgressDesignLeft", "inProgressCash", "inProgressTimeLeft");
            OSet(2, "collectCoins");
            OSet(3, "remaningTimeForOrder", "buttonPrice");
            // OrderBox, OrderSide, OrderBoxText, OrderTimeText and OrderExtension must already
            // exist in the world.
            S(orders, "settings", Asset<OrderSettings>("OrderSettings"), "fadedOutColor", new Color(1, 1, 1, 0.4f), "box", Find("OrderBox"),
                "sideSprite", C<SpriteRenderer>("OrderSide"), "boxText", C<Text>("OrderBoxText"), "timeText", C<Text>("OrderTimeText"),
                "extension", Find("OrderExtension"), "outline", C<SpriteOutline>("OrderBox"), "squash", C<Lorlara.Sprites.SpriteSquash>("OrderBox"),
                "uiTab", oTab, "orderInTab", oGroups[0], "orderInProgressTab", oGroups[1], "orderCompleteTab", oGroups[2], "orderWaitingTab", oGroups[3],
                "collect", Btn("Collect", oGroups[2]), "collectx2", Btn("CollectX2", oGroups[2]), "minus30mins", Btn("Minus30Mins", oGroups[3]), "skipWait", Btn("SkipWait", oGroups[3]));
            Btn("CloseOrders", oTab, orders.CloseUi);

            // Decorations
            var dm = Add<DecorationManager>(Obj("DecorationManager"));
            // The HUD button and ExitDecorate both call DecorationButtonPressed.
            decoBtn.onClick.AddListener(dm.DecorationButtonPressed);
            var mode = U("DecorationMode", canvas, false);
            Btn("ExitDecorate", mode, dm.DecorationButtonPressed);
            var icons = U("LocationIcons", mode);
            var panel = U("DecorationPanel", mode, false);
            var list = U("DecorationList", panel);
            Btn("CloseDecorationPanel", panel, dm.CloseDecorationLocation);
            var decs = Asset<Decorations>("Decorations");
            var decoCard = Btn("Decoration", prefabs);
            var du = Add<DecorationUI>(decoCard.gameObject);
            // Set before Auto so that Auto doesn't add a second child for the button field.
            Set(du, "button", decoCard);
            Auto(du);
            // Each instantiated copy wires its own button to its own DecorationUI when it wakes.
            Add<DecorationRelay>(decoCard.gameObject);
            namer.lists.Add((list.transform, "Decoration"));
            // Location i gets a button named "Decor" plus its name without spaces, placed where
            // world object "Decor{i}_0" is. It holds every decoration whose Position is i, and
            // decoration item 3 at location 1 uses world object "Decor1_3".
            var locs = Asset<DecorationLocations>("DecorationLocations").dataArray.Select((l, i) =>
            {
                var b = Btn("Decor" + l.Name.Replace(" ", ""), icons, () => dm.OpenDecorationLocation(i));
                b.transform.position = Find($"Decor{i}_0").transform.position;
                return new DecorationManager.DecorationLocation
                {
                    name = l.Name, id = i, button = b,
                    decorations = decs.dataArray.Where(d => d.Position == i).Select(d => new DecorationManager.Decoration { id = d.Item, worldObject = Find($"Decor{i}_{d.Item}") }).ToList()
                };
            }).ToList();
            S(dm, "darkColor", Color.gray, "decorationData", decs, "decorationLocationData", Asset<DecorationLocations>("DecorationLocations"),
                "decorationLocations", locs, "decorationModeObjects", mode, "decorationLocationIcons", icons, "decorationSelectorPanel", panel,
                "uiToHide", new[] { hud }, "decorationUI", decoCard, "decorationUIHolder", list, "decorationButton", decoBtn,
                "coinText", Txt("DecorCoins", mode), "buttonText", Txt("DecorButtons", mode));
            Auto(dm);

            // Ads, notifications, popups, rating, daily reward
            var ad = Add<AdCanvas>(Obj("AdCanvas"));
            boostBtn.onClick.AddListener(ad.OpenBoostWindow);
            var boostWin = U("BoostWindow", canvas, false);
            Txt("BoostInfo", boostWin, "WATCH AN AD FOR 2 HOURS OF DOUBLE COINS!");
            Btn("WatchAd", boostWin, ad.WatchAdForBoost);
            Btn("CloseBoost", boostWin, ad.CloseBoostWindow);
            S(ad, "boostButton", boostBtn, "boostScreen", boostWin, "boostOnNotification", boostOn);

            var mn = Add<MobileNotifcations>(Obj("PushNotifications"));
            var perm = U("NotificationPermission", canvas, false);
            Txt("PermissionText", perm, "ALLOW NOTIFICATIONS?");
            // Either choice is passed to AllowNotifications and then hides the prompt.
            Btn("AllowNotifications", perm, () => { mn.AllowNotifications(true); perm.SetActive(false); });
            Btn("DenyNotifications", perm, () => { mn.AllowNotifications(false); perm.SetActive(false); });
            S(mn, "askForPermission", perm);

            var nm = Add<NotificationsManager>(U("Notifications", canvas));
            nm.direction = Vector3.down;
            var note = Btn("Notification", prefabs);
            var nc = Add<NotificationCard>(note.gameObject);
            nc.button = note;
            nc.offScreenPos = new Vector3(0, 300, 0);
            nc.decayTime = 10;
            Auto(nc);
            nm.notificationPrefab = note.gameObject;
            // Notification cards are numbered Notification1 and up under the manager.
            namer.lists.Add((nm.transform, "Notification"));

            var pop = Add<CreateTextPopUp>(U("Popups", canvas));
            // The popup template is a bare Text kept under the prefab root.
            pop.template = Add<Text>(U("PopupText", prefabs)).gameObject;

            var cni = Add<CallNewItem>(U("NewItemCaller", canvas));
            cni.root = U("NewItem", cni.gameObject, false);
            Btn("NewItemOk", cni.root, cni.Recall);
            Auto(cni, cni.root);

            var rate = Add<RateApp>(Obj("RateApp"));
            var rateWin = U("RateWindow", canvas, false);
            Txt("RateText", rateWin, "ENJOYING SHEEP SHOP? PLEASE RATE US!");
            Btn("Rate", rateWin, rate.RateTheApp);
            Btn("Later", rateWin, rate.Later);
            S(rate, "rateMyAppWindow", rateWin);

            var drGo = U("DailyReward", canvas, false);
            var dr = Add<DailyRewardDisplay>(drGo);
            dr.characterTab = ct;
            Btn("CloseReward", drGo, () => drGo.SetActive(false));
            Auto(dr);

            // Tutorial
            var pp = Add<PlayerProgression>(Obj("Tutorial"));
            var info = U("InfoBox", canvas, false);
            // The tutorial takes many world objects by name (stations, workers, Sheep1, Sheep2),
            // so each must exist, plus HUD parts built above.
            S(pp, "infoBox", info, "infoBoxText", Txt("InfoText", info), "research", Find("ResearchStation"), "spin", Find("SpinStation"), "dye", Find("DyeStation"),
                "knit", Find("KnitStation"), "qa", Find("QAStation"), "sell", Find("SellStation"), "grandad", Find("Grandpa"), "dad", Find("Dad"), "gran", Find("Grandma"),
                "mc", Find("MC"), "brother", Find("Brother"), "characterSelection", sel, "designerExitButton", closeDes, "upgradeCharacterButton", lu,
                "characterExitButton", closeCh, "sheep", Find("Sheep1"), "buttonCurrency", buttonBar, "sheepUpgradeButton", shopSheep[0], "shopExitButton", closeShop,
                "ordersBox", Find("OrderBox"), "startOrderButton", startOrder, "orderPanel", oTab, "currencies", coinBar, "queues", queBar, "packs", packs,
                "designsIcon", designBtn, "characterIcon", charBtn, "shopIcon", shopBtn, "customizeIcon", decoBtn, "wools", woolIcons, "levelUpButtons", lu10,
                "optionsButton", optBtn, "buyCoinsPlus", U("BuyCoinsPlus", coinBar.gameObject), "secondSheep", shopSheep[1], "fineSheep", Find("Sheep2"),
                "buyCoinsButton", coinBar, "woolIcon", wool[0], "motherUp", selBtn[5], "grandadUp", selBtn[1], "fatherUp", selBtn[2], "grandmaUp", selBtn[3],
                "libbyUp", selBtn[0], "brotherUp", selBtn[4], "sheepScript", C<Sheep>("Sheep1"));

            // GameManager's UI side, and the UserInterface itself
            var bar = Bar("Progress", prefabs);
            Set(gm, "progressBar", bar.gameObject);
            Set(gm, "speechBubble", Bubble("Speech", prefabs).gameObject);
            // Progress bars and speech bubbles cloned under a worker or under Sheep1 to Sheep4 are
            // renamed after that owner.
            namer.owners.AddRange(Workers.Concat(new[] { "Sheep1", "Sheep2", "Sheep3", "Sheep4" }).Select(n => Find(n).transform));
            Set(gm, "rewardPopup", drGo);
            Set(gm, "queue", slots);
            // The scale curve rises from 0 to 1 at its midpoint and falls back to 0 at 1; the
            // GetButtons button is created inside this call.
            S(ui, "coins", Txt("Coins", coinBar.gameObject), "coinsWindow", coinBar, "buttonsWindow", buttonBar,
                "coinsWindowScaleCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)),
                "buttons", Txt("Buttons", buttonBar), "wool", woolText[0], "fineWool", woolText[1], "superFineWool", woolText[2], "silk", woolText[3],
                "fade", fade, "designer", des, "characters", ch, "sheepPage", sheepPage, "shop", shopGo, "buttonWindow", buttonWin, "optionsWindow", optGo,
                "achivementsWindow", am, "xpLevel", Txt("Level", xpBar), "xpXp", Txt("Xp", xpBar), "xpFill", Img("XpFill", xpBar),
                "queuePurchaseWindow", slotWin, "queueButtonPurchaseButton", slotButtons, "queueCoinPurchaseButton", slotCoins,
                "queueButtonPurchaseText", Txt("SlotButtonsCost", slotButtons.gameObject), "queueCoinPurchaseText", Txt("SlotCoinsCost", slotCoins.gameObject),
                "doubleCoinWindow", dcWin, "packs", ph, "inventory", inv, "characterExit", closeCh, "charTab", ct,
                "woolIconAnim1", anim[0], "woolIconAnim2", anim[1], "woolIconAnim3", anim[2], "woolIconAnim4", anim[3],
                "xpBar", xpBar, "coinBar", coinBar, "buttonBar", buttonBar, "queBar", queBar, "optionsButton", optBtn, "designButton", designBtn,
                "characterButton", charBtn, "sheepButton", sheepBtn, "shopButton", shopBtn, "buttonButton", Btn("GetButtons", buttonBar, ui.OpenButtonWindow),
                "woolIcons", woolIcons, "woolIcon", wool[0], "fineWoolIcon", wool[1], "superFineWoolIcon", wool[2], "silkIcon", wool[3],
                "packIcons", packs, "boostButton", boostBtn);

            var gmGo = Find("GameManager");
            // Kept inactive so GameManager's Awake waits until Starter turns it on.
            gmGo.SetActive(false);
            var starter = Add<Starter>(Obj("Starter"));
            starter.target = gmGo;
            starter.options = optGo;
        }

        class DecorationRelay : MonoBehaviour
        {
            /// <summary>
            /// Runs on each instance, so the listener points at that copy's own DecorationUI rather
            /// than the template's.
            /// </summary>
            void Awake() => GetComponent<Button>().onClick.AddListener(GetComponent<DecorationUI>().ButtonPressed);
        }
    }
}
