/*
 * Keeps one persistent object that runs Google Mobile Ads for the whole game. Awake starts the
 * SDK, loads a top banner and preloads an interstitial. ShowInterAd shows that interstitial on
 * every fourth call. After an interstitial closes, ClosedInterAd destroys it and loads a fresh
 * one. When Util.DEBUG_AD is nonzero nothing is initialized and _interAd stays null, so callers
 * check the same flag before asking for an ad.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

public class AdManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake and returned by GetInstance; it is null until the object made by CreateOnLoad
    /// has woken.
    /// </summary>
    private static AdManager _adManager;
    // 広告の表示回数。
    private int _interCnt;
    // インタースティシャル広告
    private InterstitialAd _interAd;

    // 広告の表示頻度
    private const int _INTER_AD_CNT = 4;

    private const string _IOS_APP_ID = "IOS_ADMOB_APP_ID";
    private const string _IOS_UNIT_BANNER_ID = "IOS_ADMOB_BANNER_UNIT_ID";
    private const string _IOS_UNIT_INTER_ID = "IOS_ADMOB_INTERSTITIAL_UNIT_ID";
    private const string _ANDROID_APP_ID = "ANDROID_ADMOB_APP_ID";
    private const string _ANDROID_UNIT_BANNER_ID = "ANDROID_ADMOB_BANNER_UNIT_ID";
    private const string _ANDROID_UNIT_INTER_ID = "ANDROID_ADMOB_INTERSTITIAL_UNIT_ID";

    /// <summary>
    /// Runs before the first scene loads, so the instance exists before any scene script calls
    /// GetInstance.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void CreateOnLoad() {
        GameObject result = new GameObject("AdManager", typeof(AdManager));
        if (result == null) {
            Debug.Log("AdManager 初期化失敗");
        }
    }

    public static AdManager GetInstance() {
        return _adManager;
    }

    // 初期処理
    void Awake() {
        _adManager = this;
        _interCnt = 0;
        // Keeps this object alive across scene loads, so the banner and the display counter
        // survive scene changes.
        DontDestroyOnLoad(_adManager);

        // Debug builds stop here: there is no SDK start and no banner, and _interAd is left null.
        if(Util.DEBUG_AD != 0) {
            return;
        }

        // バナー広告を表示する機能
        if (Application.platform == RuntimePlatform.Android) {
            MobileAds.Initialize(_ANDROID_APP_ID);
        } else {
            MobileAds.Initialize(_IOS_APP_ID);
        }
        RequestBannerAd();

        // インタースティシャル広告
        RequestInterAd();
    }

    private void RequestBannerAd() {
        string unitId = _IOS_UNIT_BANNER_ID;
        if (Application.platform == RuntimePlatform.Android) {
            unitId = _ANDROID_UNIT_BANNER_ID;
        }
        // The banner is placed at the top and loaded at once; the view is held only in this local
        // variable.
        BannerView bannerView = new BannerView(unitId, AdSize.Banner, AdPosition.Top);
        var request = new AdRequest.Builder();
        // When Util.DEBUG_AD_TEST is 1, the request registers the test devices; the interstitial
        // request does the same.
        if (Util.DEBUG_AD_TEST == 1) {
            TestMode(ref request);
        }
        AdRequest adRequest = request.Build();

        bannerView.LoadAd(adRequest);
    }

    private void RequestInterAd() {
        // インタースティシャル広告の初期化
        if (Application.platform == RuntimePlatform.Android) {
            _interAd = new InterstitialAd(_ANDROID_UNIT_INTER_ID);
        } else {
            _interAd = new InterstitialAd(_IOS_UNIT_INTER_ID);
        }
        var request = new AdRequest.Builder();
        if (Util.DEBUG_AD_TEST == 1) {
            TestMode(ref request);
        }
        AdRequest adRequest = request.Build();

        // Handlers are attached to each new instance, because ClosedInterAd replaces _interAd
        // after every close.
        _interAd.OnAdClosed += ClosedInterAd;
        _interAd.OnAdFailedToLoad += FailedInterAd;
        _interAd.OnAdLeavingApplication += LeavingInterAd;

        _interAd.LoadAd(adRequest);
    }

    void ClosedInterAd(object sender, EventArgs args) {
        if (_interAd != null) {
            _interAd.Destroy();
        }
        // Requesting again right after the destroy keeps an interstitial loading for the next
        // ShowInterAd.
        RequestInterAd();
    }

    void FailedInterAd(object sender, EventArgs args) {
        Debug.Log("AdMob 広告ロード 失敗");
    }

    void LeavingInterAd(object sender, EventArgs args) {
        Debug.Log("AdMob アプリを離れた");
    }

    private void TestMode(ref AdRequest.Builder builder) {
        builder.AddTestDevice("SIMULATOR");
        if (Application.platform == RuntimePlatform.Android) {
            builder.AddTestDevice("ANDROID_TEST_DEVICE_ID");
        } else {
            builder.AddTestDevice("IOS_TEST_DEVICE_ID_1");
            builder.AddTestDevice("IOS_TEST_DEVICE_ID_2");
            builder.AddTestDevice("IOS_TEST_DEVICE_ID_3");
        }
    }

    public void ShowInterAd() {
        // The counter rises on every call, even when nothing is shown. Calls 1, 2 and 3 skip, call
        // 4 shows the ad, and call 8 shows the next one.
        _interCnt = _interCnt + 1;
        // An ad that has not finished loading is discarded and requested again, and this call
        // still counts toward the four.
        if (_interAd == null || !_interAd.IsLoaded()) {
            if (!_interAd.IsLoaded()) {
                _interAd.Destroy();
            }
            Debug.Log("AdMob 全画面広告の準備ができていない");
            RequestInterAd();
            return;
        }
        if (_interCnt % _INTER_AD_CNT == 0) {
            _interAd.Show();
        }
    }
}
