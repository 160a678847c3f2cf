/*
 * Runs the main menu and the options screen, checking their animations, buttons and helpers by
 * sampling scene objects and counting output lines frame by frame. Animators are driven through
 * the same StopAnimation and StartAnimation calls as the inspector buttons. The game controller's
 * publish check is exercised by clearing private fields through reflection. The last two tests
 * call the random and colour helpers directly, with no scene involved.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : TestScene
{
    /// <summary>
    /// Counts only whole lines equal to the text, and trims "\r" so Windows line endings still
    /// match.
    /// </summary>
    private int Lines(string line) => Output.Split('\n').Count(l => l.TrimEnd('\r') == line);
    private static Transform At(string name) => GameScene.Find(name).transform;

    // Frame by frame for the seconds given: the Play button's largest scale, the Remove Ads least
    // green, whether the cross promotion flashed, and the banner's largest x.
    private static (float scale, float green, bool flashed, float bannerX) Watch(float seconds)
    {
        (float scale, float green, bool flashed, float bannerX) seen = (0f, 1f, false, float.MinValue);
        // Takes 60 frames per simulated second. Scale starts at 0 and banner x at float.MinValue
        // so that any sample raises them, and green starts at 1 so that any dip lowers it.
        for (int i = 0; i < seconds * 60; i++)
        {
            Frames(1);
            seen.scale = Math.Max(seen.scale, At("Play").localScale.x);
            seen.green = Math.Min(seen.green, Find<Image>("Remove Ads").color.g);
            seen.flashed |= Find<Image>("Cross Promotion").sprite?.name == "cross promotion flash";
            seen.bannerX = Math.Max(seen.bannerX, At("Banner Knight").position.x);
        }

        return seen;
    }

    [Fact]
    public void MenuDecorationsRunAndTheMarchingKnightWalksItsRectangle()
    {
        var seen = Watch(1.5f);
        // The Play pulse peaks at 1.1 and has returned to its resting scale of one by the end.
        Assert.Equal(1.1f, seen.scale, 2);
        Assert.Equal(Vector3.one, At("Play").localScale);
        // Remove Ads dips almost to no green and ends white again.
        Assert.True(seen.green < 0.05f && Find<Image>("Remove Ads").color == Color.white);
        // The cross promotion shows its flash sprite at some point and is left with no sprite
        // afterwards.
        Assert.True(seen.flashed && Find<Image>("Cross Promotion").sprite == null);
        Assert.Equal(At("Banner End").position.x, seen.bannerX, 1);
        Assert.Equal("knight", Find<Image>("Banner Knight").sprite.name);
        Assert.Equal("knight", Find<Image>("Marching Knight").sprite.name);

        // 200 px a second over a 1480 x 780 rectangle: right 7.4 s, up 3.9 s, left 7.4 s, down 3.9 s.
        foreach ((int x, int y, float then) in new[] { (1, 0, 7f), (0, 1, 3.5f), (-1, 0, 6.5f), (0, -1, 3f), (1, 0, 0f) })
        {
            // Each sample covers one second inside a single side of the rectangle, so the step is
            // 200 px along that side and none across it. The pause after each sample moves the
            // next one onto the following side and, at the end, back onto the right-hand side.
            Vector3 from = At("Marching Knight").position;
            Seconds(1f);
            Vector3 step = At("Marching Knight").position - from;
            // Under 1 px of error is allowed on each axis; the message shows the direction and the
            // measured step.
            Assert.True(Math.Abs(step.x - 200 * x) < 1 && Math.Abs(step.y - 200 * y) < 1, $"{x},{y}: {step}");
            Seconds(then);
        }

        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void InspectorButtonsStopAndStartTheAnimators()
    {
        Seconds(1f);
        foreach (string name in new[] { "Play", "Remove Ads", "Cross Promotion" })
        {
            // Called by name, as the inspector buttons call them.
            Commands.Call(name, "StopAnimation", null);
        }

        Seconds(0.5f);
        Commands.Call("Banner Knight", "StopAnimation", null);
        // Stopping the banner snaps it back to Banner Start.
        Assert.Equal(At("Banner Start").position, At("Banner Knight").position);
        var seen = Watch(3f);
        // While stopped, the other animators stay exactly at rest: scale 1, full green and no
        // flash.
        Assert.True(seen.scale == 1f && seen.green == 1f && !seen.flashed);
        // With repeat on, the banner moves again after the stop and still reaches Banner End
        // within 3 s.
        Assert.Equal(At("Banner End").position.x, seen.bannerX, 1);

        // Without repeat the banner makes one move and then stays at its start.
        typeof(TransformPositionAnimator).GetField("_repeat", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Find<TransformPositionAnimator>("Banner Knight"), false);
        Commands.Call("Banner Knight", "StopAnimation", null);
        // Waiting 3.1 s lets the one move finish, so the next 3 s of samples see the banner only
        // at rest.
        Seconds(3.1f);
        Assert.Equal(At("Banner Start").position.x, Watch(3f).bannerX, 1);

        foreach (string name in new[] { "Play", "Remove Ads", "Cross Promotion" })
        {
            Commands.Call(name, "StartAnimation", null);
        }

        seen = Watch(1f);
        // Restarting brings back all three effects within one second.
        Assert.True(seen.scale > 1.09f && seen.green < 0.05f && seen.flashed);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ClickRipplesAndTheMusicFillFollowsItsSlider()
    {
        Commands.Click("Options");
        // The ripple is the one placed under the Options button.
        Image ripple = EngineHost.SceneObjects.First(g => g.name == "Ripple" && g.transform.parent.name == "Options").GetComponent<Image>();
        Seconds(0.25f);
        // Halfway through, the ripple is partly grown and partly faded.
        Assert.InRange(ripple.transform.localScale.x, 0.2f, 0.95f);
        Assert.InRange(ripple.color.a, 0.05f, 0.95f);
        Seconds(0.3f);
        // By 0.55 s the ripple is full size and fully transparent white.
        Assert.Equal(Vector3.one, ripple.transform.localScale);
        Assert.Equal(new Color(1f, 1f, 1f, 0f), ripple.color);

        Commands.Slide("Music", 0.3f);
        // The Music fill follows the slider value exactly: 0.3 gives 0.3.
        Assert.Equal(0.3f, Commands.Visible<Image>("Music").fillAmount, 3);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void DemoButtonsLogTrimmedTextWeightedPicksAndShakeTheCameraOneShakeAtATime()
    {
        Commands.Call("Demo", "FirstDemoMethod", null);
        Assert.Equal(1, Lines("demo"));

        Commands.Call("Demo", "SecondDemoMethod", null);
        // The 100 picks must all fall into the three tiers, weighted weak over medium over hard,
        // and each tier must be picked at least once.
        int weak = Lines("Weak Enemy"), medium = Lines("Medium Enemy"), hard = Lines("Hard Enemy");
        Assert.Equal(100, weak + medium + hard);
        Assert.True(weak > medium && medium > hard && hard > 0, $"{weak} {medium} {hard}");

        Transform camera = Camera.main.transform;
        Vector3 rest = camera.position;
        Commands.Call("Demo", "ThirdDemoMethod", null);
        Frames(3);
        Assert.NotEqual(rest, camera.position);
        // A second shake during the first is dropped: it would have kept the shaken spot as its rest.
        Commands.Call("Demo", "ThirdDemoMethod", null);
        // The camera is exactly back at rest after the first shake ends, which shows the second
        // call was dropped.
        Seconds(0.5f);
        Assert.Equal(rest, camera.position);
        // Once the shake is over, a new call shakes the camera again.
        Commands.Call("Demo", "ThirdDemoMethod", null);
        Frames(3);
        Assert.NotEqual(rest, camera.position);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void VibrateOnlyWhenTheOptionIsOn()
    {
        Commands.Click("Options");
        // The first toggle turns vibration off, so the Vibrate call that follows must log nothing.
        Commands.Toggle("Vibrate");
        GameController.Instance.Vibrate();
        Assert.False(Save.VibrateEnabled);
        Assert.Equal(0, Lines("Vibrate"));

        Commands.Toggle("Vibrate");
        GameController.Instance.Vibrate();
        Assert.Equal(1, Lines("Vibrate"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, "https://store.example/apps/details?id=com.example.knights")]
    [InlineData(RuntimePlatform.IPhonePlayer, "https://apps.example/app/id0000000000?mt=8&action=write-review")]
    [InlineData(RuntimePlatform.WSAPlayerX64, "https://store.example/apps/details?id=com.example.knights")]
    public void RateOpensThePlatformsStorePage(RuntimePlatform platform, string url)
    {
        // The WSA x64 row expects the same page as Android.
        Application.platform = platform;
        // The click sound is counted before and after, so the Rate button must play it exactly
        // once.
        int clicks = Lines("Sound: ButtonClick");
        Commands.Click("Rate");
        Assert.Equal(1, Lines("OpenURL: " + url));
        Assert.Equal(clicks + 1, Lines("Sound: ButtonClick"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void NumbersAreGroupedAndThePublishCheckNamesEachEmptyField()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The culture is set so that grouping uses commas. It is restored before the assertion, so
        // a failure cannot leave the culture changed for later tests.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        string grouped = GameController.Instance.NumberToStringCommaNumber(1234567);
        CultureInfo.CurrentCulture = culture;
        Assert.Equal("1,234,567", grouped);

        GameController game = GameController.Instance;
        // With the scene's configured values, the check reports no errors.
        game.CheckGameControllerBeforePublish();
        Assert.DoesNotContain("Error:", Output);
        foreach (string field in new[] { "_uwpMicrosoftAdBannerAdUnitId", "_uwpMicrosoftAdBannerApplicationId", "_androidURL", "_iOSURL" })
        {
            // The four private strings are blanked through reflection, which throws if any of the
            // fields is renamed.
            typeof(GameController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, "");
        }

        game.SetDefaultIcon(null);
        game.CheckGameControllerBeforePublish();
        foreach (string what in new[] { "Default Icon Rounded", "Banner Ad Unit ID", "Banner Application ID", "Android store page URL", "iOS store page URL" })
        {
            // Each missing item must be named in exactly one line with the build-error prefix.
            Assert.Single(Output.Split('\n'), l => l.StartsWith("Error: Build Error - ") && l.Contains(what));
        }

        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WeightedPicksFollowTheWeightsAndSkipZeroes()
    {
        int[] counts = new int[4];
        for (int i = 0; i < 4000; i++)
        {
            // With weights 0, 3, 0, 1, index 1 should get three quarters of 4000, about 3000. The
            // range allows 150 either way, and a zero weight must never be picked.
            counts[RandomExtension.FitnessProportionateSelection(new[] { 0f, 3f, 0f, 1f })]++;
        }

        Assert.Equal(0, counts[0] + counts[2]);
        Assert.InRange(counts[1], 2850, 3150);
    }

    [Fact]
    public void HexToColorReadsRgba() =>
        Assert.Equal(new Color(1f, 128 / 255f, 0f, 64 / 255f), ColorExtension.HexToColor("#FF800040"));
}
