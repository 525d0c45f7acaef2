/*
 * Stage select screen. It reads the highest unlocked stage, then scans the Canvas children named
 * Btn1 to Btn20. Unlocked buttons are wired to start their stage, and locked ones show a key
 * sprite and no label.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectLayer : LayerBase
{
    private Image _btnKey;
    private Image _btnRed;

    public CanvasBase _canvasBase;
    // 初期処理
    protected override void Awake() {
        base.Awake();
    }

    // スタートメソッド
    private void Start() {
        int dbStageNo = PlayerPrefs.GetInt("DB_MAX_STAGE_NO", 1);
        // A nonzero Util.DEBUG_SELECT replaces the saved value.
        if(Util.DEBUG_SELECT != 0) {
            dbStageNo = Util.DEBUG_SELECT;
        }
        GameObject canvas = GameObject.Find("Canvas");
        // This first scan must finish before the second one, which copies the sprites from these
        // two images.
        foreach (Transform obj in canvas.transform) {
            if (obj.name == "BtnKey") {
                _btnKey = obj.GetComponent<Image>();
            } else if (obj.name == "BtnRed") {
                _btnRed = obj.GetComponent<Image>();
            }
        }

        // 遷移用のボタンを設定する
        foreach (Transform obj in canvas.transform) {
            for (int i = 1; i <= 20; ++i) {
                if(i <= dbStageNo) {
                    if (obj.name == "Btn" + i) {
                        // The loop variable is shared across iterations, so copying i gives each
                        // listener its own stage number.
                        int stageNo = i;
                        obj.GetComponent<Button>().onClick.AddListener(() => { _canvasBase.GoGame(stageNo); });
                        // 今のステージ
                        if(i == dbStageNo) {
                            obj.GetComponent<Image>().sprite = _btnRed.sprite;
                        }
                    }
                } else if(i > dbStageNo) {
                    if (obj.name == "Btn" + i) {
                        obj.GetComponentInChildren<Text>().text = string.Empty;
                        obj.GetComponent<Image>().sprite = _btnKey.sprite;
                    }
                }
            }
        }
    }
}
