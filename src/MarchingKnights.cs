/*
 * Moves a UI object around a rectangular loop: it walks in one direction until it passes that
 * direction's bound marker, then turns to the next direction in right, up, left, down order. The
 * Animator gets XDir/YDir and Walk parameters to choose the walk clip. Each physics step copies
 * the child SpriteRenderer's sprite into the Image. _startDirection holds both the inspector start
 * value and the live current direction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class MarchingKnights : MonoBehaviour
{
    /// <summary>
    /// DirectionChange turns by incrementing the integer value, so this declaration order is the
    /// turning order.
    /// </summary>
    public enum KnightMarchDirection
    {
        WalkRight,
        WalkUp,
        WalkLeft,
        WalkDown,
    }
    
    [SerializeField] private KnightMarchDirection _startDirection;
    /// <summary>
    /// Indexed by direction value: 0 gives the right x limit, 1 the top y, 2 the left x and 3 the
    /// bottom y, all compared in world position. The list needs at least four entries.
    /// </summary>
    [SerializeField] private List<RectTransform> _boundsRectTransformList;
    
    private Animator _animator;
    private RectTransform _transform;
    private Image _image;
    private SpriteRenderer _spriteRenderer;
    
    /// <summary>
    /// World units per second; at 60 fps each frame moves about 200 / 60 ≈ 3.33 units.
    /// </summary>
    private float _movementSpeed = 200f;

    private void Awake()
    {
        
    }

    private void Start()
    {
        _animator = GetComponentInChildren<Animator>();
        _transform = GetComponent<RectTransform>();
        _image = GetComponent<Image>();
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();

        // Sets the animator axes for the initial direction, using the same mapping as
        // DirectionChange.
        if (_startDirection == KnightMarchDirection.WalkRight)
        {
            _animator.SetInteger("XDir", 1);
            _animator.SetInteger("YDir", 0);
        }
        else if (_startDirection == KnightMarchDirection.WalkUp)
        {
            _animator.SetInteger("YDir", 1);
            _animator.SetInteger("XDir", 0);
        }
        else if (_startDirection == KnightMarchDirection.WalkLeft)
        {
            _animator.SetInteger("XDir", -1);
            _animator.SetInteger("YDir", 0);
        }
        else if (_startDirection == KnightMarchDirection.WalkDown)
        {
            _animator.SetInteger("YDir", -1);
            _animator.SetInteger("XDir", 0);
        }
        
        _animator.SetBool("Walk", true);
    }

    private void Update()
    {
        // The object moves first and checks the bound afterwards, so it can pass the marker by up
        // to one frame's step before turning. The next leg starts from that overshoot.
        if (_startDirection == KnightMarchDirection.WalkRight)
        {
            _transform.position += new Vector3(_movementSpeed * Time.deltaTime, 0, 0);
            if (_transform.position.x > _boundsRectTransformList[0].position.x)
            {
                DirectionChange();
            }
        }
        else if (_startDirection == KnightMarchDirection.WalkUp)
        {
            _transform.position += new Vector3(0, _movementSpeed * Time.deltaTime, 0);
            if (_transform.position.y > _boundsRectTransformList[1].position.y)
            {
                DirectionChange();
            }
        }
        else if (_startDirection == KnightMarchDirection.WalkLeft)
        {
            _transform.position += new Vector3(-_movementSpeed * Time.deltaTime, 0, 0);
            if (_transform.position.x < _boundsRectTransformList[2].position.x)
            {
                DirectionChange();
            }
        }
        else if (_startDirection == KnightMarchDirection.WalkDown)
        {
            _transform.position += new Vector3(0, -_movementSpeed * Time.deltaTime, 0);
            if (_transform.position.y < _boundsRectTransformList[3].position.y)
            {
                DirectionChange();
            }
        }
    }

    /// <summary>
    /// Keeps the Image showing whatever frame the Animator last set on the SpriteRenderer.
    /// </summary>
    private void FixedUpdate()
    {
        _image.sprite = _spriteRenderer.sprite;
    }

    /// <summary>
    /// Cycles to the next enum value, e.g. WalkDown (3) + 1 = 4, which wraps to WalkRight (0). It
    /// then sets the animator axes so the walk clip matches the new heading.
    /// </summary>
    private void DirectionChange()
    {
        int nextDirection = (int)_startDirection;
        nextDirection++;
        if (nextDirection > (int) KnightMarchDirection.WalkDown)
        {
            nextDirection = (int) KnightMarchDirection.WalkRight;
        }

        _startDirection = (KnightMarchDirection) nextDirection;

        if (_startDirection == KnightMarchDirection.WalkRight)
        {
            _animator.SetInteger("XDir", 1);
            _animator.SetInteger("YDir", 0);
        }
        else if (_startDirection == KnightMarchDirection.WalkUp)
        {
            _animator.SetInteger("YDir", 1);
            _animator.SetInteger("XDir", 0);
        }
        else if (_startDirection == KnightMarchDirection.WalkLeft)
        {
            _animator.SetInteger("XDir", -1);
            _animator.SetInteger("YDir", 0);
        }
        else if (_startDirection == KnightMarchDirection.WalkDown)
        {
            _animator.SetInteger("YDir", -1);
            _animator.SetInteger("XDir", 0);
        }
    }
}
