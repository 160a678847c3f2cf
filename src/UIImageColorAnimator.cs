/*
 * Flashes a UI Image to a chosen colour and back, once or in a loop, using a coroutine that starts
 * DOTween colour tweens. StartAnimation does nothing while an animation is running. StopRepeating
 * lets the current cycle finish the loop, after which the coroutine calls StopAnimation to clear
 * the running flag.
 */
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class UIImageColorAnimator : MonoBehaviour
{
	[SerializeField] private Color _animationColor = ColorExtension.Red;
	[SerializeField] private Ease _ease = Ease.OutCubic;
	[Range(0.5f, 20f)]
	[SerializeField] private float _startDelay = 0.5f;
	[SerializeField] private float _duration = 0.2f;
	[SerializeField] private float _nextAnimationDelay = 1f;
	[SerializeField] private bool _animateOnStart;
	[SerializeField] private bool _repeat = true;
	
	private Image _image;
	private Color _sourceColor;
	private bool _animating;
	private Coroutine _animationCoroutine;

	private void Awake()
	{
		_image = GetComponent<Image>();
		// The colour to return to is captured once here, so colour changes made later from outside
		// are not picked up.
		_sourceColor = _image.color;
	}

	private void Start()
	{
		if (_animateOnStart)
		{
			StartAnimation();
		}
	}

	[Button("Start Animation"), DisableInEditorMode()]
	public void StartAnimation()
	{
		if (_animating == true)
			return;

		_animationCoroutine = StartCoroutine(Animation());
		_animating = true;
	}

	[Button("Stop Animation"), DisableInEditorMode()]
	public void StopAnimation()
	{
		if (_animationCoroutine == null)
			return;
		
		// Stopping the coroutine leaves tweens that have already started running, so a flash in
		// progress still completes.
		StopCoroutine(_animationCoroutine);
		_animating = false;
	}
	
	public void StopRepeating()
	{
		_repeat = false;
	}

	IEnumerator Animation()
	{
		yield return new WaitForSeconds(_startDelay);

		if (_repeat == false)
		{
			_image.DOColor(_animationColor, _duration).SetEase(_ease);
			_image.DOColor(_sourceColor, _duration).SetEase(_ease).SetDelay(_duration);
			// With repetition off, one cycle runs and the code falls past the loop to stop. With
			// duration 0.2 and next delay 1, each cycle waits 0.2 × 2 + 1 = 1.4 s.
			yield return new WaitForSeconds(_duration * 2 + _nextAnimationDelay);
		}

		while (_repeat)
		{
			// The return tween is delayed by one duration, so it starts as the first tween ends.
			_image.DOColor(_animationColor, _duration).SetEase(_ease);
			_image.DOColor(_sourceColor, _duration).SetEase(_ease).SetDelay(_duration);
			yield return new WaitForSeconds(_duration * 2 + _nextAnimationDelay);
		}
		
		// Reached once StopRepeating ends the loop; this clears _animating so StartAnimation can
		// run again.
		StopAnimation();
	}
}
