/*
 * Offers the player a timed chance to continue after losing, paid for with a reward video outside
 * the Windows editor. Display sends the player straight to the game-over screen in several cases:
 * there is no internet, the player is on a Windows Store or iPhone player, the continue was
 * already used, or the player is on Android with no reward video loaded. Otherwise it pauses the
 * game, starts the countdown that Update draws into the progress bar, and reveals the No button
 * after a short delay. Yes records the choice, and Hide reads that choice to decide whether
 * closing leads to game over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

[DisallowMultipleComponent]
public class UIGameContinue : MonoBehaviour
{
    private UIController _uiController;
    private UIAnimator _uiAnimator;
    private WorldController _worldController;

    [SerializeField]
    private Image _progressBarImage;
    [SerializeField]
    private GameObject _noButtonGameObject;
    /// <summary>
    /// Guards against starting a second No-button delay coroutine; HideNoButton clears it so the
    /// next Display can start a new one.
    /// </summary>
    private bool _displayingNoButton;
    private Coroutine _noButtonDelayCoroutine;
    [SerializeField]
    private bool _countUp;
    [ReadOnly, SerializeField]
    private bool _timerEnabled;
    [ReadOnly, SerializeField]
    private float _timer;
    [Range(0f, 1f), ReadOnly, SerializeField]
    private float _amount;
    [Range(0f, 10f), SerializeField]
    private float _maxTime = 5f;
    [SerializeField]
    private RadicalPixelGameContinue _radicalPixelGameContinue;

    [ReadOnly, SerializeField]
    private bool _gameContinueEnabled = true;

    /// <summary>
    /// Set by Yes and read in Hide; Hide clears it so each display starts out as a No.
    /// </summary>
    private bool _selectedYes;


    private void Awake()
    {
        _uiController = FindObjectOfType<UIController>();
        _uiAnimator = GetComponent<UIAnimator>();
        _worldController = FindObjectOfType<WorldController>();
    }

    void Start()
    {

    }

    void Update()
    {
        if (!_timerEnabled)
        {
            return;
        }

        // Unscaled time keeps the countdown running while PauseGame holds the game paused. With 5s
        // max and countUp, 4s left gives 1 - 4/5 = 0.2 fill.
        // Held at zero, so a long frame that steps past the end still reaches the hide below.
        _timer = Mathf.Max(_timer - Time.unscaledDeltaTime, 0f);
        if (_timer >= 0f)
            if (_countUp)
            {
                _amount = 1f - (_timer / _maxTime);
                SetProgressBarAmount(_amount);
                // Hides just short of full (0.992).
                if (_amount >= 0.992f)
                    _uiController.UIHide();
            }
            else
            {
                // Draining bar: 0.04s left of 5s gives 0.04 / 5 = 0.008, which hides the screen,
                // mirroring the 0.992 threshold above.
                _amount = _timer / _maxTime;
                SetProgressBarAmount(_amount);
                if (_amount <= 0.008f)
                    _uiController.UIHide();
            }
    }

    public void Display(bool displayUIBackground)
    {
        // Each early return hands over to the game-over screen without pushing this UI, pausing
        // the game or starting the timer.
        if (!GameController.Instance.CheckInternetAvailability())
        {
            _uiController.UIGameOver();
            return;
        }

        if (Application.platform == RuntimePlatform.WSAPlayerARM ||
            Application.platform == RuntimePlatform.WSAPlayerX64 ||
            Application.platform == RuntimePlatform.WSAPlayerX86 ||
            Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _uiController.UIGameOver();
            return;
        }

        if (!_gameContinueEnabled)
        {
            _uiController.UIGameOver();
            return;
        }

        // Android must already have a reward video loaded, since Yes plays one.
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer)
            if (!AdController.Instance.IsRewardBasedVideoAdLoaded())
            {
                _uiController.UIGameOver();
                return;
            }

        if (displayUIBackground)
        {
            _uiAnimator.DisplayBackgroundAnimation();
        }
        _uiAnimator.DisplayAnimation();
        _uiController.PushUI(UIController.UIType.GameContinue);
        // Update counts down from here, and the pixel animation is started with the same _maxTime
        // so both span the same seconds.
        _timer = _maxTime;
        _timerEnabled = true;
        GameController.Instance.PauseGame();
        // The No button starts hidden and is revealed by NoButtonDisplay after 0.7 real seconds.
        _noButtonGameObject.SetActive(false);
        DisplayNoButtonOnDelay();
        _radicalPixelGameContinue.StartAnimation(_maxTime);
    }

    public void Hide(bool hideUIBackground)
    {
        if (hideUIBackground)
        {
            _uiAnimator.HideBackgroundAnimation();
        }
        else
        {
            // Keeping the background hands it back to the screen underneath instead of animating
            // it out.
            _uiController.SetUIBackgroundToPreviousUI();
        }
        _uiAnimator.HideAnimation();
        _uiController.PopUI();
        GameController.Instance.ResumeGame();
        HideNoButton();
        // Stopping the timer keeps Update from calling UIHide again once this screen is closed.
        _timerEnabled = false;
        if (!_selectedYes)
        {
            _uiController.UIGameOver();
        }
        _selectedYes = false;
        _radicalPixelGameContinue.StopAnimation();
    }

    /// <summary>
    /// Spends the run's continue before asking WorldController to resume play, so a later loss in
    /// the same run skips this offer.
    /// </summary>
    public void GameContinue()
    {
        // so another game continue cannot occur
        _gameContinueEnabled = false;
        _worldController.GameContinue();
    }

    public void GameContinueReset()
    {
        _gameContinueEnabled = true;
    }

    public void Yes()
    {
        AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.ButtonClick);
        // The timer stops at once so the countdown cannot hide the screen while the choice is
        // being handled.
        _timerEnabled = false;
        // bypass an actual reward video when running in the editor
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // In the Windows editor the continue is granted at once: the screen is hidden and play
            // continues without a video.
            _selectedYes = true;
            _uiController.UIHide();
            GameContinue();
        }
        else
        {
            _selectedYes = true;
            // Elsewhere only the reward video is requested here; no continue is applied in this
            // method.
            AdController.Instance.DisplayRewardBasedVideo(AdController.RewardBasedVideoAdType.GameContinue);
        }
    }

    public void SetProgressBarAmount(float amount)
    {
        _progressBarImage.fillAmount = amount;
    }

    public void DisplayNoButtonOnDelay()
    {
        // Returns while a delay is pending or the button is already showing, so repeated calls
        // start at most one coroutine.
        if (_displayingNoButton)
        {
            return;
        }
        _noButtonDelayCoroutine = StartCoroutine(NoButtonDisplay());
        _displayingNoButton = true;
    }

    public void HideNoButton()
    {
        // Before the first Display there is no coroutine, so nothing is reset.
        if (_noButtonDelayCoroutine == null)
        {
            return;
        }
        StopCoroutine(_noButtonDelayCoroutine);
        _displayingNoButton = false;
        _noButtonGameObject.SetActive(false);
    }

    private IEnumerator NoButtonDisplay()
    {
        // Waits in real time, like the countdown, so the delay still elapses while the game is
        // paused.
        yield return new WaitForSecondsRealtime(0.7f);
        _noButtonGameObject.SetActive(true);
    }
}
