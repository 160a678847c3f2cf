// Stand-in for the Unity engine: the player loop. The host (the example, the tests) builds a scene
// in code, calls LoadScene, then Step once a frame; this class sends the messages Unity sends, runs
// Invoke and coroutines, copies objects for Instantiate and checks the 2D colliders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Collider2D> Colliders = new List<Collider2D>();
        private static readonly List<(MonoBehaviour owner, string method, double due)> Invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static Dictionary<(Collider2D, Collider2D), bool> _contacts = new Dictionary<(Collider2D, Collider2D), bool>();
        private static double _time;
        private static double _unscaledTime;
        private static double _fixedTime;
        private static bool _loaded;
        private static int _cloning;

        /// <summary>
        /// The keys the host holds down this frame, and those it held the frame before.
        /// </summary>
        public static HashSet<KeyCode> HeldKeys { get; } = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> PreviousKeys { get; } = new HashSet<KeyCode>();

        /// <summary>
        /// The touches of this frame, set by the host.
        /// </summary>
        public static List<Touch> Touches { get; } = new List<Touch>();

        /// <summary>
        /// Exceptions thrown by the scripts' messages; like Unity, the stand-in logs them and goes on.
        /// </summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        public static IEnumerable<GameObject> SceneObjects => Objects.Where(g => !g.destroyed && !g.prefab).ToList();

        /// <summary>
        /// Throws the old scene away, with its objects, timers and time.
        /// </summary>
        public static void NewScene()
        {
            foreach (GameObject gameObject in Objects)
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }

            Objects.Clear();
            Colliders.Clear();
            Invokes.Clear();
            Coroutines.Clear();
            _contacts.Clear();
            HeldKeys.Clear();
            PreviousKeys.Clear();
            Touches.Clear();
            Exceptions.Clear();
            _time = _unscaledTime = _fixedTime = 0;
            Time.fixedTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            _loaded = false;
        }

        /// <summary>
        /// Takes an object built for the scene out of it, as a prefab asset: it is never woken, found
        /// or run, only copied by Instantiate.
        /// </summary>
        public static GameObject MakePrefab(GameObject gameObject)
        {
            gameObject.prefab = true;
            foreach (Transform child in gameObject.transform.children)
            {
                MakePrefab(child.gameObject);
            }

            return gameObject;
        }

        /// <summary>
        /// Awake (and OnEnable) on every active object in the order they were made, then Start.
        /// </summary>
        public static void LoadScene()
        {
            _loaded = true;
            foreach (GameObject gameObject in SceneObjects)
            {
                if (gameObject.activeInHierarchy)
                {
                    Wake(gameObject);
                }
            }

            RunStarts();
        }

        /// <summary>
        /// Runs one frame that lasts the given real time.
        /// </summary>
        public static void Step(float seconds)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            _time += Time.deltaTime;
            _unscaledTime += seconds;

            RunStarts();
            // A long Step runs every fixed step it covers, with no ceiling like Unity's
            // Time.maximumDeltaTime, which limits how much game time one frame's fixed updates may
            // catch up.
            while (_fixedTime + Time.fixedDeltaTime <= _time + 1e-6)
            {
                _fixedTime += Time.fixedDeltaTime;
                Time.fixedTime = (float)_fixedTime;
                SendAll("FixedUpdate");
                PhysicsStep();
            }

            RunStarts();
            SendAll("Update");
            RunInvokes();
            RunCoroutines();
            PreviousKeys.Clear();
            PreviousKeys.UnionWith(HeldKeys);
        }

        /// <summary>
        /// Calls a message by name on one component, as Unity does, if the component has it.
        /// </summary>
        private static void Send(Component component, string method, params object[] args)
        {
            MethodInfo info = FindMethod(component.GetType(), method, args.Length);
            if (info == null)
            {
                return;
            }

            try
            {
                info.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                Exceptions.Add(e.InnerException);
                Console.WriteLine("Exception in " + component.GetType().Name + "." + method + ": " + e.InnerException);
            }
        }

        internal static void Register(GameObject gameObject) => Objects.Add(gameObject);

        internal static void ComponentAdded(Component component)
        {
            if (component is Collider2D collider)
            {
                Colliders.Add(collider);
            }

            if (_loaded && _cloning == 0 && !component.gameObject.prefab && component.gameObject.activeInHierarchy && component is Behaviour behaviour)
            {
                Wake(behaviour);
            }
        }

        internal static void ActivationChanged(GameObject root, bool wasActive)
        {
            bool nowActive = root.activeInHierarchy;
            if (!_loaded || _cloning > 0 || root.prefab || wasActive == nowActive)
            {
                return;
            }

            foreach (GameObject gameObject in Subtree(root, true))
            {
                if (nowActive)
                {
                    Wake(gameObject);
                }
                else
                {
                    foreach (Behaviour behaviour in gameObject.components.OfType<Behaviour>().ToList())
                    {
                        if (behaviour.awoken && behaviour.enabled)
                        {
                            Send(behaviour, "OnDisable");
                        }
                    }

                    Coroutines.RemoveAll(c => c.owner.gameObject == gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (_loaded && behaviour.awoken && behaviour.gameObject.activeInHierarchy)
            {
                Send(behaviour, behaviour.enabled ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>
        /// Every instance field of the original's scripts is copied, private and non-serialized
        /// ones too, and plain class objects stay shared; Unity copies only serialized fields,
        /// leaves the rest as a new instance has them, and gives each serializable class object its
        /// own copy.
        /// </summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<object, object> copies = new Dictionary<object, object>();
            _cloning++;
            GameObject copy;
            try
            {
                copy = Copy(source, copies);
                foreach (KeyValuePair<object, object> pair in copies.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, (Component)pair.Value, copies);
                    }
                }

                copy.name = source.name + "(Clone)";
                if (parent != null)
                {
                    copy.transform.SetParent(parent, false);
                }
            }
            finally
            {
                _cloning--;
            }

            ActivationChanged(copy, false);
            return (T)copies[original];
        }

        /// <summary>
        /// Takes effect at once and sends no OnDestroy; Unity destroys the object only after the
        /// current update loop and calls OnDestroy on its scripts.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                if (gameObject.destroyed)
                {
                    return;
                }

                gameObject.SetActive(false);
                foreach (GameObject g in Subtree(gameObject, false))
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                    Coroutines.RemoveAll(c => c.owner.gameObject == g);
                    Invokes.RemoveAll(i => i.owner.gameObject == g);
                }

                gameObject.transform.parent?.children.Remove(gameObject.transform);
            }
            else if (obj is Component component)
            {
                if (component is Behaviour behaviour && behaviour.awoken && behaviour.enabled && component.gameObject.activeInHierarchy)
                {
                    Send(behaviour, "OnDisable");
                }

                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else if (obj != null)
            {
                obj.destroyed = true;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            Invokes.Add((owner, method, _time + delay));
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            Invokes.RemoveAll(i => i.owner == owner && i.method == method);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }

            Coroutine coroutine = new Coroutine { owner = owner, root = routine };
            coroutine.routines.Push(routine);
            if (Advance(coroutine))
            {
                Coroutines.Add(coroutine);
            }

            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine coroutine, IEnumerator routine)
        {
            foreach (Coroutine c in Coroutines.Where(c => c.owner == owner))
            {
                if ((coroutine == null && routine == null) || c == coroutine || (routine != null && c.root == routine))
                {
                    c.stopped = true;
                }
            }

            Coroutines.RemoveAll(c => c.stopped);
        }

        private static void Wake(GameObject gameObject)
        {
            foreach (Behaviour behaviour in gameObject.components.OfType<Behaviour>().ToList())
            {
                if (gameObject.activeInHierarchy)
                {
                    Wake(behaviour);
                }
            }
        }

        private static void Wake(Behaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }

            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
            {
                Send(behaviour, "OnEnable");
            }
        }

        private static IEnumerable<Behaviour> Running()
        {
            return Objects.ToList().Where(g => !g.destroyed && !g.prefab && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Behaviour>().ToList());
        }

        private static void RunStarts()
        {
            foreach (Behaviour behaviour in Running().ToList())
            {
                if (!behaviour.started && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        private static void SendAll(string method)
        {
            foreach (Behaviour behaviour in Running().ToList())
            {
                if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed)
                {
                    Send(behaviour, method);
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (var invoke in Invokes.Where(i => i.due <= _time + 1e-6).OrderBy(i => i.due).ToList())
            {
                if (Invokes.Remove(invoke) && !invoke.owner.destroyed)
                {
                    Send(invoke.owner, invoke.method);
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in Coroutines.ToList())
            {
                if (coroutine.stopped || !Ready(coroutine))
                {
                    continue;
                }

                if (!Advance(coroutine))
                {
                    Coroutines.Remove(coroutine);
                }
            }
        }

        private static bool Ready(Coroutine coroutine)
        {
            switch (coroutine.waitingFor)
            {
                case WaitForSeconds _:
                    return _time + 1e-6 >= coroutine.resumeAt;
                case WaitForSecondsRealtime _:
                    return _unscaledTime + 1e-6 >= coroutine.resumeAt;
                case Coroutine other:
                    return !Coroutines.Contains(other);
                default:
                    // Here any other yielded value, WaitForFixedUpdate or WaitForEndOfFrame among
                    // them, resumes on the next frame's coroutine pass; Unity resumes those after
                    // the physics step or at the end of the frame.
                    return Time.frameCount > coroutine.startFrame;
            }
        }

        /// <summary>
        /// Runs the coroutine to its next wait; false once it has ended.
        /// </summary>
        private static bool Advance(Coroutine coroutine)
        {
            while (coroutine.routines.Count > 0)
            {
                IEnumerator top = coroutine.routines.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Exceptions.Add(e);
                    Console.WriteLine("Exception in coroutine of " + coroutine.owner.GetType().Name + ": " + e);
                    return false;
                }

                if (coroutine.stopped)
                {
                    return false;
                }

                if (!moved)
                {
                    coroutine.routines.Pop();
                    continue;
                }

                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    coroutine.routines.Push(nested);
                    continue;
                }

                coroutine.waitingFor = current;
                coroutine.startFrame = Time.frameCount;
                if (current is WaitForSeconds wait)
                {
                    coroutine.resumeAt = (float)(_time + wait.seconds);
                }
                else if (current is WaitForSecondsRealtime realtimeWait)
                {
                    coroutine.resumeAt = (float)(_unscaledTime + realtimeWait.seconds);
                }

                return true;
            }

            return false;
        }

        private static void PhysicsStep()
        {
            // Here any two overlapping enabled colliders on different objects make contact, with
            // no Rigidbody2D needed on either and no layer collision matrix; in Unity a pair with
            // no Rigidbody2D on either side never reports contacts.
            List<Collider2D> active = Colliders.Where(c => !c.destroyed && c.enabled && !c.gameObject.prefab && c.gameObject.activeInHierarchy).ToList();
            Dictionary<(Collider2D, Collider2D), bool> now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < active.Count; i++)
            {
                for (int j = i + 1; j < active.Count; j++)
                {
                    if (active[i].gameObject != active[j].gameObject && active[i].Overlaps(active[j]))
                    {
                        now[(active[i], active[j])] = true;
                    }
                }
            }

            Dictionary<(Collider2D, Collider2D), bool> before = _contacts;
            _contacts = now;
            foreach ((Collider2D a, Collider2D b) in now.Keys)
            {
                Contact(a, b, before.ContainsKey((a, b)) ? "Stay" : "Enter");
            }

            foreach ((Collider2D a, Collider2D b) in before.Keys.Where(k => !now.ContainsKey(k)))
            {
                Contact(a, b, "Exit");
            }
        }

        private static void Contact(Collider2D a, Collider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            foreach ((Collider2D self, Collider2D other) in new[] { (a, b), (b, a) })
            {
                if (self.gameObject.destroyed || !self.gameObject.activeInHierarchy)
                {
                    continue;
                }

                foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (trigger)
                    {
                        Send(behaviour, "OnTrigger" + phase + "2D", other);
                    }
                    else
                    {
                        // Only collider is set on this Collision2D; Unity also fills in its
                        // contacts, rigidbodies and relative velocity.
                        Send(behaviour, "OnCollision" + phase + "2D", new Collision2D { collider = other });
                    }
                }
            }
        }

        private static IEnumerable<GameObject> Subtree(GameObject root, bool onlyActiveChildren)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
            {
                if (!onlyActiveChildren || child.gameObject.activeSelf)
                {
                    foreach (GameObject g in Subtree(child.gameObject, onlyActiveChildren))
                    {
                        yield return g;
                    }
                }
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int argumentCount)
        {
            if (Methods.TryGetValue((type, name, argumentCount), out MethodInfo found))
            {
                return found;
            }

            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argumentCount);
            }

            Methods[(type, name, argumentCount)] = found;
            return found;
        }

        private static GameObject Copy(GameObject source, Dictionary<object, object> copies)
        {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rect)
            {
                ((RectTransform)copy.transform).sizeDelta = rect.sizeDelta;
            }

            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component made = (Component)Activator.CreateInstance(component.GetType());
                made.gameObject = copy;
                copy.components.Add(made);
                if (made is Collider2D collider)
                {
                    Colliders.Add(collider);
                }

                if (made is Behaviour behaviour)
                {
                    behaviour.enabled = ((Behaviour)component).enabled;
                }

                copies[component] = made;
            }

            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copies).transform.SetParent(copy.transform, false);
            }

            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> copies)
        {
            for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(to, CopyValue(field.GetValue(from), copies));
                }
            }
        }

        /// <summary>
        /// References to the copied object's own parts point at the copy's; lists, arrays and
        /// dictionaries are copied, everything else is shared.
        /// </summary>
        private static object CopyValue(object value, Dictionary<object, object> copies)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return copies.TryGetValue(obj, out object copy) ? copy : obj;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), copies), i);
                    }

                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, copies));
                    }

                    return newList;
                case IDictionary dictionary:
                    IDictionary newDictionary = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        newDictionary[entry.Key] = CopyValue(entry.Value, copies);
                    }

                    return newDictionary;
                default:
                    return value;
            }
        }
    }
}
