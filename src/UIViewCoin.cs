/*
 * Shows the saved coin total with thousands separators. When asked, it counts the shown number
 * from its current value to the saved total over a set time.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class UIViewCoin : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _coinText;

	//For smoother tweening between values
	private int _coinAmount;

	private void Awake ()
	{

	}

	private void Start ()
	{
		this._coinText.text = string.Format ("{0:n0}", SaveGameController.Instance.SaveGameData.Coin);

		this._coinAmount = SaveGameController.Instance.SaveGameData.Coin;
	}

	public void UpdateCoinText (float duration)
	{
		// Stops a count still running, so its older target cannot overwrite this one.
		StopAllCoroutines ();
		StartCoroutine (CoinCountToTarget (SaveGameController.Instance.SaveGameData.Coin, duration));
	}

	/// <summary>
	/// Lerps from the last shown amount to the target in scaled time, one step per frame. Example:
	/// 100 to 200 over 1 second shows 150 at 0.5 seconds.
	/// </summary>
	private IEnumerator CoinCountToTarget (int targetAmount, float duration)
	{
		int startAmount = this._coinAmount;
		float timer = 0;
		// With a duration of 0 or less the loop is skipped and the target is written at once.
		while (timer < duration) {
			float progress = timer / duration;
			this._coinAmount = (int)Mathf.Lerp (startAmount, targetAmount, progress);
			this._coinText.text = string.Format ("{0:n0}", this._coinAmount);

			yield return null;
			timer += Time.deltaTime;
		}

		this._coinAmount = targetAmount;
		this._coinText.text = string.Format ("{0:n0}", this._coinAmount);
	}
}
