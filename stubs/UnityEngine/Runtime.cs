// Stand-in for the Unity engine: time, input, application, screen, camera, logging, rendering,
// audio, particles, animator, JSON and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        A,
        D,
        K,
        L,
        S,
        W
    }

    public enum TouchPhase
    {
        Began,
        Stationary
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// The host feeds the keys held and the touches of each frame through EngineHost.
    /// </summary>
    public static class Input
    {
        /// <summary>
        /// Nothing reads this flag: touchCount and GetTouch always report every touch the host
        /// supplies, while Unity reports only one touch when it is false.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => EngineHost.Touches.Count;

        public static Touch GetTouch(int index) => EngineHost.Touches[index];
        public static bool GetKey(KeyCode key) => EngineHost.HeldKeys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => EngineHost.HeldKeys.Contains(key) && !EngineHost.PreviousKeys.Contains(key);
    }

    public enum RuntimePlatform
    {
        WindowsEditor,
        Android,
        IPhonePlayer,
        WSAPlayerARM,
        WSAPlayerX64,
        WSAPlayerX86
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
        public static string productName { get; set; } = "Knights";
        public static string version { get; set; } = "1.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        private static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "knights-save");

        /// <summary>
        /// A folder that exists; the host may point it elsewhere.
        /// </summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(_persistentDataPath).FullName;
            set => _persistentDataPath = value;
        }

        /// <summary>
        /// Writes the address to the console instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Handheld
    {
        /// <summary>
        /// Only prints a line; no device vibrates.
        /// </summary>
        public static void Vibrate()
        {
            Console.WriteLine("Vibrate");
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>
    /// An orthographic camera looking down the z axis; the main camera is the active one tagged
    /// MainCamera.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// The Camera component's enabled flag is not checked, while Unity's main camera must be an
        /// enabled one.
        /// </summary>
        public static Camera main => EngineHost.SceneObjects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            Vector3 origin = transform.position;
            return new Vector3(origin.x + (position.x / Screen.width * 2f - 1f) * halfWidth,
                origin.y + (position.y / Screen.height * 2f - 1f) * halfHeight, origin.z + position.z);
        }
    }

    /// <summary>
    /// A blank placeholder image with a name.
    /// </summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear
    }

    /// <summary>
    /// Plays for half a second, then stops by itself.
    /// </summary>
    public class ParticleSystem : Behaviour
    {
        private float _playedFor;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            _playedFor = 0f;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            isPlaying = false;
        }

        private void Update()
        {
            _playedFor += Time.deltaTime;
            if (isPlaying && _playedFor >= 0.5f)
            {
                isPlaying = false;
            }
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        /// <summary>
        /// Prints the clip's name and plays nothing; volume has no effect.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("Sound: " + clip.name);
        }
    }

    /// <summary>
    /// What an Animator Controller asset gives: for each trigger, the state it enters when an int
    /// parameter has a value (or always), and how long that clip lasts. Between clips an animator
    /// with a controller is in "idle".
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        public readonly List<(string trigger, string parameter, int value, string state, float length)> transitions =
            new List<(string trigger, string parameter, int value, string state, float length)>();
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> _booleans = new Dictionary<string, bool>();
        private string _state;
        private float _stateTimeLeft;

        public void SetInteger(string name, int value) => _integers[name] = value;
        public int GetInteger(string name) => _integers.TryGetValue(name, out int value) ? value : 0;
        public void SetBool(string name, bool value) => _booleans[name] = value;
        public bool GetBool(string name) => _booleans.TryGetValue(name, out bool value) && value;

        /// <summary>
        /// The state changes at once, and a trigger that matches no transition is dropped, where
        /// Unity keeps the trigger set until a transition consumes it.
        /// </summary>
        public void SetTrigger(string name)
        {
            if (runtimeAnimatorController == null)
            {
                return;
            }

            foreach (var t in runtimeAnimatorController.transitions)
            {
                if (t.trigger == name && (t.parameter == null || GetInteger(t.parameter) == t.value))
                {
                    _state = t.state;
                    _stateTimeLeft = t.length;
                    return;
                }
            }
        }

        /// <summary>
        /// The layer index is ignored; there is only one state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { state = _state ?? (runtimeAnimatorController != null ? "idle" : null) };
        }

        private void Update()
        {
            if (_state != null)
            {
                _stateTimeLeft -= Time.deltaTime;
                if (_stateTimeLeft <= 0f)
                {
                    _state = null;
                }
            }
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json writes public properties as well as public fields and skips private
        /// fields even when marked SerializeField, while Unity's JsonUtility does the opposite on
        /// both counts.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}
