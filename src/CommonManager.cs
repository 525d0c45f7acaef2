/// <summary>
/// One instance kept for the whole run, holding the stage being played.
/// </summary>
public class CommonManager {
    private static CommonManager _commonManager;
    // ステージ番号
    private int _stageNo;

    public static CommonManager GetInstance() {
        if (_commonManager == null) {
            _commonManager = new CommonManager();
        }
        return _commonManager;
    }

    public void SetStageNo(int stageNo) {
        _stageNo = stageNo;
    }
}
