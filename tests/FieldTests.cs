/*
 * Drives the game through simulated input and time, then checks the result. Each test starts a
 * game and then moves units and chests, or changes their type and AI, to set up a case. The
 * commands are run for a set number of frames or seconds, and each test ends by checking
 * positions, deaths, score, the active UI and the engine's exception list. Private state such as
 * an enemy's chosen step is read through reflection, so renaming those fields breaks the tests at
 * run time rather than at compile time.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;
using Action = UnitController.UnitAction;
using AI = UnitController.AIBehavior;

public class FieldTests : TestScene
{
    /// <summary>
    /// Screen points of the on-screen controls. Left, Right and Up act like the A, D and W keys. A
    /// and B act like L (attack) and K (special), as the keys-or-touch theories pair them.
    /// </summary>
    private static readonly Vector2 Left = new Vector2(130, 200), Right = new Vector2(370, 200), Up = new Vector2(250, 320),
        A = new Vector2(1650, 180), B = new Vector2(1800, 320);

    private static UnitController Knight => Find<UnitController>("Player Knight");

    private static UnitController[] Enemies => Only<WorldController>().GetComponentsInChildren<UnitController>().Where(u => !u.Dead).ToArray();

    /// <summary>
    /// GetField returns null if _actionToPerform is renamed, and the GetValue call then throws a
    /// NullReferenceException instead of failing an assertion.
    /// </summary>
    private static Action Recommended(UnitController unit) =>
        (Action)typeof(UnitController).GetField("_actionToPerform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(unit);

    /// <summary>
    /// Each call sends one TakeDamage to the named chest with no arguments, so the number of times
    /// is the number of hits.
    /// </summary>
    private static void Hit(string chest, int times)
    {
        for (int i = 0; i < times; i++)
        {
            Commands.Call(chest, "TakeDamage", null);
        }
    }

    /// <summary>
    /// Ten hits break a chest, as the chest test shows, so this breaks all four chests and triggers
    /// the last-chest game-over path.
    /// </summary>
    private static void BreakAllChests()
    {
        foreach (string chest in new[] { "Chest 4 2", "Chest 4 7", "Chest 5 1", "Chest 5 8" })
        {
            Hit(chest, 10);
        }
    }

    [Fact]
    public void PlayShowsTheTutorialOnTheFirstGameAndTheCountdownAfterAGameOver()
    {
        Commands.Click("Play");
        Assert.Equal(UIController.UIType.Tutorial, ActiveUI);
        Seconds(2.6f);
        Commands.Click("Start");
        Assert.Equal(UIController.UIType.Countdown, ActiveUI);
        Assert.Equal("3", Find<TextMeshProUGUI>("Countdown Number").text);
        Seconds(3.1f);
        Assert.Equal(UIController.UIType.Game, ActiveUI);

        // Breaking every chest is the quickest way from a running game to game over.
        BreakAllChests();
        // The continue offer shows after 1.75 s and gives way to game over 5 s later.
        Seconds(7f);
        Assert.Equal(UIController.UIType.GameOver, ActiveUI);
        Commands.Click("Replay");
        Assert.Equal(UIController.UIType.Countdown, ActiveUI);
        Seconds(3.1f);

        Assert.Equal(UIController.UIType.Game, ActiveUI);
        // A replay must start clean: the two starting enemies, the knight back on its spawn (0,
        // -6, 0) and a score of zero.
        Assert.Equal(2, Enemies.Length);
        Assert.Equal(new Vector3(0f, -6f, 0f), Knight.transform.position);
        Assert.Equal(0, Save.Score);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HeldControlOrKeyMovesTheKnightAtTwoUnitsASecond(bool keys)
    {
        Play();

        // At 60 frames a second, 30 frames is 0.5 s, and at 2 units a second the knight goes from
        // x 0 to x -1.
        if (keys) Commands.Key(KeyCode.A, 30); else Commands.Touch(Left, 30);
        Assert.Equal(-1f, Knight.transform.position.x, 3);
        // 60 frames is 1 s straight up, so y goes from the spawn's -6 to -4 and x stays at -1.
        if (keys) Commands.Key(KeyCode.W, 60); else Commands.Touch(Up, 60);

        Assert.Equal(-1f, Knight.transform.position.x, 3);
        Assert.Equal(-4f, Knight.transform.position.y, 3);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AttackKillsAnEnemyInReachAndScores(bool keys)
    {
        Play();
        UnitController enemy = Enemies[0];
        // One frame toward the right turns the knight to face right. Only then is the enemy placed
        // one unit to its right, inside the attack's reach.
        if (keys) Commands.Key(KeyCode.D, 1); else Commands.Touch(Right, 1);
        enemy.transform.position = Knight.transform.position + new Vector3(1f, 0f, 0f);

        if (keys) Commands.Key(KeyCode.L, 1); else Commands.Touch(A, 1);
        // Ten frames give the attack time to land before the checks.
        Frames(10);

        Assert.True(enemy.Dead);
        Assert.Equal(1, Save.Score);
        Assert.Equal("Score: 1", Find<TextMeshProUGUI>("Score").text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(UnitController.UnitType.RedKnight, 1f, 0f, true)]      // spin
    [InlineData(UnitController.UnitType.YellowKnight, 2f, 1.5f, false)] // dash at 6 units/s for the attack's 0.25 s
    [InlineData(UnitController.UnitType.GreenKnight, 5f, 0f, true)]    // gem flies right
    public void SpecialKillsAnEnemyTheKnightsWay(UnitController.UnitType type, float enemyDistance, float dash, bool tap)
    {
        // As PlayerController.TakeControlOfEnemy turns the knight into the enemy it takes.
        Play();
        // The knight keeps its position but takes the given type, so its special move changes with
        // the row.
        Knight.Setup(Knight.transform.position, type);
        Commands.Touch(Right, 1);
        // The start is taken after the turning frame, so that frame's small step does not count
        // toward the dash.
        Vector3 start = Knight.transform.position;
        UnitController enemy = Enemies[0];
        enemy.transform.position = start + new Vector3(enemyDistance, 0f, 0f);

        if (tap) Commands.Touch(B, 1); else Commands.Key(KeyCode.K, 1);
        Seconds(0.8f);

        // For the yellow knight, 6 units/s over 0.25 s gives 1.5. The range allows 0.01 below and
        // 0.15 above the expected travel.
        Assert.InRange(Knight.transform.position.x - start.x, dash - 0.01f, dash + 0.15f);
        Assert.True(enemy.Dead);
        Assert.Equal(1, Save.Score);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EnemiesAttackTheKnightBesideThemAndTurnBackAtTheBounds()
    {
        Play();
        UnitController attacker = Enemies[0], stray = Enemies[1];
        attacker.transform.position = Knight.transform.position + new Vector3(1f, 0f, 0f);
        // x -10.8 is near the left bound, so the stray's next step must turn it back right.
        stray.transform.position = new Vector3(-10.8f, 0f, 0f);
        Frames(2);
        Assert.Equal(Action.WalkRight, Recommended(stray));

        Seconds(1.3f);

        // The attacker only hits if it turned left from its spawn facing (down).
        Assert.False(Knight.Dead);
        // Health 2 shrinking while Health 0 stays whole means the knight took one hit and was not
        // killed.
        Assert.True(Find<RectTransform>("Health 2").localScale.x < 1f);
        Assert.Equal(Vector3.one, Find<RectTransform>("Health 0").localScale);
        Assert.True(stray.transform.position.x > -10.5f);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AnEnemyWalksSquareBySquareToAChestAndHitsIt()
    {
        Play();
        UnitController enemy = Enemies[0];
        // The second enemy is hidden so it cannot block a square on the path.
        Enemies[1].gameObject.SetActive(false);
        // From the top-left corner the nearest chest (4 2) lies six squares right and down, a step of
        // about a second each.
        enemy.Setup(GameScene.SquareCentre(0, 0), UnitController.UnitType.RedKnight, AI.OnlyTargetChest);
        Seconds(8f);

        // The chest's sprite only leaves "chest 4" once it has been hit, so this shows the enemy
        // reached it and attacked.
        Assert.NotEqual("chest 4", Find<SpriteRenderer>("Chest 4 2").sprite.name);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ChestLosesASpriteStepEveryTwoHitsBreaksOnTheTenthAndTheLastOneEndsTheGame()
    {
        Play();
        SpriteRenderer sprite = Find<SpriteRenderer>("Chest 4 2");
        Assert.Equal("chest 4", sprite.sprite.name);
        string seen = "";
        // After hits 1 to 10 the sprite's last character runs 4, 3, 3, 2, 2, 1, 1, 0, 0, 0: the
        // first hit does not change the sprite, and each later pair of hits takes one step off.
        for (int i = 0; i < 10; i++)
        {
            // This is checked before every hit, so the destroyed sound may first appear only after
            // the tenth.
            Assert.DoesNotContain("Sound: ChestDestroyed", Output);
            Hit("Chest 4 2", 1);
            seen += sprite.sprite.name[^1];
        }

        Assert.Equal("4332211000", seen);
        Assert.Contains("Sound: ChestDestroyed", Output);
        Assert.Contains(EngineHost.SceneObjects, g => g.GetComponent<TextMeshProUGUI>()?.text == "Chest Destroyed!");
        Seconds(2f);
        Assert.Equal(UIController.UIType.Game, ActiveUI);

        BreakAllChests();
        Frames(1);
        Assert.Contains("Sound: GameOver", Output);
        // Game over sounds at once, but the continue offer waits 1.75 s: at 1.7 s the game UI is
        // still up, and by 1.8 s it has switched.
        Seconds(1.7f);
        Assert.Equal(UIController.UIType.Game, ActiveUI);
        Seconds(0.1f);

        Assert.Equal(UIController.UIType.GameContinue, ActiveUI);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// One step asked of the grid for an enemy standing on square (row, column), with the other
    /// enemy on (blockRow, blockColumn); the player stands on square 5 5.
    /// </summary>
    [Theory]
    [InlineData(AI.OnlyTargetChest, 4, 5, 2, 9, Action.WalkRight)] // nearest chest (4 7) by Manhattan, not the first listed
    [InlineData(AI.OnlyTargetChest, 4, 1, 2, 9, Action.WalkRight)] // tie goes to the lower index (4 2); a chest square is kept
    [InlineData(AI.OnlyTargetChest, 5, 2, 2, 9, Action.WalkUp)]    // bottom edge
    [InlineData(AI.OnlyTargetChest, 5, 9, 2, 9, Action.WalkLeft)]  // bottom-right corner
    [InlineData(AI.OnlyTargetChest, 0, 0, 0, 1, Action.WalkDown)]  // top-left corner; a square holding a unit is skipped
    [InlineData(AI.OnlyTargetChest, 2, 2, 3, 2, Action.Idle)]      // no step left toward the chest
    [InlineData(AI.SeekPlayer, 4, 5, 2, 9, Action.WalkDown)]       // the player's square is kept
    [InlineData(AI.Wander, 0, 0, 0, 1, Action.WalkDown)]           // wandering takes the one free neighbour
    public void GridRecommendsAStepTowardTheTarget(AI behaviour, int row, int column, int blockRow, int blockColumn, Action expected)
    {
        Play();
        UnitController enemy = Enemies[0];
        enemy.Setup(GameScene.SquareCentre(row, column), UnitController.UnitType.RedKnight, behaviour);
        // The second enemy is used only as a blocker on the given square.
        Enemies[1].transform.position = GameScene.SquareCentre(blockRow, blockColumn);
        Frames(2);

        // The step is read from the private field straight after FindNewAction, with no frame in
        // between to change it.
        enemy.FindNewAction();

        Assert.Equal(expected, Recommended(enemy));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(10, 2)]
    [InlineData(20, 3)]
    [InlineData(30, 4)]
    [InlineData(31, 5)]
    public void WaveSizeGrowsPastScoresTenTwentyAndThirty(int score, int size)
    {
        Play();
        // The next wave comes once the field is empty.
        foreach (UnitController enemy in Enemies)
        {
            // TakeDamage with 999 and false kills each enemy, which empties the field.
            enemy.TakeDamage(999f, false);
        }

        // The score is set after the field is emptied, so the new wave is sized from this value.
        Save.Score = score;
        Seconds(3.5f);

        Assert.Equal(size, Enemies.Length);
        Assert.Empty(EngineHost.Exceptions);
    }
}
