/*
 * Keeps one ad object across scene loads and shows Google interstitial and rewarded ads, using the
 * unit ids held by GameManager. Update calls LoadAds every frame. LoadAds compares its cached ids
 * with the settings and, when they differ, builds and loads a new ad. The show methods call
 * LoadAds first. After an ad is shown or closed, its cached id is cleared so that the next LoadAds
 * replaces the spent ad. A rewarded ad that is watched sets CanGiveReward, and nothing in this
 * class resets it.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdManager : MonoBehaviour
{
    public static AdManager instence;
    public bool CanGiveReward;

    private string appId;
    private string interstitialId;
    private string rewardedId;
    private InterstitialAd interstitial;
    private RewardedAd rewardedAd;

    public bool IsRewardedVideoReady
    {
        get { return GameManager.Instance.isGoogleAds && rewardedAd != null && rewardedAd.IsLoaded(); }
    }

    void Awake()
    {
        // When the home scene is built again, its new AdManager finds the first one still alive
        // and destroys its own object, so only the first instance ever loads or shows ads.
        if (instence != null)
        {
            Destroy(gameObject);
            return;
        }
        instence = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        LoadAds();
    }

    // The ads follow the ids that GameManager holds: CheckLatestVersion may change them after the start.
    // An ad object is used once: clearing its id makes the next load create a new one.
    void LoadAds()
    {
        GameManager settings = GameManager.Instance;
        if (!settings.isGoogleAds)
        {
            return;
        }
        // The cached ids start as null, so the first LoadAds initializes and loads everything,
        // unless a setting is itself null.
        if (appId != settings.AppId)
        {
            appId = settings.AppId;
            MobileAds.Initialize(appId);
        }
        if (interstitialId != settings.InterStiId)
        {
            interstitialId = settings.InterStiId;
            interstitial = new InterstitialAd(interstitialId);
            interstitial.LoadAd(new AdRequest.Builder().Build());
        }
        if (rewardedId != settings.RewId)
        {
            rewardedId = settings.RewId;
            rewardedAd = new RewardedAd(rewardedId);
            rewardedAd.OnUserEarnedReward += HandleUserEarnedReward;
            rewardedAd.OnAdClosed += HandleRewardedAdClosed;
            rewardedAd.LoadAd(new AdRequest.Builder().Build());
        }
    }

    public void ShowInterstitial()
    {
        LoadAds();
        if (GameManager.Instance.isGoogleAds && interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show();
            // Clearing the id makes the LoadAds just below create and load the next interstitial
            // right away.
            interstitialId = null;
            LoadAds();
        }
    }

    public void ShowRewardedVideo()
    {
        LoadAds();
        if (IsRewardedVideoReady)
        {
            rewardedAd.Show();
        }
    }

    void HandleUserEarnedReward(object sender, EventArgs args)
    {
        CanGiveReward = true;
    }

    void HandleRewardedAdClosed(object sender, EventArgs args)
    {
        rewardedId = null;
        LoadAds();
    }
}
