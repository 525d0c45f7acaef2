/*
 * Keeps one persistent AudioSource and a table of every clip found under the Sound resources
 * folder, and plays named clips through it one-shot. Each public Sound method names one clip, and
 * SoundUtil skips playback when the mute preference is 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour {
    private static AudioManager _audioManager;
    private static AudioSource _audio;
    private Dictionary<string, AudioClip> _soundDict;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void CreateOnLoad() {
        GameObject result = new GameObject("AudioManager", typeof(AudioManager));
        if (result == null) {
            Debug.Log("AudioManager 初期化失敗");
        }
    }

    public static AudioManager GetInstance() {
        return _audioManager;
    }

    // 初期処理
    void Awake() {
        // A second instance returns here without registering, so GetInstance keeps returning the
        // first one.
        if (_audioManager != null) {
            return;
        }
        _audioManager = this;
        DontDestroyOnLoad(_audioManager);

        _audio = gameObject.AddComponent<AudioSource>();
        _soundDict = new Dictionary<string, AudioClip>();

        // The foreach casts each loaded asset to AudioClip, so any other asset type under Sound
        // throws. A clip with the same name as an earlier one overwrites it in the table.
        object[] list = Resources.LoadAll("Sound");
        foreach (AudioClip clip in list) {
            _soundDict[clip.name] = clip;
        }
    }

    public void SoundBtn() {
        SoundUtil("cursor27");
    }

    public void SoundClear() {
        SoundUtil("power32");
    }

    public void SoundMiss() {
        SoundUtil("fm007");
    }

    // ゲームクリア拍手
    public void SoundClap() {
        SoundUtil("Clapping_short");
    }

    // プレイヤーが木地に立っている
    public void SoundPlayer() {
        SoundUtil("ball");
    }

    // 風船が何かに当たった
    public void SoundBaloon() {
        SoundUtil("buble02");
    }

    // 風船が跳ねる
    public void SoundStart() {
        SoundUtil("buble03");
    }

    // 風船が割れた
    public void SoundBreak() {
        SoundUtil("gun21");
    }

    private void SoundUtil(string str) {
        // The default of 1 means sound plays when the preference was never saved; EditLayer writes
        // 0 to mute and 1 to unmute.
        int dbMute = PlayerPrefs.GetInt("DB_SOUND_MUTE", 1);
        // サウンド無効にしてたら動かない
        if (dbMute == 0) {
            return;
        }
        // A clip name missing from the table makes the dictionary lookup throw
        // KeyNotFoundException.
        _audio.PlayOneShot(_soundDict[str]);
    }
}
