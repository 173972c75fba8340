// Stand-in for the mobile ads SDK (GoogleMobileAds.Api): no network and no ad is fetched. A load
// succeeds at once unless a test has asked for failures (Ad.failLoads); Show prints one line.
using System;

namespace GoogleMobileAds.Api
{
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

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    /// <summary>
    /// What the banner and the interstitial share: the id, the load and the show.
    /// </summary>
    public abstract class Ad
    {
        /// <summary>How many of the next loads fail; only a test sets it.</summary>
        public static int failLoads;

        private readonly string id;
        private readonly string kind;
        protected bool loaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected Ad(string kind, string id)
        {
            this.kind = kind;
            this.id = id;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = failLoads <= 0;
            if (loaded)
                return;
            failLoads--;
            Console.WriteLine("Ad failed to load: " + kind + " " + id);
            OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
        }

        public virtual void Show()
        {
            if (loaded)
                Console.WriteLine("Ad shown: " + kind + " " + id);
        }
    }

    public class BannerView : Ad
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base("banner at " + position, adUnitId)
        {
        }
    }

    /// <summary>
    /// One use, as in the SDK: once shown, it is never loaded again.
    /// </summary>
    public class InterstitialAd : Ad
    {
        private bool shown;

        public InterstitialAd(string adUnitId) : base("interstitial", adUnitId)
        {
        }

        public bool IsLoaded()
        {
            return loaded && !shown;
        }

        public override void Show()
        {
            if (!shown)
                base.Show();
            shown = true;
        }
    }
}
