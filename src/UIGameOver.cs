/*
 * Shows the end-of-run screen. It records a new best score and fills in the score, best score and
 * keys texts. It then counts the game over for fairness and analytics, and either offers the
 * rate-game prompt or shows an interstitial ad. Display pauses the game as its last step; Hide
 * resumes it and removes the banner.
 */
using UnityEngine;
using TMPro;

[DisallowMultipleComponent]
public class UIGameOver : MonoBehaviour
{
    private UIController _uiController;
    private UIRateGame _uiRateGame;
    private UIAnimator _uiAnimator;

    [SerializeField]
    private TextMeshProUGUI _scoreText;
    [SerializeField]
    private TextMeshProUGUI _highScoreText;
    [SerializeField]
    private TextMeshProUGUI _keysText;


    private void Awake()
    {
        _uiController = FindObjectOfType<UIController>();
        _uiRateGame = FindObjectOfType<UIRateGame>();
        _uiAnimator = GetComponent<UIAnimator>();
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
        _uiController.PushUI(UIController.UIType.GameOver);

        // Only a strictly higher score replaces the best, and it is saved at once; for example, a
        // score of 1200 over a best of 900 stores 1200.
        if (SaveGameController.Instance.SaveGameData.Score > SaveGameController.Instance.SaveGameData.HighScore)
        {
            SaveGameController.Instance.SaveGameData.HighScore = SaveGameController.Instance.SaveGameData.Score;
            SaveGameController.Instance.SaveGame();
        }
        // The texts are set after the high-score update, so the best-score line already includes
        // this run.
        SetScoreText();
        SetHighScoreText();
        SetKeysCollectedText();

        // The counter is incremented before the analytics check, so the first counted game over
        // reads 1 and sends GameOver, while later ones send GameOverMultiple.
        GameController.Instance.IncrementGameOverCounter();
        FairnessController.Instance.AdjustFairness();

        if (GameController.Instance.GameOverCounter == 1) UnityAnalyticsController.Instance.TriggerEvent("GameOver");
        else UnityAnalyticsController.Instance.TriggerEvent("GameOverMultiple");

        // cannot be at the end because the _uiController PushUI game over will occur too soon if ad is displaying!
        if (SaveGameController.Instance.SaveGameData.AdDelayCounter > 0)
        {
            // Counts down by one per game over and stops at zero.
            SaveGameController.Instance.SaveGameData.AdDelayCounter--;
            SaveGameController.Instance.SaveGame();
        }
        AdController.Instance.CheckInternetConnectionAndRequest();
        // The rate prompt and the interstitial exclude each other; iPhone uses its own rate call,
        // while other platforms open the rate screen through the controller.
        if (_uiRateGame.CanDisplay())
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _uiRateGame.UIRateGameDisplayIOS();
            }
            else
            {
                _uiController.UIRateGame();
            }
        }
        else
        {
            AdController.Instance.HideBanner();
            AdController.Instance.DisplayInterstitial();
        }

        // The banner is shown whenever the rate prompt is not, after the interstitial call.
        if (!_uiRateGame.CanDisplay())
        {
            AdController.Instance.DisplayBanner();
        }

        GameController.Instance.PauseGame();
    }

    public void Hide(bool hideUIBackground)
    {
        if (hideUIBackground)
        {
            _uiAnimator.HideBackgroundAnimation();
        }
        else
        {
            _uiController.SetUIBackgroundToPreviousUI();
        }
        _uiAnimator.HideAnimation();
        _uiController.PopUI();
        GameController.Instance.ResumeGame();
        AdController.Instance.HideBanner();
    }

    public void SetScoreText()
    {
        _scoreText.text = "Your Score This Game: " + GameController.Instance.NumberToStringCommaNumber(SaveGameController.Instance.SaveGameData.Score);
    }

    public void SetHighScoreText()
    {
        _highScoreText.text = "Your Best Score: " + GameController.Instance.NumberToStringCommaNumber(SaveGameController.Instance.SaveGameData.HighScore);
    }

    public void SetKeysCollectedText()
    {
        _keysText.text = GameController.Instance.NumberToStringCommaNumber(SaveGameController.Instance.SaveGameData.KeysCollectedThisGame);
    }
}
