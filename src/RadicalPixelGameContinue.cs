using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The continue screen's countdown figure: its fill runs from 1 to 0 on unscaled time, since the
/// game is paused there.
/// </summary>
[DisallowMultipleComponent]
public class RadicalPixelGameContinue : MonoBehaviour
{
    [SerializeField]
    private Image _radicalImage;
    private Coroutine _animationCoroutine;


    public void StartAnimation(float seconds)
    {
        _animationCoroutine = StartCoroutine(Animation(seconds));
    }

    public void StopAnimation()
    {
        if (_animationCoroutine == null)
        {
            return;
        }
        StopCoroutine(_animationCoroutine);
        _animationCoroutine = null;
    }

    private IEnumerator Animation(float seconds)
    {
        float timer = seconds;
        while (timer > 0f)
        {
            _radicalImage.fillAmount = timer / seconds;
            yield return null;
            timer -= Time.unscaledDeltaTime;
        }
        _radicalImage.fillAmount = 0f;
    }
}
