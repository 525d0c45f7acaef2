// Stand-in of the mobile ads SDK, not the SDK itself: nothing is fetched or shown; each call prints
// one line of what it did.
using System;

namespace GoogleMobileAds.Api {
    public static class MobileAds {
        public static void Initialize(string appId) {
            Console.WriteLine("ads: started " + appId);
        }
    }

    public enum AdPosition { Top }

    public class AdSize {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest {
        public class Builder {
            public Builder AddTestDevice(string deviceId) {
                Console.WriteLine("ads: test device " + deviceId);
                return this;
            }

            public AdRequest Build() {
                return new AdRequest();
            }
        }
    }

    public class BannerView {
        private readonly string _unitId;
        private readonly AdPosition _position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
            _unitId = adUnitId;
            _position = position;
        }

        public void LoadAd(AdRequest request) {
            Console.WriteLine("ads: banner " + _unitId + " loaded at " + _position);
        }
    }

    public class InterstitialAd {
        private readonly string _unitId;
        private bool _loaded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId) {
            _unitId = adUnitId;
        }

        /// <summary>
        /// Marks the ad loaded at once and never raises OnAdFailedToLoad, unlike the SDK, which
        /// loads over the network and may fail.
        /// </summary>
        public void LoadAd(AdRequest request) {
            _loaded = true;
            Console.WriteLine("ads: interstitial " + _unitId + " loaded");
        }

        public bool IsLoaded() {
            return _loaded;
        }

        // The viewer closes the ad at once.
        public void Show() {
            Console.WriteLine("ads: interstitial shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() {
            _loaded = false;
            Console.WriteLine("ads: interstitial destroyed");
        }
    }
}
