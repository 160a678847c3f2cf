/*
 * Tutorial screen shown before play. DisplayTutorial decides whether to open it through
 * UIController or go straight to the countdown. Display clears the world and hides the play button
 * for 2.5 unscaled seconds, which Update counts down. Hide resumes the game and starts the
 * gameplay countdown. The component setting can switch the whole tutorial off, and the saved
 * option can skip it.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class UITutorial : MonoBehaviour
{
	private UIController _uiController;
	private UICountdown _uiCountdown;
	private UIAnimator _uiAnimator;
	private WorldController _worldController;

	/// <summary>
	/// FirstLaunch - displays when counter is 1 (yes you need to change it to show, so it's 0 menas once it's 1
	/// Always - always display the tutorial and do not show the count down just play
	/// </summary>
	private enum DisplayType
	{
		FirstLaunch,
		Always
	}

	[SerializeField]
	private GameObject _playGameButton;

	[SerializeField]
	[ShowIf ("_tutorialEnabled", true)]
	private DisplayType _displayType;
	[SerializeField]
	private bool _tutorialEnabled = true;
	/// <summary>
	/// A negative value means no countdown is running. Display sets it to 2.5, and Update shows the
	/// play button once it reaches zero.
	/// </summary>
	[SerializeField]
	private float _showGameButtonTimer = -1;

	private void Awake ()
	{
		this._uiController = FindObjectOfType<UIController> ();
		this._uiCountdown = FindObjectOfType<UICountdown> ();
		this._uiAnimator = this.GetComponent<UIAnimator> ();
	}

	private void Start ()
	{
		this._worldController = FindObjectOfType<WorldController> ();
	}

	/// <summary>
	/// Uses unscaled time, so the button still appears while the game is paused with timeScale at
	/// 0.
	/// </summary>
	private void Update ()
	{
		if (this._showGameButtonTimer >= 0) {
			this._showGameButtonTimer -= Time.unscaledDeltaTime;
			if (this._showGameButtonTimer <= 0) {
				this._playGameButton.SetActive (true);
			}
		}
	}

	public void Display (bool displayUIBackground)
	{
		if (displayUIBackground) {
			this._uiAnimator.DisplayBackgroundAnimation ();
		}
		this._uiAnimator.DisplayAnimation ();
		this._uiController.PushUI (UIController.UIType.Tutorial);

		UnityAnalyticsController.Instance.TriggerEvent ("UITutorial");

		// Clears the world first so the tutorial opens on an empty game, and hides the play button
		// until the timer runs out.
		this._worldController.ClearGame ();
		this._showGameButtonTimer = 2.5f;
		this._playGameButton.SetActive (false);
	}

	/// <summary>
	/// Closing the tutorial is what starts play: the game resumes and the countdown begins.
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

		GameController.Instance.ResumeGame ();
		this._uiCountdown.CountdownGamePlay ();
	}

	/// <summary>
	/// The component flag ends the method early and starts nothing, not even the countdown.
	/// </summary>
	public void DisplayTutorial ()
	{
		if (this._tutorialEnabled == false) {
			return;
		}

		// The options' tutorial toggle off skips the tutorial and goes straight to the countdown.
		if (!SaveGameController.Instance.SaveGameData.TutorialEnabled) {
			this._uiCountdown.CountdownGamePlay ();
			return;
		}

		if (_displayType == DisplayType.FirstLaunch) {
			// A play counter of 0 or 1 still counts as first launch, while 2 or more goes straight
			// to the countdown.
			if (GameController.Instance.GamePlayCounter <= 1) {
				this._uiController.UITutorial ();
			} else {
				this._uiCountdown.CountdownGamePlay ();
			}
		} else if (_displayType == DisplayType.Always) {
			this._uiController.UITutorial ();
		}
	}

	private void DisplayPlayGameButton ()
	{
		this._playGameButton.SetActive (true);
	}

	public void PlayClickSound ()
	{
		AudioController.Instance.PlaySoundEffect (AudioController.SoundEffectType.ButtonClick);
	}
}
