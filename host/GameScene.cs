/*
 * Assembles the scene in code and provides the helpers that the builder files share. Build clears
 * the registry, builds the world, then the UI, and then AutoWire fills any serialized fields still
 * null, so every component must exist before wiring runs. Every object goes through Obj into the
 * built list, which Find searches by name. Set writes fields of any access level by reflection and
 * converts the value when its type does not fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace SheepShop
{
    static partial class GameScene
    {
        /// <summary>
        /// DeclaredOnly limits each lookup to one class, so callers must walk the base types
        /// themselves to reach inherited private fields.
        /// </summary>
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly List<GameObject> built = new List<GameObject>();

        public static void Build()
        {
            // Clearing first keeps Find from returning objects left over from an earlier build.
            built.Clear();
            BuildWorld();
            BuildUi();
            AutoWire();
        }

        /// <summary>
        /// Every created object is registered here, and a parented object is reset to local
        /// position zero and unit scale.
        /// </summary>
        internal static GameObject Obj(string name, GameObject parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = new Vector3(1, 1, 1);
            }
            go.SetActive(active);
            built.Add(go);
            return go;
        }

        internal static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

        /// <summary>
        /// Searches the type and then each base type in turn, returning the first declared field
        /// with that name, or null when none has it.
        /// </summary>
        static FieldInfo FieldOf(Type t, string field)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(field, Inst);
                if (f != null) return f;
            }
            return null;
        }

        /// <summary>
        /// Converts a value that does not fit the field: a GameObject yields its first component of
        /// the field's type, and a Component yields its GameObject. A number becomes an enum
        /// member, so 2 put into an enum field gives the member valued 2. Anything else goes
        /// through Convert.ChangeType, such as an int put into a float field. An unknown field name
        /// throws MissingFieldException.
        /// </summary>
        internal static void Set(object target, string field, object value)
        {
            var f = FieldOf(target.GetType(), field)
                ?? throw new MissingFieldException($"{target.GetType().Name} has no field '{field}'");
            if (value != null && !f.FieldType.IsInstanceOfType(value))
            {
                if (value is GameObject g && typeof(Component).IsAssignableFrom(f.FieldType)) value = g.GetComponents<Component>().FirstOrDefault(f.FieldType.IsInstanceOfType);
                else if (value is Component c && f.FieldType == typeof(GameObject)) value = c.gameObject;
                else if (f.FieldType.IsEnum) value = Enum.ToObject(f.FieldType, value);
                else value = Convert.ChangeType(value, f.FieldType);
            }
            f.SetValue(target, value);
        }

        internal static T Asset<T>(string name) where T : ScriptableObject => Resources.Load<T>(name);

        /// <summary>
        /// Templates are inactive and unparented, so their components stay dormant.
        /// </summary>
        internal static GameObject Prefab(string name) => Obj(name, null, false);

        /// <summary>
        /// Returns the first registered object with that name, skipping destroyed ones, or null;
        /// with duplicate names the earliest created wins.
        /// </summary>
        internal static GameObject Find(string name) => built.FirstOrDefault(g => g != null && g.name == name);

        // Fills null serialized fields as a Unity scene would hold them: component references from the nearest
        // hierarchy (own subtree, then each parent's, then the scene), empty arrays/lists/strings, placeholder sprites.
        static void AutoWire()
        {
            // Gathers each component on each registered object once, in creation order, and that
            // order decides which match wins below.
            var comps = built.Where(g => g != null).SelectMany(g => g.GetComponents<Component>()).Distinct().ToList();
            // True when x is a or lies anywhere beneath a.
            bool Under(Transform x, Transform a) { for (; x != null; x = x.parent) if (x == a) return true; return false; }
            foreach (var c in comps)
                for (var t = c.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
                    foreach (var f in t.GetFields(Inst))
                    {
                        // Only fields Unity would serialize are touched: instance, writable,
                        // public or marked SerializeField, and not NonSerialized.
                        if (f.IsStatic || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized) continue;
                        var v = f.GetValue(c);
                        var ft = f.FieldType;
                        if (typeof(Component).IsAssignableFrom(ft) && v as UnityEngine.Object == null)
                        {
                            Component hit = null;
                            // Looks for the type under the component's own transform first, then
                            // under each ancestor in turn, and the component itself qualifies if
                            // its type fits. If nothing turns up anywhere along the chain, the
                            // first match in the whole scene is used, or null.
                            for (var a = c.transform; a != null && hit == null; a = a.parent)
                                hit = comps.FirstOrDefault(o => ft.IsInstanceOfType(o) && Under(o.transform, a));
                            f.SetValue(c, hit ?? comps.FirstOrDefault(o => ft.IsInstanceOfType(o)));
                        }
                        else if (v != null) continue;
                        else if (ft == typeof(string)) f.SetValue(c, "");
                        else if (ft == typeof(Sprite)) f.SetValue(c, Resources.Load<Sprite>(f.Name));
                        else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    }
        }
    }
}
