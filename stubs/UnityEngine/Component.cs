// Part of the stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (life cycle, coroutines, Invoke), ScriptableObject.
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName) => go.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value)
                    return;
                enabledSelf = value;
                if (this is MonoBehaviour b)
                    b.Refresh();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, isOn, dying;

        // Brings the messages up to date with the object's state: Awake once active, then OnEnable/OnDisable on change.
        internal void Refresh()
        {
            if (dead || Engine.Suspended > 0)
                return;
            bool active = !dying && !go.dying && go.activeInHierarchy;
            if (active && !awoken)
            {
                awoken = true;
                Engine.Call(this, "Awake");
                active = !dead && !dying && !go.dying && go.activeInHierarchy;
            }
            bool on = active && enabledSelf;
            if (on != isOn)
            {
                isOn = on;
                Engine.Call(this, on ? "OnEnable" : "OnDisable");
            }
            if (!active)
                StopAllCoroutines();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (dead || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine);
            Engine.Coroutines.Add(c);
            Engine.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.owner, this))
                routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.Coroutines)
                if (ReferenceEquals(c.owner, this) && ReferenceEquals(c.root, routine))
                    c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.Coroutines)
                if (ReferenceEquals(c.owner, this))
                    c.done = true;
        }

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
    }

    /// <summary>
    /// This stub leaves the class empty, whereas Unity's ScriptableObject offers CreateInstance for
    /// making instances.
    /// </summary>
    public class ScriptableObject : Object
    {
    }
}
