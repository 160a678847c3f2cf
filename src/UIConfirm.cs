/*
 * Runs the new-save confirmation. Display and Hide animate the dialog and push or pop Confirm on
 * UIController's stack, and both answers close it through UIController.UIHide, which calls back
 * into Hide.
 */
using UnityEngine;

/// <summary>
/// Asks before the save is reset to a new one. Shown over the options screen.
/// </summary>
[DisallowMultipleComponent]
public class UIConfirm : MonoBehaviour
{
    private UIController _uiController;
    private UIAnimator _uiAnimator;
    private UIOptions _uiOptions;


    private void Awake()
    {
        _uiController = FindObjectOfType<UIController>();
        _uiAnimator = GetComponent<UIAnimator>();
        _uiOptions = FindObjectOfType<UIOptions>();
    }

    public void Display(bool displayUIBackground)
    {
        if (displayUIBackground)
        {
            _uiAnimator.DisplayBackgroundAnimation();
        }
        _uiAnimator.DisplayAnimation();
        _uiController.PushUI(UIController.UIType.Confirm);
    }

    public void Hide(bool hideUIBackground)
    {
        if (hideUIBackground)
        {
            _uiAnimator.HideBackgroundAnimation();
        }
        else
        {
            // Keeps the backdrop up and leaves its button calling UIHide for the screen beneath.
            _uiController.SetUIBackgroundToPreviousUI();
        }
        _uiAnimator.HideAnimation();
        _uiController.PopUI();
    }

    public void ResetGame()
    {
        // Passes false because the dialog opens over the options screen, whose backdrop is already
        // up.
        Display(false);
    }

    public void Yes()
    {
        AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.ButtonClick);
        // The blank data is assigned before SaveGame, so it is what gets written and not the old
        // data.
        SaveGameController.Instance.SaveGameData = new SaveGameData();
        SaveGameController.Instance.SaveGame();
        // Shows the reset settings, coins and score.
        _uiOptions.UpdateGameUI();
        _uiController.UIHide();
    }

    public void No()
    {
        AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.ButtonClick);
        _uiController.UIHide();
    }
}
