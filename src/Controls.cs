/*
 * Tags a UI control with its Inspector-set button type and exposes its RectTransform, cached in
 * Awake; both properties have private setters, so other code can only read them.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class Controls : MonoBehaviour
{
    private RectTransform _rectTransform;
    [SerializeField] private PlayerController.ControlButton _controlType;

    public RectTransform ControlsRectTransform
    {
        get { return _rectTransform; }
        private set { _rectTransform = value; }
    }

    public PlayerController.ControlButton ControlType
    {
        get { return _controlType; }
        private set { _controlType = value; }
    }

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }
}
