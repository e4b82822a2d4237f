// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): an ad loads at once, or fails with
// no fill while AdRequest.noFill is set. A shown interstitial stays until InterstitialAd.CloseShown().
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public static bool noFill;

        public class Builder
        {
            /// <summary>
            /// The device id is ignored here. The plug-in's builder adds it to the request's test
            /// devices.
            /// </summary>
            public Builder AddTestDevice(string deviceId) { return this; }

            public AdRequest Build() { return new AdRequest(); }
        }

        // Prints what happened and raises the loaded or failed event.
        internal static void Load(string what, object sender, EventHandler<EventArgs> loaded, EventHandler<AdFailedToLoadEventArgs> failed)
        {
            Console.WriteLine("Admob " + what + (noFill ? ": no fill" : " loaded"));
            if (noFill)
                failed?.Invoke(sender, new AdFailedToLoadEventArgs { Message = "No fill" });
            else
                loaded?.Invoke(sender, EventArgs.Empty);
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        /// <summary>
        /// Loads at once and raises AdLoaded or AdFailedToLoad before LoadAd returns. The plug-in
        /// loads over the network and raises these events later.
        /// </summary>
        public void LoadAd(AdRequest request) { AdRequest.Load("banner", this, AdLoaded, AdFailedToLoad); }

        public void Show() { Console.WriteLine("Admob banner shown"); }

        public void Hide() { Console.WriteLine("Admob banner hidden"); }

        public void Destroy() { Console.WriteLine("Admob banner destroyed"); }
    }

    public class InterstitialAd
    {
        static InterstitialAd shown;
        bool loaded;

        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = !AdRequest.noFill;
            AdRequest.Load("interstitial", this, null, AdFailedToLoad);
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            Console.WriteLine("Admob interstitial shown");
            shown = this;
        }

        public void Destroy() { Console.WriteLine("Admob interstitial destroyed"); }

        // The player closes the interstitial that is showing.
        public static void CloseShown()
        {
            var ad = shown;
            shown = null;
            if (ad == null)
                return;
            Console.WriteLine("Admob interstitial closed");
            ad.AdClosed?.Invoke(ad, EventArgs.Empty);
        }
    }
}
