// Stand-in for the Unity engine: objects, game objects, components and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static T Instantiate<T>(T original) where T : Object
        {
            return EngineHost.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return EngineHost.Instantiate(original, parent);
        }

        public static void Destroy(Object obj)
        {
            EngineHost.Destroy(obj);
        }

        /// <summary>
        /// The stand-in never unloads a scene by itself, so there is nothing to keep.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>
        /// Only components of scene objects are searched, so asking for GameObject or a
        /// ScriptableObject type always gives null in this stub, whereas Unity can return those.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject gameObject in EngineHost.SceneObjects)
            {
                if (gameObject.activeInHierarchy)
                {
                    T found = gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        private bool _activeSelf = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.gameObject = this;
            this.components.Add(t);
            transform = t;
            EngineHost.Register(this);
            foreach (Type type in components.Where(c => c != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }

            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            EngineHost.ActivationChanged(this, wasActive);
        }

        /// <summary>
        /// Any string is compared as it stands, so a tag that is not defined just gives false here,
        /// where Unity reports an error.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            EngineHost.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T found)
                {
                    return found;
                }
            }

            return default;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are left out, as Unity does by default.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return default;
        }

        private static void Collect<T>(GameObject gameObject, List<T> found)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            found.AddRange(gameObject.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in gameObject.transform.children)
            {
                Collect(child.gameObject, found);
            }
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;

        public GameObject gameObject
        {
            get => _gameObject;
            internal set
            {
                _gameObject = value;
                // The name is copied once when the component is attached, so renaming the game
                // object later leaves the component's name as it was, unlike Unity, where a
                // component's name always reads and writes its game object's name.
                name = value.name;
            }
        }

        public Transform transform => gameObject.transform;

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }

                _enabled = value;
                EngineHost.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutine(this, routine, null);
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutine(this, null, routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutine(this, null, null);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the parameterless constructor runs, so Awake and OnEnable are not called, unlike
        /// Unity's CreateInstance, which calls them.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal IEnumerator root;
        internal object waitingFor;
        internal float resumeAt;
        internal int startFrame;
        internal bool stopped;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
