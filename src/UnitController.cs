/*
 * Runs one knight, which is either the player or an AI enemy. Start looks up the scene
 * controllers, and for an AI unit it calls Setup, which resets health, tint, facing, lockout and
 * hitboxes; calling Setup again reuses a pooled unit. While the game UI is active, Update either
 * counts down an action lockout and enables the hitbox that matches the current attack animation,
 * or lets an AI unit replay the action stored by MakeAIRecommendation through PerformAction.
 * Collisions feed TakeDamage, and at zero health DeathAnimation fades the sprite so
 * CanBeSafelyPooled or Update can retire the unit.
 */
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class UnitController : MonoBehaviour
{
    // ------- Components -------
    private Animator _animator;
    private Transform _transform;
    private GridController _gridController;
    private WorldController _worldController;
    private UIController _uiController;
    /// <summary>
    /// The sprite's alpha also serves as life state: Update deactivates a dead AI unit once alpha
    /// is exactly 0, and CanBeSafelyPooled needs it below 0.15.
    /// </summary>
    [SerializeField] private SpriteRenderer _spriteRenderer;

    // ------- Variables -------
    // Knight state
    private bool walking = false;

    // DOTween Stuff
    private Sequence mySequence;

    // Ghost Crown
    [SerializeField] private Image _ghostCrown;
    [SerializeField] private RectTransform _crownTapRectTransform;
    /// <summary>
    /// Exposes the tap area, not the crown image, because DidYouTapOnThisCrown hit-tests against
    /// this rect.
    /// </summary>
    public RectTransform GhostCrownRectTransform => _crownTapRectTransform;

    // Basic Attack Logic
    private BoxCollider2D _knightHitBoxCollider2D;
    [ReadOnly] [SerializeField] private bool _dead;
    [SerializeField] private UnitType _unitType;
    [SerializeField] private float _movementSpeed = 2.0f;
    /// <summary>
    /// Scales the yellow knight's special dash. With speed 2, speed multiplier 1 and this
    /// multiplier 3, the dash covers 6 units per second.
    /// </summary>
    [SerializeField] private float _attackMovementMultiplier = 3.0f;
    private float _movementSpeedMultiplier = 1.0f;
    /// <summary>
    /// Setup sets this to 5 for AI units and 2001 for the player. With 999 damage per hit, an AI
    /// unit dies in one hit (5 - 999 &lt; 0). The player goes 2001 → 1002 → 3 and dies on the third
    /// hit.
    /// </summary>
    private float _unitHealth = 5.0f;
    private float _basicAttackDamage = 999.0f;
    /// <summary>
    /// While true, PerformAction ignores walk, attack, special and idle requests. Death, capture
    /// and damage still get through, and Update clears the flag once the timer reaches zero.
    /// </summary>
    private bool _actionLockout = false;
    private float _actionLockoutTimer = 0.0f;
    [SerializeField] private GameObject _colliderHolderGameObject;
    /// <summary>
    /// Update indexes this directly (0 back, 1 front, 2 right, 3 left, 4 spin), so it needs at
    /// least five entries.
    /// </summary>
    [SerializeField] private List<GameObject> _basicAttackGameObjectList;
    [SerializeField] private RectTransform _keyRectTransform;

    // AI Logic
    [TitleGroup("AI Variables")][ReadOnly][SerializeField] private bool _isAIControlled = true;
    [ReadOnly][SerializeField] private AIBehavior _aiBehavior = AIBehavior.Wander;
    [SerializeField] private float _waitTimeBeforeChoosingNewAction = 0.5f;
    [ReadOnly][SerializeField] private int _gridIndex;
    [ReadOnly] [SerializeField] private UnitAction _actionToPerform;
    private float _AIThinkingTimer = 0.0f;
    /// <summary>
    /// Counts down only for AI units. An Idle action asks for a new move only after this goes below
    /// zero, and the timer then restarts from _waitTimeBeforeChoosingNewAction.
    /// </summary>
    private float _idleTimer = 0.5f;

    // Power Up Management
    [SerializeField] private ParticleSystem _spinAttackParticleSystem;
    [SerializeField] private int _magneticLevel = 0;
    private PlayerHealth _playerHealth;

    private RectTransform _powerUpTextParent;
    [SerializeField] private GameObject _floatingTextPrefab;

    // Properties
    public bool Dead => _dead;
    public float BasicAttackDamage => _basicAttackDamage;
    public UnitType CharacterUnitType => _unitType;
    public bool IsAiControlled => _isAIControlled;
    public AIBehavior EnemyAiBehavior => _aiBehavior;
    public int GridIndex => _gridIndex;
    public float MovementSpeedMultiplier => _movementSpeedMultiplier;
    public int MagneticLevel => _magneticLevel;

    public enum AIBehavior
    {
        Wander = 0,
        WanderAggressively = 1,
        OnlyTargetChest = 2,
        SeekPlayer = 3
    }


    public enum PowerUps
    {
        SpeedBoost = 0,
        Magnetic = 1,
    }

    public enum UnitAction
    {
        PerformDeathAnimation = 0,
        PerformCaptureAnimation = 1,
        PerformSpecial = 2,
        Attack = 3,
        TakeDamage = 4,
        WalkLeft = 5,
        WalkRight = 6,
        WalkUp = 7,
        WalkDown = 8,
        WalkUpLeft = 9,
        WalkUpRight = 10,
        WalkDownLeft = 11,
        WalkDownRight = 12,
        Idle = 13
    }

    public enum UnitType
    {
        RedKnight = 0,
        YellowKnight = 1,
        GreenKnight = 2
    }

    /// <summary>
    /// Caches the animator, transform and collider here because Start may call Setup, which uses
    /// them.
    /// </summary>
    private void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
        _transform = transform;
        _knightHitBoxCollider2D = GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// Setup's AI path uses none of the controllers found below, so they can be resolved after it.
    /// The player branch does not call Setup here.
    /// </summary>
    private void Start() 
    {
        if (_isAIControlled)
        {
            Setup(transform.position, _unitType);
        }

        else
        {
            _powerUpTextParent = FindObjectOfType<InfoText>().GetComponent<RectTransform>();
            _playerHealth = FindObjectOfType<PlayerHealth>();
        }

        _gridController = FindObjectOfType<GridController>();
        _worldController = FindObjectOfType<WorldController>();
        _uiController = FindObjectOfType<UIController>();
    }

    private void Update()
    {
        // A dead unit, or any unit while another UI is active, skips all combat and AI logic.
        if (!_dead && _uiController.ActiveUI == UIController.UIType.Game)
        {
            // Theoretically perform an attack lockout after doing something, in seconds
            if (_actionLockout)
            {
                _actionLockoutTimer -= Time.deltaTime;
                // Picks the hitbox from the animator's current state name, so a hitbox is active
                // only while its attack animation plays inside the lockout window.
                if (_animator.GetCurrentAnimatorStateInfo(0).IsName("rightattack 0"))
                {
                    // Only the player's yellow knight during its special dashes in the attack
                    // direction. An ordinary Attack stores Attack in _actionToPerform, so it does
                    // not dash.
                    if (_unitType == UnitType.YellowKnight && _actionToPerform == UnitController.UnitAction.PerformSpecial && !_isAIControlled)
                    {
                        _transform.position += new Vector3(_movementSpeed * _movementSpeedMultiplier * Time.deltaTime, 0, 0) * _attackMovementMultiplier;
                    }

                    _basicAttackGameObjectList[2].SetActive(true);
                }

                else if (_animator.GetCurrentAnimatorStateInfo(0).IsName("leftattack 0"))
                {
                    if (_unitType == UnitType.YellowKnight && _actionToPerform == UnitController.UnitAction.PerformSpecial && !_isAIControlled)
                    {
                        _transform.position += new Vector3(-_movementSpeed * _movementSpeedMultiplier * Time.deltaTime, 0, 0) * _attackMovementMultiplier;
                    }

                    _basicAttackGameObjectList[3].SetActive(true);
                }

                else if (_animator.GetCurrentAnimatorStateInfo(0).IsName("frontattack 0"))
                {
                    if (_unitType == UnitType.YellowKnight && _actionToPerform == UnitController.UnitAction.PerformSpecial && !_isAIControlled)
                    {
                        _transform.position += new Vector3(0, -_movementSpeed * _movementSpeedMultiplier * Time.deltaTime, 0) * _attackMovementMultiplier;
                    }

                    _basicAttackGameObjectList[1].SetActive(true);
                }

                else if (_animator.GetCurrentAnimatorStateInfo(0).IsName("backattack 0"))
                {

                    if (_unitType == UnitType.YellowKnight && _actionToPerform == UnitController.UnitAction.PerformSpecial && !_isAIControlled)
                    {
                        _transform.position += new Vector3(0, _movementSpeed * _movementSpeedMultiplier * Time.deltaTime, 0) * _attackMovementMultiplier;
                    }

                    _basicAttackGameObjectList[0].SetActive(true);
                }

                // This is a separate check, outside the directional chain, so the spin hitbox is
                // tested on its own each locked frame.
                if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Spin Attack 0"))
                {
                    _basicAttackGameObjectList[4].SetActive(true);
                }
            }
            else
            {
                // AI units choose and carry out actions only while unlocked, so a lockout also
                // pauses their decisions.
                if (_isAIControlled == true)
                {
                    if (_idleTimer > 0)
                    {
                        _idleTimer -= Time.deltaTime;
                    }

                    EnemyAI();
                }

                if (walking)
                {
                    _animator.SetBool("Walk", true);
                }
                else
                {
                    _animator.SetBool("Walk", false);

                }

            }

            // Runs every frame, so when a lockout expires (for example 0.3 s after an attack) the
            // lock clears and every hitbox is switched off.
            if (_actionLockoutTimer <= 0)
            {
                _actionLockout = false;

                for (int i = 0; i < _basicAttackGameObjectList.Count; i++)
                {
                    _basicAttackGameObjectList[i].SetActive(false);
                }
            }
        }

        else
        {
            // Once a dead AI unit has fully faded, it is deactivated. This also happens to an AI
            // unit made invisible while the game UI is not active.
            if (_isAIControlled)
            {
                if (_spriteRenderer.color.a == 0)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Enter and Stay both apply the collision response, so damage repeats on every physics step of
    /// contact until death disables the colliders.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D other)
    {
        CollisionResponse(other);
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        CollisionResponse(other);
    }

    /// <summary>
    /// Only the player collects coins. The coin goes back to the pool, the coin and key counts are
    /// saved, and a floating message is parented under the InfoText rect.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!_isAIControlled)
        {
            if (other.CompareTag("Coin"))
            {
                KeyCollectionFlair();
                PoolController.Instance.ReturnPooledObject(PoolController.PoolType.Coin, other.gameObject);

                SaveGameController.Instance.SaveGameData.Coin++;
                SaveGameController.Instance.SaveGameData.KeysCollectedThisGame++;
                SaveGameController.Instance.SaveGame();

                _worldController.UpdateCoinText();

                GameObject t = Instantiate(_floatingTextPrefab);
                RectTransform te = t.GetComponent<RectTransform>();
                te.SetParent(_powerUpTextParent);

                FloatingText ft = t.GetComponent<FloatingText>();
                ft.UpdateText("Coin Collected!", FloatingText.ColorType.Neutral);

                AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.CoinCollect);
            }
        }
    }

    /// <summary>
    /// Resets every per-life value so a pooled unit can be reused. Running tweens are killed first
    /// so a pending death fade cannot override the new alpha.
    /// </summary>
    public void Setup(Vector3 startPositionVector3, UnitType u)
    {
        mySequence.Kill();
        _spriteRenderer.DOKill();
        _transform.DOKill();
        _transform.DOScale(Vector3.one, 0);
        _unitHealth = 5.0f;
        _dead = false;
        walking = false;

        _transform.position = startPositionVector3;
        _spriteRenderer.DOFade(0, 0);
        _knightHitBoxCollider2D.enabled = true;

        _unitType = u;
        SetColor(_unitType);

        _animator.SetInteger("YDir", -1);
        _animator.SetInteger("XDir", 0);

        _actionToPerform = UnitAction.Idle;

        _actionLockoutTimer = 0;
        _actionLockout = false;
        _colliderHolderGameObject.SetActive(true);

        for (int i = 0; i < _basicAttackGameObjectList.Count; i++)
        {
            _basicAttackGameObjectList[i].SetActive(false);
        }

        if (_isAIControlled)
        {
            _spriteRenderer.DOFade(1, 0);

            _animator.SetInteger("YDir", -1);
            _animator.SetInteger("XDir", 0);
            _animator.SetTrigger("Spawn");
            // A spawned AI unit starts with a 1 s Idle lockout, so it does not act during the
            // Spawn animation.
            LockActions(UnitAction.Idle);
        }

        else
        {
            _spriteRenderer.DOFade(1, 0);
            _unitHealth = 2001;

            _spinAttackParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            // Only the object tagged Player restores its health display.
            if (gameObject.CompareTag("Player"))
            {
                _playerHealth.RestoreHealth();
            }
        }
    }

    /// <summary>
    /// Stores the AI behavior before the common reset, which does not touch it.
    /// </summary>
    public void Setup(Vector3 startPositionVector3, UnitType u, AIBehavior ai)
    {
        _aiBehavior = ai;
        Setup(startPositionVector3, u);
    }

    /// <summary>
    /// A dead unit only restarts its death animation. Death, capture and damage ignore the lockout.
    /// Each walk call moves speed × multiplier × deltaTime, so one call per frame gives speed units
    /// per second.
    /// </summary>
    public void PerformAction(UnitAction action)
    {
        if(_dead)
        {
            if(!_animator.GetCurrentAnimatorStateInfo(0).IsName("death"))
            {
                _animator.SetTrigger("StartDeath");
            }

            return;
        }

        if (action == UnitAction.PerformDeathAnimation)
        {
            _animator.SetTrigger("StartDeath");
            walking = false;
            _dead = true;
            LockActions(UnitAction.PerformDeathAnimation);
        }

        else if (action == UnitAction.PerformCaptureAnimation)
        {
            _animator.SetTrigger("Capture");
            walking = false;
        }

        else if (action == UnitAction.TakeDamage)
        {
            walking = false;
            LockActions(UnitAction.TakeDamage);
        }

        else if (!_actionLockout)
        {
            if (action == UnitAction.PerformSpecial)
            {
                walking = false;
                PerformSpecial();
                LockActions(UnitAction.PerformSpecial);
            }

            else if (action == UnitAction.Attack)
            {
                _animator.SetTrigger("StartAttack");
                walking = false;

                if(!_isAIControlled)
                {
                    // Only the player stores Attack here, so an AI unit's stored recommendation is
                    // not overwritten.
                    _actionToPerform = UnitAction.Attack;
                }

                LockActions(UnitAction.Attack);
            }

            else if (action == UnitAction.WalkUpLeft || action == UnitAction.WalkDownLeft || action == UnitAction.WalkLeft)
            {
                walking = true;
                _animator.SetInteger("XDir", -1);
                _animator.SetInteger("YDir", 0);
                _transform.position += new Vector3(-_movementSpeed * _movementSpeedMultiplier * Time.deltaTime, 0, 0);
            }

            else if (action == UnitAction.WalkUpRight || action == UnitAction.WalkDownRight || action == UnitAction.WalkRight)
            {
                walking = true;
                _animator.SetInteger("XDir", 1);
                _animator.SetInteger("YDir", 0);
                _transform.position += new Vector3(_movementSpeed * _movementSpeedMultiplier * Time.deltaTime, 0, 0);
            }

            else if (action == UnitAction.WalkUp)
            {
                walking = true;
                _animator.SetInteger("YDir", 1);
                _animator.SetInteger("XDir", 0);
                _transform.position += new Vector3(0, _movementSpeed * _movementSpeedMultiplier * Time.deltaTime, 0);
            }

            else if (action == UnitAction.WalkDown)
            {
                walking = true;
                _animator.SetInteger("YDir", -1);
                _animator.SetInteger("XDir", 0);
                _transform.position += new Vector3(0, -_movementSpeed * _movementSpeedMultiplier * Time.deltaTime, 0);
            }

            else if (action == UnitAction.Idle)
            {
                walking = false;

                // An idle AI unit asks the grid for a new move at most once per
                // _waitTimeBeforeChoosingNewAction seconds.
                if (_isAIControlled && _idleTimer < 0)
                {
                    _idleTimer = _waitTimeBeforeChoosingNewAction;
                    FindNewAction();
                }
            }
        }
    }

    public void FindNewAction()
    {
        _gridController.RecommendMoveToEnemy(this);
    }

    public void SetAsPlayerControlled()
    {
        _isAIControlled = false;
    }

    /// <summary>
    /// True only for a dead unit whose sprite has faded below 0.15 alpha. The death fade waits 1 s
    /// before fading over 2 s.
    /// </summary>
    public bool CanBeSafelyPooled()
    {
        if (_dead)
        {
            if (_spriteRenderer.color.a < 0.15f)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// SetUpdate(true) keeps the crown animating when Time.timeScale is 0. The infinite punch loop
    /// runs until StopAnimatingGhostCrown kills it.
    /// </summary>
    public void AnimateGhostCrown()
    {
        if (!_dead)
        {
            _ghostCrown.gameObject.SetActive(true);
            _ghostCrown.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0).SetUpdate(true);
            _ghostCrown.transform.DOPunchScale(new Vector3(.1f, .1f, .1f), .75f, 0, 0f).SetRelative().SetLoops(-1).SetUpdate(true);
        }
    }

    public void StopAnimatingGhostCrown()
    {
        _ghostCrown.gameObject.SetActive(false);
        _ghostCrown.transform.DOKill(true);
    }

    /// <summary>
    /// GetWorldCorners returns bottom-left first and top-right third. The bottom edge gets an extra
    /// 0.3 beyond the buffer. Example: corners at x 1 to 2 with buffer 0.1 accept taps from x 0.9
    /// to 2.1.
    /// </summary>
    public bool DidYouTapOnThisCrown(Vector3 tapLocation, float buffer)
    {
        if (_dead)
        {
            return false;
        }

        Vector3[] corners = new Vector3[4];
        GhostCrownRectTransform.GetWorldCorners(corners);

        if (corners[0].x - buffer <= tapLocation.x && corners[2].x + buffer >= tapLocation.x
            && (corners[0].y - 0.3f) - buffer <= tapLocation.y && corners[2].y + buffer >= tapLocation.y) // corner 2 is the top right.
        {
            return true;
        }

        return false;
    }

    public bool HasAlphaOfZero()
    {
        if (_spriteRenderer.color.a <= 0)
        {
            return true;
        }

        return false;
    }

    public void SetGridIndex(int index)
    {
        _gridIndex = index;
    }

    /// <summary>
    /// Health is reduced first. The damage particle comes from WorldController's pool and moves to
    /// this unit. At zero or below, the unit leaves its grid cell before its death begins.
    /// </summary>
    public void TakeDamage(float damage, bool playParticleEffect)
    {
        _unitHealth -= damage;

        if (playParticleEffect)
        {
            ParticleSystem p = _worldController.FindAvailableParticleSystem(WorldController.ParticleSystemType.Damage);
            p.transform.position = transform.position;
            p.Play();
        }

        if (_unitHealth <= 0)
        {
            _gridController.RemovePreviousIndex(_gridIndex, gameObject);
            AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.HitEnemy);

            // Player dies
            if(gameObject.layer == 8 && !_isAIControlled)
            {
                _playerHealth.TakeDamage();
                _worldController.ResetLeftovers();
                DeathAnimation();
                _gridController.PlayerDied();
                _spriteRenderer.color = ColorExtension.HexToColor("#00FFB500");
            }

            // Enemy dies
            else
            {
                DeathAnimation();
            }
        }

        else
        {
            _playerHealth.TakeDamage();
            AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.HitEnemy);
        }
    }

    /// <summary>
    /// EnemyAI replays the stored action on every unlocked frame until a new one arrives, so a walk
    /// keeps moving the unit each frame.
    /// </summary>
    public void MakeAIRecommendation(UnitAction action)
    {
        _actionToPerform = action;
    }

    public bool ActionLocked()
    {
        return _actionLockout;
    }

    /// <summary>
    /// Only Wander counts as non-aggressive; each other behavior returns true.
    /// </summary>
    public bool AggressiveAIPattern()
    {
        if(_aiBehavior == AIBehavior.Wander)
        {
            return false;
        }

        else if (_aiBehavior == AIBehavior.WanderAggressively)
        {
            return true;
        }

        else if (_aiBehavior == AIBehavior.SeekPlayer)
        {
            return true;
        }

        else if (_aiBehavior == AIBehavior.OnlyTargetChest)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Faces along whichever axis is farther from the target, and ties go horizontal. Example: from
    /// (0,0) toward (3,1), 3 ≥ 1 and dx &gt; 0, so XDir becomes 1.
    /// </summary>
    public void TurnToFacePlayer(Vector3 playerLocation)
    {
        var xMagnitude = Mathf.Abs(playerLocation.x - _transform.position.x);
        var yMagnitude = Mathf.Abs(playerLocation.y - _transform.position.y);

        Debug.Log("Knight Pos: " + transform.position + " | target pos: " + playerLocation + " | xmag: " + xMagnitude + " | ymag: " + yMagnitude);

        // Determine whether the player is closer up/down or right/left
        // If right/left, determine whether the player is left or right,... etc.
        if (xMagnitude >= yMagnitude)
        {
            if (playerLocation.x - _transform.position.x > 0)
            {
                _animator.SetInteger("YDir", 0);
                _animator.SetInteger("XDir", 1);
                Debug.Log("Given the above results, attacked left.");
            }

            else
            {
                _animator.SetInteger("YDir", 0);
                _animator.SetInteger("XDir", -1);
                Debug.Log("Given the above results, attacked right.");
            }
        }

        else
        {
            if (playerLocation.y - _transform.position.y > 0)
            {
                _animator.SetInteger("YDir", 1);
                _animator.SetInteger("XDir", 0);
                Debug.Log("Given the above results, attacked up.");
            }

            else
            {
                _animator.SetInteger("YDir", -1);
                _animator.SetInteger("XDir", 0);
                Debug.Log("Given the above results, attacked down.");
            }
        }
    }

    /// <summary>
    /// An orientation outside the four handled values leaves the facing unchanged.
    /// </summary>
    public void TurnToFacePlayer(BasicAttackThePlayer.Orientation ori)
    {
        if (ori == BasicAttackThePlayer.Orientation.Up)
        {
            _animator.SetInteger("YDir", 1);
            _animator.SetInteger("XDir", 0);
        }

        else if (ori == BasicAttackThePlayer.Orientation.Down)
        {
            _animator.SetInteger("YDir", -1);
            _animator.SetInteger("XDir", 0);
        }

        else if (ori == BasicAttackThePlayer.Orientation.Left)
        {
            _animator.SetInteger("YDir", 0);
            _animator.SetInteger("XDir", -1);
        }

        else if (ori == BasicAttackThePlayer.Orientation.Right)
        {
            _animator.SetInteger("YDir", 0);
            _animator.SetInteger("XDir", 1);
        }
    }

    /// <summary>
    /// Sets alpha to 0 immediately, which lets Update deactivate an AI unit that is dead or outside
    /// the game UI.
    /// </summary>
    public void Vanish()
    {
        _spriteRenderer.DOFade(0, 0);
    }

    /// <summary>
    /// An AI death adds a point to the saved score. PerformAction sets _dead and a 3 s lockout. The
    /// fade waits 1 s, then runs for 2 s, so it ends with the lockout. Disabling the colliders
    /// stops any further collision damage.
    /// </summary>
    public void DeathAnimation()
    {
        if(IsAiControlled)
        {
            SaveGameController.Instance.SaveGameData.Score++;
            SaveGameController.Instance.SaveGame();
            _worldController.UpdateScoreText();
        }

        PerformAction(UnitAction.PerformDeathAnimation);
        _dead = true;
        mySequence = DOTween.Sequence();
        mySequence.PrependInterval(1.0f);
        mySequence.Append(_spriteRenderer.DOFade(0, 2.0f));
        _knightHitBoxCollider2D.enabled = false;
        _colliderHolderGameObject.SetActive(false);
        _animator.SetInteger("YDir", 0);
        _animator.SetInteger("XDir", 0);
    }

    public void ResetPowerUps()
    {
        _movementSpeedMultiplier = 1.0f;
        _magneticLevel = 0;
    }

    /// <summary>
    /// Each speed pickup adds 0.25 while the multiplier is below 2, so it goes 1.0, 1.25, 1.5,
    /// 1.75, 2.0 and then stops. The magnetic level has no cap.
    /// </summary>
    public void ApplyPowerUp(PowerUps Type)
    {
        AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.PowerUpCollect);

        if (Type == PowerUps.SpeedBoost)
        {
            if (_movementSpeedMultiplier < 2.0f)
            {
                _movementSpeedMultiplier += 0.25f;
            }
        }

        if (Type == PowerUps.Magnetic)
        {
            _magneticLevel++;
        }
    }

    /// <summary>
    /// Gives both the knight and the key UI the same 0.2 punch scale as pickup feedback.
    /// </summary>
    private void KeyCollectionFlair()
    {
        _transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 0, 0f);
        _keyRectTransform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 0, 0f);
    }

    /// <summary>
    /// PerformSpecial calls this through Invoke by its string name, so renaming the method breaks
    /// that call.
    /// </summary>
    private void StopPlayingSpinAttack()
    {
        _spinAttackParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    /// <summary>
    /// Lockout lengths are Attack 0.3 s, special 0.5 s, Idle 1 s and death 3 s. Any other action
    /// leaves the current lock as it is.
    /// </summary>
    private void LockActions(UnitAction action)
    {
        if (action == UnitAction.Attack)
        {
            _actionLockoutTimer = 0.3f;
            _actionLockout = true;
        }

        else if (action == UnitAction.PerformDeathAnimation)
        {
            _actionLockoutTimer = 3.0f;
            _actionLockout = true;
        }

        else if (action == UnitAction.PerformSpecial)
        {
            _actionLockoutTimer = 0.5f;
            _actionLockout = true;
        }

        else if (action == UnitAction.Idle)
        {
            _actionLockoutTimer = 1.0f;
            _actionLockout = true;
        }
    }

    /// <summary>
    /// When this unit is a Hitbox touching a Hurtbox, the other unit takes damage; when both are
    /// Hitboxes, both take damage. The other object must carry a UnitController.
    /// </summary>
    private void CollisionResponse(Collision2D other)
    {
        if (!_dead)
        {
            if (other.gameObject.CompareTag("Hurtbox") && CompareTag("Hitbox"))
            {
                other.gameObject.GetComponent<UnitController>().TakeDamage(_basicAttackDamage, true); 
            }

            else if (other.gameObject.CompareTag("Hitbox") && CompareTag("Hitbox"))
            {
                other.gameObject.GetComponent<UnitController>().TakeDamage(_basicAttackDamage, true);
                TakeDamage(_basicAttackDamage, true);
            }
        }
    }

    /// <summary>
    /// Picks the sprite tint for each knight type. Setup calls this after zeroing alpha and then
    /// fades the sprite back to full.
    /// </summary>
    private void SetColor(UnitType u)
    {
        if (u == UnitType.RedKnight)
        {
            _spriteRenderer.color = ColorExtension.HexToColor("#FF0000FF");
        }

        else if (u == UnitType.YellowKnight)
        {
            _spriteRenderer.color = ColorExtension.HexToColor("#F1FF00FF");
        }

        else if (u == UnitType.GreenKnight)
        {
            _spriteRenderer.color = ColorExtension.HexToColor("#00FFB5FF");
        }
    }

    /// <summary>
    /// Cycles through the three knight tints in RedKnight, YellowKnight, GreenKnight order, and any
    /// other color resets to the RedKnight tint.
    /// </summary>
    private void ToggleColor()
    {
        Debug.Log("Toggling!");

        if (_spriteRenderer.color == ColorExtension.HexToColor("#FF0000FF"))
        {
            _spriteRenderer.color = ColorExtension.HexToColor("#F1FF00FF");

            return;
        }

        else if (_spriteRenderer.color == ColorExtension.HexToColor("#F1FF00FF"))
        {
            _spriteRenderer.color = ColorExtension.HexToColor("#00FFB5FF");

            return;
        }

        else if (_spriteRenderer.color == ColorExtension.HexToColor("#00FFB5FF"))
        {
            _spriteRenderer.color = ColorExtension.HexToColor("#FF0000FF");
            return;
        }

        else
        {
            _spriteRenderer.color = ColorExtension.HexToColor("#FF0000FF");
            return;
        }
    }

    /// <summary>
    /// Replays the stored recommendation, which is Idle after Setup until MakeAIRecommendation
    /// changes it.
    /// </summary>
    private void EnemyAI()
    {
        if (!ActionLocked() && !_dead)
        {
            PerformAction(_actionToPerform);
        }
    }

    /// <summary>
    /// GreenKnight fires a gem in the direction given by the animator's XDir/YDir. YellowKnight
    /// stores PerformSpecial so Update dashes during its attack state. RedKnight faces down and
    /// spins, with its particles cleared after 0.3 s.
    /// </summary>
    private void PerformSpecial()
    {
        if (_unitType == UnitType.GreenKnight)
        {
            _animator.SetTrigger("StartAttack");

            _worldController.SpawnGem(_transform.position, new Vector3(_animator.GetInteger("XDir"), _animator.GetInteger("YDir"), 0));
            AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.FireGem);
        }

        else if (_unitType == UnitType.YellowKnight)
        {
            _animator.SetTrigger("StartAttack");
            _actionToPerform = UnitAction.PerformSpecial;

            AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.AttackSound);
        }

        else if (_unitType == UnitType.RedKnight)
        {
            _animator.SetTrigger("SpinAttack");
            _animator.SetInteger("YDir", -1);
            _animator.SetInteger("XDir", 0);
            _spinAttackParticleSystem.Play();
            Invoke("StopPlayingSpinAttack", 0.3f);

            AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.AttackSound);
        }
    }
}
