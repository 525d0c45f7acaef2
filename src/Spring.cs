/*
 * Animates a spring's bounce: StartBane makes Update stretch the y scale by 0.1 per frame until it
 * passes 1.3, then shrink it by 0.1 per frame until it drops under 1.0. Each limit is tested on
 * the scale read before that frame's step, so each phase goes one step past its limit. Calling
 * StartBane again restarts the stretch from the current scale.
 */
using UnityEngine;

public class Spring : MonoBehaviour
{
    // 通常状態
    private const int _BANE_NONE = 0;
    // 跳ねる
    private const int _BANE_START = 1;
    // 跳ねてから元に戻る
    private const int _BANE_BACK = 2;

    // 状態
    private int _st;

    // 初期処理
    private void Awake() {
        _st = _BANE_NONE;
    }

    public void StartBane() {
        _st = _BANE_START;
    }

    // アップデートメソッド
    private void Update() {
        float scaleY = transform.localScale.y;
        if(_st == _BANE_START) {
            transform.localScale = new Vector3(1, scaleY + 0.1f, 1);
            if (scaleY > 1.3f) {
                _st = _BANE_BACK;
            }
        } else if (_st == _BANE_BACK) {
            transform.localScale = new Vector3(1, scaleY - 0.1f, 1);
            if (scaleY < 1.0f) {
                _st = _BANE_NONE;
            }
        }
    }
}
