/*
 * Drives the player's unit each frame. Touches on the screen controls become button presses, and
 * those presses are mapped to unit actions. A crown meter fills over time; once it is full, a tap
 * on the unit's crown, or the unit's death, starts a crown swap through the world controller.
 * Starting a game or possessing an enemy reuses the same unit object by setting it up again with a
 * new position and type, while a second unit plays a death animation at the old spot. Start must
 * have run before Update or the public methods, since it looks up the unit and the other
 * controllers.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class PlayerController : MonoBehaviour
{
    #region Inspector Fields

    /// <summary>
    /// Transform of the controlled unit. Its position places the leftover body, and its rotation
    /// picks which corner test the crown hit check uses.
    /// </summary>
    [SerializeField]
    private Transform _currentlyControlledUnitTransform;

    [SerializeField]
    private Image _crownImage;

    [SerializeField]
    private RectTransform _crownCanvasRectTransform;

    [SerializeField]
    private float _movementSpeed;

    [SerializeField]
    private TextMeshProUGUI _deletethis;

    /// <summary>
    /// Controls that register while a finger is held (any touch phase other than Began) and also on
    /// a fresh tap.
    /// </summary>
    [SerializeField]
    private List<Controls> _nonTapControlsList;

    /// <summary>
    /// Controls that register only for a touch in its Began phase, so holding a finger on them adds
    /// nothing after the first frame.
    /// </summary>
    [SerializeField]
    private List<Controls> _tapControlsList;

    /// <summary>
    /// Second unit shown as the body left behind when the player dies or moves into an enemy; it
    /// plays a death animation and is hidden again once its alpha reaches zero.
    /// </summary>
    [SerializeField]
    private UnitController _leftoversForPlayerPossesion;

    #endregion

    #region Private Fields

    private UnitController _currentlyControlledUnit;

    /// <summary>
    /// Crown meter progress, starting at 0; a value at or above 1 means the crown is ready.
    /// </summary>
    private float _crownFillAmount;

    /// <summary>
    /// Meter gain per second of scaled time: from 0 the meter reaches 1 after 1 / 0.5 = 2 seconds.
    /// </summary>
    private float _crownFillRate = 0.5f;

    private Transform _transform;

    private WorldController _worldController;

    private GridController _gridController;

    private UIController _uiController;

    /// <summary>
    /// Keeps the death-triggered crown swap from starting more than once per death; it is cleared
    /// on a new game or a possession.
    /// </summary>
    private bool pausedOnceDueToPlayerDeath;

    #endregion

    #region Public Fields

    public Vector3 _CrownCanvasLocationVector3;

    #endregion

    #region Public Properties

    public Transform CurrentlyControlledUnitTransform
    {
        get
        {
            return _currentlyControlledUnitTransform;
        }
        private set
        {
            _currentlyControlledUnitTransform = value;
        }
    }

    #endregion

    #region Unity API

    private void Awake()
    {
        _transform = transform;
    }

    private void Start()
    {
        // The controlled unit is looked up among this object's children, and the rest of the class
        // assumes one is found.
        _currentlyControlledUnit = GetComponentInChildren<UnitController>();
        _currentlyControlledUnit.SetAsPlayerControlled();
        _leftoversForPlayerPossesion.SetAsPlayerControlled();
        _worldController = FindObjectOfType<WorldController>();
        _gridController = FindObjectOfType<GridController>();
        _uiController = FindObjectOfType<UIController>();
    }

    private void Update()
    {
        // Logical
        if (Time.timeScale > 0f && _uiController.ActiveUI == UIController.UIType.Game)
        {
            // Only reached while time runs and the game UI is active; input is read first, so this
            // frame's action is chosen before the death checks below.
            CollectPlayerInput();

            // The activeSelf check shows the leftover body once per death, so Setup and the death
            // animation do not restart every frame.
            if (_currentlyControlledUnit.Dead && !_leftoversForPlayerPossesion.gameObject.activeSelf)
            {
                _leftoversForPlayerPossesion.gameObject.SetActive(true);
                _leftoversForPlayerPossesion.Setup(_currentlyControlledUnitTransform.position, _currentlyControlledUnit.CharacterUnitType);
                _leftoversForPlayerPossesion.DeathAnimation();
            }

            // A dead player with a full meter gets one automatic crown swap, but only when the
            // world reports an enemy to take over.
            if (_currentlyControlledUnit.Dead && _crownFillAmount >= 1f && !pausedOnceDueToPlayerDeath && _worldController.ThereAreEnemiesToControl())
            {
                pausedOnceDueToPlayerDeath = true;
                _worldController.StartCrownSwap();
            }

            // Visual
            if (_crownFillAmount < 1f)
            {
                // At 60 fps deltaTime is about 0.0167, so each frame adds about 0.0083, and the
                // image fill follows the value.
                _crownFillAmount += Time.deltaTime * _crownFillRate;
                _crownImage.fillAmount = _crownFillAmount;
                if (_crownFillAmount >= 1f)
                {
                    // Starts an endless punch-scale loop (SetLoops(-1)) as the ready cue; it runs
                    // until DOKill is called on a new game or a possession.
                    _crownImage.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.75f, 0, 0f).SetRelative(true).SetLoops(-1);
                }
            }

            // Hides the leftover body once it has faded out, but only while the current unit is
            // alive.
            if (!_currentlyControlledUnit.Dead && _leftoversForPlayerPossesion.HasAlphaOfZero())
            {
                _leftoversForPlayerPossesion.gameObject.SetActive(false);
            }
        }

        // Taking keyboard input for debugging purposes
        if(Input.GetKeyDown(KeyCode.L))
        {
            // Debug keys are read every frame, outside the pause and UI check above. The walk keys
            // use else-if, so A wins over D, W and S when held together.
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.Attack);
        }
        if(Input.GetKeyDown(KeyCode.K))
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.PerformSpecial);
        }
        if(Input.GetKey(KeyCode.A))
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.WalkLeft);
        }
        else if(Input.GetKey(KeyCode.D))
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.WalkRight);
        }
        else if(Input.GetKey(KeyCode.W))
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.WalkUp);
        }
        else if(Input.GetKey(KeyCode.S))
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.WalkDown);
        }
    }
    #endregion

    #region Public Functions

    /// <summary>
    /// Resets state for a new run: hides the leftover body, clears the swap guard, places the unit
    /// at (0, -6, 0) as a RedKnight and plays the capture animation.
    /// </summary>
    public void PlayerStartGame()
    {
        _leftoversForPlayerPossesion.gameObject.SetActive(false);
        pausedOnceDueToPlayerDeath = false;

        _transform.position = new Vector3(0f, -6f, 0f);
        _currentlyControlledUnit.Setup(_transform.position, UnitController.UnitType.RedKnight);
        _currentlyControlledUnit.PerformAction(UnitController.UnitAction.PerformCaptureAnimation);
        _gridController.PlayerPossessedNewEnemy();

        _crownFillAmount = 0f;
        // DOKill stops the looping punch started when the meter filled, and the zero-duration
        // DOScale snaps the crown back to scale 1 instead of keeping a part-punched scale.
        _crownImage.transform.DOKill();
        _crownImage.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 0f);

        EquipShopItem();

        _currentlyControlledUnit.ResetPowerUps();
    }

    /// <summary>
    /// Moves the player into enemy u. The player's own unit is set up again with u's position,
    /// rotation and type, and u itself is not changed here.
    /// </summary>
    public void TakeControlOfEnemy(UnitController u)
    {
        // A living body left behind becomes the leftover with a death animation; if the unit had
        // already died, Update has shown it.
        if(!_currentlyControlledUnit.Dead)
        {
            _leftoversForPlayerPossesion.gameObject.SetActive(true);
            _leftoversForPlayerPossesion.Setup(_currentlyControlledUnitTransform.position, _currentlyControlledUnit.CharacterUnitType);
            _leftoversForPlayerPossesion.DeathAnimation();
        }
        // Clearing the guard allows one automatic swap again after the next death.
        pausedOnceDueToPlayerDeath = false;

        _currentlyControlledUnitTransform.rotation = u.transform.rotation;
        _transform.position = u.transform.position;
        _currentlyControlledUnit.Setup(u.transform.position, u.CharacterUnitType);
        _currentlyControlledUnit.PerformAction(UnitController.UnitAction.PerformCaptureAnimation);
        _gridController.PlayerPossessedNewEnemy();

        // Possession empties the meter, so the next swap needs another 2 seconds of fill.
        _crownFillAmount = 0f;
        _crownImage.transform.DOKill();
        _crownImage.rectTransform.DOScale(new Vector3(1f,1f, 1f), 0f);

        AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.Possession);
    }

    /// <summary>
    /// Triggers the unit's TakeDamage action.
    /// </summary>
    public void TakeDamage(float damage)
    {
        _currentlyControlledUnit.PerformAction(UnitController.UnitAction.TakeDamage);
    }

    /// <summary>
    /// Tests a tap given in world coordinates against the unit's crown rectangle and starts a crown
    /// swap on a hit. Unlike the touch path in CollectPlayerInput, it does not check the meter.
    /// </summary>
    public bool CheckIfTappedOnPlayerCrown(Vector3 tapLocation)
    {
        // Going counter-clockwise, imagine Top-left is the first corner, bottom-left is 2nd, bottom-right is 3rd, and top-right is 4th.
        Vector3[] corners = new Vector3[4];
        _currentlyControlledUnit.GhostCrownRectTransform.GetWorldCorners(corners);

        // Compares the rotation quaternion's y component. At 0 the corners keep their
        // left-to-right order and a 0.1 margin widens the box. When rotated, for example 180°
        // around Y (y = 1), the x order of the world corners flips, so corners[2].x becomes the
        // lower bound.
        if(_currentlyControlledUnitTransform.rotation.y == 0)
        {
            if(corners[0].x - 0.1f <= tapLocation.x && corners[2].x + 0.1f >= tapLocation.x &&
            corners[0].y - 0.1f <= tapLocation.y && corners[2].y + 0.1f >= tapLocation.y)
            {
                _worldController.StartCrownSwap();
                return true;
            }
        }
        else
        {
            if (corners[2].x <= tapLocation.x && corners[0].x >= tapLocation.x &&
            corners[0].y <= tapLocation.y && corners[2].y >= tapLocation.y)
            {
                _worldController.StartCrownSwap();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Leaves a dying body behind if the unit is still alive, then deactivates this object, which
    /// stops Update and input handling.
    /// </summary>
    public void EndOfGameFlair()
    {
        if (!_currentlyControlledUnit.Dead)
        {
            _leftoversForPlayerPossesion.gameObject.SetActive(true);
            _leftoversForPlayerPossesion.Setup(_currentlyControlledUnitTransform.position, _currentlyControlledUnit.CharacterUnitType);
            _leftoversForPlayerPossesion.DeathAnimation();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Indexes the crown sprite array with the saved equipped item, so that index must lie within
    /// CrownSprites.
    /// </summary>
    public void EquipShopItem()
    {
        _crownImage.sprite = AssetController.Instance.SpriteAsset.CrownSprites[SaveGameController.Instance.SaveGameData.CurrentEquippedShopItem];
    }

    /// <summary>
    /// Lists the power-ups the unit can still take: speed while its multiplier is below 2.5, and
    /// magnetic while its level is below 3. The list is empty when both are at their caps.
    /// </summary>
    public List<UnitController.PowerUps> FindAppropriatePowerUp()
    {
        List<UnitController.PowerUps> unitsNeeds = new List<UnitController.PowerUps>();

        if(_currentlyControlledUnit.MovementSpeedMultiplier < 2.5f)
        {
            unitsNeeds.Add(UnitController.PowerUps.SpeedBoost);
        }
        if(_currentlyControlledUnit.MagneticLevel < 3)
        {
            unitsNeeds.Add(UnitController.PowerUps.Magnetic);
        }

        return unitsNeeds;
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Turns this frame's touches into a list of pressed buttons and passes it to
    /// HandlePlayerInput, unless a tap lands on the crown first.
    /// </summary>
    private void CollectPlayerInput()
    {
        // Matched controls are removed from these copies rather than from the serialized lists, so
        // each control is reported at most once per frame even under several fingers.
        List<Controls> allNonTapControllers = new List<Controls>(_nonTapControlsList);
        List<Controls> allTapControllers = new List<Controls>(_tapControlsList);

        List<Vector2> allScreenTouches = new List<Vector2>();
        List<Vector2> allScreenTaps = new List<Vector2>();
        List<ControlButton> playerInput = new List<ControlButton>();

        for (int i = 0; i < Input.touchCount; i++)
        {
            // A touch in its Began phase counts as a tap; every other phase counts as a held
            // touch.
            if(Input.GetTouch(i).phase == TouchPhase.Began)
            {
                allScreenTaps.Add(Input.GetTouch(i).position);
            }
            else
            {
                allScreenTouches.Add(Input.GetTouch(i).position);
            }
        }

        // Held touches only match non-tap controls.
        for(int allScreenTouchesIndex = 0; allScreenTouchesIndex < allScreenTouches.Count; allScreenTouchesIndex ++)
        {
            for(int allNonTapControllerIndex = 0; allNonTapControllerIndex < allNonTapControllers.Count; allNonTapControllerIndex ++)
            {
                if(IsTouching(allScreenTouches[allScreenTouchesIndex], allNonTapControllers[allNonTapControllerIndex].ControlsRectTransform))
                {
                    playerInput.Add(allNonTapControllers[allNonTapControllerIndex].ControlType);
                    // Removing the match and stepping the index back keeps the next control from
                    // being skipped.
                    allNonTapControllers.RemoveAt(allNonTapControllerIndex);
                    allNonTapControllerIndex--;
                }
            }
        }

        for (int allScreenTapsIndex = 0; allScreenTapsIndex < allScreenTaps.Count; allScreenTapsIndex ++)
        {
            // Each tap checks the tap controls first, then the non-tap controls still unmatched,
            // so a fresh press on a hold control also registers in its first frame.
            for (int allTapControllerIndex = 0; allTapControllerIndex < allTapControllers.Count; allTapControllerIndex ++)
            {
                if (IsTouching(allScreenTaps[allScreenTapsIndex], allTapControllers[allTapControllerIndex].ControlsRectTransform))
                {
                    playerInput.Add(allTapControllers[allTapControllerIndex].ControlType);
                    allTapControllers.RemoveAt(allTapControllerIndex);
                    allTapControllerIndex--;
                }
            }

            for (int allNonTapControllerIndex = 0; allNonTapControllerIndex < allNonTapControllers.Count; allNonTapControllerIndex++)
            {
                if (IsTouching(allScreenTaps[allScreenTapsIndex], allNonTapControllers[allNonTapControllerIndex].ControlsRectTransform))
                {
                    playerInput.Add(allNonTapControllers[allNonTapControllerIndex].ControlType);
                    allNonTapControllers.RemoveAt(allNonTapControllerIndex);
                    allNonTapControllerIndex--;
                }
            }
        }

        // Last and foremost priority if the player can use the crown power.
        if(_crownFillAmount >= 1f && playerInput.Count == 0)
        {
            // Going counter-clockwise, imagine Top-left is the first corner, bottom-left is 2nd, bottom-right is 3rd, and top-right is 4th.
            Vector3[] corners = new Vector3[4];
            _currentlyControlledUnit.GhostCrownRectTransform.GetWorldCorners(corners);

            foreach(Vector2 tap in allScreenTaps)
            {
                // Taps are turned into world points with the main camera so they can be compared
                // with the crown's world corners, using the same box test as
                // CheckIfTappedOnPlayerCrown.
                Vector3 point = Camera.main.ScreenToWorldPoint(tap);
                if (_currentlyControlledUnitTransform.rotation.y == 0)
                {
                    if (corners[0].x - 0.1f <= point.x && corners[2].x + 0.1f >= point.x &&
                    corners[0].y - 0.1f <= point.y && corners[2].y + 0.1f >= point.y)
                    {
                        _worldController.StartCrownSwap();
                        // Returning here skips HandlePlayerInput, so the unit gets no new action
                        // this frame.
                        return;
                    }
                }
                else
                {
                    if (corners[2].x <= point.x && corners[0].x >= point.x &&
                    corners[0].y <= point.y && corners[2].y >= point.y)
                    {
                        _worldController.StartCrownSwap();
                        return;
                    }
                }
            }
        }

        HandlePlayerInput(playerInput);
    }

    /// <summary>
    /// Screen-point test with no camera argument, the form used for screen-space overlay UI.
    /// </summary>
    private bool IsTouching(Vector2 pos, RectTransform target)
    {
        return RectTransformUtility.RectangleContainsScreenPoint(target, pos);
    }

    /// <summary>
    /// Picks one action by priority: B, then A, then Left, Right, Up and Down; an empty list or
    /// Empty gives Idle. For example, Left and A together give Attack. A list holding only Crown
    /// matches no branch, so no action is sent.
    /// </summary>
    private void HandlePlayerInput(List<ControlButton> playerInput)
    {
        if(playerInput.Count < 1)
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.Idle);
        }
        else if(playerInput.Contains(ControlButton.B)) // Both A&B pressed at the same time by player.
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.PerformSpecial);
        }
        else if(playerInput.Contains(ControlButton.A))
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.Attack);
        }
        else if(playerInput.Contains(ControlButton.Left))
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.WalkLeft);
        }
        else if(playerInput.Contains(ControlButton.Right))
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.WalkRight);
        }
        else if(playerInput.Contains(ControlButton.Up))
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.WalkUp);
        }
        else if(playerInput.Contains(ControlButton.Down))
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.WalkDown);
        }
        else if(playerInput.Contains(ControlButton.Empty))
        {
            _currentlyControlledUnit.PerformAction(UnitController.UnitAction.Idle);
        }
    }

    #endregion

    /// <summary>
    /// Button identities carried by Controls entries and collected by CollectPlayerInput.
    /// </summary>
    public enum ControlButton
    {
        Left,
        Right,
        Up,
        Down,
        A,
        B,
        Crown,
        Empty
    }
}
