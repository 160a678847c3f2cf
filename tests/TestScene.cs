using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's scene for a test, with its own save folder and a fixed random seed, and
/// keeps what the game prints.
/// </summary>
public abstract class TestScene : IDisposable
{
    private readonly StringWriter _output = new StringWriter();
    private readonly TextWriter _console = Console.Out;
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "knights-test-" + Guid.NewGuid().ToString("N"));

    protected TestScene()
    {
        Console.SetOut(_output);
        Application.platform = RuntimePlatform.WindowsEditor;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Load();
    }

    protected string Output => _output.ToString();

    /// <summary>
    /// A fresh start of the game on the same save folder, as after quitting and opening it again.
    /// </summary>
    protected void Load()
    {
        Application.persistentDataPath = SaveFolder;
        UnityEngine.Random.InitState(7);
        GameScene.Load();
        Commands.Frames(1);
    }

    protected static void Frames(int count) => Commands.Frames(count);
    protected static void Seconds(float seconds) => Commands.Frames((int)Math.Round(seconds * 60));
    protected static T Find<T>(string name) where T : Component => GameScene.Find(name).GetComponent<T>();
    protected static T Only<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    protected static SaveGameData Save => SaveGameController.Instance.SaveGameData;
    protected static UIController.UIType ActiveUI => Only<UIController>().ActiveUI;

    /// <summary>
    /// Main menu's Play, then the tutorial's Start once it shows on a first game, and the countdown.
    /// </summary>
    protected void Play()
    {
        Commands.Click("Play");
        if (ActiveUI == UIController.UIType.Tutorial)
        {
            Seconds(2.6f);
            Commands.Click("Start");
        }

        Seconds(3.1f);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        EngineHost.NewScene();
        Directory.Delete(SaveFolder, true);
    }
}
