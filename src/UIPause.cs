/*
 * Pause screen that pauses the game while shown and resumes it on Hide; SetPause can turn it off
 * so that Display does nothing.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class UIPause : MonoBehaviour
{
    private UIController _uiController;
    private UIAnimator _uiAnimator;

    [SerializeField]
    private bool _pauseEnabled = true;
    /// <summary>
    /// Read-only from outside; callers change it through SetPause.
    /// </summary>
    public bool PauseEnabled { get { return _pauseEnabled; } private set { this._pauseEnabled = value; } }


    private void Awake()
    {
        _uiController = FindObjectOfType<UIController>();
        _uiAnimator = GetComponent<UIAnimator>();
    }

    void Start()
    {

    }

    public void Display(bool displayUIBackground)
    {
        // When pausing is disabled, Display returns before anything is animated, pushed or paused.
        if (!_pauseEnabled)
        {
            return;
        }
        if (displayUIBackground)
        {
            _uiAnimator.DisplayBackgroundAnimation();
        }
        _uiAnimator.DisplayAnimation();
        _uiController.PushUI(UIController.UIType.Pause);
        GameController.Instance.PauseGame();
        // Opening the pause screen also checks the connection and requests ads.
        AdController.Instance.CheckInternetConnectionAndRequest();
    }

    public void Hide(bool hideUIBackground)
    {
        if (hideUIBackground)
        {
            _uiAnimator.HideBackgroundAnimation();
        }
        else
        {
            // Keeping the background hands it back to the previous UI instead of animating it out.
            _uiController.SetUIBackgroundToPreviousUI();
        }
        _uiAnimator.HideAnimation();
        _uiController.PopUI();
        GameController.Instance.ResumeGame();
    }

    public void SetPause(bool state)
    {
        _pauseEnabled = state;
    }
}
