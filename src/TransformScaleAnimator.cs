/*
 * Pulses the object's scale from a coroutine. After _startDelay it tweens x and y to
 * _animationScale and back to the scale captured in Awake, then waits. It repeats while _repeat is
 * set, and pulses once when it is not. StartAnimation and StopAnimation start and stop the
 * coroutine and are also play-mode inspector buttons. _animating keeps a second run from starting.
 */
using System;
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Transform))]
public class TransformScaleAnimator : MonoBehaviour
{
    private Transform transform;
    [SerializeField] private Vector2 _animationScale = new Vector2(1f, 1f);
    private Vector3 _sourceScale;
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
        _sourceScale = transform.localScale;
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
        if (_animating)
        {
            return;
        }

        _animationCoroutine = StartCoroutine(Animation());
        _animating = true;
    }

    [DisableInEditorMode]
    [Button("Stop Animation", ButtonSizes.Small)]
    public void StopAnimation()
    {
        if (_animationCoroutine == null)
        {
            return;
        }

        StopCoroutine(_animationCoroutine);
        // StopCoroutine does not kill tweens already issued, so a pulse in progress still
        // finishes.
        _animating = false;
    }

    private IEnumerator Animation()
    {
        yield return new WaitForSeconds(_startDelay);
        if (!_repeat)
        {
            transform.DOScale(new Vector3(_animationScale.x, _animationScale.y, _sourceScale.z), _duration).SetEase(_ease);
            // Delaying this tween by _duration starts the shrink as the grow ends; z keeps the
            // original value throughout.
            transform.DOScale(new Vector3(_sourceScale.x, _sourceScale.y, _sourceScale.z), _duration).SetEase(_ease).SetDelay(_duration);
            // With a duration of 0.2 and a delay of 1, a cycle takes 1.4 seconds, 1 second of it
            // at rest.
            yield return new WaitForSeconds(_duration*2 + _nextAnimationDelay);
        }

        // _repeat is read on every pass, so clearing it ends the loop after the current wait.
        while (_repeat)
        {
            transform.DOScale(new Vector3(_animationScale.x, _animationScale.y, _sourceScale.z), _duration).SetEase(_ease);
            transform.DOScale(new Vector3(_sourceScale.x, _sourceScale.y, _sourceScale.z), _duration).SetEase(_ease).SetDelay(_duration);
            yield return new WaitForSeconds(_duration*2 + _nextAnimationDelay);
        }
        StopAnimation();
    }
}
