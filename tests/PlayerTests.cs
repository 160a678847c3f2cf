/*
 * Plays the knight's side of the game: hits and health markers, death and the leftovers it leaves,
 * the crown meter and taking over an enemy, keys and power-ups, action locks, and which control
 * wins when several are touched in one frame. Small helpers read scene state (marker scales,
 * sprite alpha, animator states, active crowns, floating texts). Keys and power-ups are taken from
 * the pool and placed directly. Timing is checked by waiting just short of and just past each
 * expected moment.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using UC = UnitController;

public class PlayerTests : TestScene
{
    static UC Knight => Find<UC>("Player Knight");
    static UC[] Enemies() => Only<WorldController>().GetComponentsInChildren<UC>().Where(u => !u.Dead).ToArray();
    /// <summary>
    /// The x scales of Health 0, 1 and 2, in that order. Hits empty them from Health 2 downward.
    /// </summary>
    static float[] Markers() => Enumerable.Range(0, 3).Select(i => GameScene.Find("Health " + i).transform.localScale.x).ToArray();
    static float Alpha(Component c) => Alpha(c.gameObject);
    static float Alpha(GameObject c) => c.GetComponent<SpriteRenderer>().color.a;
    /// <summary>
    /// Checks the animator's current state on layer 0 by name.
    /// </summary>
    static bool State(UC u, string name) => u.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(name);
    static bool Shown(string name) => GameScene.Find(name).activeSelf;
    static Vector3[] CrownScales() => EngineHost.SceneObjects.Where(g => g.name == "Ghost Crown").Select(g => g.transform.localScale).ToArray();
    /// <summary>
    /// Counts only crowns that are active in the hierarchy.
    /// </summary>
    static int Crowns() => EngineHost.SceneObjects.Count(g => g.name == "Ghost Crown" && g.activeInHierarchy);
    static string[] Texts() => EngineHost.SceneObjects.Where(g => g.GetComponent<FloatingText>()).Select(g => g.GetComponent<TextMeshProUGUI>().text).ToArray();
    /// <summary>
    /// Touches the screen point under the unit's crown for one frame.
    /// </summary>
    static void TapCrown(UC u) => Commands.Touch(Commands.ScreenPoint(u.GhostCrownRectTransform.position), 1);

    static GameObject Spawn(PoolController.PoolType type, Vector3 at)
    {
        // A pooled object is activated and placed by hand, the way the game would spawn it.
        GameObject o = PoolController.Instance.GetPooledObject(type);
        o.SetActive(true);
        o.transform.position = at;
        return o;
    }

    static GameObject Key(Vector3 at, float life)
    {
        GameObject key = Spawn(PoolController.PoolType.Coin, at);
        // Keys use the coin pool. The value passed to Setup is their lifetime: a key given 1 is
        // gone after 1 s, as the key test shows.
        key.GetComponent<KeyScript>().Setup(life);
        return key;
    }

    static GameObject PowerUp(UC.PowerUps type)
    {
        // The power-up is placed on the knight so that it is collected at once. The two frames
        // give the pickup time to happen.
        GameObject p = Spawn(PoolController.PoolType.PowerUp, Knight.transform.position);
        p.GetComponent<PowerUp>().Setup(8f, type);
        Frames(2);
        return p;
    }

    [Fact]
    public void ThreeHitsEmptyTheMarkersKillTheKnightAndAFullMeterStartsTheSwap()
    {
        Play();
        UC knight = Knight, enemy = Enemies()[0];
        knight.TakeDamage(enemy.BasicAttackDamage, true);
        Seconds(0.15f);
        // The marker shrinks over about 0.3 s: partway at 0.15 s and empty at 0.3 s.
        Assert.InRange(Markers()[2], 0.1f, 0.9f);
        Seconds(0.15f);
        Assert.Equal(new[] { 1f, 1f, 0f }, Markers());
        knight.TakeDamage(enemy.BasicAttackDamage, true);
        Seconds(0.3f);
        Assert.Equal(new[] { 1f, 0f, 0f }, Markers());
        Assert.False(knight.Dead);

        Vector3 at = knight.transform.position;
        knight.TakeDamage(enemy.BasicAttackDamage, true);
        Frames(1);
        // The third hit kills at once: all markers empty, the death state plays and the knight's
        // sprite goes fully transparent.
        Assert.True(knight.Dead && State(knight, "death"));
        Assert.Equal(new[] { 0f, 0f, 0f }, Markers());
        Assert.Equal(0f, Alpha(knight));
        UC leftovers = Find<UC>("Leftovers");
        // A Leftovers unit, dead and of the knight's type, takes the knight's place where it fell.
        Assert.True(leftovers.gameObject.activeSelf && leftovers.Dead);
        Assert.Equal(at, leftovers.transform.position);
        Assert.Equal(UC.UnitType.RedKnight, leftovers.CharacterUnitType);
        Seconds(1.2f);
        // After 1.2 s the leftovers have faded only partly.
        Assert.InRange(Alpha(leftovers), 0.5f, 0.99f);
        Assert.Equal(1f, Time.timeScale);

        // The meter fills 2 s after the start, and with the knight dead the swap starts by itself.
        Seconds(0.3f);
        // About 2.1 s have passed since the start, which is past the 2 s fill, so the game pauses
        // for the swap.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("Pause Text"));
        Vector3 target = enemy.transform.position;
        // Taking over the enemy revives the knight at the enemy's spot with all markers full, and
        // the game resumes.
        TapCrown(enemy);
        Frames(1);
        Assert.False(knight.Dead);
        Assert.Equal(target, knight.transform.position);
        Assert.Equal(new[] { 1f, 1f, 1f }, Markers());
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FullCrownPausesThenAnEnemyCrownPossessesAndTheOwnCrownCancels()
    {
        Play();
        Image meter = Find<Image>("Crown Meter");
        UC knight = Knight;
        Seconds(0.9f);
        // The meter is about half full at 0.9 s.
        Assert.InRange(meter.fillAmount, 0.45f, 0.55f);
        // Tapping the crown before the meter is full does not pause the game.
        TapCrown(knight);
        Frames(1);
        Assert.Equal(1f, Time.timeScale);
        Seconds(1.1f);
        Assert.Equal(1f, meter.fillAmount);

        TapCrown(knight);
        Frames(1);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("Pause Text"));
        // Two crowns are active once the game pauses for the swap.
        Assert.Equal(2, Crowns());
        UC enemy = Enemies()[0];
        Vector3 target = enemy.transform.position;
        TapCrown(enemy);
        Frames(1);
        // The knight takes the enemy's place and type. The enemy is killed and hidden, the meter
        // starts over, and the leftovers mark the spawn the knight left.
        Assert.Equal(target, knight.transform.position);
        Assert.Equal(enemy.CharacterUnitType, knight.CharacterUnitType);
        Assert.True(enemy.Dead);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("Pause Text"));
        Assert.True(meter.fillAmount < 0.1f);
        Assert.Equal(new Vector3(0f, -6f, 0f), Find<UC>("Leftovers").transform.position);

        // Once full again, the own crown pauses, and tapping it again cancels.
        Seconds(2f);
        TapCrown(knight);
        Frames(1);
        Assert.Equal(0f, Time.timeScale);
        int alive = Enemies().Length;
        // A second tap on the knight's own crown cancels the swap: the game resumes and the crowns
        // are hidden.
        TapCrown(knight);
        Frames(5);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("Pause Text"));
        Assert.Equal(0, Crowns());
        Vector3[] scales = CrownScales();
        // The crown scales do not change over the next ten frames, so no crown animation is left
        // running after the cancel.
        Frames(10);
        Assert.Equal(scales, CrownScales());
        Assert.Equal(target, knight.transform.position);
        // The cancel leaves the knight in place and kills no enemy.
        Assert.Equal(alive, Enemies().Length);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void KeyOnTheKnightIsSavedAsACoinAndAnotherExpires()
    {
        Play();
        GameObject key = Key(Knight.transform.position, 8f);
        GameObject far = Key(Knight.transform.position + new Vector3(-4f, 0f, 0f), 1f);
        Frames(2);
        Assert.False(key.activeSelf);
        Assert.Equal(1, Save.Coin);
        // The new coin total is written to SaveGameData.json at once.
        Assert.Contains("\"Coin\":1,", File.ReadAllText(Path.Combine(SaveFolder, "SaveGameData.json")));
        Assert.Contains("Coin Collected!", Texts());
        Seconds(0.7f);
        Assert.True(far.activeSelf);
        // The short-lived key is fading at 0.7 s and gone at 1 s. Expiring does not add a coin.
        Assert.InRange(Alpha(far), 0.1f, 0.9f);
        Seconds(0.3f);
        Assert.False(far.activeSelf);
        Assert.Equal(1, Save.Coin);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MagnetPowerUpPullsKeysWithinTheReachOfItsLevel()
    {
        Play();
        Vector3 at = Knight.transform.position;
        GameObject early = Key(at + new Vector3(2f, 0f, 0f), 8f);
        Frames(3);
        // Before any magnet power-up, a key 2 units away stays where it was put.
        Assert.Equal(at.x + 2f, early.transform.position.x);

        GameObject p = PowerUp(UC.PowerUps.Magnetic);
        Assert.Contains("Magnetic!", Texts());
        Assert.Equal(1, Knight.MagneticLevel);
        Assert.False(p.activeSelf);
        GameObject near = Key(at + new Vector3(0f, 2f, 0f), 8f), outOfReach = Key(at + new Vector3(-3f, 0f, 0f), 8f);
        Frames(3);
        float y = near.transform.position.y;
        Frames(12);
        // Over 12 frames the near key moves 0.6 units toward the knight, 0.05 units a frame, which
        // is 3 units a second at 60 frames a second.
        Assert.Equal(y - 0.6f, near.transform.position.y, 3);
        // A key 3 units away is out of reach at level 1, so the reach lies between 2 and 3 units.
        Assert.Equal(at + new Vector3(-3f, 0f, 0f), outOfReach.transform.position);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SpeedPowerUpMakesTheKnightWalkFaster()
    {
        Play();
        Commands.Key(KeyCode.D, 30);
        // The knight started at x 0, so this x is also the distance covered in 30 frames: 1 unit.
        float before = Knight.transform.position.x;
        GameObject p = PowerUp(UC.PowerUps.SpeedBoost);
        Assert.Contains("Speed Up!", Texts());
        Assert.Equal(1.25f, Knight.MovementSpeedMultiplier);
        Assert.False(p.activeSelf);
        float x = Knight.transform.position.x;
        Commands.Key(KeyCode.D, 30);
        // The same 30 frames now cover 1 × 1.25 = 1.25 units.
        Assert.Equal(before * 1.25f, Knight.transform.position.x - x, 3);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SpeedStopsAtTwoMagnetHasNoCapAndOffersFollowTheirLimits()
    {
        Play();
        UC knight = Knight;
        PlayerController player = Only<PlayerController>();
        Assert.Equal(new[] { UC.PowerUps.SpeedBoost, UC.PowerUps.Magnetic }, player.FindAppropriatePowerUp());
        float[] speeds = Enumerable.Range(0, 5).Select(_ => { knight.ApplyPowerUp(UC.PowerUps.SpeedBoost); return knight.MovementSpeedMultiplier; }).ToArray();
        // Each speed boost adds 0.25 to the multiplier, and the fifth is held at 2.
        Assert.Equal(new[] { 1.25f, 1.5f, 1.75f, 2f, 2f }, speeds);
        for (int i = 0; i < 3; i++)
        {
            knight.ApplyPowerUp(UC.PowerUps.Magnetic);
        }

        // After three magnets, only speed is still offered.
        Assert.Equal(new[] { UC.PowerUps.SpeedBoost }, player.FindAppropriatePowerUp());
        knight.ApplyPowerUp(UC.PowerUps.Magnetic);
        // A magnet applied directly still raises the level past the offer limit, to 4.
        Assert.Equal(4, knight.MagneticLevel);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(KeyCode.L, 0.3f)]
    [InlineData(KeyCode.K, 0.5f)]
    public void AttackAndSpecialLockTheKnightForTheirTime(KeyCode key, float seconds)
    {
        Play();
        UC knight = Knight;
        Commands.Key(key, 1);
        // Just before the lock ends, a right press does nothing and the knight stays at x 0.
        Seconds(seconds - 0.05f);
        Commands.Key(KeyCode.D, 1);
        Assert.True(knight.ActionLocked());
        Assert.Equal(0f, knight.transform.position.x);
        // Just after the lock ends, the same press moves the knight.
        Seconds(0.05f);
        Commands.Key(KeyCode.D, 1);
        Assert.False(knight.ActionLocked());
        Assert.True(knight.transform.position.x > 0f);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SpawnLocksEnemiesForASecondHitsDoNotLockAndDeathInterruptsAnAttack()
    {
        Play();
        UC knight = Knight, enemy = Enemies()[0];
        Seconds(0.8f);
        // The spawn lock is still on at 0.8 s and off by 0.95 s.
        Assert.True(enemy.ActionLocked());
        Seconds(0.15f);
        Assert.False(enemy.ActionLocked());

        Only<PlayerController>().TakeDamage(1f);
        knight.TakeDamage(999f, true);
        // The knight is not locked after this hit, and death locks it, as the end of this test
        // shows, so this hit did not kill.
        Assert.False(knight.ActionLocked());
        knight.TakeDamage(999f, true);
        Commands.Key(KeyCode.L, 1);
        // This hit lands while the attack is running: the knight dies, stays locked and switches
        // to the death state.
        knight.TakeDamage(999f, true);
        Assert.True(knight.Dead && knight.ActionLocked() && State(knight, "death"));
        Commands.Key(KeyCode.D, 10);
        // Ten frames of pressing right do not move a dead knight.
        Assert.Equal(0f, knight.transform.position.x);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData("Spin Attack 0", "B", "A", "Left")]
    [InlineData("leftattack 0", "A", "Left", "Right")]
    [InlineData("left", "Left", "Right", "Up", "Down")]
    [InlineData("right", "Right", "Up", "Down")]
    [InlineData("up", "Up", "Down")]
    [InlineData("down", "Down")]
    [InlineData("idle")]
    public void ATapFrameDoesOnlyTheTopInput(string expected, params string[] controls)
    {
        Play();
        UC knight = Knight;
        // Walking left for two frames first makes the knight face left and sets Walk, so "idle"
        // can only come from the tap frame stopping it.
        Commands.Touch(GameScene.Find("Left").transform.position, 2);
        Assert.True(knight.GetComponent<Animator>().GetBool("Walk"));
        Vector3 before = knight.transform.position;
        // The controls are added straight to the touch list as touches that began this frame, kept
        // for exactly one frame and then cleared.
        EngineHost.Touches.AddRange(controls.Select(c => new Touch { position = GameScene.Find(c).transform.position, phase = TouchPhase.Began }));
        Frames(1);
        EngineHost.Touches.Clear();
        Vector3 d = knight.transform.position - before;
        // Reads what happened from the movement first, then from the Walk flag. The result passes
        // if either the animator state or the movement name matches.
        string done = d.x < 0 ? "left" : d.x > 0 ? "right" : d.y > 0 ? "up" : d.y < 0 ? "down"
            : knight.GetComponent<Animator>().GetBool("Walk") ? "walk" : "idle";
        // The data gives the order of priority: B (spin) before A (an attack to the left), then
        // Left, Right, Up and Down; with no touch the knight goes idle.
        Assert.True(State(knight, expected) || done == expected, expected + " but " + done);
        Assert.Empty(EngineHost.Exceptions);
    }
}
