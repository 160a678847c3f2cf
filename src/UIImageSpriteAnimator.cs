/*
 * Swaps a UI Image to another sprite and back, once or in a loop, using a coroutine with the same
 * start, stop and repeat flags as the colour animator. The swaps are timed by tweening the colour
 * to white and acting in each tween's completion callback, so the Image tint also ends up white.
 */
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class UIImageSpriteAnimator : MonoBehaviour
{
	[SerializeField] private Sprite _animationSprite;
	[SerializeField] private Ease _ease = Ease.OutCubic;
	[Range(0.5f, 20f)]
	[SerializeField] private float _startDelay = 0.5f;
	[SerializeField] private float _duration = 0.2f;
	[SerializeField] private float _nextAnimationDelay = 1f;
	[SerializeField] private bool _animateOnStart;
	[SerializeField] private bool _repeat = true;
	
	private Image _image;
	private Sprite _sourceSprite;
	private bool _animating;
	private Coroutine _animationCoroutine;

	private void Awake()
	{
		_image = GetComponent<Image>();
		// The original sprite captured here is what SourceSprite restores.
		_sourceSprite = _image.sprite;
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
		
		// Tweens already started keep running, so a pending sprite swap can still happen after
		// stopping.
		StopCoroutine(_animationCoroutine);
		_animating = false;
	}
	
	public void StopRepeating()
	{
		_repeat = false;
	}

	private void AnimationSprite()
	{
		_image.sprite = _animationSprite;
	}
		
	private void SourceSprite()
	{
		_image.sprite = _sourceSprite;
	}
	
	IEnumerator Animation()
	{
		yield return new WaitForSeconds(_startDelay);

		if (_repeat == false)
		{
			// The first tween's callback sets the animation sprite after one duration. The second
			// tween is delayed by one duration, so it restores the source sprite at twice the
			// duration. With a duration of 0.2, the swap happens at 0.2 s and the restore at 0.4
			// s.
			_image.DOColor(Color.white, _duration).SetEase(_ease).OnComplete(AnimationSprite);
			_image.DOColor(Color.white, _duration).SetEase(_ease).OnComplete(SourceSprite).SetDelay(_duration);
			yield return new WaitForSeconds(_duration * 2 + _nextAnimationDelay);
		}

		while (_repeat)
		{
			_image.DOColor(Color.white, _duration).SetEase(_ease).OnComplete(AnimationSprite);
			_image.DOColor(Color.white, _duration).SetEase(_ease).OnComplete(SourceSprite).SetDelay(_duration);
			// Each cycle waits for both swaps plus the gap, e.g. 0.2 × 2 + 1 = 1.4 s.
			yield return new WaitForSeconds(_duration * 2 + _nextAnimationDelay);
		}
		
		// Clears _animating after the loop ends, so StartAnimation can start a new run.
		StopAnimation();
	}
	
}
