/*
 * Button targets that request scene changes, which apply at the frame's end; only GoGame plays the
 * button sound, loading "Stage" plus its number.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// 画面遷移
public class CanvasBase : MonoBehaviour {
    // ステージへ (button sound)
    public void GoGame(int stageNo) {
        AudioManager.GetInstance().SoundBtn();
        SceneManager.LoadScene("Stage" + stageNo);
    }

    public void GoResultSilent() {
        SceneManager.LoadScene("Result");
    }

    public void GoSelectSilent() {
        SceneManager.LoadScene("Select");
    }

    public void GoClear() {
        SceneManager.LoadScene("Clear");
    }
}
