// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, ScriptableObject): a plain replacement of the engine that lets the
// game's scripts run; EngineHost.cs calls their Awake, Start, Update and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the prefab's hierarchy with its components; references inside the copy point at
        /// the copy's own parts, as the engine does.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>();
            GameObject copy = Copy(original, copies);
            copy.transform.parent = parent;
            foreach (object part in copies.Values)
            {
                if (part is Behaviour)
                {
                    foreach (FieldInfo field in Fields(part.GetType()))
                    {
                        object value = field.GetValue(part);
                        if (value != null && copies.TryGetValue(value, out object own))
                            field.SetValue(part, own);
                    }
                }
            }
            foreach (object part in copies.Values)
            {
                if (part is MonoBehaviour script)
                    EngineHost.Add(script);
            }
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> copies)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component part in original.components)
            {
                Component own = (Component)Activator.CreateInstance(part.GetType());
                // Every instance field is copied, including private and non-serialized ones;
                // Unity's Instantiate copies only serialized data.
                foreach (FieldInfo field in Fields(part.GetType()))
                    field.SetValue(own, field.GetValue(part));
                own.gameObject = copy;
                copy.components.Add(own);
                copies[part] = own;
            }
            foreach (Transform child in original.transform)
                Copy(child.gameObject, copies).transform.parent = copy.transform;
            return copy;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return field;
            }
        }

        /// <summary>
        /// Detaches the object and marks it and its children destroyed at once, whereas Unity
        /// destroys objects at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.transform.parent = null;
            MarkDestroyed(obj);
        }

        static void MarkDestroyed(GameObject obj)
        {
            obj.destroyed = true;
            foreach (Transform child in obj.transform)
                MarkDestroyed(child.gameObject);
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
        }

        public bool activeSelf => active;

        internal bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component part in components)
            {
                if (part is T found)
                    return found;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake runs here even on an inactive object; Unity waits until the object becomes
            // active.
            T part = new T { gameObject = this };
            components.Add(part);
            if (part is MonoBehaviour script)
                EngineHost.Add(script);
            return part;
        }

        /// <summary>Calls the named method on each script of the object, whatever its access.</summary>
        public void SendMessage(string methodName)
        {
            // A name that no component has does nothing here, whereas Unity logs an error when
            // there is no receiver.
            foreach (Component part in components.ToArray())
                EngineHost.Call(part, methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            EngineHost.StartCoroutine(routine);
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            // The local position is kept; Unity's parent setter keeps the world position instead.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}
