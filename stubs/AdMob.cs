// Stand-in for the AdMob ad service: no ad is fetched or shown, only reported.
using System;
using UnityEngine;

/// <summary>
/// The rewarded ad. It has an ad to show unless the host sets hasAd to false.
/// </summary>
public class AdMobReward : MonoBehaviour
{
    public bool hasAd = true;

    public void ShowAdMob(Action onRewarded, Action onFailed)
    {
        if (hasAd)
        {
            Debug.Log("ad: rewarded ad shown");
            onRewarded();
        }
        else
        {
            Debug.Log("ad: no rewarded ad to show");
            onFailed();
        }
    }
}

public class AdMobInterstitial : MonoBehaviour
{
    public void ShowInterstitial()
    {
        Debug.Log("ad: interstitial shown");
    }
}
