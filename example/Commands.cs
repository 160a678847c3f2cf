// The host's side of play: runs frames of 1/60 s and turns typed commands into the input Unity
// would get from a keyboard, a finger or the inspector, and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    public const float FrameTime = 1f / 60f;

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Step(FrameTime);
        }
    }

    /// <summary>
    /// Runs one command line; an unknown or malformed one prints how the commands go.
    /// </summary>
    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }

        string rest = string.Join(' ', words.Skip(1));
        try
        {
            switch (words[0])
            {
                case "wait":
                    Frames(int.Parse(words[1]));
                    return;
                case "key":
                    Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), int.Parse(words[2]));
                    return;
                case "tap":
                    Touch(new Vector2(Number(words[1]), Number(words[2])), 1);
                    return;
                case "hold":
                    Touch(new Vector2(Number(words[1]), Number(words[2])), int.Parse(words[3]));
                    return;
                case "click":
                    Click(rest);
                    return;
                case "slide":
                    Slide(string.Join(' ', words.Skip(1).Take(words.Length - 2)), Number(words[^1]));
                    return;
                case "toggle":
                    Toggle(rest);
                    return;
                case "call":
                    Call(words.Skip(1).ToArray());
                    return;
                case "show":
                    Show();
                    return;
            }
        }
        catch (ArgumentException e) when (e.Message.StartsWith("nothing visible"))
        {
            Console.WriteLine(e.Message);
            return;
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
        {
        }

        Console.WriteLine("commands: wait N | key A|D|W|S|L|K N | tap X Y | hold X Y N | click NAME | slide NAME V | toggle NAME | call NAME METHOD [ARG] | show");
    }

    public static void Key(KeyCode key, int frames)
    {
        EngineHost.HeldKeys.Add(key);
        Frames(frames);
        EngineHost.HeldKeys.Remove(key);
    }

    /// <summary>
    /// A finger on the screen point for the frames given: it begins on the first and stays still on
    /// the rest.
    /// </summary>
    public static void Touch(Vector2 screenPoint, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            EngineHost.Touches.Clear();
            EngineHost.Touches.Add(new Touch { position = screenPoint, phase = i == 0 ? TouchPhase.Began : TouchPhase.Stationary });
            EngineHost.Step(FrameTime);
        }

        EngineHost.Touches.Clear();
    }

    /// <summary>
    /// Where a world point shows on the screen, through the main camera.
    /// </summary>
    public static Vector2 ScreenPoint(Vector3 world)
    {
        Camera camera = Camera.main;
        float halfHeight = camera.orthographicSize;
        float halfWidth = halfHeight * UnityEngine.Screen.width / UnityEngine.Screen.height;
        Vector3 offset = world - camera.transform.position;
        return new Vector2((offset.x / halfWidth + 1f) / 2f * UnityEngine.Screen.width, (offset.y / halfHeight + 1f) / 2f * UnityEngine.Screen.height);
    }

    /// <summary>
    /// A press on the visible button of that name, as a finger gives it; a button that is not
    /// interactable does nothing.
    /// </summary>
    public static void Click(string name)
    {
        Button button = Visible<Button>(name);
        if (button != null && button.interactable)
        {
            foreach (IPointerDownHandler handler in button.GetComponents<IPointerDownHandler>())
            {
                handler.OnPointerDown(new PointerEventData { position = button.transform.position });
            }

            button.onClick.Invoke();
        }

        EngineHost.Step(FrameTime);
    }

    public static void Slide(string name, float value)
    {
        Visible<Slider>(name).value = value;
        EngineHost.Step(FrameTime);
    }

    public static void Toggle(string name)
    {
        UnityEngine.UI.Toggle toggle = Visible<UnityEngine.UI.Toggle>(name);
        toggle.isOn = !toggle.isOn;
        EngineHost.Step(FrameTime);
    }

    /// <summary>
    /// Runs an inspector [Button] method of the object of that name, by its method name or label;
    /// the name may hold spaces.
    /// </summary>
    public static void Call(string[] words)
    {
        for (int split = words.Length - 1; split > 0; split--)
        {
            string objectName = string.Join(' ', words.Take(split));
            if (EngineHost.SceneObjects.Any(g => g.name == objectName))
            {
                Call(objectName, words[split], split + 1 < words.Length ? words[split + 1] : null);
                return;
            }
        }

        throw new ArgumentException("nothing visible named " + string.Join(' ', words));
    }

    public static void Call(string objectName, string method, string argument)
    {
        foreach (Component component in EngineHost.SceneObjects.Where(g => g.name == objectName).SelectMany(g => g.GetComponents<Component>()))
        {
            MethodInfo info = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttribute<ButtonAttribute>() is ButtonAttribute b && (m.Name == method || b.Name?.Replace(" ", "") == method));
            if (info != null)
            {
                object[] arguments = info.GetParameters().Select(p => Convert.ChangeType(argument, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                info.Invoke(component, arguments);
                return;
            }
        }

        Console.WriteLine("no inspector button " + method + " on " + objectName);
    }

    /// <summary>
    /// The top screen and the camera, then each visible label, button, image, slider, toggle and
    /// world sprite, with where it shows on the screen.
    /// </summary>
    public static void Show()
    {
        Console.WriteLine("ui: " + UnityEngine.Object.FindObjectOfType<UIController>().ActiveUI);
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera at ({0:F2}, {1:F2})", Camera.main.transform.position.x, Camera.main.transform.position.y));
        foreach (GameObject gameObject in EngineHost.SceneObjects.Where(g => g.activeInHierarchy))
        {
            if (gameObject.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI label && !string.IsNullOrEmpty(label.text))
            {
                Console.WriteLine("label " + gameObject.name + ": " + label.text);
            }

            if (gameObject.GetComponent<Button>() != null)
            {
                Console.WriteLine("button " + gameObject.name);
            }

            if (gameObject.GetComponent<Image>() is Image image)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "image {0} sprite {1} scale ({2:F2}, {3:F2}) fill {4:F2} colour {5}", gameObject.name,
                    image.sprite?.name ?? "none", gameObject.transform.localScale.x, gameObject.transform.localScale.y, image.fillAmount, Hex(image.color)));
            }

            if (gameObject.GetComponent<Slider>() is Slider slider)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "slider {0}: {1:F2}", gameObject.name, slider.value));
            }

            if (gameObject.GetComponent<UnityEngine.UI.Toggle>() is UnityEngine.UI.Toggle toggle)
            {
                Console.WriteLine("toggle " + gameObject.name + ": " + (toggle.isOn ? "on" : "off"));
            }

            if (gameObject.GetComponent<SpriteRenderer>() is SpriteRenderer sprite && gameObject.GetComponentInParent<RectTransform>() == null)
            {
                Vector2 screen = ScreenPoint(gameObject.transform.position);
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "sprite {0} {1} at ({2:F2}, {3:F2}) colour {4} on screen ({5:F0}, {6:F0})", gameObject.name,
                    sprite.sprite?.name, gameObject.transform.position.x, gameObject.transform.position.y, Hex(sprite.color), screen.x, screen.y));
            }
        }
    }

    /// <summary>
    /// The visible control of that name on the top screen (the HUD while no screen is up) or on the
    /// backdrop: as in the game, nothing below them takes a press.
    /// </summary>
    public static T Visible<T>(string name) where T : Component
    {
        UIController.UIType top = UnityEngine.Object.FindObjectOfType<UIController>().ActiveUI;
        // Each screen's class is its type's name after "UI".
        GameObject screen = top == UIController.UIType.Game ? GameScene.Find("HUD")
            : EngineHost.SceneObjects.First(g => g.GetComponents<Component>().Any(c => c.GetType().Name == "UI" + top));
        return screen.GetComponentsInChildren<T>().Concat(GameScene.Find("UI Background").GetComponentsInChildren<T>())
            .FirstOrDefault(c => c.gameObject.name == name) ?? throw new ArgumentException("nothing visible named " + name);
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    private static string Hex(Color colour) => "#" + string.Concat(new[] { colour.r, colour.g, colour.b, colour.a }.Select(c => ((int)Math.Round(c * 255f)).ToString("X2")));
}
