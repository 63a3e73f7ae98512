// Part of the engine stand-in (Unity engine): the blank placeholders for prefabs and art that are
// not written. A component added to a placeholder gets its null serialized fields filled as
// Unity's deserializer leaves them: objects as placeholder children named after the field,
// strings "", arrays and lists empty, [Serializable] classes new.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholders
    {
        static int depth;

        /// <summary>A blank object standing for a prefab or a child that is not written.</summary>
        public static GameObject NewObject(string name)
        {
            var go = new GameObject(name);
            go.placeholder = true;
            return go;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(System.NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static void FillFields(Component c)
        {
            if (depth > 4) return;
            depth++;
            try
            {
                for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!IsSerialized(f)) continue;
                        var v = f.GetValue(c);
                        if (v != null && !(v is Object o && !o)) continue;
                        var filled = Blank(f.FieldType, f.Name, c.gameObject);
                        if (filled != null) f.SetValue(c, filled);
                    }
            }
            finally { depth--; }
        }

        static object Blank(Type type, string name, GameObject owner)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && typeof(IList).IsAssignableFrom(type)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var child = owner.transform.Find(name).gameObject;
                return type == typeof(GameObject) ? (object)child : child.GetComponent(type);
            }
            if (!typeof(Object).IsAssignableFrom(type) && type.IsClass && type.IsSerializable && type.Assembly != typeof(object).Assembly && type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            return null;
        }
    }

    /// <summary>A component that code adds itself while it runs (as iTween's calls do): a placeholder does not hold one.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class AddedWhileRunningAttribute : Attribute { }
}
