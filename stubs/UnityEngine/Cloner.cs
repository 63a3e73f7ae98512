// Stand-in for Unity's Instantiate (Unity engine): clones a hierarchy with its components, their
// serialized fields copied and references into the original pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly HashSet<string> engineFields = new HashSet<string> {
            "gameObject_", "destroyed", "instanceId", "coroutines", "awoken", "started",
            "parent_", "children", "components", "transform_", "assetRoot", "name_" };

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject go) return CloneHierarchy(go, parent);
            if (original is Component c)
            {
                var root = CloneHierarchy(c.gameObject, parent, out var map);
                return (Object)map[c];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneHierarchy(GameObject original, Transform parent)
        {
            return CloneHierarchy(original, parent, out _);
        }

        static GameObject CloneHierarchy(GameObject original, Transform parent, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = Build(original, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))    // copies of plain objects join the map
                if (pair.Key is Component oc) CopyFields(oc, (Component)pair.Value, map);
            if (parent != null) root.transform.SetParent(parent, false);
            root.assetRoot = false;
            if (original.activeSelf)
            {
                root.SetActiveRaw(true);
                if (root.activeInHierarchy) PlayerLoop.ActiveChanged(root, true);
            }
            foreach (var pair in map)
                if (pair.Value is MonoBehaviour mb) PlayerLoop.Track(mb);
            return root;
        }

        /// <summary>Makes the copies of the objects and components, inactive and without messages.</summary>
        static GameObject Build(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name);
            copy.assetRoot = true; // no messages while building
            copy.SetActiveRaw(original.activeSelf);
            copy.tag = original.tag; copy.layer = original.layer; copy.placeholder = original.placeholder;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachRaw(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform)
            {
                var cg = Build(child.gameObject, map);
                cg.assetRoot = false;
                cg.transform.SetParentRaw(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Every instance field not in engineFields is copied, private ones included; Unity's
        /// Instantiate carries over only serialized fields, which are public or marked
        /// SerializeField and not marked NonSerialized.
        /// </summary>
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineFields.Contains(f.Name) || f.IsInitOnly && t.Namespace == "UnityEngine") continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (type.IsPrimitive || v is string || type.IsEnum || depth > 8) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (type.IsValueType && !type.IsPrimitive)
            {
                object boxed = v;
                CopyFieldsInto(v, ref boxed, map, depth);
                return boxed;
            }
            // An object whose type is not marked Serializable, and any delegate, is handed back as
            // it is, so the clone shares it with the original; Unity does not copy such fields at
            // all. Past nesting depth 8, every value is shared the same way.
            if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type))
            {
                if (map.TryGetValue(v, out var seen)) return seen;
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                map[v] = copy;
                CopyFieldsInto(v, ref copy, map, depth);
                return copy;
            }
            return v;
        }

        static void CopyFieldsInto(object from, ref object to, Dictionary<object, object> map, int depth)
        {
            for (var t = from.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth + 1));
        }
    }
}
