using UnityEngine;

// レイヤーの基底クラス; a layer sits on the scene's camera.
public class LayerBase : MonoBehaviour {
    protected Camera _cam;

    // 初期処理
    protected virtual void Awake() {
        _cam = GetComponent<Camera>();
    }
}
