using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows and hides the screen it sits on, and fades the shared backdrop. Tweens run on unscaled
/// time, since screens open over a paused game.
/// </summary>
[DisallowMultipleComponent]
public class UIAnimator : MonoBehaviour
{
    private UIController _uiController;
    private bool _displayed;


    private void Awake()
    {
        _uiController = FindObjectOfType<UIController>();
    }

    void Start()
    {
        // Screens start hidden unless something displayed them before Start.
        if (!_displayed)
        {
            gameObject.SetActive(false);
        }
    }

    public void DisplayAnimation()
    {
        _displayed = true;
        gameObject.SetActive(true);
        transform.localScale = Vector3.one * 0.9f;
        transform.DOScale(1f, 0.15f).SetUpdate(true);
    }

    public void HideAnimation()
    {
        gameObject.SetActive(false);
    }

    public void DisplayBackgroundAnimation()
    {
        Image background = _uiController.UIBackgroundImage;
        background.gameObject.SetActive(true);
        // Kills a fade out still running, so its OnComplete does not hide the backdrop again.
        background.DOKill();
        background.DOFade(0.6f, 0.2f).SetUpdate(true);
    }

    public void HideBackgroundAnimation()
    {
        Image background = _uiController.UIBackgroundImage;
        background.DOKill();
        background.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(() => background.gameObject.SetActive(false));
    }
}
