/*
 * Runs the app's boot sequence in the Home scene and then opens the first page. Awake wires the
 * page and popup controllers, loads save data while booting, creates a persistent service object
 * once and sets the resource server path. Start goes straight to the page when boot has already
 * finished; otherwise it sends the start_up request. The callback stops on errors, maintenance or
 * forced update; otherwise it stores the start-up data and runs boot_load, which waits for the
 * version check, loads the common and home resources in turn under one progress bar, saves, and
 * opens the page.
 */
using UnityEngine;
using System.Collections;
using Torsato.Lib;

/// <summary>
/// ゲーム開始（Homeシーン）: 起動処理、ページ・ポップアップの初期化
/// </summary>
public class GameManager : MonoBehaviour
{
    public BootPopup BootPopupCom;
    public SoundManager SoundManagerCom;
    public PageController PageControllerCom;
    public PopupController PopupControllerCom;

    public static bool BootProcess = true;      // 起動処理中（終わるまでHomeに来るたび起動処理）

    private static GameManager s_pInstance;
    /// <summary>
    /// Static, so it outlives reloads of the Home scene; the null check in Awake creates the
    /// services only once.
    /// </summary>
    private static GameObject s_pServiceObj;    // シーンをまたいで残るサービス

    private bool m_bResourceLoadEnd;

    public static GameManager Instance
    {
        get { return s_pInstance; }
    }

    void Awake()
    {
        s_pInstance = this;

        PageControllerCom.Initialize(this);
        PopupControllerCom.Initialize(this);

        if (BootProcess)
        {
            // Save data is read only during boot; later visits to Home keep the data already in
            // memory.
            GameDataManager.LoadData();
        }

        if (s_pServiceObj == null)
        {
            s_pServiceObj = new GameObject("PersistentServices");
            DontDestroyOnLoad(s_pServiceObj);
            s_pServiceObj.AddComponent<TimeManager>();
            s_pServiceObj.AddComponent<AdditionalResourceLoader>();
        }

        string pServerPath = (GameDataManager.CurrentServer == GameDataManager.eServer.DEV_SERVER) ? GameConfig.dev_server_path : GameConfig.release_server_path;
        ResourceLoader.SetResourcePath(Application.persistentDataPath + "/", pServerPath);
    }

    void Start()
    {
        SoundManagerCom.Initialize();
        Screen.orientation = GameDataManager.GameDatas.screen_portrait ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;

        if (!BootProcess)
        {
            BootPopupCom.gameObject.SetActive(false);
            callBootPage();
            return;
        }

        BootPopupCom.Initialize();
        // Both flags are cleared before the request, so values from an earlier attempt cannot
        // steer the callback.
        GameDataManager.MaintenanceNow = GameDataManager.ForcedUpdate = false;

        GameObject pObj = new GameObject("start_up");
        ServerRequest pRequest = pObj.AddComponent<ServerRequest>();
        pRequest.ApiCallback += OnServerRequestCallback;
        pRequest.SetParam(ServerRequest.eApi.start_up, new WWWForm(), true, true, true);
    }

    void OnServerRequestCallback(ServerRequest.eApi api, JSONObject json)
    {
        // 通信エラーはServerRequestがメッセージを表示
        if (json == null)
        {
            return;
        }

        // メンテナンス中
        if (GameDataManager.MaintenanceNow)
        {
            JSONObject pInfo = GameDataManager.MaintenanceInfo;
            // Falls back to fixed text when the info or its message is missing; the popup has no
            // OK callback, so boot stops here.
            showMessage((pInfo != null && pInfo["message"] != null) ? pInfo["message"].str : "Maintenance now.", null);
            return;
        }

        if (GameDataManager.ForcedUpdate)
        {
            // In a forced update the start-up json is not stored; only the store URL is taken from
            // it.
            if (json["app"] != null && json["app"]["google_url"] != null)
            {
                GameDataManager.StoreUrl = json["app"]["google_url"].str;
            }
        }
        else
        {
            GameDataManager.SetStartUpJson(json);
        }

        // 強制アップデート（バンドルバージョンが古い場合も）
        if (GameDataManager.ForcedUpdate)
        {
            showMessage("A new version is available.\nPlease update the app.", OnClickStoreOK);
            return;
        }

        // Checked so a repeated boot does not add a second purchase component to the service
        // object.
        if (AndroidPurchaseMng.Instance == null)
        {
            s_pServiceObj.AddComponent<AndroidPurchaseMng>();
        }

        GameDataManager.SelectLang(GameDataManager.GameDatas.select_lang);

        StartCoroutine(boot_load());
    }

