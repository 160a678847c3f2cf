/*
 * Shows a pooled text message by setting its text, then fading it in over one second and out over
 * the next second. After three seconds the object goes back to the Text pool.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class InfoText : MonoBehaviour
{
    private TextMeshProUGUI _textMeshProUgui;

    private void Awake()
    {
       
    }

    private void Start()
    {
       
    }

    private void Update()
    {
        
    }

    public void Setup(string info)
    {
        _textMeshProUgui = GetComponent<TextMeshProUGUI>();
        _textMeshProUgui.text = info;
        
        Sequence sequence = DOTween.Sequence();
        
        sequence.Append(_textMeshProUgui.DOFade(1, 1));
        sequence.Append(_textMeshProUgui.DOFade(0, 1));
        // The return fires one second after the two-second fade sequence ends. The component is
        // looked up again on each Setup, so reused pooled objects work without Awake.
        Invoke(nameof(PoolThis), 3);
    }

    private void PoolThis()
    {
        PoolController.Instance.ReturnPooledObject(PoolController.PoolType.Text, gameObject);
    }
}
