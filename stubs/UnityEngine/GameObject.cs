// Part of the stand-in for the Unity engine: GameObject (components, activation, tags, SendMessage).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true, dying;

        /// <summary>
        /// Any string is accepted here; Unity throws when a tag not defined in the tag manager is
        /// set.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parentT is null || transform.parentT.go.activeInHierarchy);

        // Passing typeof(RectTransform) makes the transform a RectTransform (as AddComponent<RectTransform>() does).
        public GameObject(string name, params Type[] components)
        {
            objName = name;
            transform = new Transform { go = this };
            this.components.Add(transform);
            Engine.Objects.Add(this);
            foreach (Type t in components)
                Add(t);
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
                return;
            activeSelfField = value;
            RefreshTree();
        }

        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

        internal Component Add(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                    ReplaceTransform(new RectTransform { go = this });
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                Engine.Behaviours.Add(b);
                b.Refresh();
            }
            return c;
        }

        void ReplaceTransform(Transform rt)
        {
            Transform old = transform;
            rt.CopyFrom(old);
            rt.parentT = old.parentT;
            if (!(old.parentT is null))
                old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (Transform child in rt.children)
                child.parentT = rt;
            components[components.IndexOf(old)] = rt;
            transform = rt;
            old.dead = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t)
                    list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            var list = new List<T>();
            Collect(list, false);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in components)
                if (c is T t)
                    list.Add(t);
            foreach (Transform child in transform.children)
                child.go.Collect(list, includeInactive);
        }

        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour)
                    received |= Engine.Call(c, methodName);
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in Engine.Objects)
                if (g.tag == tag && g.activeInHierarchy)
                    return g;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject g in Engine.Objects)
                if (g.tag == tag && g.activeInHierarchy)
                    list.Add(g);
            return list.ToArray();
        }

        internal List<GameObject> Subtree(List<GameObject> list = null)
        {
            list = list ?? new List<GameObject>();
            list.Add(this);
            foreach (Transform child in transform.children)
                child.go.Subtree(list);
            return list;
        }

        internal void RefreshTree()
        {
            if (Engine.Suspended > 0)
                return;
            foreach (GameObject g in Subtree())
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour b)
                        b.Refresh();
        }
    }
}
