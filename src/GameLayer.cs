/*
 * Controls one stage. Awake reads the stage number from the scene name, Start collects the player,
 * texts and particles, and Update keeps the camera on the player and handles debug keys and the
 * Android back key. The player calls Miss or Clear, which advance the state value, play feedback
 * and, after delays, hand off through the canvas to the result, select or final clear screen.
 * Clear also raises the highest unlocked stage stored in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// ゲームレイヤー
public class GameLayer : LayerBase
{
    // カメラが追従する基準値
    private const float _MAX_Y = 0.5f;

    // 通常
    private const int _ST_NONE = 0;
    // 失敗画面へ
    private const int _ST_MISS = 1;
    // クリア画面へ
    private const int _ST_CLEAR = 2;
    // ゲーム終了とまる
    private const int _ST_END = 3;

    // プレイヤー移動
    private Player _playerObj;
    // ミス文字
    private MojiManager _mojiMiss;
    // クリア文字
    private MojiManager _mojiClear;
    // ゲームの裏オブジェクト
    private GameObject _gameBack;

    // 状態
    private int _st;
    // ステージ番号
    private int _stageNo;

    // パーティクル
    private ParticleSystem _particleClear;

    // 初期処理
    protected override void Awake() {
        base.Awake();
        _st = _ST_NONE;
        // The test banner image is hidden only when real ads are active; in debug builds it stays
        // visible.
        if (Util.DEBUG_AD == 0) {
            // テスト広告を非表示にする
            foreach (Transform obj in GameObject.Find("GameCanvas").transform) {
                if (obj.name == "TestBanner") {
                    Image img = obj.GetComponent<Image>();
                    img.enabled = false;
                }
            }
        }

        // ステージの数値化
        string sceneName = SceneManager.GetActiveScene().name;
        // A scene named Stage12 gives "12" and then 12; any other text left over makes int.Parse
        // throw.
        string tmpStageNo = sceneName.Replace("Stage", string.Empty);
        _stageNo = int.Parse(tmpStageNo);
        CommonManager.GetInstance().SetStageNo(_stageNo);
    }

    // スタートメソッド
    private void Start() {
        GameObject canvas= GameObject.Find("GameCanvas");
        foreach (Transform obj in canvas.transform) {
            if(obj.name == "MojiMiss") {
                _mojiMiss = obj.GetComponent<MojiManager>();
            } else if (obj.name == "MojiClear") {
                _mojiClear = obj.GetComponent<MojiManager>();
            }
        }
        _gameBack = GameObject.Find("GameBack");

        _playerObj = GameObject.Find("PlayerObj").GetComponent<Player>();
        // パーティクル取得
        _particleClear = GameObject.Find("ParticleClear").GetComponent<ParticleSystem>();

        float playPosY = _playerObj.transform.position.y;
        // When the player starts above 2.4, the camera is placed 0.5 below it at once instead of
        // waiting for Update.
        if (playPosY > 2.4f) {
            _cam.transform.position = new Vector3(0, _playerObj.transform.position.y - _MAX_Y, -10);
        }
    }

    // アップデートメソッド
    private void Update() {
        // 戻るボタンで結果画面へ
        if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
            GoResult();
            return;
        }
        // PC用のチート機能
        if(Util.DEBUG_PC == 1) {
            DebugPc();
        }

        // カメラ追跡
        float playPosY = _playerObj.transform.position.y;
        float camPosY = _cam.transform.position.y;
        // 普段は少し下げた位置に置いておくと滑らかに進む
        if (playPosY > _MAX_Y) {
            float calcY = playPosY - _MAX_Y;
            if (calcY < camPosY) {
                // カメラは下方向にだけ追従する
                _cam.transform.position = new Vector3(0, calcY, -10);
            }
        } else {
            _cam.transform.position = new Vector3(0, 0, -10);
        }
    }

    // PC用のキー操作
    private void DebugPc() {
        // Keys d and f hold left and right, and releasing either one stops movement. Only the
        // first matching check runs in a frame.
        if (Input.GetKeyDown("d")) {
            BtnLeft();
        } else if (Input.GetKeyDown("f")) {
            BtnRight();
        } else if(Input.GetKeyUp("d") || Input.GetKeyUp("f")) {
            BtnMoveCancel();
        }
    }

    // 左ボタン押下
    public void BtnLeft() {
        _playerObj.MoveLeft();
    }
    // 右ボタン押下
    public void BtnRight() {
        _playerObj.MoveRight();
    }

    public void BtnMoveCancel() {
        _playerObj.MoveCancel();
    }

    // Missした
    public void Miss() {
        // 失敗後は処理しない
        if (_st != _ST_NONE) {
            return;
        }
        // The state is set before the delay, so repeated Miss calls during the 0.35 second wait
        // are ignored. The result screen comes 0.35 + 1.8 seconds after the miss.
        _st = _ST_MISS;
        Invoke("MissE", 0.35f);
    }

    // Missした
    public void MissE() {
        AudioManager.GetInstance().SoundMiss();
        _mojiMiss.DispMoji();
        Invoke("GoResult", 1.8f);
    }

    // クリアした
    public void Clear() {
        // 処理済みの場合なにもしない
        if (_st == _ST_END) {
            return;
        }
        _st = _ST_END;
        AudioManager.GetInstance().SoundClear();
        _mojiClear.DispMoji();
        _particleClear.Play();

        // The default of 1 keeps stage 1 open on a first run. Clearing stage 3 with 3 stored saves
        // 4, replaying stage 2 with 4 stored changes nothing, and clearing stage 20 saves 21.
        int maxStageNo = PlayerPrefs.GetInt("DB_MAX_STAGE_NO", 1);
        if (maxStageNo <= _stageNo) {
            PlayerPrefs.SetInt("DB_MAX_STAGE_NO", _stageNo + 1);
        }

        // 最終ステージ
        if(_stageNo == 20) {
            Invoke("GoClear", 1.5f);
            return;
        }
        Invoke("GoSelect", 1.5f);
    }

    // 結果画面へ
    public void GoResult() {
        // Each hand-off looks up GameCanvas at the moment it runs and goes through its CanvasBase.
        GameObject.Find("GameCanvas").GetComponent<CanvasBase>().GoResultSilent();
    }

    // 選択肢面へ
    public void GoSelect() {
        GameObject.Find("GameCanvas").GetComponent<CanvasBase>().GoSelectSilent();
    }

    // クリアして戻る
    public void GoClear() {
        GameObject.Find("GameCanvas").GetComponent<CanvasBase>().GoClear();
    }
}
