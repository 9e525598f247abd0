// Plain stand-in of the Google Mobile Ads SDK (not the SDK), with only what AdManager calls: an ad with a unit id loads at once, an ad object is used once, and nothing is bought or paid.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        private string adUnitId;
        private bool loaded;
        private bool shown;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = !shown && !string.IsNullOrEmpty(adUnitId);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public virtual void Show()
        {
            if (loaded)
            {
                loaded = false;
                shown = true;
                Debug.Log("ad shown: " + adUnitId);
            }
        }
    }

    // Watched to its end: the reward is earned, then the ad closes.
    public class RewardedAd : InterstitialAd
    {
        public event EventHandler<EventArgs> OnUserEarnedReward;
        public event EventHandler<EventArgs> OnAdClosed;

        public RewardedAd(string adUnitId) : base(adUnitId)
        {
        }

        public override void Show()
        {
            if (IsLoaded())
            {
                base.Show();
                OnUserEarnedReward?.Invoke(this, EventArgs.Empty);
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
