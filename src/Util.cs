/// <summary>
/// Debug switches; 0 turns each off. DEBUG_PC is on since the game runs on a PC here (keys d/f).
/// </summary>
public class Util {
    // 0 以外で広告を出さない
    public const int DEBUG_AD = 0;
    // 1 でテスト広告
    public const int DEBUG_AD_TEST = 0;
    // 1 でPC用のキー操作
    public const int DEBUG_PC = 1;
    // 0 以外でそのステージまで選択できる
    public const int DEBUG_SELECT = 0;
}
