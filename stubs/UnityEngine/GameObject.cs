// Stand-in for UnityEngine.GameObject (Unity engine): a named object holding components, active or
// not, found by name, path or tag. A placeholder (a prefab or child that is not written) makes the
// components that code asks of it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool activeSelf_ = true;
        internal bool placeholder;
        /// <summary>A loaded prefab: not in the scene, gets no messages until instantiated.</summary>
        internal bool assetRoot;
        internal bool asset { get { return assetRoot || (transform_.parent != null && transform_.parent.gameObject.asset); } }
        Transform transform_;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            all.Add(this);
            transform_ = new Transform();
            Attach(transform_);
            foreach (var t in types) AddComponent(t);
        }

        internal static IEnumerable<GameObject> All() { return all.FindAll(g => !g.asset); }
        internal static GameObject NewAsset(string name) { var g = new GameObject(name); g.assetRoot = true; return g; }

        public Transform transform { get { return transform_; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is taken as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelf_; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelf_ && (transform_.parent == null || transform_.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            bool before = activeInHierarchy;
            activeSelf_ = value;
            bool after = activeInHierarchy;
            if (before != after) PlayerLoop.ActiveChanged(this, after);
        }

        internal void SetActiveRaw(bool value) { activeSelf_ = value; }
        internal void AttachRaw(Component c) { Attach(c); }

        void Attach(Component c)
        {
            c.gameObject_ = this;
            c.name = name;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform_;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (placeholder) Placeholders.FillFields(c);
            PlayerLoop.Added(c);
            return c;
        }

        /// <summary>Adds the component class of that name (as Unity's old AddComponent(string)); null if there is none.</summary>
        public Component AddComponent(string className)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(className, false);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return AddComponent(t);
            }
            Debug.LogError("AddComponent: no component class named " + className);
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // Unity's GetComponent never adds anything. On a placeholder, this one adds and
            // returns a component of the missing concrete type (a BoxCollider when Collider is
            // asked for), so later calls find that same one. Types marked AddedWhileRunning are
            // left out, so asking for them on a placeholder gives null.
            if (placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.IsDefined(typeof(AddedWhileRunningAttribute), true))
                return AddComponent(type == typeof(Collider) ? typeof(BoxCollider) : type);   // a widget's collider is a box
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }
        public Component[] GetComponents(Type type)
        {
            var found = components.FindAll(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
            // A placeholder asked for components of a kind that does not run (not a Behaviour) has one.
            if (found.Length == 0 && placeholder && !typeof(Behaviour).IsAssignableFrom(type) && GetComponent(type) is Component c) return new[] { c };
            return found;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        /// <summary>The first T found below; a placeholder with none holds one itself, as GetComponent does.</summary>
        public T GetComponentInChildren<T>(bool includeInactive) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(type, includeInactive, list);
            return list.ToArray();
        }
        void Collect(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform ch in transform_) ch.gameObject.Collect(type, includeInactive, list);
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        /// <summary>
        /// Unity skips components on inactive objects here. This walk goes from the object up
        /// through each parent and returns the first match whatever the objects' active state,
        /// passing over only destroyed components.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform_; t != null; t = t.parent)
                foreach (var c in t.gameObject.components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string rootName = i < 0 ? path : path.Substring(0, i);
                foreach (var go in all)
                    if (!go.asset && go.activeInHierarchy && go.transform_.parent == null && go.name == rootName)
                    {
                        if (i < 0) return go;
                        var t = go.transform_.FindExisting(path.Substring(i + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (var go in all) if (!go.asset && go.activeInHierarchy && go.name == name) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// An undefined tag gives null in this stub, unlike Unity, which throws. Only active scene
        /// objects are searched, not loaded prefabs, and the same holds for FindGameObjectsWithTag
        /// below, which gives an empty array instead.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in all) if (!go.asset && go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return all.FindAll(go => !go.asset && go.activeInHierarchy && go.tag == tag).ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = Messages.Send(this, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform c in transform_) c.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (var c in components.ToArray()) PlayerLoop.Removed(c, wasActive);
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
            transform_.DetachFromParent();
            all.Remove(this);
        }

        // The old shortcut properties: the component of that kind on the object.
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        /// <summary>Poses the object as the clip at that time: the clips have no curves here, so nothing moves.</summary>
        public void SampleAnimation(AnimationClip clip, float time) { }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    internal static class Messages
    {
        /// <summary>Calls methodName on each enabled-or-not MonoBehaviour of go, as Unity's SendMessage does.</summary>
        internal static bool Send(GameObject go, string methodName, object value)
        {
            bool any = false;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                if (Invoke(c, methodName, value)) any = true;
            }
            return any;
        }
        internal static bool Invoke(object target, string methodName, object value)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName) continue;
                    var ps = m.GetParameters();
                    object result;
                    if (ps.Length == 0) result = m.Invoke(target, null);
                    else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) result = m.Invoke(target, new[] { value });
                    else if (ps.Length == 1 && value == null) result = m.Invoke(target, new object[] { Activator.CreateInstance(ps[0].ParameterType) });
                    else continue;
                    if (result is System.Collections.IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
                    return true;
                }
            }
            return false;
        }
    }
}
