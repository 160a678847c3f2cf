/*
 * Drives a rate-the-game popup. It opens only when the player has it enabled, is past the saved
 * next-show time and has played at least five games, and it never opens on Windows Store builds. A
 * five-star slider sets the star flags and image colours and unlocks the submit buttons. Yes sends
 * three or more stars to the platform store page and fewer to a feedback email, then disables the
 * popup for good. No pushes the next showing back by a day. Both save the game and close through
 * UIController, whose Hide call resets the slider and stars for the next showing.
 */
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class UIRateGame : MonoBehaviour
{
	private UIController _uiController;
	private UIAnimator _uiAnimator;

	[SerializeField]
	[TitleGroup("Android", null, TitleAlignments.Left, true, true, false, 0)]
	private GameObject _androidGameObject;
	[SerializeField]
	private Image _androidIconImage;
	[SerializeField]
	private TextMeshProUGUI _androidTitleText;
	[SerializeField]
	private Image _androidFirstStarImage;
	[SerializeField]
	private Image _androidSecondStarImage;
	[SerializeField]
	private Image _androidThirdStarImage;
	[SerializeField]
	private Image _androidFourthStarImage;
	[SerializeField]
	private Image _androidFifthStarImage;
	[SerializeField]
	private Slider _androidStarSlider;
	[SerializeField]
	private Button _androidSubmitButton;
	[SerializeField]
	private Button _androidSubmitButtonTextButton;
	/// <summary>
	/// Taken from the submit text button in Awake, so the submit label's colour can follow the
	/// rating state.
	/// </summary>
	private TextMeshProUGUI _androidSubmitText;

	/// <summary>
	/// Star flags written by AndroidSliderValueChangeCheck; Yes reads the first three to choose
	/// store or email.
	/// </summary>
	private bool _firstStarEnabled;
	private bool _secondStarEnabled;
	private bool _thirdStarEnabled;
	private bool _fourthStarEnabled;
	private bool _fifthStarEnabled;


	/// <summary>
	/// Awake wires the slider before anything can show the popup, and starts with both submit
	/// buttons locked until a star is chosen.
	/// </summary>
	private void Awake ()
	{
		this._uiController = FindObjectOfType<UIController> ();
		this._uiAnimator = this.GetComponent<UIAnimator> ();

		this._androidIconImage.sprite = GameController.Instance.DefaultIconRoundedSprite;
		this._androidTitleText.text = "Enjoying " + Application.productName + "?";
		this._androidSubmitText = this._androidSubmitButtonTextButton.GetComponent<TextMeshProUGUI> ();
		this._androidSubmitText.color = ColorExtension.HexToColor ("#DBDBDBFF");

		// Every slider change re-derives all five star flags, the button states and the colours
		// from the slider value alone.
		this._androidStarSlider.onValueChanged.AddListener (delegate {
			AndroidSliderValueChangeCheck ();
		});
		this._androidSubmitButton.interactable = false;
		this._androidSubmitButtonTextButton.interactable = false;

		// Android, the Windows editor and Windows Store builds show the star panel, iPhone hides
		// it, and any other platform keeps its scene state.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
			this._androidGameObject.SetActive (true);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			this._androidGameObject.SetActive (false);
		} else if (Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86) {
			this._androidGameObject.SetActive (true);
		}
	}

	private void Start ()
	{
	}

	/// <summary>
	/// Pushes RateGame onto the UIController stack after the animations start, and logs an
	/// analytics event only when CanDisplay passes.
	/// </summary>
	public void Display (bool displayUIBackground)
	{
		if (!CanDisplay ()) { //Make sure it's okay to display (can be called from outside)
			return;
		}
		if (displayUIBackground) {
			this._uiAnimator.DisplayBackgroundAnimation ();
		}
		this._uiAnimator.DisplayAnimation ();
		this._uiController.PushUI (UIController.UIType.RateGame);

		UnityAnalyticsController.Instance.TriggerEvent ("UIRateGame");
	}

	/// <summary>
	/// Either hides the background or hands it back to the previous UI, then pops this UI and
	/// clears the rating so the next showing starts at zero stars.
	/// </summary>
	public void Hide (bool hideUIBackground)
	{
		if (hideUIBackground) {
			this._uiAnimator.HideBackgroundAnimation ();
		} else {
			this._uiController.SetUIBackgroundToPreviousUI ();
		}
		this._uiAnimator.HideAnimation ();
		this._uiController.PopUI ();

		this._firstStarEnabled = false;
		this._secondStarEnabled = false;
		this._thirdStarEnabled = false;
		this._fourthStarEnabled = false;
		this._fifthStarEnabled = false;
		this._androidSubmitText.color = ColorExtension.HexToColor ("#DBDBDBFF");
		// Unity's Slider fires onValueChanged when the value changes, so moving back to 0 also
		// runs AndroidSliderValueChangeCheck and greys the star images.
		this._androidStarSlider.value = 0;
		this._androidSubmitButton.interactable = false;
		this._androidSubmitButtonTextButton.interactable = false;
	}

	/// <summary>
	/// Checks are ordered cheapest first: platform, saved enabled flag, cooldown time, then play
	/// count, and the first failing check returns false.
	/// </summary>
	public bool CanDisplay ()
	{
		//Do not show when running Windows
		if (Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86) {
			return false;
		}

		//Have we disable rate game
		if (SaveGameController.Instance.SaveGameData.UIRateGameEnabled == false) {
			return false;
		}

		//Have we run UI before
		System.DateTime currentTime = new System.DateTime (System.DateTime.Now.Ticks);
		// The saved value is a tick count. A stored 0 is year 1, which is always in the past, so
		// it never blocks.
		System.DateTime targetTime = new System.DateTime (SaveGameController.Instance.SaveGameData.UIRateGameNextShowTime);
		System.TimeSpan timeSpan = targetTime - currentTime;

		// Minutes left until the next allowed showing, with anything past clamped to 0. Example:
		// No was pressed 600 minutes ago, so 1440 − 600 = 840 minutes remain and the popup stays
		// closed.
		float timeToggle = (float)timeSpan.TotalMinutes;
		if (timeSpan.TotalMinutes < 0) {
			timeToggle = 0;
		}
		if (timeToggle > 0) {
			return false; //We already run, so jump out and do not run again this time
		}

		//Have we play enough games
		if (GameController.Instance.GamePlayCounter < 5) {
			// At least five games must have been played; a counter of 4 returns false here.
			return false;
		}
		return true;
	}

	/// <summary>
	/// Asks iOS for its native store review prompt; this class never calls it itself.
	/// </summary>
	public void UIRateGameDisplayIOS ()
	{
		UnityEngine.iOS.Device.RequestStoreReview ();
	}

	/// <summary>
	/// Plays the click sound and logs the button press before acting on the rating chosen on the
	/// slider.
	/// </summary>
	public void Yes ()
	{
		AudioController.Instance.PlaySoundEffect (AudioController.SoundEffectType.ButtonClick);

		UnityAnalyticsController.Instance.TriggerEvent ("UIRateGameButtonYes");
		// The first three flags are all true only at three stars or more, that is a slider value
		// above 0.4.
		if (this._firstStarEnabled && this._secondStarEnabled && this._thirdStarEnabled) {
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
				Application.OpenURL (GameController.Instance.AndroidURL);
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				Application.OpenURL (GameController.Instance.IOSURL + "&action=write-review");
			} else if (Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86) {
				Application.OpenURL (GameController.Instance.AndroidURL);
			}
		} else {
			string email = "feedback@studio.example";

			// The subject names the product, the platform and the saved version, for example "Game
			// Issue - Android V3". Other platforms leave it empty.
			string subject = string.Empty;
			string body = "Please tell us your issue: ";
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
				subject = Application.productName + " Issue - Android V" + SaveGameController.Instance.SaveGameData.Version;
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				subject = Application.productName + " Issue - iOS V" + SaveGameController.Instance.SaveGameData.Version;
			} else if (Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86) {
				subject = Application.productName + " Issue - WSA V" + SaveGameController.Instance.SaveGameData.Version;
			}
			// Subject and body are percent-escaped so spaces and punctuation survive inside the
			// mailto query string.
			Application.OpenURL ("mailto:" + email + "?subject=" + System.Uri.EscapeDataString (subject) + "&body=" + System.Uri.EscapeDataString (body));
		}

		// Either answer to Yes turns the popup off for good, so CanDisplay returns false from now
		// on.
		SaveGameController.Instance.SaveGameData.UIRateGameEnabled = false;
		SaveGameController.Instance.SaveGame ();

		this._uiController.UIHide ();
	}

	/// <summary>
	/// Sets the next showing to 1440 minutes (24 hours) from local now, saves, and closes. The
	/// enabled flag stays set, so the popup can come back.
	/// </summary>
	public void No ()
	{
		System.DateTime currentTime = System.DateTime.Now;
		currentTime = currentTime.AddMinutes (1440);
		SaveGameController.Instance.SaveGameData.UIRateGameNextShowTime = currentTime.Ticks;
		SaveGameController.Instance.SaveGame ();

		this._uiController.UIHide ();
	}

	/// <summary>
	/// Maps the slider value to a star count with fixed upper bounds: ≤0.001 gives 0, ≤0.16 gives
	/// 1, ≤0.4 gives 2, ≤0.63 gives 3, ≤0.85 gives 4, and anything above gives 5. For example, 0.5
	/// gives three stars and unlocks submit.
	/// </summary>
	public void AndroidSliderValueChangeCheck ()
	{
		// Only zero stars locks the submit buttons again and greys the submit label.
		if (this._androidStarSlider.value <= 0.001f) { //0
			this._firstStarEnabled = false;
			this._secondStarEnabled = false;
			this._thirdStarEnabled = false;
			this._fourthStarEnabled = false;
			this._fifthStarEnabled = false;
			this._androidSubmitButton.interactable = false;
			this._androidSubmitButtonTextButton.interactable = false;
			this._androidSubmitText.color = ColorExtension.HexToColor ("#DBDBDBFF");
		} else if (this._androidStarSlider.value <= 0.16f) { //1
			this._firstStarEnabled = true;
			this._secondStarEnabled = false;
			this._thirdStarEnabled = false;
			this._fourthStarEnabled = false;
			this._fifthStarEnabled = false;
			this._androidSubmitButton.interactable = true;
			this._androidSubmitButtonTextButton.interactable = true;
			this._androidSubmitText.color = ColorExtension.HexToColor ("#009688FF");
		} else if (this._androidStarSlider.value <= 0.4f) { //2
			this._firstStarEnabled = true;
			this._secondStarEnabled = true;
			this._thirdStarEnabled = false;
			this._fourthStarEnabled = false;
			this._fifthStarEnabled = false;
			this._androidSubmitButton.interactable = true;
			this._androidSubmitButtonTextButton.interactable = true;
			this._androidSubmitText.color = ColorExtension.HexToColor ("#009688FF");
		} else if (this._androidStarSlider.value <= 0.63f) { //3
			this._firstStarEnabled = true;
			this._secondStarEnabled = true;
			this._thirdStarEnabled = true;
			this._fourthStarEnabled = false;
			this._fifthStarEnabled = false;
			this._androidSubmitButton.interactable = true;
			this._androidSubmitButtonTextButton.interactable = true;
			this._androidSubmitText.color = ColorExtension.HexToColor ("#009688FF");
		} else if (this._androidStarSlider.value <= 0.85f) { //4
			this._firstStarEnabled = true;
			this._secondStarEnabled = true;
			this._thirdStarEnabled = true;
			this._fourthStarEnabled = true;
			this._fifthStarEnabled = false;
			this._androidSubmitButton.interactable = true;
			this._androidSubmitButtonTextButton.interactable = true;
			this._androidSubmitText.color = ColorExtension.HexToColor ("#009688FF");
		} else { //5
			this._firstStarEnabled = true;
			this._secondStarEnabled = true;
			this._thirdStarEnabled = true;
			this._fourthStarEnabled = true;
			this._fifthStarEnabled = true;
			this._androidSubmitButton.interactable = true;
			this._androidSubmitButtonTextButton.interactable = true;
			this._androidSubmitText.color = ColorExtension.HexToColor ("#009688FF");
		}

		// The star images are recoloured from the flags, so the image colours always match the
		// branch chosen above.
		if (this._firstStarEnabled) {
			this._androidFirstStarImage.color = ColorExtension.HexToColor ("#009688FF");
		} else {
			this._androidFirstStarImage.color = ColorExtension.HexToColor ("#DBDBDBFF");
		}
		if (this._secondStarEnabled) {
			this._androidSecondStarImage.color = ColorExtension.HexToColor ("#009688FF");
		} else {
			this._androidSecondStarImage.color = ColorExtension.HexToColor ("#DBDBDBFF");
		}
		if (this._thirdStarEnabled) {
			this._androidThirdStarImage.color = ColorExtension.HexToColor ("#009688FF");
		} else {
			this._androidThirdStarImage.color = ColorExtension.HexToColor ("#DBDBDBFF");
		}
		if (this._fourthStarEnabled) {
			this._androidFourthStarImage.color = ColorExtension.HexToColor ("#009688FF");
		} else {
			this._androidFourthStarImage.color = ColorExtension.HexToColor ("#DBDBDBFF");
		}
		if (this._fifthStarEnabled) {
			this._androidFifthStarImage.color = ColorExtension.HexToColor ("#009688FF");
		} else {
			this._androidFifthStarImage.color = ColorExtension.HexToColor ("#DBDBDBFF");
		}
	}
}
