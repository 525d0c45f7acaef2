/// <summary>
/// One icon of the title screen: from a list line's fields (appId name imgUrl storeUrl count), or
/// for a local icon from its store URL alone.
/// </summary>
public class IconObject {
    private string _appId;
    private string _name;
    private string _imgUrl;
    private string _storeUrl;

    public IconObject(string[] iconStatus) {
        _appId = iconStatus[0];
        _name = iconStatus[1];
        _imgUrl = iconStatus[2];
        _storeUrl = iconStatus[3];
    }

    public IconObject(string storeUrl) {
        _storeUrl = storeUrl;
    }

    public string GetAppId() {
        return _appId;
    }

    public string GetName() {
        return _name;
    }

    public string GetImgUrl() {
        return _imgUrl;
    }

    public string GetStoreUrl() {
        return _storeUrl;
    }
}
