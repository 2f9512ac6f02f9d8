// Part of the stand-in for the Unity engine: Object (fake null, Destroy, Instantiate as a deep copy, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal string objName;
        internal bool dead;

        public string name
        {
            get { return this is Component c && !(c.go is null) ? c.go.objName : objName; }
            set { if (this is Component c && !(c.go is null)) c.go.objName = value; else objName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.dead, bNull = b is null || b.dead;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.dead;

        /// <summary>
        /// Compares references only, so a destroyed object never equals null here, unlike Unity's
        /// Equals, which treats it as null just as == does.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!(obj is null))
                Engine.DestroyLater(obj, t);
        }

        public static T FindObjectOfType<T>()
        {
            foreach (GameObject g in Engine.Objects)
                if (g.activeInHierarchy)
                    foreach (Component c in g.components)
                        if (c is T t)
                            return t;
            return default(T);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, default(Vector3), default(Quaternion));

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, default(Vector3), default(Quaternion));

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);

        // Copies the hierarchy, then every field of the copied components; references into the hierarchy point at the copies.
        static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            GameObject src = original as GameObject ?? (original as Component)?.go;
            // Other objects are refused here, while Unity's Instantiate also copies assets such as
            // ScriptableObjects and materials.
            if (src is null)
                throw new ArgumentException("Instantiate: only GameObjects and components can be copied");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root;
            Engine.Suspended++;
            try
            {
                root = Copy(src, map, pairs);
                foreach (var (a, b) in pairs)
                {
                    // Copies every instance field, private and non-serialized ones included,
                    // whereas Unity copies only serialized fields and leaves the others at their
                    // defaults in the clone.
                    foreach (FieldInfo f in Fields(a.GetType()))
                        f.SetValue(b, CopyValue(f.GetValue(a), map));
                    if (a is Behaviour ab)
                        ((Behaviour)b).enabledSelf = ab.enabledSelf;
                }
            }
            finally
            {
                Engine.Suspended--;
            }
            root.objName = src.objName + "(Clone)";
            Transform t = root.transform;
            if (!(parent is null))
                t.Attach(parent);
            else if (place)
            {
                t.lp = position;
                t.lr = rotation;
            }
            else
            {
                t.lp = src.transform.position;
                t.lr = src.transform.rotation;
            }
            root.RefreshTree();
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject Copy(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(s.objName) { tag = s.tag, activeSelfField = s.activeSelfField };
            if (s.transform is RectTransform)
                g.Add(typeof(RectTransform));
            g.transform.CopyFrom(s.transform);
            map[s] = g;
            map[s.transform] = g.transform;
            foreach (Component c in s.components)
                if (!(c is Transform))
                {
                    Component n = g.Add(c.GetType());
                    map[c] = n;
                    pairs.Add((c, n));
                }
            foreach (Transform child in s.transform.children)
                Copy(child.go, map, pairs).transform.Attach(g.transform);
            return g;
        }

        static readonly HashSet<Type> engineTypes = new HashSet<Type>
        {
            typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
            typeof(Transform), typeof(RectTransform), typeof(GameObject), typeof(ValueType)
        };
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var list))
                return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && !engineTypes.Contains(t); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[type] = list;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is null || v is string)
                return v;
            if (map.TryGetValue(v, out object copy))
                return copy;
            if (v is Object)
                return v;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = n;
                for (int i = 0; i < a.Length; i++)
                    n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                map[v] = n;
                foreach (object e in (IList)v)
                    n.Add(CopyValue(e, map));
                return n;
            }
            if (t.IsPrimitive || t.IsEnum || !t.IsDefined(typeof(SerializableAttribute), false) || v is Delegate
                || t.Assembly == typeof(object).Assembly || t.Assembly.GetName().Name.StartsWith("System"))
                return v;
            object o = RuntimeHelpers.GetUninitializedObject(t);
            // Registering the copy before its fields keeps shared and cyclic references shared in
            // the clone; Unity's serializer writes such plain objects inline per field, so they
            // come out as separate copies unless marked SerializeReference.
            map[v] = o;
            foreach (FieldInfo f in Fields(t))
                f.SetValue(o, CopyValue(f.GetValue(v), map));
            return o;
        }
    }
}
