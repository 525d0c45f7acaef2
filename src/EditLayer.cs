/*
 * Settings screen that toggles the sound preference read by AudioManager. Awake finds the two
 * sound buttons and four sprite-holder images on the Canvas and wires the buttons to write
 * DB_SOUND_MUTE. DispBtnImg then swaps the button sprites to mark the current choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditLayer : LayerBase
{
    /// <summary>
    /// These images serve only as sprite sources: suffix 1 is the selected look and suffix 0 the
    /// unselected one.
    /// </summary>
    private Image _btnOnImg0;
    private Image _btnOnImg1;
    private Image _btnOffImg0;
    private Image _btnOffImg1;

    private Button _btnOn;
    private Button _btnOff;

    // 初期処理
    protected override void Awake() {
        base.Awake();

        GameObject canvas = GameObject.Find("Canvas");
        foreach (Transform obj in canvas.transform) {
            if (obj.name == "BtnOn0") {
                _btnOnImg0 = obj.GetComponent<Image>();
            } else if (obj.name == "BtnOn1") {
                _btnOnImg1 = obj.GetComponent<Image>();
            } else if (obj.name == "BtnOff0") {
                _btnOffImg0 = obj.GetComponent<Image>();
            } else if (obj.name == "BtnOff1") {
                _btnOffImg1 = obj.GetComponent<Image>();
            } else if (obj.name == "BtnSoundOn") {
                _btnOn = obj.GetComponent<Button>();
                _btnOn.onClick.AddListener(() => { SoundOn(); });
            } else if (obj.name == "BtnSoundOff") {
                _btnOff = obj.GetComponent<Button>();
                _btnOff.onClick.AddListener(() => { SoundOff(); });
            }
        }
        // This call must follow the loop, because DispBtnImg reads the buttons and images the loop
        // assigns.
        DispBtnImg();
    }

    private void SoundOn() {
        PlayerPrefs.SetInt("DB_SOUND_MUTE", 1);
        DispBtnImg();
    }

    private void SoundOff() {
        PlayerPrefs.SetInt("DB_SOUND_MUTE", 0);
        DispBtnImg();
    }

    private void DispBtnImg() {
        // A value of 1, which is also the default, means sound on: the On button takes its
        // selected sprite and Off its unselected one. Any other value shows the reverse.
        int dbMute = PlayerPrefs.GetInt("DB_SOUND_MUTE", 1);
        if (dbMute == 1) {
            _btnOn.GetComponent<Image>().sprite = _btnOnImg1.sprite;
            _btnOff.GetComponent<Image>().sprite = _btnOffImg0.sprite;
        } else {
            _btnOn.GetComponent<Image>().sprite = _btnOnImg0.sprite;
            _btnOff.GetComponent<Image>().sprite = _btnOffImg1.sprite;
        }
    }
}
