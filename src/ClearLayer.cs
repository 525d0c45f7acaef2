/*
 * Runs the final clear screen: it plays the clapping sound, then one second later launches the
 * scene object audien_19 left and slightly up while spinning it.
 */
using UnityEngine;

// クリアレイヤー
public class ClearLayer : LayerBase
{
    // 初期処理
    protected override void Awake() {
        base.Awake();
    }

    // スタートメソッド
    private void Start() {
        AudioManager.GetInstance().SoundClap();
        Invoke("ClearAction", 1f);
    }

    // クリア画面の演出
    private void ClearAction() {
        Rigidbody2D audien = GameObject.Find("audien_19").GetComponent<Rigidbody2D>();
        audien.velocity = new Vector2(-6, 0.5f);
        audien.angularVelocity = 500;
    }
}
