/*
 * Shows the saved score as "Score: " plus the number with thousands separators. When asked, it
 * counts the shown number from its current value to the saved score over a set time.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class UIViewScore : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _scoreText;

	//For smoother tweening between values
	private int _scoreAmount;

	private void Awake ()
	{

	}

	private void Start ()
	{
		this._scoreText.text = "Score: " + string.Format ("{0:n0}", SaveGameController.Instance.SaveGameData.Score);

		this._scoreAmount = SaveGameController.Instance.SaveGameData.Score;
	}

	public void UpdateScoreText (float duration)
	{
		// Stops a count still running, so its older target cannot overwrite this one.
		StopAllCoroutines ();
		StartCoroutine (ScoreCountToTarget (SaveGameController.Instance.SaveGameData.Score, duration));
	}

	/// <summary>
	/// Starts from the last shown value, not the saved one, so a count that was cut off picks up
	/// where it stopped.
	/// </summary>
	private IEnumerator ScoreCountToTarget (int targetAmount, float duration)
	{
		int startAmount = this._scoreAmount;
		float timer = 0;
		// Writes the target at the end whatever the frame timing was. A duration of 0 skips the
		// loop. Example: 0 to 1000 over 2 seconds shows 250 at 0.5 seconds.
		while (timer < duration) {
			float progress = timer / duration;
			this._scoreAmount = (int)Mathf.Lerp (startAmount, targetAmount, progress);
			this._scoreText.text = "Score: " + string.Format ("{0:n0}", this._scoreAmount);

			yield return null;
			timer += Time.deltaTime;
		}

		this._scoreAmount = targetAmount;
		this._scoreText.text = "Score: " + string.Format ("{0:n0}", this._scoreAmount);
	}
}
