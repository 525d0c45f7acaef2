/*
 * Fills up to four promotional icons on the title screen. IconAd downloads an app list for the
 * current platform, keeps the first valid line, and adds more by weighted random draws that never
 * repeat an app. It then starts one GetIconImg download per entry, and each icon appears only when
 * its image arrives. If the list cannot be fetched, LocalIcon fills the slots from images already
 * in the scene. BtnIcon opens the store page of the stored entry at the pressed index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// タイトルレイヤー
public class TitleLayer : LayerBase
{
    // ローカルアイコン
    // AppID, 短いアプリ名, 長いアプリ名
    private static readonly string[] _localIcon1 = {"APP_STORE_ID_1", "tarzan", "ターザン"};
    private static readonly string[] _localIcon2 = { "APP_STORE_ID_2", "freekick1", "直接FK" };
    private static readonly string[] _localIcon3 = { "APP_STORE_ID_3", "expert", "達人サーブ" };
    private static readonly string[] _localIcon4 = { "APP_STORE_ID_4", "transform", "七変化" };

    /// <summary>
    /// This array needs at least four entries, because Start hides the first four and slots are
    /// filled by index.
    /// </summary>
    public RawImage[] _iconList;
    public Text[] _iconNameList;

    public Image _iconNew;
    // 表示アイコン
    private List<IconObject> _dispIconList = new List<IconObject>();

    /// <summary>
    /// Lines whose first field equals this name are skipped, so the game does not list itself.
    /// </summary>
    private const string _APP_NAME = "downhill";
    private const string _ICON_URL_IOS = "https://icons.example/icon/txt/list_ios.txt";
    private const string _ICON_URL_ANDROID = "https://icons.example/icon/txt/list_android.txt";
    private const string _localiOSUrl = "https://itunes.apple.com/app/apple-store/id{0}?pt=PROVIDER_TOKEN&ct=ic&mt=8";
    private const string _localAndroidUrl = "https://play.google.com/store/apps/details?id=com.example.{0}";

    // Use this for initialization
    void Start() {
        // 表示を一旦無効化
        for(int i = 0; i < 4; ++i) {
            _iconList[i].gameObject.SetActive(false);
        }
        _iconNew.gameObject.SetActive(false);

        StartCoroutine(IconAd());
    }

    private void TestFilter() {
    }

    private IEnumerator IconAd() {
        string iconUrl = _ICON_URL_IOS;
        if (Application.platform == RuntimePlatform.Android) {
            iconUrl = _ICON_URL_ANDROID;
            Debug.Log("----- Android です");
        }
        UnityWebRequest request = UnityWebRequest.Get(iconUrl);
        request.method = UnityWebRequest.kHttpVerbGET;
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError) {
            Debug.Log("Iconテキスト取得エラー : " + request.error);
            // リストの取得に失敗したときは固定のを使う
            LocalIcon();
        } else {
            // \n区切り
            string[] textList = request.downloadHandler.text.Split('\n');
            int lineCnt = 0;
            List<string> iconList = new List<string>();
            foreach (string line in textList) {
                // Fields are split on single spaces: field 0 is the app id and field 4 a repeat
                // count, so a line needs at least five fields.
                string[] iconStatus = line.Split(' ');
                // 自身は除く
                if (iconStatus[0].Equals(_APP_NAME)) {
                    continue;
                }
                // 引数が足りないと無視
                if (iconStatus.Length < 5) {
                    // A blank or short line, such as the empty text after a final newline, is
                    // dropped here.
                    continue;
                }

                ++lineCnt;
                // 先頭部分は必ず表示
                if (lineCnt == 1) {
                    _dispIconList.Add(new IconObject(iconStatus));
                } else {
                    // 回数分 同じ値を設定させる。
                    int cnt = int.Parse(iconStatus[4]);
                    for (int i = 0; i < cnt; ++i) {
                        iconList.Add(line);
                    }
                }
            }
            // ランダムに表示する
            int numMax = 4 - _dispIconList.Count;
            // 表示していない別アプリの数まで
            int restCnt = iconList.Select(l => l.Split(' ')[0]).Distinct()
                .Count(id => !_dispIconList.Exists(icon => id.Equals(icon.GetAppId())));
            for(int i = 0; i < numMax && i < restCnt; ++i) {
                int idx = RandomIdx(iconList);
                string[] tmpIcon = iconList[idx].Split(' ');
                _dispIconList.Add(new IconObject(tmpIcon));
            }

            // 実際に表示していく
            int idxCnt = 0;
            foreach (IconObject icon in _dispIconList) {
                // The name label is set at once; the image and its slot appear later, when the
                // download succeeds.
                StartCoroutine(GetIconImg(icon.GetImgUrl(), idxCnt));
                _iconNameList[idxCnt].text = icon.GetName();
                ++idxCnt;
            }
        }
        // The request is released after either branch has handled the response.
        request.Dispose();
    }

    /// <summary>
    /// Draws again until an app not yet shown comes up; IconAd draws no more often than such apps
    /// are left, so the recursion ends.
    /// </summary>
    private int RandomIdx(List<string> iconList) {
        // Range with int arguments excludes the maximum, so idx stays within the pool.
        int idx = UnityEngine.Random.Range(0, iconList.Count);
        string selectIcon = iconList[idx];
        string[] iconStatus = selectIcon.Split(' ');
        bool existFlag = false;
        // 既に存在してないか調べる
        foreach (IconObject icon in _dispIconList) {
            if (iconStatus[0].Equals(icon.GetAppId())) {
                existFlag = true;
            }
        }
        // あれば作り直す
        if (existFlag) {
            idx = RandomIdx(iconList);
        }
        return idx;
    }

    private IEnumerator GetIconImg(string url, int idx) {
        UnityWebRequest req = UnityWebRequestTexture.GetTexture(url);
        yield return req.SendWebRequest();

        if (req.isNetworkError || req.isHttpError) {
            Debug.Log("Icon画像取得エラー : " + req.error);
        } else {
            _iconList[idx].texture = DownloadHandlerTexture.GetContent(req);
            _iconList[idx].gameObject.SetActive(true);
            // The new badge appears only when the image for the first slot loads.
            if (idx == 0) {
                _iconNew.gameObject.SetActive(true);
            }
        }
        // A failed download leaves its slot hidden.
        req.Dispose();
    }

    // アイコンを押下された時
    public void BtnIcon(int idx) {
        Debug.Log("BtnIcon : " + idx);
        Application.OpenURL(_dispIconList[idx].GetStoreUrl());
    }

    // ローカルのアイコン画像を使う
    private void LocalIcon() {
        GameObject canvas = GameObject.Find("Canvas");
        List<string[]> appIdList = new List<string[]>();
        appIdList.Add(_localIcon1);
        appIdList.Add(_localIcon2);
        appIdList.Add(_localIcon3);
        appIdList.Add(_localIcon4);

        // Each of the four fixed entries is matched to the Canvas child LocalIcon1 to LocalIcon4
        // and takes that image's texture.
        for (int idx = 0; idx < 4; ++idx) {
            // アイコン
            foreach (Transform obj in canvas.transform) {
                if (obj.name == "LocalIcon" + (idx + 1)) {
                    _iconList[idx].texture = obj.GetComponent<Image>().mainTexture;
                    _iconList[idx].gameObject.SetActive(true);
                    // Field 2 is the long display name; iOS store URLs use field 0 and Android
                    // ones field 1.
                    _iconNameList[idx].text = appIdList[idx][2];
                    // App
                    string url = string.Format(_localiOSUrl, appIdList[idx][0]);
                    if (Application.platform == RuntimePlatform.Android) {
                        url = string.Format(_localAndroidUrl, appIdList[idx][1]);
                    }
                    // Entries are appended in slot order as each matching child is found.
                    _dispIconList.Add(new IconObject(url));
                }
            }
        }
    }
}
