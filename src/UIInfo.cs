/*
 * Shows a single message box whose title and text come from the public message methods. Each of
 * those methods stores a message type and texts through Setup, then asks UIController to open the
 * info screen. Display therefore acts on whatever the last Setup stored. A hacked-save message
 * locks the box by disabling its OK button and removing the background's button listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[DisallowMultipleComponent]
public class UIInfo : MonoBehaviour
{
    private UIController _uiController;
    private UIAnimator _uiAnimator;

    [SerializeField]
    private TextMeshProUGUI _titleText;
    [SerializeField]
    private TextMeshProUGUI _contentText;
    [SerializeField]
    private Button _okButton;

    /// <summary>
    /// Only Hacked changes behaviour in Display; the other types just label the message.
    /// </summary>
    private enum InfoType { Hacked, FailedInternetConnection, SentFeedback, FailedCoinPurchase, FailedToLoadRewardBasedVideoAd };
    private InfoType _info = new InfoType();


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
        if (displayUIBackground)
        {
            _uiAnimator.DisplayBackgroundAnimation();
        }
        _uiAnimator.DisplayAnimation();
        _uiController.PushUI(UIController.UIType.Info);

        // For Hacked, OK is disabled and the background's listeners are removed, leaving neither
        // as a way to close the box.
        if (_info == InfoType.Hacked)
        {
            _okButton.interactable = false;
            _uiController.RemoveUIBackgroundButtonListeners();
        }

        // Every message plays the disabled-button sound, whatever its type.
        AudioController.Instance.PlaySoundEffect(AudioController.SoundEffectType.ButtonDisabled);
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
    }

    public void Hacked()
    {
        InfoType info = InfoType.Hacked;
        string titleText = "Hacked";
        string contentText = "Hack detected! Change save file back to original data!";
        // Setup runs before UIInfo, so Display already sees the new type and texts.
        Setup(info, titleText, contentText);
        _uiController.UIInfo();
    }

    public void FailedInternetConnection()
    {
        InfoType info = InfoType.FailedInternetConnection;
        string titleText = "Internet Failed";
        string contentText = "Not connected to the internet!";
        Setup(info, titleText, contentText);
        _uiController.UIInfo();
    }

    public void SentFeedback()
    {
        InfoType info = InfoType.SentFeedback;
        string titleText = "Feedback";
        string contentText = "Successfully sent. Thank you for your feedback!";
        Setup(info, titleText, contentText);
        _uiController.UIInfo();
    }

    public void FailedCoinPurchase()
    {
        InfoType info = InfoType.FailedCoinPurchase;
        string titleText = "Purchase";
        string contentText = "The purchase failed, not enough coins!";
        Setup(info, titleText, contentText);
        _uiController.UIInfo();
    }

    public void FailedToLoadRewardBasedVideoAd()
    {
        InfoType info = InfoType.FailedToLoadRewardBasedVideoAd;
        string titleText = "Failed to Load Video Ad";
        string contentText = "No reward ads available, try again later!";
        Setup(info, titleText, contentText);
        _uiController.UIInfo();
    }

    private void Setup(InfoType info, string titleText, string contentText)
    {
        // Setup only stores the values; showing the box is left to the caller.
        _info = info;
        _titleText.text = titleText;
        _contentText.text = contentText;
    }
}
