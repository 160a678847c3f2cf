/*
 * Toggles the two serialized objects on and off through SetActive and keeps no other state. The
 * static Instance, set in Awake and replaced by any later instance's Awake, lets other scripts
 * reach it without a reference, and it is null before then.
 */
using UnityEngine;

/// <summary>
/// Shows the main menu's cross-promotion panel and remove-ads button.
/// </summary>
[DisallowMultipleComponent]
public class UIMarketingController : MonoBehaviour
{
    public static UIMarketingController Instance;

    [SerializeField]
    private GameObject _crossPromotionGameObject;
    [SerializeField]
    private GameObject _removeAdsGameObject;


    private void Awake()
    {
        Instance = this;
    }

    public void DisplayCrossPromotion()
    {
        _crossPromotionGameObject.SetActive(true);
    }

    public void HideCrossPromotion()
    {
        _crossPromotionGameObject.SetActive(false);
    }

    public void DisplayRemoveAds()
    {
        _removeAdsGameObject.SetActive(true);
    }

    public void HideRemoveAds()
    {
        _removeAdsGameObject.SetActive(false);
    }
}
