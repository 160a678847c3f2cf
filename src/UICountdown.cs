using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Counts 3, 2, 1 before a game starts. It stays on the UI stack meanwhile, so the world does not
/// run yet.
/// </summary>
[DisallowMultipleComponent]
public class UICountdown : MonoBehaviour
{
    private UIController _uiController;
    private UIAnimator _uiAnimator;
    private WorldController _worldController;

    [SerializeField]
    private TextMeshProUGUI _countdownText;


    private void Awake()
    {
        _uiController = FindObjectOfType<UIController>();
        _uiAnimator = GetComponent<UIAnimator>();
        _worldController = FindObjectOfType<WorldController>();
    }

    public void CountdownGamePlay()
    {
        _uiAnimator.DisplayAnimation();
        _uiController.PushUI(UIController.UIType.Countdown);
        StartCoroutine(Countdown());
    }

    /// <summary>
    /// Realtime waits, because the game may still be paused.
    /// </summary>
    private IEnumerator Countdown()
    {
        for (int i = 3; i > 0; i--)
        {
            _countdownText.text = i.ToString();
            yield return new WaitForSecondsRealtime(1f);
        }
        _uiController.PopUI();
        _worldController.StartGame();
        // Hidden last, since hiding the object ends this coroutine.
        _uiAnimator.HideAnimation();
    }
}
