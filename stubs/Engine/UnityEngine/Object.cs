// Stand-in for the engine's object model (UnityEngine.Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour): plain objects in a hierarchy; the lifecycle is run by Engine_Loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool _destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a)) return IsNull(b);
            return !IsNull(b) && ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        /// <summary>
        /// Unlike Unity's unique instance IDs, this uses the runtime identity hash, which two live
        /// objects may share.
        /// </summary>
        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Engine_Loop.Clone(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine_Loop.Clone(original, parent, false);
        /// <summary>
        /// worldPositionStays is ignored here; Unity uses it to keep or reset the copy's world
        /// placement.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine_Loop.Clone(original, parent, false);
        /// <summary>
        /// Position and rotation are ignored in this stub, while Unity places the copy at them.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine_Loop.Clone(original, null, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine_Loop.Clone(original, parent, false);
        public static Object Instantiate(Object original) => Engine_Loop.Clone(original, null, true);

        public static void Destroy(Object obj) => Engine_Loop.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine_Loop.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine_Loop.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => Engine_Loop.DontDestroyOnLoad(target);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)Engine_Loop.FindObjects(typeof(T), includeInactive).FirstOrDefault();
        public static Object FindObjectOfType(Type type) => Engine_Loop.FindObjects(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine_Loop.FindObjects(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine_Loop.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine_Loop.FindObjects(type, false).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        /// <summary>A prefab or a loaded asset: never live, never found, only cloned.</summary>
        internal bool _isAsset;
        internal bool _dontDestroy;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain Transform to
            // objects created this way.
            var t = new RectTransform();
            Attach(t);
            Engine_Loop.Register(this);
            foreach (var c in components) AddComponent(c);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            _isAsset = asset;
            Attach(new RectTransform());
            if (!asset) Engine_Loop.Register(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            _components.Add(c);
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool isStatic;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Engine_Loop.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine_Loop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
        public Component GetComponent(string type) => _components.FirstOrDefault(c => c.GetType().Name == type);
        public T[] GetComponents<T>() => _components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public bool CompareTag(string t) => tag == t;
        public void SendMessage(string method, object value = null) => Engine_Loop.SendMessage(this, method, value);

        public static GameObject Find(string name) =>
            Engine_Loop.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && (g.name == name || g.transform.Path() == name.TrimStart('/')));
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine_Loop.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine_Loop.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.FindInTree<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.FindInTree<T>(includeInactive).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
        public bool CompareTag(string t) => gameObject.tag == t;
        public void SendMessage(string method, object value = null) => gameObject.SendMessage(method, value);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        /// <summary>
        /// Position, local position, rotation and Euler angles are independent stored values here;
        /// Unity keeps them in step with each other and with the parent.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 eulerAngles { get; set; }
        public Vector3 localEulerAngles { get; set; }
        /// <summary>
        /// Unity multiplies scales up the hierarchy and turns these axes with the rotation; this
        /// stub returns the local scale and fixed world axes.
        /// </summary>
        public Vector3 lossyScale => localScale;
        public Vector3 right => Vector3.right;
        public Vector3 up => Vector3.up;
        public Vector3 forward => Vector3.forward;

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (_parent == p) return;
            bool was = gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            Engine_Loop.ActiveChanged(gameObject, was);
        }
        public Transform GetChild(int index) => _children[index];
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t._children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);
        public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(Math.Max(0, Math.Min(index, _parent._children.Count)), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void DetachChildren() { foreach (var c in _children.ToList()) c.SetParent(null); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._parent) if (t == p) return true; return false; }
        public void Rotate(Vector3 euler) => eulerAngles += euler;
        public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);
        public void Translate(Vector3 v) => position += v;
        /// <summary>
        /// Empty here; Unity turns the transform to face the target.
        /// </summary>
        public void LookAt(Transform target) { }
        /// <summary>
        /// Only the position is applied; Unity's versions also apply rotation and scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + p;
        public Vector3 InverseTransformPoint(Vector3 p) => p - position;
        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        /// <summary>The path from the root, names joined by '/'.</summary>
        public string Path() => _parent == null ? gameObject.name : _parent.Path() + "/" + gameObject.name;

        internal IEnumerable<T> FindInTree<T>(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy && !gameObject._isAsset) yield break;
            foreach (var c in gameObject._components)
                if (c is T t && !c._destroyed) yield return t;
            foreach (var child in _children.ToList())
            {
                if (!includeInactive && !child.gameObject._activeSelf) continue;
                foreach (var t in child.FindInTree<T>(includeInactive)) yield return t;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector3 anchoredPosition3D { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        /// <summary>
        /// Unity's rect starts at minus the pivot times the size; here it always starts at 0,0.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        /// <summary>
        /// Unity fills four distinct world corners; this stub writes the position into each slot.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners) { for (int i = 0; i < corners.Length; i++) corners[i] = position; }
        public enum Axis { Horizontal, Vertical }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                bool was = isActiveAndEnabled;
                _enabled = value;
                Engine_Loop.EnabledChanged(this, was);
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine_Loop.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null));
        public void StopCoroutine(Coroutine routine) => Engine_Loop.StopCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine_Loop.StopCoroutine(this, routine);
        public void StopCoroutine(string methodName) => Engine_Loop.StopCoroutine(this, methodName);
        public void StopAllCoroutines() => Engine_Loop.StopAllCoroutines(this);
        public void Invoke(string methodName, float time) => Engine_Loop.Invoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine_Loop.Invoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine_Loop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine_Loop.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => Engine_Loop.IsInvoking(this, methodName);
        public static void print(object message) => Debug.Log(message);
    }
}
