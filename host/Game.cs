/*
 * Runs the game headlessly and drives it with typed commands, returning what it prints. Start
 * resets the engine and all static fields, registers the title and game scenes, loads the title
 * scene and steps frames until a GameManager exists in scene 1, keeping the printed output in
 * StartOutput. Run splits a command line and turns it into synthetic input on objects found by
 * name in the active scene: button clicks, touch and mouse taps, slider values, drags and pinches.
 * Each input is followed by extra frames so its effects show in the returned text. Stop sends a
 * pause and lets it run, at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Lorlara;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SheepShop
{
    public class Game
    {
        /// <summary>
        /// Also holds an "Error: " line when startup threw, because Capture turns the exception
        /// into output.
        /// </summary>
        public string StartOutput { get; private set; }
        /// <summary>
        /// Set by Stop so that later calls do nothing.
        /// </summary>
        bool stopped;

        /// <summary>
        /// beforeLoad runs after both scenes are registered and before scene 0 loads, so anything
        /// it sets is in place when the title screen starts.
        /// </summary>
        public static Game Start(string saveFolder, Action beforeLoad = null)
        {
            var game = new Game();
            game.StartOutput = Capture(() =>
            {
                // Engine.Reset and ResetStatics together let several Start calls in one process
                // begin from the same state.
                Engine.Reset();
                // Routed to Console so engine logging lands in the captured text.
                Engine.Log = s => Console.WriteLine(s);
                ResetStatics();
                Directory.CreateDirectory(saveFolder);
                Engine.PersistentDataPath = saveFolder;
                Engine.RegisterScene(0, "TitleScreen", () =>
                {
                    var go = new GameObject("TitleScreen");
                    go.AddComponent<SceneLoader>();
                    go.AddComponent<Lorlara.Title.TitleScreen>();
                });
                Engine.RegisterScene(1, "Game", GameScene.Build);
                beforeLoad?.Invoke();
                Engine.LoadScene(0);
                Settle();
            });
            return game;
        }

        static void Settle()
        {
            // Steps one frame at a time until scene 1 is active and GameManager.Instance is set,
            // capped at 2000 frames so it always returns, then lets 2 more seconds run.
            for (int i = 0; i < 2000 && (GameManager.Instance == null || SceneManager.GetActiveScene().buildIndex != 1); i++) Engine.Frame();
            Engine.Run(2);
        }

        /// <summary>
        /// Maps each static field of the game assembly to the value it held right after its class
        /// constructor first ran.
        /// </summary>
        static Dictionary<FieldInfo, object> initial;

        static void ResetStatics()
        {
            // The snapshot is taken only on the first call, before any game has changed these
            // fields.
            if (initial == null)
            {
                initial = new Dictionary<FieldInfo, object>();
                // Open generic types are skipped because their static fields can't be read without
                // type arguments.
                foreach (var t in typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                {
                    // Forces static initializers to run now, so the snapshot holds initialized
                    // values rather than defaults.
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral) initial[f] = f.GetValue(null);
                }
            }
            // Readonly fields can't be reassigned, so their lists and dictionaries are emptied in
            // place; arrays are left as they are. Any other collection type with a parameterless
            // constructor gets a fresh instance, so a static List filled by the previous game
            // becomes a new empty List. All remaining fields get their snapshot value back.
            foreach (var (f, v) in initial)
                if (f.IsInitOnly) { if (!(v is Array)) (v as IList)?.Clear(); (v as IDictionary)?.Clear(); }
                else f.SetValue(null, v is ICollection && v.GetType().GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(v.GetType()) : v);
        }

        /// <summary>
        /// Swaps Console.Out for a StringWriter; a thrown exception becomes an "Error: message"
        /// line inside the captured text, and finally restores the old writer in every case.
        /// </summary>
        static string Capture(Action action)
        {
            var old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { action(); }
            catch (Exception e) { Console.WriteLine("Error: " + e.Message); }
            finally { Console.SetOut(old); }
            return sw.ToString();
        }

        public string Run(string commandLine) => Capture(() =>
        {
            // Empty entries are dropped, so repeated spaces don't matter; a name is rebuilt from
            // the tokens with single spaces.
            Execute(commandLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (Engine.QuitRequested) Console.WriteLine("The game has quit.");
        });

        public void Stop()
        {
            // Does nothing after an earlier Stop or once the engine has quit; otherwise pauses the
            // application and lets 1.5 seconds of its pause handling run.
            if (stopped || Engine.QuitRequested) return;
            stopped = true;
            Engine.SendApplicationPause(true);
            Engine.Run(1.5f);
        }

        const string Help = "tap NAME | click NAME | slide NAME VALUE | drag DX DY | pinch FACTOR | wait SECONDS | show NAME | pause | resume | quit | help";

        void Execute(string[] a)
        {
            if (a.Length == 0) return;
            // Everything after the command word, used as the object name by tap, click and show.
            string arg = string.Join(" ", a.Skip(1));
            // Invariant culture so "0.5" parses the same in any locale; a missing or bad number
            // throws, which Capture reports as an Error line.
            float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
            switch (a[0])
            {
                case "help": Console.WriteLine(Help); return;
                case "wait": Engine.Run(F(1)); return;
                case "pause": Engine.SendApplicationPause(true); Engine.Run(0.5f); return;
                case "resume": Engine.SendApplicationPause(false); Settle(); return;
                case "quit": Stop(); return;
                case "drag": Drag(new Vector3(F(1), F(2), 0)); return;
                case "pinch": Pinch(F(1)); return;
            }
            // For slide the last token is the value and the tokens between are the name, so "slide
            // Music 0.5" gives arg "Music" and value 0.5.
            if (a[0] == "slide") arg = string.Join(" ", a.Skip(1).Take(a.Length - 2));
            var go = arg == "" ? null : Active(arg);
            if (!new[] { "tap", "click", "slide", "show" }.Contains(a[0])) { Console.WriteLine($"Unknown command '{a[0]}'. {Help}"); return; }
            // Tells an object that exists but is inactive apart from one that isn't in the scene
            // at all.
            if (go == null) { Console.WriteLine(All().Any(g => g.name == arg) ? $"{arg} is not active" : $"No active object named {arg}"); return; }
            switch (a[0])
            {
                case "tap": Tap(go); break;
                case "click": Click(arg); break;
                case "slide":
                    // Searches every active object with that name, since go may be a same-named
                    // object with no Slider.
                    var slider = All().Where(g => g.name == arg && g.activeInHierarchy).Select(g => g.GetComponent<Slider>()).FirstOrDefault(s => s != null);
                    if (slider == null) { Console.WriteLine($"{arg} is not a slider"); return; }
                    slider.value = F(a.Length - 1);
                    Engine.Run(0.25f);
                    break;
                case "show": Show(go.transform); break;
            }
        }

        static IEnumerable<GameObject> All()
        {
            // Depth-first walk with each parent before its children, inactive objects included;
            // ToList takes a snapshot.
            IEnumerable<GameObject> Walk(Transform t) => new[] { t.gameObject }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Walk(t.GetChild(i))));
            return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(g => Walk(g.transform)).ToList();
        }

        /// <summary>
        /// Returns the first match in that walk order, so when names repeat the earliest active one
        /// wins.
        /// </summary>
        static GameObject Active(string name) => All().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        static void Show(Transform t)
        {
            // Inactive subtrees are skipped entirely; an enabled Text with text prints as "name:
            // text".
            if (!t.gameObject.activeInHierarchy) return;
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) Console.WriteLine($"{t.name}: {text.text}");
            for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i));
        }

        static void Click(string name)
        {
            // Invokes onClick of the first enabled, interactable Button among the active
            // same-named objects directly, with no screen hit test.
            var hits = All().Where(g => g.name == name && g.activeInHierarchy).ToList();
            var button = hits.Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.enabled && b.interactable);
            if (button != null) button.onClick.Invoke();
            else { Console.WriteLine(hits.Any(g => g.GetComponent<Button>() != null) ? $"{name} is not interactable" : $"{name} is not a button"); return; }
            Engine.Run(0.25f);
        }

        static Touch T(int id, TouchPhase phase, Vector3 pos, Vector3 delta) =>
            new Touch { fingerId = id, phase = phase, position = pos, deltaPosition = delta, deltaTime = Engine.DeltaTime };

        static void Tap(GameObject go)
        {
            // Objects that carry a Button go through Click. Others are projected to screen space
            // by Camera.main, then pressed for one frame and released on the next, as both a touch
            // and a mouse press, so code reading either input sees the tap.
            if (go.GetComponent<Button>() != null) { Click(go.name); return; }
            Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
            p.z = 0;
            Engine.SetTouches(T(0, TouchPhase.Began, p, Vector3.zero));
            Engine.SetMouse(p, true);
            Engine.Frame();
            Engine.SetTouches(T(0, TouchPhase.Ended, p, Vector3.zero));
            Engine.SetMouse(p, false);
            Engine.Frame();
            Engine.Run(0.25f);
        }

        static Vector3 Center => new Vector3(Engine.ScreenWidth / 2f, Engine.ScreenHeight / 2f, 0);

        /// <summary>
        /// Starts at screen centre and moves by d/10 on each of ten frames; "drag 100 0" moves 10
        /// px per frame and ends 100 px right of centre.
        /// </summary>
        static void Drag(Vector3 d)
        {
            const int steps = 10;
            Vector3 p = Center;
            Engine.SetTouches(T(0, TouchPhase.Began, p, Vector3.zero));
            Engine.Frame();
            for (int i = 0; i < steps; i++)
            {
                p += d * (1f / steps);
                Engine.SetTouches(T(0, TouchPhase.Moved, p, d * (1f / steps)));
                Engine.Frame();
            }
            Engine.SetTouches(T(0, TouchPhase.Ended, p, Vector3.zero));
            Engine.Frame();
        }

        /// <summary>
        /// Two fingers start 300 px apart around the centre, and each moves step px outward per
        /// frame. With factor 2, step = 300*(2-1)/10/2 = 15, so each finger travels 150 px and the
        /// gap grows to 600. With factor 0.5, step = -7.5 and the gap shrinks to 150.
        /// </summary>
        static void Pinch(float factor)
        {
            const int steps = 10;
            float d0 = 300, step = d0 * (factor - 1) / steps / 2;
            Vector3 a = Center - new Vector3(d0 / 2, 0, 0), b = Center + new Vector3(d0 / 2, 0, 0), s = new Vector3(step, 0, 0);
            Engine.SetTouches(T(0, TouchPhase.Began, a, Vector3.zero), T(1, TouchPhase.Began, b, Vector3.zero));
            Engine.Frame();
            for (int i = 0; i < steps; i++)
            {
                a -= s; b += s;
                Engine.SetTouches(T(0, TouchPhase.Moved, a, s * -1), T(1, TouchPhase.Moved, b, s));
                Engine.Frame();
            }
            Engine.SetTouches(T(0, TouchPhase.Ended, a, Vector3.zero), T(1, TouchPhase.Ended, b, Vector3.zero));
            Engine.Frame();
        }
    }
}
