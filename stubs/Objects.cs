// A stand-in for the engine: objects, components, transforms with parents, scripts and coroutines.
// It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string ownName;

        public virtual string name { get => ownName; set => ownName = value; }

        // A destroyed object compares equal to null.
        static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        // The object is gone at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (!Gone(obj)) Engine.destroys.Add(obj);
        }

        public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = original.Clone(copies, original.name + "(Clone)");
            // References to the original's own objects and components point at their copies.
            foreach (Component component in copies.Values.OfType<Component>())
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (field.GetValue(component) is Object target && copies.TryGetValue(target, out Object mapped))
                        field.SetValue(component, mapped);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (copy.activeInHierarchy) copy.Enabled();
            return copy;
        }

        // Active objects only.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.objects.Where(go => go.activeInHierarchy))
            {
                if (go is T match) found.Add(match);
                found.AddRange(go.components.OfType<T>());
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;

        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            Attach(typeof(Transform));
            Engine.objects.Add(this);
        }

        internal bool activeInHierarchy =>
            activeSelf && !asset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(go => go.activeInHierarchy && go.CompareTag(tag));

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!wasActive && activeInHierarchy) Enabled();
            // Deactivating only stops coroutines here. Unity also sends OnDisable to the scripts.
            if (wasActive && !activeInHierarchy) StopCoroutines();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component
        {
            var added = (T)Attach(typeof(T));
            if (added is MonoBehaviour script && activeInHierarchy) Engine.Send(script, "OnEnable");
            return added;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            if (!includeInactive && !activeInHierarchy) return found.ToArray();
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform) found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        // A RectTransform takes the place of the Transform.
        internal Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            if (component is Transform newTransform)
            {
                if (transform != null) newTransform.Replace(transform);
                components.Remove(transform);
                components.Insert(0, transform = newTransform);
            }
            else components.Add(component);
            return component;
        }

        // A copy of this object, its components' public fields and its children, not yet enabled.
        internal GameObject Clone(Dictionary<Object, Object> copies, string copyName)
        {
            var copy = new GameObject(copyName) { tag = tag, layer = layer, activeSelf = activeSelf };
            copies[this] = copy;
            foreach (Component component in components)
            {
                Component twin = component.GetType() == typeof(Transform) ? copy.transform : copy.Attach(component.GetType());
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    field.SetValue(twin, field.GetValue(component));
                copies[component] = twin;
            }
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Transform child in transform)
                child.gameObject.Clone(copies, child.name).transform.Adopt(copy.transform);
            return copy;
        }

        // Sends OnEnable to the enabled scripts here and on the active children below.
        internal void Enabled()
        {
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList())
                if (script.enabled) Engine.Send(script, "OnEnable");
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf) child.gameObject.Enabled();
        }

        internal void StopCoroutines()
        {
            foreach (Coroutine coroutine in Engine.coroutines)
                if (ReferenceEquals(coroutine.owner.gameObject, this)) coroutine.done = true;
            foreach (Transform child in transform) child.gameObject.StopCoroutines();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so changing it sends no OnEnable or OnDisable, unlike Unity's
        /// property, which does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Engine.coroutines)
                if (ReferenceEquals(coroutine.owner, this)) coroutine.done = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        internal Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Transform parent => parentTransform;

        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set => localPosition = parent == null ? value : Vector3.Unscale(parent.rotation.inverse * (value - parent.position), parent.lossyScale);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : Quaternion.Combine(parent.rotation, localRotation);
            set => localRotation = parent == null ? value : Quaternion.Combine(parent.rotation.inverse, value);
        }

        public Vector3 up => rotation * new Vector3(0, 1, 0);

        // Keeps the world position and rotation.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Adopt(newParent);
            position = worldPosition;
            rotation = worldRotation;
        }

        internal void Adopt(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        internal void Replace(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            foreach (Transform child in old.children.ToList()) child.Adopt(this);
            if (old.parent != null) old.parent.children[old.parent.children.IndexOf(old)] = this;
            parentTransform = old.parentTransform;
            old.destroyed = true;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    /// <summary>
    /// Empty in this stub. Unity's RectTransform adds anchors, a pivot and a size to Transform.
    /// </summary>
    public class RectTransform : Transform
    {
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal float wait;
        internal Coroutine after;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
