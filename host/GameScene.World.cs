// World side of scene 1 (the UI helper Find()s these by name):
//   Camera "MainCamera" (Camera, TapInput, CameraMovement, PinchAndZoom, CameraBoundaries), "Bounds", "Music",
//   "GameManager" (GameManager + TimeSimulation + SheepManager + CustomerManagment + SpriteManager), "Audio", "FX",
//   stations "ResearchStation" "SpinStation" "DyeStation" "KnitStation" "QAStation" "SellStation" (tap these, or their worker),
//   workers "Mum" "Grandpa" "Dad" "Grandma" "MC" "Brother", each with children "<Name>Bar" (TaskProgressBar; its level
//   button "<Name>Level", tag LevelIcon) and "<Name>Bubble" (SpeechBubble),
//   sheep "Sheep1".."Sheep4" (Wool, FineWool, SuperFineWool, Silk) with "Sheep1Bar"..., "Display1" "Display2", "SellPrompt",
//   order box "OrderBox" (OrdersBox, SpriteOutline, SpriteSquash; children "OrderBoxText", "OrderTimeText"), "OrderSide", "OrderExtension",
//   decorations "Decor<location>_<item>" (inactive, under "Decorations"), DecorationLeveling "DecorLevels" with "DecorLevel1".."DecorLevel3".
// Left to the UI helper: Queue slots, Orders, DecorationManager, PlayerProgression (it finds the names above), GameManager's UI fields.
using System.Linq;
using Lorlara;
using Lorlara.Alerts;
using Lorlara.FX;
using Lorlara.Sprites;
using Lorlara.UI;
using UnityEngine;
using UnityEngine.UI;

namespace SheepShop
{
    static partial class GameScene
    {
        /// <summary>
        /// Index i here pairs with index i of stationTypes, so Mum works Research, Grandpa Spin,
        /// Dad Dye, Grandma Knit, MC QA and Brother Sell. Both arrays must keep the same length and
        /// order.
        /// </summary>
        internal static readonly string[] Workers = { "Mum", "Grandpa", "Dad", "Grandma", "MC", "Brother" };
        static readonly StationType[] stationTypes = { StationType.Research, StationType.Spin, StationType.Dye, StationType.Knit, StationType.QA, StationType.Sell };

        /// <summary>
        /// Loads a sprite from Resources by its exact name; a name that is not found yields null.
        /// </summary>
        static Sprite Spr(string name) => Resources.Load<Sprite>(name);