    private IEnumerator boot_load()
    {
        // バージョンチェック（更新されたファイルの削除）
        BootPopupCom.SetGuideImg(BootPopup.GuideType.VersionCheck);
        while (!GameDataManager.FinichVersionCheck)
        {
            setProgress(GameDataManager.VersionCheckProgress);
            yield return null;
        }

        // 共通リソース・ホームリソース
        BootPopupCom.SetGuideImg(BootPopup.GuideType.Loading);
        setProgress(0f);
        CommonResourceManager pResMng = CommonResourceManager.Instance;
        pResMng.Initialize();
        pResMng.LoadEnd += OnResourceLoadEnd;
        string[] pResourceKeys = new string[] { "common_resource", "home_resource" };
        for (int i = 0; i < pResourceKeys.Length; i++)
        {
            // Reset for each key, so the wait loop ends on that set's own LoadEnd.
            m_bResourceLoadEnd = false;
            pResMng.Load(GameDataManager.start_up_json["app"][pResourceKeys[i]]);
            while (!m_bResourceLoadEnd)
            {
                // Each set gets an equal share of the bar, e.g., the second set (i = 1) half
                // loaded gives (1 + 0.5) / 2 = 0.75.
                setProgress((i + pResMng.Progress) / pResourceKeys.Length);
                yield return null;
            }
        }
        // Unsubscribed so later loads by the shared manager no longer touch this flag.
        pResMng.LoadEnd -= OnResourceLoadEnd;
        setProgress(1f);

        GameDataManager.SaveData();
        callBootPage();
        // Cleared only after the page is called, so OnClickMenuBtn stays ignored for the whole
        // boot.
        BootProcess = false;
    }

    private void OnResourceLoadEnd()
    {
        m_bResourceLoadEnd = true;
    }

    private void setProgress(float progress)
    {
        // A NaN value is skipped, so the bar keeps its last value.
        if (!float.IsNaN(progress))
        {
            BootPopupCom.SetProgress(progress);
        }
    }

    private void callBootPage()
    {
        PageController.ePage pPage = GameDataManager.BootPage;
        if (pPage == PageController.ePage.NONE)
        {
            // No boot page set means the home page.
            pPage = PageController.ePage.HomePage;
        }
        PageController.CallPage(pPage, new Hashtable());
    }

    private void showMessage(string message, System.Action okCallback)
    {
        Hashtable pArgs = new Hashtable();
        pArgs.Add("message_text", message);
        pArgs.Add("ok_btn_callback", okCallback);
        PopupController.CallPopup(PopupController.ePopup.MessagePopup, pArgs);
    }

    private void OnClickStoreOK()
    {
        Application.OpenURL(GameDataManager.StoreUrl);
    }

    /// <summary>
    /// メニューボタン
    /// </summary>
    public void OnClickMenuBtn()
    {
        if (BootProcess)
        {
            return;
        }
        SoundManagerCom.PlaySe(SoundManager.eSe.Decide);
        PopupController.CallPopup(GameDataManager.GameDatas.screen_portrait ? PopupController.ePopup.MenuPopup_Portrait : PopupController.ePopup.MenuPopup_Landscape);
    }
}
