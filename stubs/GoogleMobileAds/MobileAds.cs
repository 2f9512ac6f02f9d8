// Stands in for the AdMob SDK (GoogleMobileAds, RewardBasedVideoAd API): it always serves a test ad.
using System;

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

    public class Reward : EventArgs
    {
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();

        internal static void ResetState()
        {
            Instance = new RewardBasedVideoAd();
        }

        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// Ignores the request and unit ID and succeeds at once, unlike the SDK, which loads over
        /// the network and can raise OnAdFailedToLoad.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fires the opening, started, rewarded and closed events at once, so every shown ad
        /// rewards.
        /// </summary>
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace GoogleMobileAds.Common
{
    internal class Placeholder
    {
    }
}
