/*
 * Persistent game-wide singleton that holds session counters, store and ad configuration, and
 * frame-rate and touch settings. It also offers helpers for pausing, vibration, camera shake,
 * rating links, reachability checks and number formatting. The first instance survives scene loads
 * and later ones destroy themselves in Awake, so other scripts reach it through Instance.
 */
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;

[DisallowMultipleComponent]
public class GameController : MonoBehaviour
{
    public static GameController Instance;

    /// <summary>
    /// These only rise, through IncrementGamePlayCounter and IncrementGameOverCounter; the
    /// Inspector shows them read-only.
    /// </summary>
    [ReadOnly] [SerializeField] private int _gamePlayCounter;
    [ReadOnly] [SerializeField] private int _gameOverCounter;

    [TitleGroup("Universal Windows Platform Info"), SerializeField] private string _uwpMicrosoftAdBannerAdUnitId;
    [SerializeField] private string _uwpMicrosoftAdBannerApplicationId;

    [TitleGroup("Store Page Info"), SerializeField] private Sprite _defaultIconRoundedSprite;
    [SerializeField] private string _androidURL;
    [SerializeField] private string _iOSURL;

    [TitleGroup("General Game Info"), SerializeField] private TargetFrameRateType _targetFrameRate = TargetFrameRateType.SixtyFramesPerSecond;
    [SerializeField] private bool _multiTouchEnabled = true;

    /// <summary>
    /// True from the start of a camera shake until its tween completes; ShakeCamera ignores calls
    /// while it is set.
    /// </summary>
    private bool _shakingCamera;

    public enum TargetFrameRateType
    {
        Uncapped,
        ThirtyFramesPerSecond,
        SixtyFramesPerSecond
    }

    public int GamePlayCounter
    {
        get { return _gamePlayCounter; }
        private set { _gamePlayCounter = value; }
    }

    public int GameOverCounter
    {
        get { return _gameOverCounter; }
        private set { _gameOverCounter = value; }
    }

    public string UWPMicrosoftAdBannerAdUnitId
    {
        get { return _uwpMicrosoftAdBannerAdUnitId; }
        private set { _uwpMicrosoftAdBannerAdUnitId = value; }
    }

    public string UWPMicrosoftAdBannerApplicationId
    {
        get { return _uwpMicrosoftAdBannerApplicationId; }
        private set { _uwpMicrosoftAdBannerApplicationId = value; }
    }

    public Sprite DefaultIconRoundedSprite
    {
        get { return _defaultIconRoundedSprite; }
        private set { _defaultIconRoundedSprite = value; }
    }

    public string AndroidURL
    {
        get { return _androidURL; }
        private set { _androidURL = value; }
    }

    public string IOSURL
    {
        get { return _iOSURL; }
        private set { _iOSURL = value; }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // DontDestroyOnLoad on the component keeps its whole GameObject alive across scene
            // loads.
            DontDestroyOnLoad(this);
        }
        else if (Instance != this)
        {
            // A GameController loaded with a later scene removes its own GameObject and returns,
            // so Instance keeps pointing at the first one.
            Destroy(gameObject);
            return;
        }
    }

    private void Start()
    {
        // Unity ignores targetFrameRate while vSyncCount is non-zero. The 30 fps option therefore
        // syncs to every second vertical blank, while the 60 fps option turns vSync off so its
        // target applies. Uncapped changes neither setting.
        if (_targetFrameRate == TargetFrameRateType.ThirtyFramesPerSecond)
        {
            Application.targetFrameRate = 30;
            QualitySettings.vSyncCount = 2;
        }
        else if (_targetFrameRate == TargetFrameRateType.SixtyFramesPerSecond)
        {
            Application.targetFrameRate = 60;
            QualitySettings.vSyncCount = 0;
        }

        Input.multiTouchEnabled = _multiTouchEnabled;
    }

    public void IncrementGamePlayCounter()
    {
        _gamePlayCounter++;
    }

    public void IncrementGameOverCounter()
    {
        _gameOverCounter++;
    }

    public void PauseGame()
    {
        // A time scale of zero freezes anything driven by scaled time, such as FloatingText's
        // countdown, while Update methods still run each frame.
        Time.timeScale = 0f;
    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;
    }

    public void Vibrate()
    {
        if (SaveGameController.Instance.SaveGameData.VibrateEnabled)
        {
            Handheld.Vibrate();
        }
    }

    public void ShakeCamera(float duration, float strength, int vibrato, float randomness)
    {
        if (_shakingCamera)
        {
            return;
        }

        _shakingCamera = true;
        // DoneShaking clears the flag when the tween completes, which allows the next shake.
        Camera.main.DOShakePosition(duration, strength, vibrato, randomness).OnComplete(DoneShaking);
    }

    public void RateGame()
    {
        AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.ButtonClick);
        UnityAnalyticsController.Instance.TriggerEvent("UIButtonRateGame");
        
        // The Windows editor and the Windows Store players open the Android store link, and iOS
        // appends a review action parameter to its link. Any other platform opens nothing.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL(AndroidURL);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL(IOSURL + "&action=write-review");
        }
        else if (Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86)
        {
            Application.OpenURL(AndroidURL);
        }
    }

    /// <summary>
    /// Checks the device's internet availability
    /// </summary>
    public bool CheckInternetAvailability()
    {
        // Returns true for carrier or local network reachability; this reflects the device's
        // network state, not a confirmed connection to any server.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            return true;
        }

        return false;
    }

    public void SetDefaultIcon(Sprite defaultIconSprite)
    {
        _defaultIconRoundedSprite = defaultIconSprite;
    }

    /// <summary>
    /// Logs one error for each missing icon, ad ID or store URL, then returns normally without
    /// throwing or stopping anything.
    /// </summary>
    public void CheckGameControllerBeforePublish()
    {
        if (_defaultIconRoundedSprite == null)
        {
            Debug.LogError("Build Error - Default Icon Rounded not setup properly (_Art/DefaultIcon/DefaultIconRounded.png file path required).\nWill fail publish build.");
        }

        if (_uwpMicrosoftAdBannerAdUnitId.IsNullOrEmpty())
        {
            Debug.LogError("Build Error - UWP Microsoft Advertising Banner Ad Unit ID not setup properly.\nWill fail UWP publish build.");
        }

        if (_uwpMicrosoftAdBannerApplicationId.IsNullOrEmpty())
        {
            Debug.LogError("Build Error - UWP Microsoft Advertising Banner Application ID not setup properly.\nWill fail UWP publish build.");
        }

        if (_androidURL.IsNullOrEmpty())
        {
            Debug.LogError("Build Error - Android store page URL not setup properly.\nWill fail android publish build.");
        }

        if (_iOSURL.IsNullOrEmpty())
        {
            Debug.LogError("Build Error - iOS store page URL not setup properly.\nWill fail iOS publish build.");
        }
    }

    public string NumberToStringCommaNumber(int number)
    {
        // The n0 format inserts the current culture's group separators and no decimals; for
        // example, 1234567 becomes "1,234,567" under an English culture.
        return $"{number:n0}";
    }

    private void DoneShaking()
    {
        _shakingCamera = false;
    }
}
