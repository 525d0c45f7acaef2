/*
 * Result screen. When real ads are active, it counts one call toward the interstitial that is
 * shown every fourth time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultLayer : LayerBase
{
    // 初期処理
    protected override void Awake() {
        base.Awake();
        if (Util.DEBUG_AD == 0) {
            AdManager.GetInstance().ShowInterAd();
        }
    }
}
