/*
 * Options screen whose sliders and toggles mirror fields of SaveGameData. Start calls
 * UpdateGameUI, which pushes the saved volumes into AudioController and the controls and refreshes
 * the coin and score displays. Control callbacks write new values into SaveGameData immediately,
 * but those values reach disk only when Hide calls SaveGame.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class UIOptions : MonoBehaviour
{
    private UIController _uiController;
    private UIConfirm _uiConfirm;
    private UIViewCoin _uiViewCoin;
    private UIViewScore _uiViewScore;
    private UIAnimator _uiAnimator;

    [SerializeField]
    private Slider _backgroundMusicSlider;
    [SerializeField]
    private Slider _soundEffectsSlider;
    [SerializeField]
    private Toggle _vibrateToggle;
    [SerializeField]
    private Toggle _tutorialToggle;

    private void Awake()
    {
        _uiController = FindObjectOfType<UIController>();
        _uiConfirm = FindObjectOfType<UIConfirm>();
        _uiViewCoin = FindObjectOfType<UIViewCoin>();
        _uiViewScore = FindObjectOfType<UIViewScore>();
        _uiAnimator = GetComponent<UIAnimator>();
    }

    void Start()
    {
        UpdateGameUI();
    }

    public void Display(bool displayUIBackground)
    {
        if (displayUIBackground)
        {
            _uiAnimator.DisplayBackgroundAnimation();
        }
        _uiAnimator.DisplayAnimation();
        _uiController.PushUI(UIController.UIType.Options);
        UnityAnalyticsController.Instance.TriggerEvent("UIOptions");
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
        // Saving here writes the volumes and toggles changed while the screen was open.
        SaveGameController.Instance.SaveGame();
    }

    public void SetBackgroundMusicVolume(float volume)
    {
        // new range needs to be in 0 f- 1f range, so divide by 2... so * 2 in audio controller to make the proper range for the mixer                     
        AudioController.Instance.SetBackgroundMusicVolume(volume / 2);
        // The stored value is the slider value, not the halved one: a slider value of 1.5 sends
        // 0.75 to the audio controller and stores 1.5, and SetupBackgroundMusic halves it again on
        // load.
        SaveGameController.Instance.SaveGameData.BackgroundMusicVolume = volume;
    }

    public void SetSoundEffectsVolume(float volume)
    {
        // The sound effects volume goes through unchanged, with no halving.
        AudioController.Instance.SetSoundEffectsVolume(volume);
        SaveGameController.Instance.SaveGameData.SoundEffectsVolume = volume;    }

    public void SwitchVibrate()
    {
        AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.ButtonClick);
        // The toggle's new state is copied into the save data, then SetupVibrate writes that same
        // value back to the toggle.
        SaveGameController.Instance.SaveGameData.VibrateEnabled = _vibrateToggle.isOn;
        SetupVibrate();
    }

    public void SwitchTutorial()
    {
        AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.ButtonClick);
        SaveGameController.Instance.SaveGameData.TutorialEnabled = _tutorialToggle.isOn;
        SetupTutorial();
    }

    public void ConfirmResetGame()
    {
        // The reset itself is not done here; it is handed to UIConfirm's ResetGame.
        _uiConfirm.ResetGame();
    }

    public void RestoreIAP()
    {
        IAPController.Instance.RestorePurchases();
    }

    /// <summary>
    /// Rebuilds every control and display from the current SaveGameData; Start calls it once.
    /// </summary>
    public void UpdateGameUI()
    {
        SetupBackgroundMusic();
        SetupSoundEffects();
        SetupVibrate();
        SetupTutorial();

        _uiViewCoin.UpdateCoinText(0f);
        _uiViewScore.UpdateScoreText(0f);
    }

    private void SetupBackgroundMusic()
    {
        // new range needs to be in 0 f- 1f range, so divide by 2... so * 2 in audio controller to make the proper range for the mixer 
        AudioController.Instance.SetBackgroundMusicVolume(SaveGameController.Instance.SaveGameData.BackgroundMusicVolume / 2);
        // The slider gets the stored, unhalved value, keeping it on the scale the player set.
        _backgroundMusicSlider.value = SaveGameController.Instance.SaveGameData.BackgroundMusicVolume;
    }

    private void SetupSoundEffects()
    {
        AudioController.Instance.SetSoundEffectsVolume(SaveGameController.Instance.SaveGameData.SoundEffectsVolume);
        _soundEffectsSlider.value = SaveGameController.Instance.SaveGameData.SoundEffectsVolume;
    }

    private void SetupVibrate()
    {
        _vibrateToggle.isOn = SaveGameController.Instance.SaveGameData.VibrateEnabled;
    }

    private void SetupTutorial()
    {
        _tutorialToggle.isOn = SaveGameController.Instance.SaveGameData.TutorialEnabled;
    }

    public void GodMode()
    {
    }
}
