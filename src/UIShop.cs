/*
 * Shop screen for coin-bought items. Each index i links the price text, the info text and the
 * saved ownership flag for one item. Tapping an owned item equips it. Tapping an unowned one buys
 * it if the saved coin total covers the price parsed from its label, otherwise it hands off to
 * UIInfo. After each change the game is saved and the labels are rebuilt from the save data.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class UIShop : MonoBehaviour
{
	private UIController _uiController;
	private UIInfo _uiInfo;
	private UIViewCoin _uiViewCoin;
	private UIAnimator _uiAnimator;

	/// <summary>
	/// Each label's text is also the item's cost, parsed with int.Parse, so it must stay a plain
	/// integer.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI[] _itemPriceTextArray;
	/// <summary>
	/// Must be at least as long as the price array, since UpdateDisplay indexes both by the same i.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI[] _itemInfoTextArray;


	private void Awake ()
	{
		this._uiController = FindObjectOfType<UIController> ();
		this._uiInfo = FindObjectOfType<UIInfo> ();
		this._uiViewCoin = FindObjectOfType<UIViewCoin> ();
		this._uiAnimator = this.GetComponent<UIAnimator> ();
	}

	private void Start ()
	{
	}

	public void Display (bool displayUIBackground)
	{
		if (displayUIBackground) {
			this._uiAnimator.DisplayBackgroundAnimation ();
		}
		this._uiAnimator.DisplayAnimation ();
		this._uiController.PushUI (UIController.UIType.Shop);

		UnityAnalyticsController.Instance.TriggerEvent ("UIShop");

		UpdateDisplay ();
	}

	public void Hide (bool hideUIBackground)
	{
		if (hideUIBackground) {
			this._uiAnimator.HideBackgroundAnimation ();
		} else {
			this._uiController.SetUIBackgroundToPreviousUI ();
		}
		this._uiAnimator.HideAnimation ();
		this._uiController.PopUI ();
	}

	public void InteractItem (int index)
	{
		//If you own already that means it's just equipping
		if (SaveGameController.Instance.SaveGameData.OwnShopItemArray [index]) {
			//Do not proceed if item attempting to equip is already equipped
			if (index == SaveGameController.Instance.SaveGameData.CurrentEquippedShopItem) {
				return;
			}
			// Changing the equipped item saves at once and refreshes, so the old item's label goes
			// back to "TAP TO EQUIP".
			SaveGameController.Instance.SaveGameData.CurrentEquippedShopItem = index;
			SaveGameController.Instance.SaveGame ();
			UpdateDisplay ();
		} else {
			//It's an attempt to buy (if coin allows)
			int cost = int.Parse (this._itemPriceTextArray [index].text);

			// Exact change is allowed. Example: 100 coins buy a 100-coin item and leave 0.
			if (SaveGameController.Instance.SaveGameData.Coin >= cost) {
				SaveGameController.Instance.SaveGameData.OwnShopItemArray [index] = true;
				SaveGameController.Instance.SaveGameData.Coin -= cost;
				// A duration of 0 makes the coin counter jump straight to the new total.
				this._uiViewCoin.UpdateCoinText (0);
				SaveGameController.Instance.SaveGame ();
				UpdateDisplay ();
			} else {
				this._uiInfo.FailedCoinPurchase ();
			}
		}
	}

	/// <summary>
	/// Owned items hide the price label's parent and show whether they are equipped. Unowned items
	/// show the price and the purchase prompt.
	/// </summary>
	private void UpdateDisplay ()
	{
		for (int i = 0; i < _itemPriceTextArray.Length; i++) {
			if (SaveGameController.Instance.SaveGameData.OwnShopItemArray [i]) { //Player owns it already, so show the equip/equipped UI
				this._itemPriceTextArray [i].transform.parent.gameObject.SetActive (false);
				if (i == SaveGameController.Instance.SaveGameData.CurrentEquippedShopItem) {
					this._itemInfoTextArray [i].text = "EQUIPPED";
				} else {
					this._itemInfoTextArray [i].text = "TAP TO EQUIP";
				}
			} else { //Player does not own yet, so show the purchase UI
				this._itemPriceTextArray [i].transform.parent.gameObject.SetActive (true);
				this._itemInfoTextArray [i].text = "TAP TO PURCHASE";
			}
		}
	}
}
