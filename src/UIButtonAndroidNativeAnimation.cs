/*
 * Plays a ripple when the button is pressed: a circle image jumps to the pointer position, then
 * grows from scale 0 to 1 while fading from opaque to clear over half a second. Every tween uses
 * SetUpdate(true), so it runs on unscaled time and still plays when Time.timeScale is zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(Button))]
public class UIButtonAndroidNativeAnimation : MonoBehaviour, IPointerDownHandler
{
	[SerializeField] private Color _pressedColor;
	[SerializeField] private Image _circleImage;
	
	private float _animationDuration = 0.5f;

	private RectTransform _circleRectTransform;
	private Button _button;

	private void Awake()
	{
		_button = GetComponent<Button>();
		_circleRectTransform = _circleImage.GetComponent<RectTransform>();
	}
	
	private void Start()
	{
		_circleRectTransform.DOAnchorPos(Vector2.zero, 0).SetUpdate(true);
		_circleRectTransform.DOScale(0, 0).SetUpdate(true);
		_circleImage.color = _pressedColor;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (_button.interactable == false)
			return;

		// Converts the screen point into the button's local space; the null camera suits a Screen
		// Space Overlay canvas.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(gameObject.GetComponent<RectTransform>(), eventData.position, null, out var v2);
		_circleRectTransform.DOAnchorPos(v2, 0).SetUpdate(true);
		_circleRectTransform.DOScale(0, 0).SetUpdate(true);
		// Only alpha is reset, keeping the RGB of the pressed colour set in Start.
		_circleImage.DOColor(new Color(_circleImage.color.r, _circleImage.color.g, _circleImage.color.b, 1f), 0).SetUpdate(true);
		_circleRectTransform.DOScale(1, _animationDuration).SetUpdate(true);
		_circleImage.DOColor(new Color(_circleImage.color.r, _circleImage.color.g, _circleImage.color.b, 0f), _animationDuration).SetUpdate(true);
	}
}
