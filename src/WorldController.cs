/*
 * Runs one round of the game. It watches the chests to decide when the round ends, spawns waves of
 * pooled enemies on grid locations, and turns enemies that are ready for pooling into optional
 * coin or power-up drops. It also handles the crown swap, where the game pauses until the player
 * taps a crown to take control of an enemy. Start looks up the player, grid and UI objects once,
 * and Update depends on them while the UI is in game mode. StartGame and GameContinue both reset
 * through ClearGame and then restart the spawn timers from Time.fixedTime.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class WorldController : MonoBehaviour
{
    private UIController _uiController;
    private UIPause _uiPause;
    private UIViewScore _uiViewScore;
    private UIViewCoin _uiViewCoin;
    private GridController _gridController;

    [SerializeField] private Transform _enemyContainer;
    [SerializeField] private Transform _gemContainer;
    [SerializeField] private Transform _coinContainer;
    [SerializeField] private Transform _powerUpContainer;

    [SerializeField] private List<Chest> _chestList;

    /// <summary>
    /// Filled at runtime by SpawnEnemy and emptied by pooling in Update or by ClearGame; it is
    /// read-only in the inspector so it can be watched but not edited.
    /// </summary>
    [ReadOnly]
    [SerializeField] private List<UnitController> _enemyList;
    [ReadOnly]
    [SerializeField] private List<GameObject> _gemList;

    [SerializeField] private GameObject _leftoversGameObject;
    [SerializeField] private GameObject _pauseText;

    [SerializeField] private List<ParticleSystem> _damageParticleSystemList;

    private PlayerController _playerController;
    /// <summary>
    /// True from InvokedCrownSwap until ResolvePlayerTap; while set, Update checks crown taps
    /// instead of spawning waves.
    /// </summary>
    private bool _crownSwapping;
    /// <summary>
    /// Measured in Time.fixedTime seconds; Update compares it against twice the wave size to time
    /// the next wave.
    /// </summary>
    private float _timeOfLastEnemySpawn;
    private float _timeBetweenEnemySpawns;

    private float _timeOfLastObjectSpawn;
    private float _timeBetweenObjectSpawns;

    /// <summary>
    /// Set once the chests run out so the game-over sequence and its delayed EndGame call happen
    /// only once per round; ClearGame and StartGame clear it.
    /// </summary>
    private bool _playingGameOver;
    public bool PlayingGameOver => _playingGameOver;

    private void Awake()
    {
        
    }

    private void Start()
    {
        // These lookups run once, so the objects must already exist in the scene; Update
        // dereferences _uiController every frame.
        _playerController = FindObjectOfType<PlayerController>();
        _gridController = FindObjectOfType<GridController>();
        _uiController = FindObjectOfType<UIController>();
        _uiPause = FindObjectOfType<UIPause>();
        _uiViewScore = FindObjectOfType<UIViewScore>();
        _uiViewCoin = FindObjectOfType<UIViewCoin>();

        AdjustCameraToDeviceResolution();
    }

    private void Update()
    {
        // All round logic, including pooling and the gem bounds check, runs only while the game UI
        // is active.
        if(_uiController.ActiveUI == UIController.UIType.Game)
        {
            // End game if no important chests are left anywhere
            bool worthyChestsRemain = false;
            for (int i = 0; i < _chestList.Count; i++)
            {
                if (_chestList[i].IsWorthMovingTowards())
                {
                    worthyChestsRemain = true;
                }
            }

            // An empty _chestList also counts as no worthy chests, so the round would end on its
            // first game frame.
            if (!worthyChestsRemain)
            {
                if (!_playingGameOver)
                {
                    // -= IF Game Not Over..... =-
                    _playingGameOver = true;
                    _uiPause.SetPause(false);

                    for (int i = 0; i < _enemyList.Count; i++)
                    {
                        // 999 damage is used as a guaranteed kill, so every enemy is cleared while
                        // the end-of-game flair and sound play.
                        _enemyList[i].TakeDamage(999f, false);
                    }

                    _playerController.EndOfGameFlair();
                    AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.GameOver);

                    // EndGame runs 1.75 seconds later and hands control to the continue screen.
                    Invoke("EndGame", 1.75f);
                }
            }
            else if (_crownSwapping)
            {
                // Waiting to see what enemy the player wants to take control of
                CheckCrownTouch();
            }
            else
            {
                int enemyWaveSize = EnemyWaveSize();

                // A new wave comes when the field is empty or after 2 seconds per enemy in the
                // current wave size. For example, a score of 25 gives a wave size of 4, so waves
                // come 8 seconds apart.
                if (_enemyList.Count < 1 || Time.fixedTime > _timeOfLastEnemySpawn + (2 * enemyWaveSize))
                {
                    SpawnEnemyWaveAI(enemyWaveSize);
                    AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.SpawnSound);
                }
            }

            // Return enemies that are done being scary to be pooled
            for (int i = 0; i < _enemyList.Count; i++)
            {
                if (_enemyList[i].CanBeSafelyPooled())
                {
                    // Time to spawn a pickup potentially
                    int randyDan = Random.Range(1, 11);

                    // Random.Range with int bounds excludes the maximum, so randyDan is 1 to 10:
                    // values 1 to 5 drop nothing, 6 to 9 drop a coin and 10 tries a power-up.
                    if(randyDan < 6)
                    {
                        // 50% chance to just go away, no pickup
                    }
                    else if(randyDan < 10)
                    {
                        // 40% chance to spawn a coin
                        SpawnCoin(_enemyList[i].transform.position);
                    }
                    else
                    {
                        // 10% chance to spawn a powerup, assuming the player has powerup oppurtunities left
                        SpawnPowerUp(_enemyList[i].transform.position);
                    }

                    // The enemy goes back to the pool before it is removed from the list, so the
                    // pooled object and the list never disagree about ownership after this step.
                    PoolController.Instance.ReturnPooledObject(PoolController.PoolType.Enemy, _enemyList[i].gameObject);
                    _enemyList.RemoveAt(i);
                }
            }

            // Make sure all gems are on the board, because they could have ended up somewhere else
            for (int i = 0; i < _gemList.Count; i++)
            {
                Vector3 pos = _gemList[i].transform.position;
                // Anything more than 100 units from the origin on x or y is treated as off the
                // board and returned to the SpecialGem pool.
                if(Mathf.Abs(pos.x) > 100 || Mathf.Abs(pos.y) > 100)
                {
                    PoolController.Instance.ReturnPooledObject(PoolController.PoolType.SpecialGem, _gemList[i].gameObject);
                    _gemList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Full new game: resets the saved round data, clears the board, starts the timers and spawns
    /// an opening wave of two enemies.
    /// </summary>
    public void StartGame()
    {
        // Reset Variables
        SaveGameController.Instance.SaveGameData.NewGameReset();

        _uiViewScore.UpdateScoreText(0f);
        // ClearGame runs after the score text is zeroed and before the player is reactivated, so
        // the board is empty when the opening wave spawns.
        ClearGame();

        _playerController.gameObject.SetActive(true);
        _timeOfLastEnemySpawn = Time.fixedTime;
        _timeOfLastObjectSpawn = Time.fixedTime;
        GameController.Instance.ResumeGame();
        SpawnEnemyWaveAI(2);

        _playerController.PlayerStartGame();
        AdController.Instance.DisplayBanner();
        _playingGameOver = false;
        _uiPause.SetPause(true);
    }

    /// <summary>
    /// Continues after game over without resetting save data or spawning a wave. The enemy list is
    /// empty, so the next Update spawns a full wave at once.
    /// </summary>
    public void GameContinue()
    {
        PoolController.Instance.ReturnAllPooledObjects();
        ClearGame();

        _playerController.gameObject.SetActive(true);
        _timeOfLastEnemySpawn = Time.fixedTime;
        _timeOfLastObjectSpawn = Time.fixedTime;
        GameController.Instance.ResumeGame();

        _playerController.PlayerStartGame();
        AdController.Instance.DisplayBanner();
        _uiPause.SetPause(true);
    }

    /// <summary>
    /// Shared reset for both start paths: it returns every pooled object, empties the lists,
    /// rebuilds each chest and cancels any pending crown swap so a queued swap cannot pause the new
    /// round.
    /// </summary>
    public void ClearGame()
    {
        _crownSwapping = false;

        PoolController.Instance.ReturnAllPooledObjects();

        _enemyList.Clear();
        _gemList.Clear();
        for (int i = 0; i < _chestList.Count; i++)
        {
            _chestList[i].SetupChest();
        }

        CancelInvoke("InvokedCrownSwap");

        AdController.Instance.HideBanner();
        _playingGameOver = false;
    }

    /// <summary>
    /// The 0.01 second delay means the pause happens on a later frame, outside the caller's current
    /// call.
    /// </summary>
    public void StartCrownSwap()
    {
        Invoke("InvokedCrownSwap", 0.01f);
    }

    private void InvokedCrownSwap()
    {
        // The guard keeps a second queued swap from pausing and animating crowns again while one
        // is already open.
        if(_crownSwapping == false)
        {
            GameController.Instance.PauseGame();
            for (int i = 0; i < _enemyList.Count; i++)
            {
                _enemyList[i].AnimateGhostCrown();
            }
            _pauseText.SetActive(true);
            _crownSwapping = true;
        }
    }

    /// <summary>
    /// Called each game frame while a swap is open. Only touches that began this frame count, each
    /// is converted to world space, and the first hit ends the swap.
    /// </summary>
    public void CheckCrownTouch()
    {
        // Collect the screen positions of touches that just began
        List<Vector2> touchStartPositions = new List<Vector2>();
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.GetTouch(i);
            if (t.phase == TouchPhase.Began)
            {
                touchStartPositions.Add(t.position);
            }
        }

        if(touchStartPositions.Count > 0)
        {
            for (int i = 0; i < touchStartPositions.Count; i++)
            {
                // Convert to world positoin
                Vector3 worldPosition = Camera.main.ScreenToWorldPoint(touchStartPositions[i]);
                
                // Enemy crowns are checked before the player's own crown, using a 0.1 world-unit
                // tap radius, so an overlapping enemy crown wins.
                for (int j = 0; j < _enemyList.Count; j++)
                {
                    if(_enemyList[j].DidYouTapOnThisCrown(worldPosition, 0.1f))
                    {
                        ResolvePlayerTap(j);
                        return;
                    }
                }

                // Respond to touch on players crown
                if(_playerController.CheckIfTappedOnPlayerCrown(worldPosition))
                {
                    // -10 is a sentinel index: any negative value means the player kept its own
                    // crown and no enemy is taken over.
                    ResolvePlayerTap(-10);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// j is an index into _enemyList, or negative for the player's own crown. In both cases the
    /// swap ends, the game resumes and all ghost crowns stop animating.
    /// </summary>
    private void ResolvePlayerTap(int j)
    {
        if(j >= 0)
        {
            _playerController.TakeControlOfEnemy(_enemyList[j]);
        }
        
        _pauseText.SetActive(false);

        _crownSwapping = false;
        // The crown check that found the own crown also queued a new swap; it must not pause again.
        CancelInvoke("InvokedCrownSwap");
        GameController.Instance.ResumeGame();
        for (int i = 0; i < _enemyList.Count; i++)
        {
            _enemyList[i].StopAnimatingGhostCrown();
        }
        
        if(j >= 0)
        {
            // NOTE: Have to Kill enemy after copying its variables in player controller
            _enemyList[j].TakeDamage(999f, false);
            _enemyList[j].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Scales the spawn interval with score: no change at 4 or more enemies, at 3 or more below
    /// score 20, or at 2 or more below score 10. Otherwise the interval is 2 seconds below score
    /// 20, scales between 20 and 60, and is 1.5 above 60.
    /// </summary>
    private void EnemySpawnAI()
    {
        int enemyCount = _enemyList.Count;
        int score = SaveGameController.Instance.SaveGameData.Score;

        _timeBetweenObjectSpawns = _timeBetweenEnemySpawns * 3f;
        if (Time.fixedTime > _timeOfLastObjectSpawn + _timeBetweenObjectSpawns)
        {
            RandomExtension.WeightedBool(0.6f);
            _timeOfLastObjectSpawn = Time.fixedTime;
        }
        
        // Count is below threshold
        if (enemyCount >= 4)
        {
            return;
        }

        if (score < 20 && enemyCount >= 3)
        {
            return;
        }

        if (score < 10 && enemyCount >= 2)
        {
            return;
        }

        // Start Wave Time
        if (score < 20)
        {
            _timeBetweenEnemySpawns = 2f;
        }
        else if (score <= 60)
        {
            _timeBetweenEnemySpawns = 2f - ((score - 10) / 100);
        }
        else
        {
            _timeBetweenEnemySpawns = 1.5f;
        }

        // Time to spawn an enemy
        if (Time.fixedTime > _timeOfLastEnemySpawn + _timeBetweenEnemySpawns)
        {
            _timeOfLastEnemySpawn = Time.fixedTime;
        }
    }

    private void SpawnEnemyWaveAI(int enemyWaveSize)
    {
        // One grid location is requested per enemy, and the loop indexes that list up to
        // enemyWaveSize.
        List<Vector3> spawnLocations = _gridController.RandomSpawnLocations(enemyWaveSize);

        for (int i = 0; i < enemyWaveSize; i++)
        {
            SpawnEnemy(spawnLocations[i]);
        }

        _timeOfLastEnemySpawn = Time.fixedTime;
    }

    /// <summary>
    /// One extra enemy is added for each score threshold passed: scores 0 to 10 give 2, 11 to 20
    /// give 3, 21 to 30 give 4 and above 30 give 5.
    /// </summary>
    private int EnemyWaveSize()
    {
        // Base is always going to be at least 2
        int score = SaveGameController.Instance.SaveGameData.Score;

        int size = 2;
        if(score > 10)
        {
            size += 1;
        }

        if(score > 20)
        {
            size += 1;
        }

        if (score > 30)
        {
            size += 1;
        }

        return size;
    }

    private void SpawnEnemy(Vector3 location)
    {
        GameObject newEnemy = PoolController.Instance.GetPooledObject(PoolController.PoolType.Enemy);

        // Gives 0, 1 or 2, cast straight to UnitType, so the first three enum values are the only
        // ones spawned.
        int randyDan = Random.Range(0, 3);

        UnitController newEnemyController = newEnemy.GetComponent<UnitController>();
        newEnemy.transform.SetParent(_enemyContainer);
        newEnemy.SetActive(true);
        // The returned index is cast directly to AIBehavior, so the weight array's order has to
        // match that enum's order.
        int aiBehavior = RandomExtension.WeightedFloatsSingleRoll(new float[] { 0.0f, 0.6f, 0.25f, 0.15f });
        
        newEnemyController.Setup(_gridController.RandomSpawnLocation(), (UnitController.UnitType)randyDan, (UnitController.AIBehavior)aiBehavior);

        // The transform is placed at the wave location after Setup, so the enemy appears where
        // SpawnEnemyWaveAI asked.
        newEnemy.transform.position = location;

        _enemyList.Add(newEnemyController);
    }

    /// <summary>
    /// Public entry for gems; they are tracked in _gemList so Update can pool any that leave the
    /// board.
    /// </summary>
    public void SpawnGem(Vector3 location, Vector3 dir)
    {
        GameObject newGem = PoolController.Instance.GetPooledObject(PoolController.PoolType.SpecialGem);
        SpecialGem gemController = newGem.GetComponent<SpecialGem>();

        newGem.transform.position = location;
        newGem.transform.SetParent(_gemContainer);
        newGem.SetActive(true);
        
        gemController.Setup(dir);

        _gemList.Add(newGem);
    }

    private void SpawnCoin(Vector3 location)
    {
        GameObject newCoin = PoolController.Instance.GetPooledObject(PoolController.PoolType.Coin);
        newCoin.transform.SetParent(_coinContainer);
        newCoin.SetActive(true);

        newCoin.transform.position = location;

        newCoin.GetComponent<KeyScript>().Setup(8f);
    }

    private void SpawnPowerUp(Vector3 location)
    {
        // When the player has no power-ups left to offer, nothing spawns, so the 10% roll in
        // Update gives no drop.
        List<UnitController.PowerUps> availablePowerUps = _playerController.FindAppropriatePowerUp();

        if(availablePowerUps.Count > 0)
        {
            GameObject newPowerUp = PoolController.Instance.GetPooledObject(PoolController.PoolType.PowerUp);
            newPowerUp.transform.SetParent(_powerUpContainer);
            newPowerUp.SetActive(true);

            newPowerUp.transform.position = location;

            // Pick Random to send
            newPowerUp.GetComponent<PowerUp>().Setup(8f, availablePowerUps[Random.Range(0, availablePowerUps.Count)]);
        }
    }

    public void UpdateScoreText()
    {
        _uiViewScore.UpdateScoreText(0f);
    }

    public void UpdateCoinText()
    {
        _uiViewCoin.UpdateCoinText(0f);
    }

    public void ResetLeftovers()
    {
        _leftoversGameObject.SetActive(false);
    }

    public enum ParticleSystemType
    {
        Damage
    }

    /// <summary>
    /// Only Damage exists, and the default branch also uses the damage list.
    /// </summary>
    public ParticleSystem FindAvailableParticleSystem(ParticleSystemType p)
    {
        switch (p)
        {
            case ParticleSystemType.Damage:
                {
                    return FindAvailableParticleSystem(_damageParticleSystemList);
                }
            default:
                {
                    return FindAvailableParticleSystem(_damageParticleSystemList);
                }
        }
    }

    /// <summary>
    /// True only when at least one listed enemy is not Dead; an empty list gives false.
    /// </summary>
    public bool ThereAreEnemiesToControl()
    {
        if(_enemyList.Count < 1)
        {
            return false;
        }

        for (int i = 0; i < _enemyList.Count; i++)
        {
            if(!_enemyList[i].Dead)
            {
                return true;
            }
        }

        return false;
    }

    #region Camera Setup
    private void AdjustCameraToDeviceResolution()
    {
        // The float cast avoids integer division. A 1920x1080 landscape screen gives 0.5625 and a
        // size of 10.5, while a 2048x1536 screen gives 0.75 and a size of 12.
        if ((float)Screen.height / Screen.width >= 0.7f)
        {
            Camera.main.orthographicSize = 12f;
        }
        else
        {
            Camera.main.orthographicSize = 10.5f;
        }
    }
    #endregion

    // -= Private Functions
    private ParticleSystem FindAvailableParticleSystem(List<ParticleSystem> p)
    {
        for (int i = 0; i < p.Count; i++)
        {
            if (!p[i].isPlaying)
            {
                return p[i];
            }
        }

        p[0].Stop();
        return p[0];
    }

    /// <summary>
    /// An Odin inspector button that sets the global time scale to a quarter for testing; nothing
    /// in this class sets it back.
    /// </summary>
    [Button("Slow Motion", ButtonSizes.Small)]
    private void SlowMotion()
    {
        Time.timeScale = 0.25f;
    }

    /// <summary>
    /// Called by name through Invoke from Update's game-over branch.
    /// </summary>
    private void EndGame()
    {
        _uiController.UIGameContinue();
    }
}
