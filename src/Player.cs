/*
 * Drives the player balloon. Left and right input sets a move state, and Update pushes with a
 * fixed force and caps the horizontal speed. Collisions decide between reaching the goal, a spring
 * bounce, a pop and a plain bump sound. The first MoveRight starts play, and until then Update and
 * collisions do nothing. Goal and failure are reported to the GameLayer found on GameCamera, and
 * the state then leaves play, so neither is reported again from here.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    // ゲームレイヤ
    private GameLayer _gameLayer;
    // 表示
    private SpriteRenderer _render;
    // 縄を切ったときの画像
    public Sprite _missRightImg;
    public Sprite _missLeftImg;
    // 通常画像
    public Sprite _rightImg;
    public Sprite _leftImg;

    // 開始前
    private const int _ST_NONE = 0;
    // ゲームプレイ中
    private const int _ST_PLAY = 1;
    // ゲーム成功
    private const int _ST_GOAL = 2;
    // ゲーム失敗
    private const int _ST_MISS = 3;

    // 移動なし
    private const int _MOVE_NONE = 0;
    // 左に移動中
    private const int _MOVE_LEFT = 1;
    // 右に移動中
    private const int _MOVE_RIGHT = 2;
    // 移動時の力
    private const float _MOVE_POWER = 15.0f;
    // 移動時の速さ
    private const float _MOVE_SPEED = 1.2f;

    // 風船が割れたときのパーティクル
    private ParticleSystem _particle;

    // 状態
    private int _st;
    // 移動状態
    private int _moveSt;
    // リジッドボディ
    private Rigidbody2D _rigid;
    /// <summary>
    /// Unit x direction, scaled by plus or minus _MOVE_POWER to push left or right.
    /// </summary>
    private readonly Vector3 _MOVE_ANGLE = new Vector3(1, 0, 0);

    // 初期処理
    private void Awake() {
        _render = GetComponent<SpriteRenderer>();
        _st = _ST_NONE;
        _moveSt = _MOVE_NONE;
        _rigid = GetComponent<Rigidbody2D>();
        // ParticleBomb3 is found in the scene and plays when the balloon pops.
        _particle = GameObject.Find("ParticleBomb3").GetComponent<ParticleSystem>();
    }

    // スタートメソッド
    private void Start() {
        _gameLayer = GameObject.Find("GameCamera").GetComponent<GameLayer>();
    }

    public void StartGame() {
        AudioManager.GetInstance().SoundStart();
        // The first hop moves right at the capped speed of 1.2 and up at 3.
        _rigid.velocity = new Vector2(_MOVE_SPEED, 3.0f);
    }

    // アップデートメソッド
    private void Update() {
        // ゲーム中でなければ何もしない
        if (_st != _ST_PLAY) {
            return;
        }

        float velY = _rigid.velocity.y;
        // 右か左に移動
        if( _moveSt == _MOVE_LEFT) {
            _rigid.AddForce(_MOVE_ANGLE * -_MOVE_POWER);
            _render.sprite = _leftImg;
        } else if (_moveSt == _MOVE_RIGHT) {
            _rigid.AddForce(_MOVE_ANGLE * _MOVE_POWER);
            _render.sprite = _rightImg;
        }

        // ムーブ移動力のリセット
        float movePower = _rigid.velocity.x;
        // Speeds within 0.1 of the 1.2 cap are left alone. Beyond that, the x speed is set back to
        // exactly 1.2 (or -1.2), keeping the y speed read before the push. For example, 1.5
        // becomes 1.2, while 1.25 stays.
        if (movePower < -_MOVE_SPEED - 0.1f) {
            _rigid.velocity = new Vector2(-_MOVE_SPEED, velY);
        } else if(movePower > _MOVE_SPEED + 0.1f) {
            _rigid.velocity = new Vector2(_MOVE_SPEED, velY);
        }

        // 画面外に行った
        float posX = transform.position.x;
        float posY = transform.position.y;
        // Leaving the x range of -3.25 to 3.25, or dropping below y -4.8, fails the stage. Miss
        // changes the state, so this fires only once.
        if (posX < -3.25f || 3.25f < posX || posY < -4.8f) {
            Miss();
        }
    }

    // Collision2D collisionがヒットしたときの判定
    private void OnCollisionEnter2D(Collision2D collision) {
        // ゲーム開始前は処理しない
        if(_st != _ST_PLAY) {
            return;
        }

        // The goal stops the balloon and reports a clear; the state change blocks any later miss.
        if(collision.gameObject.tag == "Goal") {
            _st = _ST_GOAL;
            _rigid.velocity = new Vector2(0, 0);
            _gameLayer.Clear();
            return;
        } else if (collision.gameObject.tag == "Needle") {
            BreakBaloon();
            Miss();
            return;
        }

        // ここから物理エンジンかかわり
        ContactPoint2D[] pointList = collision.contacts;
        // Every path inside the loop ends in a return, except a spring touch that is not straight
        // from above. So only the first contact point decides the outcome, and the sound after the
        // loop plays only when there are no contact points.
        foreach (ContactPoint2D contact2D in pointList) {
            //スプリングに触れた
            if (collision.gameObject.tag == "Spring") {
                //スプリングに横から触れた場合は処理しない
                if (-0.01f < contact2D.normal.x && contact2D.normal.x < 0.01f) {
                    //スプリング上からの判定
                    if (contact2D.normal.y > 0.95f) {
                        // A spring hit from above keeps the x speed and launches the balloon
                        // upward at 8.
                        AudioManager.GetInstance().SoundStart();
                        float velX = _rigid.velocity.x;
                        _rigid.velocity = new Vector2(velX, 8);
                        Spring spring = collision.gameObject.GetComponent<Spring>();
                        spring.StartBane();
                        return;
                    }
                }
            }

            Debug.Log("衝突  x : " + contact2D.relativeVelocity.x + " y : " + contact2D.relativeVelocity.y);
            // A contact with a nearly vertical upward normal and a relative y velocity under 1.15,
            // including any negative value, pops the balloon.
            if (contact2D.relativeVelocity.y < 1.15f) {
                // 縦からの止まった衝突
                if (-0.01f < contact2D.normal.x && contact2D.normal.x < 0.01f) {
                    if (contact2D.normal.y > 0.95f) {
                        BreakBaloon();
                        Miss();
                        return;
                    }
                }
            }
            // 木地の上に立って気
            if (-0.01f < contact2D.normal.x && contact2D.normal.x < 0.01f) {
                // A normal pointing nearly straight down plays the standing sound instead of the
                // bump sound.
                if (contact2D.normal.y < -0.95f) {
                    AudioManager.GetInstance().SoundPlayer();
                    return;
                }
            }
            AudioManager.GetInstance().SoundBaloon();
            return;
        }
        AudioManager.GetInstance().SoundBaloon();
    }

    // 風船が割れる
    private void BreakBaloon() {
        _rigid.velocity = new Vector2(0, 0);
        // The collider is disabled so no further collisions arrive after the pop.
        GetComponent<Collider2D>().enabled = false;
        AudioManager.GetInstance().SoundBreak();
        _particle.Play();
        // 向きに合わせて失敗画像にする
        if(_render.sprite == _leftImg) {
            _render.sprite = _missLeftImg;
        } else {
            _render.sprite = _missRightImg;
        }
    }

    // 失敗した
    private void Miss() {
        _st = _ST_MISS;
        _gameLayer.Miss();
    }

    // 左に移動
    public void MoveLeft() {
        // Only MoveRight starts the game; MoveLeft before that sets the move state, but Update
        // ignores it.
        _moveSt = _MOVE_LEFT;
    }
    // 右に移動
    public void MoveRight() {
        if(_st == _ST_NONE) {
            _st = _ST_PLAY;
            StartGame();
        }
        _moveSt = _MOVE_RIGHT;
    }

    public void MoveCancel() {
        _moveSt = _MOVE_NONE;
    }
}
