// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, Transform, RectTransform,
// ScriptableObject, Instantiate (deep copy) and Destroy (deferred to the end of the frame). Plain managed code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    // Marks the engine's own link/state fields: Instantiate does not copy them.
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class EngineLinkAttribute : Attribute { }

    public class Object
    {
        [EngineLink] string objectName;
        [EngineLink] internal bool destroyed;

        public string name
        {
            get { return this is Component c && (object)c.go != null ? c.go.name : objectName; }
            set { if (this is Component c && (object)c.go != null) c.go.name = value; else objectName = value; }
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => (other == null || other is Object) && this == (other as Object);
        public override int GetHashCode() => base.GetHashCode();

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj) EngineLoop.pendingDestroys.Add((obj, Time.time + t));
        }

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Cloner.Clone(original, null, position, rotation);

        internal virtual void DestroyNow() { destroyed = true; }
        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        [EngineLink] internal readonly List<Component> components = new List<Component>();
        [EngineLink] internal bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every new GameObject gets a RectTransform in this stub. Unity gives a plain
            // Transform to an object created this way.
            Attach(new RectTransform());
        }

        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag just compares strings. Unity
        /// rejects a tag that is not defined in the project: setting it throws, and CompareTag with
        /// it logs an error.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy
        {
            get
            {
                var p = transform.parentT;
                return active && ((object)p == null || p.go.activeInHierarchy);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            if (activeInHierarchy != before) Propagate(this, !before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && !r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Serialized.FillDefaults(c);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Activate();
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            EngineLoop.components.Add(c);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive, false);
            return list.ToArray();
        }

        // Depth first, this object first; stops at the first hit when firstOnly.
        void Collect<T>(List<T> list, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
                if (c is T t) { list.Add(t); if (firstOnly) return; }
            foreach (var child in transform.children)
            {
                child.go.Collect(list, includeInactive, firstOnly);
                if (firstOnly && list.Count > 0) return;
            }
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
            {
                var m = Messages.FindForValue(mb.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                Messages.Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Calls OnEnable/Awake (nowActive) or OnDisable (and stops coroutines) on root and the descendants whose
        // activeInHierarchy followed root's change (or that are being destroyed).
        internal static void Propagate(GameObject root, bool nowActive, bool destroying = false)
        {
            var list = new List<GameObject>();
            Gather(root, list);
            foreach (var g in list)
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (nowActive) { if (g.activeInHierarchy) mb.Activate(); }
                    else if (destroying || !g.activeInHierarchy) mb.Deactivate();
                }
        }
        static void Gather(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (var t in g.transform.children) if (t.go.active) Gather(t.go, list);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Propagate(this, false, true);
            var t = transform;
            t.parentT?.children.Remove(t);
            t.parentT = null;
            DestroyTree(this);
        }
        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
            foreach (var child in g.transform.children.ToArray()) DestroyTree(child.go);
            foreach (var c in g.components)
            {
                (c as MonoBehaviour)?.StopAllCoroutines();
                c.destroyed = true;
                EngineLoop.components.Remove(c);
            }
            g.destroyed = true;
        }
    }

    public class Component : Object
    {
        [EngineLink] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            if (this is MonoBehaviour mb)
            {
                mb.Deactivate();
                if (mb.awoken) Messages.Send(mb, "OnDestroy");
            }
            go.components.Remove(this);
            EngineLoop.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                (this as MonoBehaviour)?.EnabledChanged();
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        [EngineLink] internal Transform parentT;
        [EngineLink] internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Vector3 scale = Vector3.one;
        Quaternion rot = Quaternion.identity;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        // Rotation and scale of the parents are ignored: world position = parent position + local position.
        public Quaternion rotation { get { return rot; } set { rot = value; } }
        public Vector3 position
        {
            get { return (object)parentT == null ? localPos : parentT.position + localPos; }
            set { localPos = (object)parentT == null ? value : value - parentT.position; }
        }

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public Transform root => (object)parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => (object)parentT == null ? 0 : parentT.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if ((object)parentT == null) return;
            var list = parentT.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (!p) p = null;
            if ((object)p == parentT) return;
            bool before = go.activeInHierarchy;
            var world = position;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
            if (go.activeInHierarchy != before) GameObject.Propagate(go, !before);
        }

        public void Rotate(Vector3 eulers) => rot = rot * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        /// <summary>
        /// The offset is added to the local position unrotated. Unity's Translate defaults to
        /// Space.Self, so the offset follows the transform's own axes and moves it in world space.
        /// </summary>
        public void Translate(Vector3 translation) => localPos = localPos + translation;

        // Walks by index as Unity's enumerator does.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 size = new Vector2(100f, 100f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get { return pivotValue; } set { pivotValue = value; } }
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        /// <summary>
        /// The rect here comes only from the stored size and the pivot. Anchors play no part, and
        /// anchoredPosition is just localPosition. In Unity the rect and anchoredPosition depend on
        /// the anchors and the parent's rect.
        /// </summary>
        public Rect rect => new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) this.size.x = size; else this.size.y = size;
        }

        // Bottom-left, top-left, top-right, bottom-right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            var p = position;
            fourCornersArray[0] = p + new Vector3(r.x, r.y);
            fourCornersArray[1] = p + new Vector3(r.x, r.y + r.height);
            fourCornersArray[2] = p + new Vector3(r.x + r.width, r.y + r.height);
            fourCornersArray[3] = p + new Vector3(r.x + r.width, r.y);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Serialized.FillDefaults(so);
            so.Wake();
            return so;
        }

        internal void Wake()
        {
            Messages.Send(this, "Awake");
            Messages.Send(this, "OnEnable");
        }
    }

    // Instantiate: copies the hierarchy, then every instance field of every component (serializable values deep,
    // references into the copied hierarchy remapped).
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var srcRoot = original as GameObject ?? (original as Component)?.go;
            if ((object)srcRoot == null)
            {
                // A ScriptableObject or asset is copied with MemberwiseClone. Its lists, arrays
                // and class fields stay shared with the original, and no Awake or OnEnable is
                // sent. Unity copies serialized data deeply and wakes the new ScriptableObject.
                var copy = original.ShallowCopy();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(srcRoot, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
            root.transform.SetParent(parent, false);
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation.Value;
            }
            root.SetActive(srcRoot.activeSelf);
            return (T)map[original];
        }

        // The copy is built inactive (root) so that no message runs before its fields are copied.
        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, active = false };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (var t in src.transform.children)
            {
                var child = CopyTree(t.go, map);
                child.transform.parentT = go.transform;
                go.transform.children.Add(child.transform);
                child.active = t.go.active;
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                {
                    // Every instance field is copied here, private and non-serialized ones
                    // included. Unity's Instantiate copies only serialized fields.
                    if (f.IsDefined(typeof(EngineLinkAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (depth > 10 || t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                if (a.Rank != 1) return a.Clone();
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) nl.Add(CopyValue(item, map, depth + 1));
                return nl;
            }
            if (!Serialized.IsSerializableClass(t)) return v;
            var copy = t.GetConstructor(Declared, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
