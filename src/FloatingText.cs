/*
 * Short-lived UI message. UpdateText sets its content and colour and starts a rise, while Update
 * counts _destroyTime down by scaled frame time and destroys the object once the value drops below
 * zero.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

[DisallowMultipleComponent]
[RequireComponent(typeof(TextMeshProUGUI))]
public class FloatingText : MonoBehaviour
{
    [SerializeField] private float _destroyTime;
    private TextMeshProUGUI _text;
    private RectTransform _rectTransform;

    public enum ColorType
    {
        Red,
        Blue,
        Neutral,
        Green
    }

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
        _rectTransform = GetComponent<RectTransform>();
    }

    private void Start()
    {
    }

    private void Update()
    {
        _destroyTime -= Time.deltaTime;

        if (_destroyTime < 0f)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Uses whatever _destroyTime remains as the tween duration. Calling it right after
    /// instantiation, as Chest does, makes the colour change and the rise last the full lifetime.
    /// </summary>
    public void UpdateText(string content, ColorType color)
    {
        _text.text = content;

        if (color == ColorType.Red)
        {
            // A zero-duration tween snaps to the first value, then a second tween moves to the
            // second value over the remaining lifetime. A ColorType matching no branch leaves the
            // colour unchanged.
            _text.DOColor(ColorExtension.HexToColor("#FF5652FF"), 0);
            _text.DOColor(ColorExtension.HexToColor("#FF565200"), _destroyTime);
        }
        else if (color == ColorType.Blue)
        {
            _text.DOColor(ColorExtension.HexToColor("#5263FFFF"), 0);
            _text.DOColor(ColorExtension.HexToColor("#5263FF00"), _destroyTime);
        }
        else if (color == ColorType.Neutral)
        {
            _text.DOColor(ColorExtension.HexToColor("#B2B2B2FF"), 0);
            _text.DOColor(ColorExtension.HexToColor("#B2B2B200"), _destroyTime);
        }
        else if (color == ColorType.Green)
        {
            _text.DOColor(ColorExtension.HexToColor("#52FF69FF"), 0);
            _text.DOColor(ColorExtension.HexToColor("#52FF6900"), _destroyTime);
        }

        transform.DOScale(Vector3.one, 0.01f);

        float angle = Random.Range(-10f, 10f);
        // Snaps the anchored position to (0, 60), then moves it linearly to (0, 85), a 25-unit
        // rise over the lifetime.
        _rectTransform.DOAnchorPos(new Vector2(0, 60), 0f);
        _rectTransform.DOAnchorPos(new Vector2(0, 85), _destroyTime).SetEase(Ease.Linear);
    }
}
