/*
 * Drives the game's screens end to end inside a test scene. Each test presses buttons, moves
 * sliders and advances simulated time through the inherited helpers, then asserts which UI is
 * active, what labels and save fields hold, and what the console output logged. A game is ended by
 * breaking every chest through its damage call. The flow then passes through the continue offer,
 * game over, rate prompt or ad, depending on platform, connectivity and save fields set between
 * steps. Persistence is checked by reading the saved JSON file directly. Every test ends by
 * asserting that the engine host recorded no exceptions.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using UI = UIController.UIType;

public class ScreenTests : TestScene
{
    /// <summary>
    /// The four chest objects a game uses; after a continue, every one of them must be worth moving
    /// towards again.
    /// </summary>
    private static readonly string[] Chests = { "Chest 4 2", "Chest 4 7", "Chest 5 1", "Chest 5 8" };

    /// <summary>
    /// True when any object of that name is active, so an inactive duplicate does not hide an
    /// active one.
    /// </summary>
    private static bool Shown(string name) => EngineHost.SceneObjects.Any(g => g.name == name && g.activeInHierarchy);
    /// <summary>
    /// Throws when no object of that name has a TextMeshProUGUI.
    /// </summary>
    private static string Text(string name) => Get<TextMeshProUGUI>(name).text;

    // Find's first object of a name may lack the component ("Music" is a source and a slider).
    private static T Get<T>(string name) => EngineHost.SceneObjects.Where(g => g.name == name).Select(g => g.GetComponent<T>()).First(c => c != null);
    /// <summary>
    /// Tests read this file raw and look for exact JSON key and value pairs in it.
    /// </summary>
    private string SavePath => Path.Combine(SaveFolder, "SaveGameData.json");
    /// <summary>
    /// Split yields one more piece than there are matches, so two occurrences give three pieces and
    /// a count of 2.
    /// </summary>
    private int Count(string line) => Output.Split(line).Length - 1;

    /// <summary>
    /// Breaks every chest with its inspector button and waits out the game over sequence.
    /// </summary>
    private static void BreakChests()
    {
        foreach (string chest in Chests)
        {
            // Each chest gets ten damage calls with no argument before the next chest is hit.
            for (int i = 0; i < 10; i++)
            {
                Commands.Call(chest, "TakeDamage", null);
            }
        }

        // Only after this wait do callers assert the screen that follows the chests breaking.
        Seconds(1.8f);
    }

    /// <summary>
    /// Ends the running game with the score given (the game over's kills score too), declining
    /// the continue offer if it comes.
    /// </summary>
    private static void LoseGame(int score = -1)
    {
        BreakChests();
        // The default of -1 keeps whatever score the game produced. A score given here is written
        // after the chests break, so it replaces what the kills added, and screens shown
        // afterwards display it.
        if (score >= 0)
        {
            Save.Score = score;
        }

        // The No button stays hidden for 0.7 s after the offer appears, so clicking earlier would
        // find nothing to press.
        if (ActiveUI == UI.GameContinue)
        {
            Seconds(0.7f);
            Commands.Click("No");
        }
    }

    /// <summary>
    /// Plays that many games, losing all but the last, which is left running.
    /// </summary>
    private void LoseGames(int games)
    {
        // LoseGames(5) loses games one to four and leaves the fifth running, so the caller's next
        // LoseGame is the fifth game over.
        Play();
        for (int i = 1; i < games; i++)
        {
            LoseGame();
            Commands.Click("Replay");
            // 3.1 s outlasts the countdown, which the pause test shows giving way to the game by
            // then.
            Seconds(3.1f);
        }
    }

    [Fact]
    public void StartShowsTheMenuWithTheSavedSettings()
    {
        Assert.Equal(UI.MainMenu, ActiveUI);
        Assert.All(new[] { "Play", "Options", "Shop", "IAP Shop", "Rate" }, b => Assert.True(Shown(b)));
        Commands.Click("Options");
        Commands.Slide("Music", 0.4f);
        Commands.Slide("Sound Effects", 0.3f);
        // Vibrate starts on, so one toggle turns it off, as the later assert expects.
        Commands.Toggle("Vibrate");
        Commands.Click("Back");

        // Reloading from the save means every assert below checks persisted values, not what the
        // widgets still hold.
        Load();

        Assert.Equal(UI.MainMenu, ActiveUI);
        Assert.Equal(0.4f, Get<Slider>("Music").value);
        Assert.Equal(0.3f, Get<Slider>("Sound Effects").value);
        Assert.False(Get<Toggle>("Vibrate").isOn);
        // The same name finds both the slider and the audio source, and the source's volume must
        // follow the saved slider value.
        Assert.Equal(0.4f, Get<AudioSource>("Music").volume, 5);
        Assert.Equal(0.3f, Get<AudioSource>("Sound Effects").volume, 5);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void YesContinuesOnceKeepingTheScore()
    {
        Play();
        BreakChests();
        // The score is changed while the offer is up, and the continued game must keep exactly
        // this value.
        Save.Score = 3;

        Assert.Equal(UI.GameContinue, ActiveUI);
        // A time scale of 0 freezes play while the offer waits for an answer.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Shown("No"));
        Seconds(0.7f);
        Assert.True(Shown("No"));
        Commands.Click("Yes");

        Assert.Equal(UI.Game, ActiveUI);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(3, Save.Score);
        Assert.All(Chests, c => Assert.True(Find<Chest>(c).IsWorthMovingTowards()));

        // The second loss goes straight to game over, because the continue is offered only once
        // per game.
        BreakChests();
        Assert.Equal(UI.GameOver, ActiveUI);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)] // a long last frame steps past the end
    public void NoOrTheTimerEndsTheGame(bool waitOut, bool hitch)
    {
        Play();
        BreakChests();
        Seconds(0.7f);
        // The hitch case advances 0.7 + 4 = 4.7 s, then takes one 0.5 s frame to 5.2 s, so the
        // offer's end falls inside a single long step. The wait-out case reaches 5.1 s in ordinary
        // steps.
        if (hitch)
        {
            Seconds(4f);
            EngineHost.Step(0.5f);
        }
        else if (waitOut)
        {
            Seconds(4.4f);
        }
        else
        {
            Commands.Click("No");
        }

        Assert.Equal(UI.GameOver, ActiveUI);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(RuntimePlatform.WindowsEditor, true, true)]
    [InlineData(RuntimePlatform.WindowsEditor, false, false)]
    [InlineData(RuntimePlatform.IPhonePlayer, true, false)]
    [InlineData(RuntimePlatform.WSAPlayerX64, true, false)]
    [InlineData(RuntimePlatform.Android, true, false)]
    public void ContinueIsOfferedOnlyWhereItCanBeWatched(RuntimePlatform platform, bool online, bool offered)
    {
        Play();
        // Platform and connectivity are set after Play but before the chests break, because the
        // offer is decided when the game ends.
        Application.platform = platform;
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        BreakChests();

        Assert.Equal(offered ? UI.GameContinue : UI.GameOver, ActiveUI);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void GameOverShowsTheScoresAndAdjustsFairness()
    {
        Play();
        // This count is what the game over's keys label must show.
        Save.KeysCollectedThisGame = 2;
        LoseGame(3);

        Assert.Equal(UI.GameOver, ActiveUI);
        Assert.Equal("Your Score This Game: 3", Text("Game Over Score"));
        Assert.Equal("Your Best Score: 3", Text("Best Score"));
        Assert.Equal("2", Text("Keys"));
        Assert.Contains("\"HighScore\":3", File.ReadAllText(SavePath));
        // One game ending at score 3 raises the modifier from 0 to 0.002.
        Assert.Equal(0.002f, Save.AlphaModifier, 4);
        // Carriage returns are stripped so the exact line match works with either line ending.
        Assert.Contains("Analytics: GameOver\n", Output.Replace("\r", ""));
        Assert.Contains("AdController: display interstitial", Output);

        Commands.Click("Replay");
        Assert.Equal(UI.Countdown, ActiveUI);
        Seconds(3.1f);
        LoseGame();
        // A second game below the target score steps twice as far.
        Assert.Equal(0.006f, Save.AlphaModifier, 4);
        Assert.Contains("Analytics: GameOverMultiple", Output);
        Assert.Equal("Your Best Score: 3", Text("Best Score"));

        Commands.Click("Home");
        Assert.Equal(UI.MainMenu, ActiveUI);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(0f, 10, 0f)]
    [InlineData(0.1f, 12, 0.098f)]
    [InlineData(0.2f, 3, 0.2f)]
    public void FairnessStaysWithinItsRange(float alpha, int score, float expected)
    {
        Play();
        Save.AlphaModifier = alpha;
        LoseGame(score);

        Assert.Equal(expected, Save.AlphaModifier, 4);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PauseStopsTheGameUntilResumeAndOnlyDuringPlay()
    {
        // The HUD's button as the game takes its press, whatever screen is up.
        Button pause = Get<Button>("Pause");
        // On the main menu the press changes nothing.
        pause.onClick.Invoke();
        Assert.Equal(UI.MainMenu, ActiveUI);
        Commands.Click("Play");
        // Start only becomes available 2.6 s after Play.
        Seconds(2.6f);
        Commands.Click("Start");
        // A press during the countdown is ignored as well.
        pause.onClick.Invoke();
        Assert.Equal(UI.Countdown, ActiveUI);
        Seconds(3.1f);
        Assert.Equal(UI.Game, ActiveUI);

        Commands.Click("Pause");
        Assert.Equal(UI.Pause, ActiveUI);
        Assert.Equal(0f, Time.timeScale);
        Commands.Click("Resume");
        Assert.Equal(UI.Game, ActiveUI);
        Assert.Equal(1f, Time.timeScale);

        LoseGame();
        // Once the game is over, pausing no longer applies.
        pause.onClick.Invoke();
        Assert.Equal(UI.GameOver, ActiveUI);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void OptionsSaveOnCloseAndResetAfterConfirm()
    {
        Save.Coin = 40;
        Save.Score = 7;
        Commands.Click("Options");
        Commands.Click("Reset");
        Assert.Equal(UI.Confirm, ActiveUI);
        // Declining the confirmation returns to Options with the coins untouched.
        Commands.Click("No");
        Assert.Equal(UI.Options, ActiveUI);
        Assert.Equal(40, Save.Coin);
        Commands.Click("Reset");
        Commands.Click("Yes");
        Assert.Equal(UI.Options, ActiveUI);
        Assert.Equal(0, Save.Coin);
        Assert.Equal(0, Save.Score);
        // Reset also refreshes the visible coin and score labels, not only the save.
        Assert.Equal("0", Text("Coins"));
        Assert.Equal("Score: 0", Text("Score"));

        Commands.Click("Restore");
        Assert.Contains("IAPController: restore purchases found no purchase", Output);
        Commands.Slide("Music", 0.5f);
        Assert.Equal(0.5f, Get<AudioSource>("Music").volume, 5);
        Commands.Toggle("Vibrate");
        Commands.Toggle("Tutorial");
        // Toggles are not written to disk until Back closes Options.
        Assert.DoesNotContain("\"TutorialEnabled\":false", File.ReadAllText(SavePath));
        Commands.Click("Back");
        string saved = File.ReadAllText(SavePath);
        Assert.Contains("\"BackgroundMusicVolume\":0.5", saved);
        Assert.Contains("\"VibrateEnabled\":false", saved);
        Assert.Contains("\"TutorialEnabled\":false", saved);

        Commands.Click("Play");
        Assert.Equal(UI.Countdown, ActiveUI);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ShopBuysAndEquipsACrown()
    {
        Save.Coin = 150;
        Commands.Click("Shop");
        // Crown 1 costs 100 here: 150 becomes 50.
        Commands.Click("Crown 1");
        Assert.True(Save.OwnShopItemArray[1]);
        Assert.Equal(50, Save.Coin);
        Assert.Equal("TAP TO EQUIP", Text("Crown Info 1"));
        Assert.Equal("50", Text("Coins"));

        // With 50 coins left, Crown 2 opens a purchase notice instead of being bought.
        Commands.Click("Crown 2");
        Assert.Equal(UI.Info, ActiveUI);
        Assert.Equal("Purchase", Text("Info Title"));
        Assert.False(Save.OwnShopItemArray[2]);
        Commands.Click("OK");
        Assert.Equal(UI.Shop, ActiveUI);

        // Tapping an owned crown equips it and returns the previously equipped crown 0 to "TAP TO
        // EQUIP".
        Commands.Click("Crown 1");
        Assert.Equal("EQUIPPED", Text("Crown Info 1"));
        Assert.Equal("TAP TO EQUIP", Text("Crown Info 0"));
        Commands.Click("Back");
        Play();
        // The equipped crown appears on the in-game meter.
        Assert.Equal("crown 1", Find<Image>("Crown Meter").sprite.name);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void IapShopSellsForCoins()
    {
        Save.Coin = 300;
        Commands.Click("IAP Shop");
        // The first item costs 100 and the second 200: 300 becomes 200, then 0.
        Commands.Click("Buy First Item");
        Assert.Equal(200, Save.Coin);
        Commands.Click("Buy Second Item");
        Assert.Equal(0, Save.Coin);
        // The coin label counts toward the new total, so it is read only after 0.3 s.
        Seconds(0.3f);
        Assert.Equal("0", Text("Coins"));

        // With no coins left, the purchase opens a notice and spends nothing.
        Commands.Click("Buy First Item");
        Assert.Equal(UI.Info, ActiveUI);
        Assert.Equal("Purchase", Text("Info Title"));
        Assert.Equal(0, Save.Coin);

        // A shop purchase shown at once while a count still runs keeps the newer total.
        Commands.Click("OK");
        Save.Coin = 300;
        Commands.Click("Buy First Item");
        Commands.Click("Back");
        Commands.Click("Shop");
        // The count from 300 toward 200 is still running when the crown costs another 100. The
        // label must settle at 100, not at 200.
        Commands.Click("Crown 1");
        Seconds(0.3f);
        Assert.Equal("100", Text("Coins"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(RuntimePlatform.WindowsEditor, true, -1, 5, true)]
    [InlineData(RuntimePlatform.WSAPlayerX64, true, -1, 5, false)]
    [InlineData(RuntimePlatform.WindowsEditor, false, -1, 5, false)]
    [InlineData(RuntimePlatform.WindowsEditor, true, 1, 5, false)]
    [InlineData(RuntimePlatform.WindowsEditor, true, -1, 4, false)]
    public void RatePromptComesAfterFiveGamesInsteadOfAnAd(RuntimePlatform platform, bool enabled, int cooldownHours, int games, bool prompt)
    {
        LoseGames(games);
        Application.platform = platform;
        Save.UIRateGameEnabled = enabled;
        // A cooldown of -1 hours puts the next show time in the past, while +1 hour keeps the
        // prompt back.
        Save.UIRateGameNextShowTime = DateTime.Now.AddHours(cooldownHours).Ticks;
        LoseGame();

        Assert.Equal(prompt ? UI.RateGame : UI.GameOver, ActiveUI);
        // Every game over shows an interstitial unless the prompt replaces it. With five games,
        // that gives four ads and one prompt.
        Assert.Equal(prompt ? games - 1 : games, Count("AdController: display interstitial"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void OnIPhoneTheGameOverAsksForTheStoreReview()
    {
        LoseGames(5);
        Application.platform = RuntimePlatform.IPhonePlayer;
        LoseGame();

        Assert.Equal(UI.GameOver, ActiveUI);
        // On iPhone the native review request is logged, and the game over screen stays up in
        // place of the prompt.
        Assert.Contains("iOS: store review requested", Output);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RatingSendsHighStarsToTheStoreAndLowOnesToMail()
    {
        LoseGames(5);
        LoseGame();
        Assert.Equal(UI.RateGame, ActiveUI);
        Button submit = Find<Button>("Submit");
        // Submit stays disabled until the stars slider has been moved.
        Assert.False(submit.interactable);
        Commands.Slide("Stars", 0.3f);
        Assert.True(submit.interactable);
        // At 0.3, the second and third stars differ in colour, so the lit stars stop after the
        // second.
        Assert.NotEqual(Find<Image>("Second Star").color, Find<Image>("Third Star").color);
        Commands.Click("Submit");
        // Exactly one mailto line must be logged. Its body is URL-encoded, so it must contain no
        // raw spaces.
        string mail = Output.Split('\n').Single(l => l.StartsWith("OpenURL: mailto:")).TrimEnd('\r');
        Assert.EndsWith("&body=Please%20tell%20us%20your%20issue%3A%20", mail);
        Assert.DoesNotContain(" ", mail.Substring("OpenURL: ".Length));
        // Submitting any rating switches the prompt off, so it is switched back on before each
        // later round.
        Assert.False(Save.UIRateGameEnabled);
        Assert.Equal(UI.GameOver, ActiveUI);

        Save.UIRateGameEnabled = true;
        Commands.Click("Replay");
        Seconds(3.1f);
        LoseGame();
        Commands.Slide("Stars", 0.7f);
        // At 0.7, the first four stars match and the fifth differs.
        Assert.Equal(Find<Image>("First Star").color, Find<Image>("Fourth Star").color);
        Assert.NotEqual(Find<Image>("Fourth Star").color, Find<Image>("Fifth Star").color);
        Commands.Click("Submit");
        Assert.Contains("OpenURL: https://store.example", Output);
        Assert.False(Save.UIRateGameEnabled);

        Save.UIRateGameEnabled = true;
        Commands.Click("Replay");
        Seconds(3.1f);
        LoseGame();
        Commands.Click("Not Now");
        Assert.Equal(UI.GameOver, ActiveUI);
        // Not Now keeps the prompt enabled and pushes its next showing about 24 hours out, between
        // 1439 and 1440 minutes.
        Assert.True(Save.UIRateGameEnabled);
        Assert.InRange(new DateTime(Save.UIRateGameNextShowTime) - DateTime.Now, TimeSpan.FromMinutes(1439), TimeSpan.FromMinutes(1440));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SaveSurvivesARestartButNotAHandEdit()
    {
        Save.Coin = 40;
        Play();
        LoseGame(5);

        Load();
        Assert.Equal(UI.MainMenu, ActiveUI);
        Assert.Equal(40, Save.Coin);
        // The high score comes from the game ended at 5 before the reload.
        Assert.Equal(5, Save.HighScore);

        string[] lines = File.ReadAllLines(SavePath);
        // Only the coin value in the first line is changed, and the file is reloaded with that
        // edit.
        lines[0] = lines[0].Replace("\"Coin\":40", "\"Coin\":9999");
        File.WriteAllLines(SavePath, lines);
        Load();
        // One frame passes before the notice about the edited save appears.
        Frames(1);

        Assert.Equal(UI.Info, ActiveUI);
        Assert.Equal("Hacked", Text("Info Title"));
        // The notice cannot be dismissed: OK is disabled and clicking the background does nothing.
        Assert.False(Find<Button>("OK").interactable);
        Commands.Click("UI Background");
        // The menu below takes no press either.
        Assert.Throws<ArgumentException>(() => Commands.Click("Shop"));
        Assert.Equal(UI.Info, ActiveUI);
        Assert.Empty(EngineHost.Exceptions);
    }
}
