/*
 * Keeps a stack of open screens as UIType values and routes every close request to the screen on
 * top. Each screen pushes its type when it displays and pops it when it hides, so the stack
 * mirrors what is visible. UIHide reads the top and calls that screen's Hide, telling it whether
 * the shared backdrop should go too. The backdrop button is wired to UIHide, so tapping outside a
 * screen closes the top one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the stack of screens shown. The world, the player and the units only run while
/// ActiveUI is Game, i.e. while no screen is up.
/// </summary>
[DisallowMultipleComponent]
public class UIController : MonoBehaviour
{
    public enum UIType
    {
        Game,
        MainMenu,
        Options,
        Pause,
        Shop,
        IAPShop,
        GameOver,
        GameContinue,
        RateGame,
        Info,
        Tutorial,
        Confirm,
        Countdown
    }

    /// <summary>
    /// Found once in Awake; a screen missing from the scene leaves its field null, and showing or
    /// closing that screen then throws.
    /// </summary>
    private UIMainMenu _uiMainMenu;
    private UIOptions _uiOptions;
    private UIPause _uiPause;
    private UIShop _uiShop;
    private UIIAPShop _uiIAPShop;
    private UIGameOver _uiGameOver;
    private UIGameContinue _uiGameContinue;
    private UIRateGame _uiRateGame;
    private UIInfo _uiInfo;
    private UITutorial _uiTutorial;
    private UIConfirm _uiConfirm;

    // The shared backdrop behind every screen; tapping it hides the top screen.
    [SerializeField]
    private Image _uiBackgroundImage;
    [SerializeField]
    private Button _uiBackgroundButton;
    public Image UIBackgroundImage => _uiBackgroundImage;

    private Stack<UIType> _uiStack = new Stack<UIType>();
    /// <summary>
    /// Peek is guarded because Stack.Peek throws on an empty stack; an empty stack reads as Game.
    /// </summary>
    public UIType ActiveUI => _uiStack.Count > 0 ? _uiStack.Peek() : UIType.Game;


    private void Awake()
    {
        _uiMainMenu = FindObjectOfType<UIMainMenu>();
        _uiOptions = FindObjectOfType<UIOptions>();
        _uiPause = FindObjectOfType<UIPause>();
        _uiShop = FindObjectOfType<UIShop>();
        _uiIAPShop = FindObjectOfType<UIIAPShop>();
        _uiGameOver = FindObjectOfType<UIGameOver>();
        _uiGameContinue = FindObjectOfType<UIGameContinue>();
        _uiRateGame = FindObjectOfType<UIRateGame>();
        _uiInfo = FindObjectOfType<UIInfo>();
        _uiTutorial = FindObjectOfType<UITutorial>();
        _uiConfirm = FindObjectOfType<UIConfirm>();

        _uiBackgroundButton.onClick.AddListener(UIHide);
    }

    void Start()
    {
        // Runs in Start so every screen's Awake has already found its references; the menu is
        // shown with the backdrop because nothing is open yet.
        _uiMainMenu.Display(true);
    }

    public void PushUI(UIType uiType)
    {
        _uiStack.Push(uiType);
    }

    public void PopUI()
    {
        // Stack.Pop throws on an empty stack, so each pop must match an earlier PushUI from a
        // screen's Display.
        _uiStack.Pop();
    }

    /// <summary>
    /// Hides the top screen. The backdrop goes too only when no other screen lies under it.
    /// </summary>
    public void UIHide()
    {
        // Guards against a backdrop tap or a second UIHide when no screen is open.
        if (_uiStack.Count == 0)
        {
            return;
        }
        // For example, Options over MainMenu gives a count of 2, so Options hides alone and the
        // menu keeps the backdrop; with MainMenu alone the count is 1 and the backdrop goes with
        // it.
        bool hideUIBackground = _uiStack.Count == 1;
        switch (ActiveUI)
        {
            case UIType.MainMenu:
                {
                    _uiMainMenu.Hide(hideUIBackground);
                    break;
                }
            case UIType.Options:
                {
                    _uiOptions.Hide(hideUIBackground);
                    break;
                }
            case UIType.Pause:
                {
                    _uiPause.Hide(hideUIBackground);
                    break;
                }
            case UIType.Shop:
                {
                    _uiShop.Hide(hideUIBackground);
                    break;
                }
            case UIType.IAPShop:
                {
                    _uiIAPShop.Hide(hideUIBackground);
                    break;
                }
            case UIType.GameOver:
                {
                    _uiGameOver.Hide(hideUIBackground);
                    break;
                }
            case UIType.GameContinue:
                {
                    _uiGameContinue.Hide(hideUIBackground);
                    break;
                }
            case UIType.RateGame:
                {
                    _uiRateGame.Hide(hideUIBackground);
                    break;
                }
            case UIType.Info:
                {
                    _uiInfo.Hide(hideUIBackground);
                    break;
                }
            case UIType.Tutorial:
                {
                    _uiTutorial.Hide(hideUIBackground);
                    break;
                }
            case UIType.Confirm:
                {
                    _uiConfirm.Hide(hideUIBackground);
                    break;
                }
            // The countdown hides itself when it ends.
            case UIType.Countdown:
                {
                    // Nothing is popped here, so tapping the backdrop during the countdown leaves
                    // it on top.
                    break;
                }
        }
    }

    // A screen shown over another one keeps the backdrop that is already up.
    public void UIGameOver()
    {
        // During play the stack is empty, ActiveUI is Game and the backdrop animates in; over
        // Pause the screen gets false and reuses the backdrop.
        _uiGameOver.Display(ActiveUI == UIType.Game);
    }

    public void UIGameContinue()
    {
        _uiGameContinue.Display(ActiveUI == UIType.Game);
    }

    public void UIRateGame()
    {
        _uiRateGame.Display(ActiveUI == UIType.Game);
    }

    public void UIInfo()
    {
        _uiInfo.Display(ActiveUI == UIType.Game);
    }

    public void UITutorial()
    {
        _uiTutorial.Display(ActiveUI == UIType.Game);
    }

    /// <summary>
    /// Called when a screen hides over another one: the backdrop now hides the screen below.
    /// </summary>
    public void SetUIBackgroundToPreviousUI()
    {
        // Clearing first keeps a single UIHide listener, because UnityEvent keeps duplicates and
        // two listeners would close two screens per tap.
        _uiBackgroundButton.onClick.RemoveAllListeners();
        _uiBackgroundButton.onClick.AddListener(UIHide);
    }

    public void RemoveUIBackgroundButtonListeners()
    {
        // After this a backdrop tap does nothing until SetUIBackgroundToPreviousUI binds UIHide
        // again.
        _uiBackgroundButton.onClick.RemoveAllListeners();
    }
}
