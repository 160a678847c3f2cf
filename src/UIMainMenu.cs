/*
 * Main menu screen that pushes itself onto the UI stack, logs an analytics event, and shows the
 * cross-promotion and remove-ads items, which Hide removes again.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class UIMainMenu : MonoBehaviour
{
    private UIController _uiController;
    private UIAnimator _uiAnimator;
    private WorldController _worldController;


    private void Awake()
    {
        _uiController = FindObjectOfType<UIController>();
        _uiAnimator = GetComponent<UIAnimator>();
        _worldController = FindObjectOfType<WorldController>();
    }

    void Start()
    {

    }

    public void Display(bool displayUIBackground)
    {
        if (displayUIBackground)
        {
            _uiAnimator.DisplayBackgroundAnimation();
        }
        _uiAnimator.DisplayAnimation();
        _uiController.PushUI(UIController.UIType.MainMenu);
        UnityAnalyticsController.Instance.TriggerEvent("UIMainMenu");

        // Once at least one game has been played, coming back here clears the world left from the
        // previous run.
        if(GameController.Instance.GamePlayCounter > 0)
        {
            _worldController.ClearGame();
        }

        UIMarketingController.Instance.DisplayCrossPromotion();
        UIMarketingController.Instance.DisplayRemoveAds();
    }

    public void Hide(bool hideUIBackground)
    {
        if (hideUIBackground)
        {
            _uiAnimator.HideBackgroundAnimation();
        }
        else
        {
            // Keeping the background passes it back to the previous UI rather than animating it
            // out.
            _uiController.SetUIBackgroundToPreviousUI();
        }
        _uiAnimator.HideAnimation();
        _uiController.PopUI();
        UIMarketingController.Instance.HideCrossPromotion();
        UIMarketingController.Instance.HideRemoveAds();
    }
}
