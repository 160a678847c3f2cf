/*
 * Shop screen that pushes itself onto the UI stack and spends saved coins on two example items
 * priced 100 and 200.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class UIIAPShop : MonoBehaviour
{
    private UIController _uiController;
    private UIInfo _uiInfo;
    private UIViewCoin _uiViewCoin;
    private UIAnimator _uiAnimator;


    private void Awake()
    {
        _uiController = FindObjectOfType<UIController>();
        _uiInfo = FindObjectOfType<UIInfo>();
        _uiViewCoin = FindObjectOfType<UIViewCoin>();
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
        _uiController.PushUI(UIController.UIType.IAPShop);
        UnityAnalyticsController.Instance.TriggerEvent("UIIAPShop");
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

    public void BuyFirstExampleItem()
    {
        int itemCost = 100;
        // A purchase needs Coin at least equal to the cost: with 150 coins this item leaves 50,
        // while a shortfall opens the info panel and leaves Coin untouched.
        if (itemCost > SaveGameController.Instance.SaveGameData.Coin)
        {
            _uiInfo.FailedCoinPurchase();
        }
        else
        {
            // Deducts the cost, refreshes the coin display, then saves so the spend persists.
            SaveGameController.Instance.SaveGameData.Coin -= itemCost;
            _uiViewCoin.UpdateCoinText(0.25f);
            SaveGameController.Instance.SaveGame();
        }
    }

    public void BuySecondExampleItem()
    {
        // Same rule as the first item; exactly 200 coins buys it and leaves 0.
        int itemCost = 200;
        if (itemCost > SaveGameController.Instance.SaveGameData.Coin)
        {
            _uiInfo.FailedCoinPurchase();
        }
        else
        {
            SaveGameController.Instance.SaveGameData.Coin -= itemCost;
            _uiViewCoin.UpdateCoinText(0.25f);
            SaveGameController.Instance.SaveGame();
        }
    }
}
