/*
 * Moves the object with DOTween toward an end transform from a coroutine. The coroutine is started
 * on Start, by another caller or by a play-mode inspector button. StartAnimation copies the start
 * and end positions, launches the coroutine and places the object at the start. The coroutine
 * issues one move, waits twice the duration plus a pause, then calls StopAnimation or
 * ReallyStopAnimation depending on _repeat. StopAnimation resets and starts again;
 * ReallyStopAnimation resets and stays stopped. _animating keeps overlapping runs from starting.
 */
using System;
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Transform))]
public class TransformPositionAnimator : MonoBehaviour
{
    /// <summary>
    /// This field is cached in Awake and hides the inherited transform property, so every use in
    /// this class reads the field.
    /// </summary>
    private Transform transform;
    public enum PositionType
    {
        FromCurrentPosition,
        ToAnimationPosition
    }

    [SerializeField] private PositionType _positionType;
    [SerializeField] private Transform _startLocation;
    private Vector2 _sourcePosition;
    [SerializeField] private Vector2 _animationPosition;
    [SerializeField] private Transform _endPosition;
    
    [SerializeField] private Ease _ease = Ease.OutSine;
    [SerializeField] [Range(0.5f, 20f)] private float _startDelay = 0.5f;
    [SerializeField] private float _duration = 0.2f;
    [SerializeField] private float _nextAnimationDelay = 1f;
    [SerializeField] private bool _animateOnStart;
    [SerializeField] private bool _repeat = true;
    private bool _animating;
    private Coroutine _animationCoroutine;

    private void Awake()
    {
        transform = gameObject.transform;
    }

    private void Start()
    {
        if (_animateOnStart)
        {
            StartAnimation();
        }
    }

    [DisableInEditorMode]
    [Button("Start Animation", ButtonSizes.Small)]
    public void StartAnimation()
    {
        // Returning here while a run is active keeps repeated calls from stacking coroutines.
        if (_animating)
        {
            return;
        }

        _sourcePosition = _startLocation.position;
        // This overwrites the serialized offset with the end transform's world position, which
        // both position modes then use.
        _animationPosition = _endPosition.position;
        _animationCoroutine = StartCoroutine(Animation());
        _animating = true;
        transform.position = _startLocation.position;
    }

    [DisableInEditorMode]
    [Button("Stop Animation", ButtonSizes.Small)]
    public void StopAnimation()
    {
        // Nothing happens until a first StartAnimation has stored a coroutine.
        if (_animationCoroutine == null)
        {
            return;
        }

        StopCoroutine(_animationCoroutine);
        _animating = false;
        transform.position = _startLocation.position;
        // Restarting right after the reset makes this a loop step; ReallyStopAnimation is the
        // variant that stays stopped.
        StartAnimation();
    }

    public void ReallyStopAnimation()
    {
        if (_animationCoroutine == null)
        {
            return;
        }

        StopCoroutine(_animationCoroutine);
        _animating = false;
        transform.position = _startLocation.position;
    }

    private IEnumerator Animation()
    {
        if (!_repeat)
        {
            if (_positionType == PositionType.FromCurrentPosition)
            {
                var temporarySourcePosition = _sourcePosition;
                // The target is the start plus _animationPosition, which holds the end position
                // here. For example, start (1,2) and end (3,0) give a target of (4,2).
                temporarySourcePosition.x += _animationPosition.x;
                temporarySourcePosition.y += _animationPosition.y;
                transform.DOMove(temporarySourcePosition, _duration).SetEase(_ease);
            }
            else if (_positionType == PositionType.ToAnimationPosition)
            {
                transform.DOMove(_animationPosition, _duration).SetEase(_ease);
            }
            // With a duration of 0.2 and a delay of 1, the wait is 1.4 seconds before the run
            // ends.
            yield return new WaitForSeconds(_duration * 2 + _nextAnimationDelay);
        }

        if (_repeat)
        {
            if (_positionType == PositionType.FromCurrentPosition)
            {
                var temporarySourcePosition = _sourcePosition;
                temporarySourcePosition.x += _animationPosition.x;
                temporarySourcePosition.y += _animationPosition.y;
                transform.DOMove(temporarySourcePosition, _duration).SetEase(_ease);
            }
            else if (_positionType == PositionType.ToAnimationPosition)
            {
                transform.DOMove(_animationPosition, _duration).SetEase(_ease);
            }
            
            if (transform.position == _endPosition.position)
            {
                StopAnimation();
            }
            yield return new WaitForSeconds(_duration * 2 + _nextAnimationDelay);
        }
        // Reaching the end of the coroutine resets to the start; StopAnimation then starts again
        // when _repeat is set, and ReallyStopAnimation ends the single move.
        if (_repeat)
        {
            StopAnimation();
        }
        else
        {
            ReallyStopAnimation();
        }
    }
}