        /// <summary>
        /// Creates a registered object and places it at x, y in its parent's space, which is world
        /// space when there is no parent. z stays 0, so the camera at z -10 sees it.
        /// </summary>
        static GameObject At(string name, GameObject parent, float x, float y, bool active = true)
        {
            var go = Obj(name, parent, active);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// The sprite defaults to the object's own name, so rendering the object "Bounds" without a
        /// name loads the sprite "Bounds".
        /// </summary>
        static SpriteRenderer Rend(GameObject go, string sprite = null)
        {
            var r = Add<SpriteRenderer>(go);
            r.sprite = Spr(sprite ?? go.name);
            return r;
        }

        /// <summary>
        /// Adds a square BoxCollider2D measuring size by size units, 2 by default.
        /// </summary>
        static BoxCollider2D Col(GameObject go, float size = 2)
        {
            var c = Add<BoxCollider2D>(go);
            c.size = new Vector2(size, size);
            return c;
        }

        /// <summary>
        /// Loads the default frame and both custom states by name. For "Mum", the default frame is
        /// "Mum", the Default state uses "MumDefault" and the InUse state uses "MumInUse". Each
        /// state has one base frame and no second-layer frames.
        /// </summary>
        static AdvancedSprite Adv(GameObject go)
        {
            Rend(go);
            var a = Add<AdvancedSprite>(go);
            a.defaultState = new[] { Spr(go.name) };
            Set(a, "customStates", new[] { SpriteState.Default, SpriteState.InUse }.Select(s =>
            {
                // Held as object so that every reflective Set below writes into the same instance
                // that is then cast back and returned.
                object stage = new SpriteStage();
                Set(stage, "state", s);
                Set(stage, "baseLayerFrames", new[] { Spr(go.name + s) });
                Set(stage, "secondLayerFrames", new Sprite[0]);
                return (SpriteStage)stage;
            }).ToArray());
            return a;
        }

        static GameObject R(string name, GameObject parent, bool active = true)
        {
            var go = Obj(name, parent, active);
            Add<RectTransform>(go);
            return go;
        }

        /// <summary>
        /// Each element gets its own child object. A Button first gets an Image to draw, and a Text
        /// starts with the given text or an empty string.
        /// </summary>
        static T Ui<T>(string name, GameObject parent, string text = null) where T : Component
        {
            var go = R(name, parent);
            if (typeof(T) == typeof(Button)) Add<Image>(go);
            var c = Add<T>(go);
            if (c is Text t) t.text = text ?? "";
            return c;
        }

        /// <summary>
        /// Builds the bar 1.5 units above the parent with three branches. The first holds the fill
        /// and the progress text. The second is a level button tagged LevelIcon that shows "1". The
        /// third is a skip button whose Toggle targets an inactive options panel holding the ad
        /// skip and the buttons skip.
        /// </summary>
        static TaskProgressBar Bar(string name, GameObject parent)
        {
            var go = R(name + "Bar", parent);
            go.transform.localPosition = new Vector3(0, 1.5f, 0);
            Add<Canvas>(go);
            var bar = Add<TaskProgressBar>(go);
            var barGo = R(name + "Progress", go);
            Set(bar, "bar", barGo);
            Set(bar, "fill", Ui<Image>(name + "Fill", barGo));
            Set(bar, "progressBarText", Ui<Text>(name + "ProgressText", barGo));
            var levelRoot = R(name + "LevelRoot", go);
            Set(bar, "levelRoot", levelRoot);
            var level = Ui<Button>(name + "Level", levelRoot);
            level.gameObject.tag = "LevelIcon";
            Set(bar, "levelIconButton", level);
            bar.levelDisplay = Ui<Text>(name + "LevelText", level.gameObject, "1");
            bar.arrow = Ui<Image>(name + "LevelArrow", level.gameObject);
            var skipRoot = R(name + "SkipRoot", go);
            Set(bar, "skipRoot", skipRoot);
            var skips = Ui<Button>(name + "Skip", skipRoot);
            Set(bar, "displaySkipOptionsButton", skips);
            var options = R(name + "SkipOptions", skipRoot, false);
            Set(Add<Lorlara.Toggle>(skips.gameObject), "target", options);
            var ad = Ui<Button>(name + "SkipAd", options);
            Set(bar, "skipWithAdButton", ad);
            // The same ad object feeds both skip fields, and Set hands each field a component or
            // the GameObject as its type needs.
            Set(bar, "skipWithVideoAdButton", ad.gameObject);
            var buttons = Ui<Button>(name + "SkipButtons", options);
            Set(bar, "skipWithButtonsButton", buttons);
            Set(bar, "buttonsCostText", Ui<Text>(name + "SkipCost", buttons.gameObject));
            return bar;
        }

        /// <summary>
        /// Builds the bubble 2.5 units above the parent, higher than the bar at 1.5. The bubble
        /// image sits on the root, and the speech image and its overlay sit on children.
        /// </summary>
        static SpeechBubble Bubble(string name, GameObject parent)
        {
            var go = R(name + "Bubble", parent);
            go.transform.localPosition = new Vector3(0, 2.5f, 0);
            var b = Add<SpeechBubble>(go);
            Set(b, "bubble", Add<Image>(go));
            var speech = Ui<Image>(name + "Speech", go);
            Set(b, "speech", speech);
            Set(b, "overlaySpeech", Ui<Image>(name + "SpeechOverlay", speech.gameObject));
            return b;
        }

        /// <summary>
        /// The later steps must keep their order, because BuildSheep and BuildShopFront Find
        /// objects that this method and BuildStations register first.
        /// </summary>
        static void BuildWorld()
        {
            var camGo = At("MainCamera", null, 0, 0);
            // Pulled back to z -10 so that sprites at z 0 fall inside the view; orthographicSize 6
            // shows 12 world units from top to bottom.
            camGo.transform.position = new Vector3(0, 0, -10);
            camGo.tag = "MainCamera";
            var cam = Add<Camera>(camGo);
            cam.orthographicSize = 6;
            Add<TapInput>(camGo);
            Add<CameraMovement>(camGo);
            Add<PinchAndZoom>(camGo);
            // Bounds is a separate top-level object rather than a child of the camera, so it stays
            // put while the camera moves; it is then scaled to 40 by 40.
            Add<CameraBoundaries>(camGo).boundarySpriteRenderer = Rend(At("Bounds", null, 0, 0));
            Find("Bounds").transform.localScale = new Vector3(40, 40, 1);

            var gm = Obj("GameManager");
            var manager = Add<GameManager>(gm);
            // These data assets come from Resources by name, and an asset that is not found leaves
            // its field null.
            Set(manager, "settings", Asset<GameSettings>("GameSettings"));
            Set(manager, "boosts", Asset<Boosts>("Boosts"));
            Set(manager, "designLevelingQuality", Asset<Items>("Items"));
            Set(manager, "tapPowerData", Asset<TapPower>("TapPower"));
            Set(manager, "blueColor", new Color(0.2f, 0.5f, 1f));
            Add<TimeSimulation>(gm);
            Add<SheepManager>(gm);
            Add<CustomerManagment>(gm);
            Add<SpriteManager>(gm);

            var audio = Obj("Audio");
            Add<AudioSource>(audio);
            var am = Add<AudioManager>(audio);
            // The effect pool, sized 4, is built from an inactive, unparented template that holds
            // an AudioSource.
            am.fxPoolPrefab = Prefab("AudioFx");
            Add<AudioSource>(am.fxPoolPrefab);
            am.poolCount = 4;
            // Each FxClips value except MAX gets one clip, loaded under the value's own name.
            foreach (FxClips c in System.Enum.GetValues(typeof(FxClips)))
                if (c != FxClips.MAX) am.audioFx.Add(new FxInfo(c, new[] { Resources.Load<AudioClip>(c.ToString()) }));

            var music = Obj("Music");
            Add<AudioSource>(music);
            Set(Add<NewMusicManager>(music), "musicClips", new[] { Resources.Load<AudioClip>("Music1"), Resources.Load<AudioClip>("Music2") });

            BuildFx();
            BuildStations();
            BuildSheep();
            BuildShopFront();
            BuildDecor();
        }

        /// <summary>
        /// Builds one inactive template per effect and records an 8-slot pool entry for each
        /// through the local Pool helper. The collected list goes to FXPooling only after every
        /// entry has been added.
        /// </summary>
        static void BuildFx()
        {
            var fx = Obj("FX");
            var pools = new System.Collections.Generic.List<FXPooling.PoolMetaData>();
            void Pool(FXID id, FXAnim anim) => pools.Add(new FXPooling.PoolMetaData { fxId = id, fxAnim = anim, poolSize = 8 });
            // The particle templates are named after their ids, giving "FxTap" and
            // "FxSmallStarBurst".
            foreach (var id in new[] { FXID.Tap, FXID.SmallStarBurst })
            {
                var p = Prefab("Fx" + id);
                Add<ParticleSystem>(p);
                Pool(id, Add<FXParticle>(p));
            }
            // The pointer and cash-out effects draw on a child object. The fly-from-to effect
            // draws on its root, which also carries the outline it is given.
            var pointer = Prefab("FxPointer");
            Rend(Obj("Pointer", pointer));
            Pool(FXID.Pointer, Add<FXPointer>(pointer));
            var fromTo = Prefab("FxFromTo");
            Rend(fromTo);
            var fft = Add<FXFromTo>(fromTo);
            fft.outlineComp = Add<SpriteOutline>(fromTo);
            Pool(FXID.FlyFromTo, fft);
            var cash = Prefab("FxCashOut");
            Rend(Obj("Coin", cash));
            Pool(FXID.CashOut, Add<FXFlyToTarget>(cash));
            Set(Add<FXPooling>(fx), "poolsMeta", pools.ToArray());
        }

        static void BuildStations()
        {
            var family = Obj("Family");
            for (int i = 0; i < Workers.Length; i++)
            {
                string n = Workers[i];
                var type = stationTypes[i];
                // x runs -7.5, -4.5, -1.5, 1.5, 4.5 and 7.5, three units apart. Every station sits
                // at y 3 except the last, Sell, which sits at y -2. Names come from the enum, such
                // as "SpinStation".
                var st = At(type + "Station", null, i * 3 - 7.5f, i == 5 ? -2 : 3);
                Col(st);
                var spawn = Obj(n + "Spot", st);
                // Workers are children of Family at its origin, not of their station, so their
                // station position reaches them only through the spot transform set below.
                var worker = At(n, family, 0, 0);
                Adv(worker);
                var w = Add<Worker>(worker);
                // Research, Spin and Sell get their own station classes, while Dye, Knit and QA
                // use the plain Station.
                var station = type == StationType.Research ? Add<ResearchStation>(st)
                    : type == StationType.Spin ? Add<SpinStation>(st)
                    : type == StationType.Sell ? Add<SellStation>(st) : Add<Station>(st);
                Add<AudioSource>(st);
                Set(station, "stationType", type);
                // Only indexes 1 to 4 point onward, for example Spin (1) to Dye (2) and QA (4) to
                // Sell (5); Research and Sell get None.
                Set(station, "nextStation", i is > 0 and < 5 ? stationTypes[i + 1] : StationType.None);
                Set(station, "workerSpawnpoint", spawn.transform);
                Set(station, "defaultWorker", w);
                Set(station, "stationSprite", Adv(Obj(type + "Machine", st)));
            }
        }

        /// <summary>
        /// Places four sheep at x -3.5, -1, 1.5 and 4 along y -7, with woolType 0 to 3 by index.
        /// Then gives SheepManager the sheep and its data assets.
        /// </summary>
        static void BuildSheep()
        {
            var field = Obj("Field");
            for (int i = 1; i <= 4; i++)
            {
                var s = At("Sheep" + i, field, i * 2.5f - 6, -7);
                Col(s);
                Adv(s);
                Set(Add<Lorlara.Characters.Sheep>(s), "woolType", i - 1);
            }
            var sm = Find("GameManager").GetComponent<SheepManager>();
            // Passing true includes inactive sheep, and the array follows hierarchy order, which
            // here is creation order from Sheep1 to Sheep4.
            Set(sm, "sheep", field.GetComponentsInChildren<Lorlara.Characters.Sheep>(true));
            Set(sm, "woolSheepData", Asset<Sheep1>("Sheep1"));
            Set(sm, "fineWoolSheepData", Asset<Sheep2>("Sheep2"));
            Set(sm, "superFineWoolSheepData", Asset<Sheep3>("Sheep3"));
            Set(sm, "silkSheepData", Asset<Sheep4>("Sheep4"));
            Set(sm, "woolStoreData", Asset<WoolStore>("WoolStore"));
        }

        /// <summary>
        /// Builds the sell displays, sell prompt, order box area, customer path and away popup. It
        /// relies on the stations and GameManager already existing.
        /// </summary>
        static void BuildShopFront()
        {
            var sell = Find("SellStation").GetComponent<SellStation>();
            Display first = null;
            for (int i = 1; i <= 2; i++)
            {
                // Display1 and Display2 sit at x -1.5 and 1.5, y -4, and only the first is kept
                // for the prompt.
                var d = At("Display" + i, null, i * 3 - 4.5f, -4);
                Col(d, 1.5f);
                var display = Add<Display>(d);
                first = first ?? display;
            }
            // The prompt is a child of SellStation, 2 units above it, and its sprite root is the
            // transform of its own empty root child.
            var prompt = At("SellPrompt", Find("SellStation"), 0, 2);
            var p = Add<SellPrompt>(prompt);
            p.display = first;
            p.root = Obj("SellPromptRoot", prompt);
            p.spriteRoot = p.root.transform;
            sell.sellPromptObject = prompt;
            // Looks each worker up by name in Workers order, so BuildStations must run first or
            // Find returns null and the lookup fails.
            Set(sell, "allActiveWorkers", Workers.Select(n => Find(n).GetComponent<Worker>()).ToArray());

            var box = At("OrderBox", null, 6, -4);
            Rend(box);
            Col(box, 1.5f);
            Add<OrdersBox>(box);
            Add<SpriteOutline>(box);
            Add<SpriteSquash>(box);
            Ui<Text>("OrderBoxText", box);
            Ui<Text>("OrderTimeText", box);
            Rend(At("OrderSide", null, 7, -4));
            Rend(At("OrderExtension", null, 6, -3));
            var cm = Find("GameManager").GetComponent<CustomerManagment>();
            // The customer starts at (7.5, -3.5) beside the order box at (6, -4), and the door at
            // (10, -5) serves as the exit point.
            Set(cm, "customer", Rend(At("Customer", null, 7.5f, -3.5f)).transform);
            Set(cm, "exitPoint", At("ShopDoor", null, 10, -5).transform);
            // The away popup is an inactive canvas, and its close button only deactivates it
            // again.
            var away = R("AwayPopup", null, false);
            Add<Canvas>(away);
            var ts = Find("GameManager").GetComponent<TimeSimulation>();
            Set(ts, "awayPopup", away);
            Set(ts, "awayText", Ui<Text>("AwayText", away));
            Ui<Button>("CloseAway", away).onClick.AddListener(() => away.SetActive(false));
        }

        static void BuildDecor()
        {
            var root = Obj("Decorations");
            foreach (var d in Asset<Decorations>("Decorations").dataArray)
                Rend(At($"Decor{d.Position}_{d.Item}", root, d.Position * 2 - 4, 6, false));
            var lv = Obj("DecorLevels");
            var leveling = Add<DecorationLeveling>(lv);
            for (int i = 1; i <= 3; i++)
                leveling.decorLevels.Add(new Decor { levelToLoad = i * 5, decorRoot = Rend(At("DecorLevel" + i, lv, i, 8, false)).gameObject });
        }
    }
}
