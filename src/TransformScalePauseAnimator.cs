/*
 * Loops an endless scale pulse that grows x and y to _animationScale and back to the Awake scale,
 * each half taking _duration.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class TransformScalePauseAnimator : MonoBehaviour
{
    private Transform transform;
    [DisableInPlayMode][SerializeField] private Vector2 _animationScale = new Vector2(1.2f, 1.2f);
    private Vector3 _sourceScale;
    [DisableInPlayMode][SerializeField] private Ease _ease = Ease.Linear;
    [DisableInPlayMode][SerializeField] private float _duration = 0.5f;

    private void Awake()
    {
        transform = gameObject.transform;
        _sourceScale = transform.localScale;
    }

    private void Start()
    {
        // SetEase and SetUpdate chain onto the sequence Append returns, not the single tweens.
        // SetUpdate(true) ignores Time.timeScale, so it keeps running while paused.
        DOTween.Sequence()
            .Append(transform.DOScale(new Vector3(_animationScale.x, _animationScale.y, _sourceScale.z), _duration)).SetEase(_ease).SetUpdate(true)
            .Append(transform.DOScale(_sourceScale, _duration)).SetEase(_ease).SetUpdate(true)
            .SetLoops(-1);
    }
}
