using UnityEngine;

// MISS / CLEAR の文字; hidden until DispMoji shows it.
public class MojiManager : MonoBehaviour {
    // 初期処理
    private void Awake() {
        gameObject.SetActive(false);
    }

    public void DispMoji() {
        gameObject.SetActive(true);
    }
}
