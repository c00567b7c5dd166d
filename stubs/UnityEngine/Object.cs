// Stands in for the Unity engine API: objects, components and behaviours, as the game's scripts call them.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Object, this stub does not override ==, so an object still compares unequal
    /// to null after Destroy.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// A separate field on each object here, so a component's name is not its GameObject's
        /// name, unlike Unity, where both read the same name.
        /// </summary>
        public string name;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
            GameObject clone = Clone(source, null, clones);
            foreach (Object copy in clones.Values)
                for (System.Type type = copy.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Object value = field.GetValue(copy) as Object;
                        if (value != null && clones.ContainsKey(value))
                            field.SetValue(copy, clones[value]);
                    }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Host.Awaken(clone);
            return (T)clones[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> clones)
        {
            GameObject clone = (GameObject)source.MemberwiseClone();
            clones[source] = clone;
            clone.components = new List<Component>();
            foreach (Component component in source.components)
            {
                Component copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                copy.Cloned();
                clones[component] = copy;
                clone.components.Add(copy);
            }
            clone.transform = (Transform)clones[source.transform];
            clone.transform.children = new List<Transform>();
            clone.transform.parentTransform = parent;
            if (parent != null)
                parent.children.Add(clone.transform);
            Host.objects.Add(clone);
            foreach (Transform child in source.transform.children)
                Clone(child.gameObject, clone.transform, clones);
            return clone;
        }

        public static void Destroy(Object obj, float t = 0f) => Host.destroys.Add((obj, Time.time + t));
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name, params System.Type[] components)
        {
            this.name = name;
            transform = System.Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Host.objects.Add(this);
            foreach (System.Type type in components)
                if (type != typeof(RectTransform))
                    AddComponent(type);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
                Host.Awaken(this);
            if (was && !activeInHierarchy)
                Host.coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
                if (component is T)
                    return (T)(object)component;
            return default(T);
        }

        public Component AddComponent(System.Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (components.Find(c => required.type.IsInstanceOfType(c)) == null)
                    AddComponent(required.type);
            Component component = (Component)System.Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy)
                Host.Awaken(this);
            return component;
        }

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws for an undefined
        /// tag; for a defined tag that no active object carries, both give null.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return Host.objects.Find(o => o.tag == tag && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual void Cloned() { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal override void Cloned() => awoken = started = false;

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Host.Method(GetType(), methodName).Invoke(this, null), methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            Coroutine coroutine = new Coroutine { owner = this, name = methodName, routine = routine };
            Host.coroutines.Add(coroutine);
            Host.Advance(coroutine);
            return coroutine;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine coroutine in Host.coroutines)
                if (coroutine.owner == this && coroutine.name == methodName)
                    coroutine.done = true;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Coroutine { owner = this, name = methodName, resumeTime = Time.time + time });
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : System.Attribute
    {
        public System.Type type;

        public RequireComponent(System.Type type) => this.type = type;
    }

    public sealed class RangeAttribute : System.Attribute
    {
        /// <summary>
        /// Both bounds are dropped here, while Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public sealed class HideInInspector : System.Attribute { }

    public sealed class HeaderAttribute : System.Attribute
    {
        /// <summary>
        /// The header text is dropped here, while Unity's HeaderAttribute keeps it in its header
        /// field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }
}
