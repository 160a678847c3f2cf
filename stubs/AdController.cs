// Stand-in for the ad service (not rebuilt): there is no ad network here, so each call prints what
// it would show or ask, and no reward video is ever loaded.
using UnityEngine;
using UnityEngine.Events;

public class AdController : MonoBehaviour
{
    public static AdController Instance;

    public enum RewardBasedVideoAdType
    {
        GameContinue
    }

    // The scene wires this to UIInfo.FailedToLoadRewardBasedVideoAd; UIInfo lives in the game
    // project, which this one can't reference.
    [SerializeField] private UnityEvent _onRewardBasedVideoFailedToLoad = new UnityEvent();

    private void Awake()
    {
        Instance = this;
    }

    public void DisplayBanner()
    {
        Debug.Log("AdController: display banner");
    }

    public void HideBanner()
    {
        Debug.Log("AdController: hide banner");
    }

    public void DisplayInterstitial()
    {
        Debug.Log("AdController: display interstitial");
    }

    public void CheckInternetConnectionAndRequest()
    {
        Debug.Log("AdController: check internet connection and request ads");
    }

    /// <summary>
    /// Always false: there is no ad network to load from.
    /// </summary>
    public bool IsRewardBasedVideoAdLoaded()
    {
        return false;
    }

    /// <summary>
    /// There is no video to show, so the failure message is shown instead and no reward is given.
    /// </summary>
    public void DisplayRewardBasedVideo(RewardBasedVideoAdType rewardBasedVideoAdType)
    {
        Debug.Log("AdController: no reward based video to display for " + rewardBasedVideoAdType);
        _onRewardBasedVideoFailedToLoad.Invoke();
    }
}
