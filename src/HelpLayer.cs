/*
 * Records in PlayerPrefs, under DB_HELP_LAYER, that the help screen has been opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpLayer : LayerBase
{
    // 初期処理
    protected override void Awake() {
        base.Awake();
        PlayerPrefs.SetInt("DB_HELP_LAYER", 1);
    }
}
