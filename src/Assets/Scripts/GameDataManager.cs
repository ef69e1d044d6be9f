/*
 * Keeps one process-wide instance of the player's saved GameData and the startup JSON the server
 * sends, and applies that JSON to static settings, the route table and the selected route.
 * LoadData reads GameData from PlayerPrefs and replays the stored startup JSON through
 * SetStartUpJson with firstLoad true. Later calls with fresh JSON compare build versions and start
 * coroutines that delete locally cached files whose "?ver=" tag changed. Those coroutines share a
 * pending counter and progress counters that FinichVersionCheck and VersionCheckProgress read.
 * Stamina and route changes edit the same GameData, save it through SaveData, and post the new
 * values to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

/// <summary>
/// Everything is static apart from the GameData held by the single private instance, so callers
/// never create this class; SetStartUpJson, ChangeRoute and the stamina methods assume LoadData has
/// already filled m_pGameData.
/// </summary>
public class GameDataManager
{
    public enum eServer
    {
        DEV_SERVER,
        RELEASE_SERVER,
        DEV_WORKSPACE,
        RELEASE_WORKSPACE,
    }

    // シングルトンデータ
    public static bool ReviewFlag,InviteFlag,TapjoyFlag,FoxFlag,ChartBoostFlag,RecommendFlag,IOSFlag,MaintenanceNow,ForcedUpdate;
    /// <summary>
    /// Like the defaults below, this is overwritten by every SetStartUpJson call with the value
    /// from the "app" section.
    /// </summary>
    public static int ChartBoostTiming;
    public static float LanscapeRate = 1.78f;
    public static float PortraitScreenWidth = 750.0f;
    public static float LandscapeScreenWidth = 2374.0f;
    /// <summary>
    /// start_up_json is the last startup JSON that was applied; it stays null until one is set, and
    /// SetStartUpJson compares incoming JSON against it to decide what to delete.
    /// </summary>
    public static JSONObject start_up_json, MaintenanceInfo;
    public static int ShareRecoveryEnergy = 20;     // シェアでの回復量
    public static int DefaultEnergy = 500;          // デフォルトのエネルギー
    public static int TapConsumeEnergy = 1;         // タップで消費する体力
    public static int InviteRecoveryEnergy = 100;   // invite回復量
    public static int ShareAgainEffectiveTime = 3600;// シェアのやり直しで効果のある時間（秒）
    /// <summary>
    /// This is only overwritten when the key is present, so a JSON without it keeps the earlier
    /// value.
    /// </summary>
    public static string ForcedUpdateBundleVersion = string.Empty;

    /// <summary>
    /// LoadEnd is invoked at the end of every load, and SaveEnd at the end of every save, even when
    /// there was no data to write.
    /// </summary>
    public static System.Action<GameData> LoadEnd;
    public static System.Action<GameData> SaveEnd;

    public static bool ReviewPopupFlag = false; // review ポップアップ表示チェック用

    public static string StoreUrl = string.Empty;

    public static eServer CurrentServer = eServer.DEV_SERVER;
    public static string SocialConnectUrl = "https://github.com/anchan828/social-connector";

    public bool IS_DEBUG;
    /// <summary>
    /// The instance is built by the static initializer, so the constructor's route list setup runs
    /// before any static member of this class is used.
    /// </summary>
    private static GameDataManager s_pInstance = new GameDataManager();
    private static PageController.ePage s_eBootPage = PageController.ePage.NONE;
    private GameData m_pGameData;
    /// <summary>
    /// s_pSelectRouteData is the route entry from the startup JSON for the current route;
    /// SelectedRouteScenarioCount reads it.
    /// </summary>
    private static JSONObject s_pSelectRouteData;
    /// <summary>
    /// s_pRouteList maps route id to its route entry and is rebuilt on every SetStartUpJson call.
    /// </summary>
    private static Dictionary<string, JSONObject> s_pRouteList;

    /// <summary>
    /// Each route id whose version changed during a check is appended here, and nothing in this
    /// class removes entries.
    /// </summary>
    public static List<string> RouteVersionList { get; private set; }

    #region バージョンチェック
    /// <summary>
    /// s_fCurVerCheckNum counts steps done and s_fVerCheckNum counts steps expected, summed over
    /// all running checks; VersionCheckProgress divides one by the other.
    /// </summary>
    private static float s_fCurVerCheckNum;
    private static float s_fVerCheckNum;
    private static bool s_bCheckVersion;
    /// <summary>
    /// Number of check coroutines still running; each one adds one here when started and subtracts
    /// one when it ends.
    /// </summary>
    private static int s_sVersionCheckNum;
    public static bool FinichVersionCheck
    {
        // True only after a check was set up and every coroutine counted in s_sVersionCheckNum has
        // finished; new data with stamina -1 sets it straight away with nothing pending.
        get { return s_bCheckVersion && s_sVersionCheckNum == 0; }
    }
    #endregion

    private GameDataManager()
    {
        this.m_pGameData = null;
        s_pRouteList = new Dictionary<string, JSONObject>();
        RouteVersionList = new List<string>();
        if(this.IS_DEBUG)
        {
            Debug.Log(string.Format("*******width={0},height={1}", Screen.width, Screen.height));
        }
    }

    /// <summary>
    /// Applies startup JSON in this order: static flags and amounts, first-time stamina, version
    /// checks against the previous JSON (skipped when firstLoad), storing the JSON, and rebuilding
    /// the route table. All "flag_" values count as true unless they equal "0", and every "int_"
    /// value must parse as an integer or int.Parse throws.
    /// </summary>
    public static void SetStartUpJson(JSONObject json, bool firstLoad = false)
    {
        JSONObject pAppJson = json["app"];
        JSONObject pRouteJson = json["route"];

        // 処理内で参照するフラグなど
        StoreUrl = pAppJson["google_url"].str;
        ReviewFlag = pAppJson["flag_review_android"].str != "0";
        InviteFlag = pAppJson["flag_invitation_android"].str != "0";
        TapjoyFlag = pAppJson["flag_ad_tapjoy_android"].str != "0";
        FoxFlag = pAppJson["flag_ad_fox_android"].str != "0";
        ChartBoostFlag = pAppJson["flag_ad_chartboost_android"].str != "0";
        ChartBoostTiming = int.Parse(pAppJson["int_chartboost_timing_android"].str);
        RecommendFlag = pAppJson["flag_recommend_android"].str != "0";
        if (pAppJson["forced_update_bundle_version_android"] != null)
        {
            ForcedUpdateBundleVersion = pAppJson["forced_update_bundle_version_android"].str;
        }

        IOSFlag = pAppJson["flag_iosmode"].str != "0";
        ShareRecoveryEnergy = int.Parse(pAppJson["int_share_recovery_energy"].str);
        InviteRecoveryEnergy = int.Parse(pAppJson["int_invite_recovery_energy"].str);
        DefaultEnergy = int.Parse(pAppJson["int_default_energy"].str);
        TapConsumeEnergy = int.Parse(pAppJson["int_tap_consume_energy"].str);
        ShareAgainEffectiveTime = int.Parse(pAppJson["int_share_again_effective_time"].str);

        // m_pGameData must already be set; load assigns it before calling this method for this
        // reason.
        GameData pGameData = GameDataManager.s_pInstance.m_pGameData;

        // データが新規の場合初期エナジー設定
        if (pGameData.tap_stamina == -1)
        {
            // tap_stamina of -1 marks data that has never been played, so it gets DefaultEnergy
            // from the JSON that was just read and the version check counts as finished.
            pGameData.tap_stamina = GameDataManager.DefaultEnergy;
            s_bCheckVersion = true;
            s_sVersionCheckNum = 0;
        }

        // 起動時でなければ保持しているリソースのバージョン確認を行い更新を確認
        if (!firstLoad && GameDataManager.start_up_json != null)
        {
            s_bCheckVersion = true;
            s_sVersionCheckNum = 0;
            s_fVerCheckNum = 0;
            // Deletion is driven only by a higher build_version; a lower or equal number leaves
            // the cache untouched even when the resource lists differ.
            int pVersion = (int)pAppJson["build_version"].n;
            // Saving is done once after both version blocks, so the raised version numbers are
            // written together with start_up_json_str.
            bool bVesionUpdate = false; // saveのタイミングを遅延させるためのフラグ
            if (pVersion > pGameData.app_build_version)
            {
                pGameData.app_build_version = pVersion;
                bVesionUpdate = true;

                // リソースバージョンチェック
                // スチルリソース
                s_sVersionCheckNum = 4;
                GameObject albumGo = new GameObject("VersionCheck_album");
                MonoBehaviour pAlbumMono = albumGo.AddComponent<MonoBehaviour>();
                // Each coroutine runs on its own new GameObject, which the coroutine destroys when
                // it finishes; the item list compares each entry's "thumb" field, and the album
                // list compares each entry's "resource" field.
                pAlbumMono.StartCoroutine(
                    resource_version_check_and_delete_file(
                        GameDataManager.start_up_json["app"]["album"],
                        json["app"]["album"],
                        "resource",
                        albumGo
                    )
                );
                // ルートのアイテムリソース
                GameObject itemGo = new GameObject("VersionCheck_item");
                MonoBehaviour pItemMono = itemGo.AddComponent<MonoBehaviour>();
                pItemMono.StartCoroutine(
                    resource_version_check_and_delete_file(
                        GameDataManager.start_up_json["app"]["item"],
                        json["app"]["item"],
                        "thumb",
                        itemGo
                    )
                );
                // ホーム リソース
                GameObject homeGo = new GameObject("VersionCheck_home");
                MonoBehaviour pHomeMono = homeGo.AddComponent<MonoBehaviour>();
                pHomeMono.StartCoroutine(
                    resource_version_check_and_delete_file(
                        GameDataManager.start_up_json["app"]["home_resource"]["texture"],
                        json["app"]["home_resource"]["texture"],
                        string.Empty,
                        homeGo
                    )
                );
                // コモン リソース
                GameObject commonGo = new GameObject("VersionCheck_common");
                MonoBehaviour pCommonMono = commonGo.AddComponent<MonoBehaviour>();
                pCommonMono.StartCoroutine(
                    resource_version_check_and_delete_file(
                        GameDataManager.start_up_json["app"]["common_resource"]["texture"],
                        json["app"]["common_resource"]["texture"],
                        string.Empty,
                        commonGo
                    )
                );
            }
            pVersion = (int)pRouteJson["route_build_version"].n;
            if (pVersion > pGameData.route_build_version)
            {
                pGameData.route_build_version = pVersion;
                bVesionUpdate = true;

                // This adds to the count instead of assigning it, so it works whether or not the
                // four app resource checks were started above; example: only a route bump with two
                // additional routes gives 0, then 1, then 3.
                s_sVersionCheckNum++;
                GameObject routeGo = new GameObject("VersionCheck_route");
                MonoBehaviour pRouteMono = routeGo.AddComponent<MonoBehaviour>();
                pRouteMono.StartCoroutine(
                    route_version_check_and_delete_dir(
                        GameDataManager.start_up_json["route"]["routes"],
                        json["route"]["routes"],
                        routeGo
                    )
                );

                // additional
                if (GameDataManager.start_up_json["route"]["additional_resources"]["routes"] != null)
                {
                    // Keys come from the old JSON, so an additional route found only in the new
                    // JSON is not checked; the route id is passed so that a changed file marks
                    // that route as updated.
                    foreach (string additional_route_id in GameDataManager.start_up_json["route"]["additional_resources"]["routes"].keys)
                    {
                        s_sVersionCheckNum++;
                        GameObject additionalGo = new GameObject("VersionCheck_additional_" + additional_route_id);
                        MonoBehaviour pAdditionalMono = additionalGo.AddComponent<MonoBehaviour>();
                        pAdditionalMono.StartCoroutine(
                            resource_version_check_and_delete_file(
                                GameDataManager.start_up_json["route"]["additional_resources"]["routes"][additional_route_id],
                                json["route"]["additional_resources"]["routes"][additional_route_id],
                                string.Empty,
                                additionalGo,
                                additional_route_id
                            )
                        );
                    }
                }
                //end additional
            }

            // 現在のJSONを保持
            pGameData.start_up_json_str = json.ToString();

            // リソースバージョン更新があった場合はセーブ
            if (bVesionUpdate) SaveData();

            // バンドルバージョンチェック
            string BundleVersion = BundleVersionCheck.BundleVersion;
            // Versions in "a.b.c" form are packed as a*1000000 + b*1000 + c; example: current
            // "1.2.3" gives 1002003 and forced "1.3.0" gives 1003000, so ForcedUpdate is set. Each
            // string needs at least three numeric parts, and the ordering holds only while b and c
            // stay below 1000.
            if (BundleVersion != string.Empty && GameDataManager.ForcedUpdateBundleVersion != string.Empty)
            {
                string[] splitStr = BundleVersion.Split('.');
                int c_bv = (int.Parse(splitStr[0]) * 1000000) + (int.Parse(splitStr[1]) * 1000) + int.Parse(splitStr[2]);
                splitStr = GameDataManager.ForcedUpdateBundleVersion.Split('.');
                int f_bv = (int.Parse(splitStr[0]) * 1000000) + (int.Parse(splitStr[1]) * 1000) + int.Parse(splitStr[2]);
                if (c_bv < f_bv)
                {
                    GameDataManager.ForcedUpdate = true;
                    Debug.Log("ForcedUpdate !!!");
                }
            }

        }
        else if (!firstLoad && GameDataManager.start_up_json == null)
        {
            // First JSON after a fresh install: nothing to compare, so it is stored and saved at
            // once.
            pGameData.start_up_json_str = json.ToString();
            SaveData();
        }

        GameDataManager.start_up_json = json;

        string route_id = string.Empty;
        s_pRouteList.Clear();
        // The route id may arrive as a string or a number, so the numeric value is turned into
        // text when the string is null; for a duplicate id the first entry is kept in
        // s_pRouteList.
        foreach (JSONObject route_json in GameDataManager.start_up_json["route"]["routes"].list)
        {
            route_id = route_json["id"].str;
            if (route_id == null) route_id = route_json["id"].n.ToString();
            if (!s_pRouteList.ContainsKey(route_id))
            {
                s_pRouteList.Add(route_id, route_json);
            }
            // 保持してるルートIDに合致したらルートに設定
            if (route_id == pGameData.route_id)
            {
                // The entry is set directly because ChangeRoute returns at once when the id equals
                // the saved route_id, which is always true inside this if.
                s_pSelectRouteData = route_json;
                GameDataManager.ChangeRoute(route_id);
            }
        }
    }

    /// <summary>
    /// Deletes the cached folder of every route whose version changed, and deletes the thumbnails
    /// whose "?ver=" tag changed. The first loop indexes the old list, and the second compares the
    /// new list against that index. Routes that appear only in the new list are ignored. The first
    /// yield defers the work to a later frame, and each item yields again so the work is spread
    /// over frames.
    /// </summary>
    static IEnumerator route_version_check_and_delete_dir(JSONObject oldJson, JSONObject newJson, GameObject parent)
    {
        yield return null;

        string pLocalRoot = Application.persistentDataPath;

        Dictionary<string, string> pOldResourceList = new Dictionary<string, string>();
        string[] pSplitStr = new string[] { "?ver=" };
        string pRouteId = string.Empty;
        string pVersion = string.Empty;
        string pThumb = string.Empty;

        // Progress assumes the new list is as long as the old one, so each old entry adds two
        // steps; the current count is reset by each check, and all running checks share it.
        s_fVerCheckNum += oldJson.list.Count * 2;
        s_fCurVerCheckNum = 0;

        string[] pTmpDatas;

        foreach (JSONObject data in oldJson.list)
        {
            yield return null;
            pRouteId = data["id"].str;
            if (pRouteId == null) pRouteId = data["id"].n.ToString();
            pVersion = data["version"].str;
            if (pVersion == null) pVersion = data["version"].n.ToString();
            // Route ids and thumbnail paths share one dictionary; Add throws when a route id
            // repeats in the old list, while a repeated thumbnail path is only logged.
            pOldResourceList.Add(pRouteId, pVersion);

            pThumb = data["thumb"].str;
            if (pThumb != null && pThumb.IndexOf(pSplitStr[0]) != -1)
            {
                // Example: "route/5/thumb.png?ver=3" splits into the key "route/5/thumb.png" and
                // the version "3".
                pTmpDatas = pThumb.Split(pSplitStr, System.StringSplitOptions.None);
                if (pOldResourceList.ContainsKey(pTmpDatas[0]))
                {
                    Debug.Log("daburi ! " + pTmpDatas[0]);
                }
                else
                {
                    pOldResourceList.Add(pTmpDatas[0], pTmpDatas[1]);
                }
            }
            s_fCurVerCheckNum++;
        }

        foreach (JSONObject data in newJson.list)
        {
            yield return null;
            pRouteId = data["id"].str;
            if (pRouteId == null) pRouteId = data["id"].n.ToString();
            pVersion = data["version"].str;
            if (pVersion == null) pVersion = data["version"].n.ToString();
            // A route id that is missing from the old list is skipped, and so is one whose version
            // matches.
            if (pOldResourceList.ContainsKey(pRouteId) && pOldResourceList[pRouteId] != pVersion)
            {
                // バージョンアップ対象に追加
                RouteVersionList.Add(pRouteId);

                // バージョンアップしたため、ルートリソースを削除
                string pDelDirPath = string.Format("{0}/route/{1}", pLocalRoot, pRouteId);
                // The folder is removed with all its contents; the route is added to
                // route_version_up_list only when the folder really existed and was deleted.
                if (IsInsideLocalRoot(pLocalRoot, pDelDirPath) && Directory.Exists(pDelDirPath))
                {
                    if (s_pInstance.IS_DEBUG)
                    {
                        Debug.Log("version up !!! delete route dir. " + pDelDirPath);
                    }
                    Directory.Delete(pDelDirPath, true);
                    if (!GameDataManager.GameDatas.route_version_up_list.Contains(pRouteId))
                    {
                        GameDataManager.GameDatas.route_version_up_list.Add(pRouteId);
                    }
                }
            }

            pThumb = data["thumb"].str;
            if (pThumb != null && pThumb.IndexOf(pSplitStr[0]) != -1)
            {
                pTmpDatas = pThumb.Split(pSplitStr, System.StringSplitOptions.None);
                if (pOldResourceList.ContainsKey(pTmpDatas[0]) && pOldResourceList[pTmpDatas[0]] != pTmpDatas[1])
                {
                    // バージョンアップしたため、サムネイル画像を削除
                    if (s_pInstance.IS_DEBUG)
                    {
                        Debug.Log("version up !!! delete file = " + pTmpDatas[0]);
                    }
                    // When the thumbnail version changes, the route is marked as updated even if
                    // the file path falls outside the local root and is not deleted.
                    if (IsInsideLocalRoot(pLocalRoot, pLocalRoot + "/" + pTmpDatas[0]))
                    {
                        File.Delete(pLocalRoot + "/" + pTmpDatas[0]);
                    }
                    if (!GameDataManager.GameDatas.route_version_up_list.Contains(pRouteId))
                    {
                        GameDataManager.GameDatas.route_version_up_list.Add(pRouteId);
                    }
                }
            }
            s_fCurVerCheckNum++;
        }
        // The counter is lowered before the host object is destroyed; the coroutine reaches this
        // point only after both loops have run.
        s_sVersionCheckNum--;
        UnityEngine.Object.Destroy(parent);
        yield break;
    }


    /// <summary>
    /// Both paths are made absolute, and the root gets exactly one trailing separator, so
    /// "/data/app" does not accept "/data/app2/x" and the root itself does not match. Because the
    /// full path resolves ".." segments, a JSON path like "../x" is rejected.
    /// </summary>
    private static bool IsInsideLocalRoot(string root, string path)
    {
        string pRoot = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string pFull = Path.GetFullPath(path);
        return pFull.StartsWith(pRoot, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// Works like the route version check, but only for files. When targetParamName is empty, each
    /// list element is the path string; otherwise the path is read from that field, and elements
    /// without the field are skipped. A route_id is given only for additional route resources, and
    /// it is marked as updated when any file changed.
    /// </summary>
    static IEnumerator resource_version_check_and_delete_file(JSONObject oldJson, JSONObject newJson, string targetParamName, GameObject parent, string route_id = "")
    {
        yield return null;

        string pLocalRoot = Application.persistentDataPath;

        Dictionary<string, string> pOldResourceList = new Dictionary<string, string>();
        string[] pSplitStr = new string[] { "?ver=" };
        string pValue = string.Empty;

        s_fVerCheckNum += oldJson.list.Count * 2;
        s_fCurVerCheckNum = 0;

        string[] pTmpDatas;

        foreach (JSONObject data in oldJson.list)
        {
            yield return null;
            if (targetParamName == string.Empty)
            {
                pValue = data.str;
            }
            else if (data[targetParamName] == null)
            {
                pValue = null;
            }
            else
            {
                pValue = data[targetParamName].str;
            }
            if (pValue != null && pValue.IndexOf(pSplitStr[0]) != -1)
            {
                pTmpDatas = pValue.Split(pSplitStr, System.StringSplitOptions.None);
                if (pOldResourceList.ContainsKey(pTmpDatas[0]))
                {
                    Debug.Log("daburi ! " + pTmpDatas[0]);
                }
                else
                {
                    pOldResourceList.Add(pTmpDatas[0], pTmpDatas[1]);
                }
            }
            s_fCurVerCheckNum++;
        }

        bool bVersionUpdate = false;
        foreach (JSONObject data in newJson.list)
        {
            yield return null;
            if (targetParamName == string.Empty)
            {
                pValue = data.str;
            }
            else if (data[targetParamName] == null)
            {
                pValue = null;
            }
            else
            {
                pValue = data[targetParamName].str;
            }
            if (pValue != null && pValue.IndexOf(pSplitStr[0]) != -1)
            {
                pTmpDatas = pValue.Split(pSplitStr, System.StringSplitOptions.None);
                
                // Only paths present in both lists with different version tags are deleted; new or
                // removed paths are left alone.
                if (pOldResourceList.ContainsKey(pTmpDatas[0]) && pOldResourceList[pTmpDatas[0]] != pTmpDatas[1])
                {
                    // バージョンアップしたため、サムネイル画像を削除
                    if (s_pInstance.IS_DEBUG)
                    {
                        Debug.Log("version up !!! delete file = " + pTmpDatas[0]);
                    }
                    if (IsInsideLocalRoot(pLocalRoot, pLocalRoot + "/" + pTmpDatas[0]))
                    {
                        File.Delete(pLocalRoot + "/" + pTmpDatas[0]);
                    }
                    bVersionUpdate = true;
                }
            }
            s_fCurVerCheckNum++;
        }
        s_sVersionCheckNum--;
        // Deletion does not depend on the outcome here: bVersionUpdate is set even when the path
        // check prevented the delete.
        if (bVersionUpdate && route_id != string.Empty && !GameDataManager.GameDatas.route_version_up_list.Contains(route_id))
        {
            GameDataManager.GameDatas.route_version_up_list.Add(route_id);
        }

        UnityEngine.Object.Destroy(parent);
        yield break;
    }

    /// <summary>
    /// Switches the current route. It first writes the leaving route's progress into the "user"
    /// route entries of start_up_json, then loads the entering route's progress from those entries,
    /// and then saves. Passing the current id does nothing. An id that is not in s_pRouteList makes
    /// the dictionary lookup throw after the old progress has already been written.
    /// </summary>
    public static void ChangeRoute(string route_id, bool server_request = false)
    {
        GameData pGameData = GameDataManager.s_pInstance.m_pGameData;
        if (pGameData.route_id == route_id) return;

        // 開く前のルートの物を保存
        foreach (JSONObject route_json in GameDataManager.start_up_json["user"]["route"].list)
        {
            if (route_json["route_id"].str == pGameData.route_id)
            {
                if (route_json["scenaio_id"] != null)
                {
                    // The progress values are written back into the JSON as text, and that JSON is
                    // saved as start_up_json_str below, which is how per-route progress persists.
                    route_json["scenaio_id"].str = pGameData.scenario_index.ToString();
                }
                route_json["line"].str = pGameData.action_index.ToString();
                route_json["good_feeling"].str = pGameData.good_feeling.ToString();
                break;
            }
        }

        // 選択ルートのデータ
        s_pSelectRouteData = GameDataManager.s_pRouteList[route_id];

        //　次のルートのデータを設定
        string pValue = string.Empty;
        foreach (JSONObject route_json in GameDataManager.start_up_json["user"]["route"].list)
        {
            if (route_json["route_id"].str == route_id)
            {
                if (route_json["scenaio_id"] != null)
                {
                    pValue = route_json["scenaio_id"].str;
                    // A missing or "0" scenario keeps the current scenario_index rather than
                    // resetting it, while a missing line or good_feeling falls back to 0.
                    if (pValue != null && pValue != "0")
                        pGameData.scenario_index = int.Parse(pValue);
                }
                pGameData.action_index = route_json["line"].str == null ? 0 : int.Parse(route_json["line"].str);
                pGameData.good_feeling = route_json["good_feeling"].str == null ? 0 : int.Parse(route_json["good_feeling"].str);
                break;
            }
        }

        pGameData.start_up_json_str = GameDataManager.start_up_json.ToString();
        pGameData.route_id = route_id;

        // 次のシナリオで読み込む切り替え項目リセット
        pGameData.prev_bg_file_name = pGameData.prev_bgm_file_name = pGameData.prev_chara_file_name = string.Empty;

        SaveData();

        // The server is told about the new selection only when asked; SetStartUpJson never asks.
        if (server_request)
        {
            GameObject userGo = new GameObject("user_update");
            ServerRequest pUserRequest = userGo.AddComponent<ServerRequest>();
            WWWForm pForm = new WWWForm();
            pForm.AddField("select_route_id", route_id);
            pUserRequest.SetParam(ServerRequest.eApi.user_update, pForm, true, true, false);
        }
    }

    /// <summary>
    /// A locale missing from the "lang" table is replaced with the JSON's default language. Without
    /// startup JSON, the requested locale is stored unchecked and no labels are loaded.
    /// </summary>
    public static void SelectLang(string localeText)
    {
        if (start_up_json != null && start_up_json["app"]["lang"][localeText] == null)
        {
            string pLang = start_up_json["app"]["language"].str;
            Debug.Log(string.Format("lang not support = {0}. select = {1}.", localeText, pLang));
            localeText = pLang;
        }
        s_pInstance.m_pGameData.select_lang = localeText;
        if (start_up_json == null)
        {
            Debug.Log("start_up_json is null...");
            return;
        }
        CommonResourceManager.Instance.LoadLabelList(start_up_json["app"]["lang"][localeText]);
    }


    // ローカルファイルから起動時に取得したものを読み込み
    private void load()
    {
        // An empty string, from a missing key or a stored empty value, counts as no save and
        // yields a new GameData.
        string json = PlayerPrefs.GetString(GameConfig.game_data, string.Empty);
        if (json == string.Empty)
        {
            this.m_pGameData = new GameData();
        }
        else
        {
            this.m_pGameData = LitJson.JsonMapper.ToObject<GameData>(json);
            if (this.IS_DEBUG) Debug.Log("load data = " + json);
        }
        if (this.m_pGameData.start_up_json_str == string.Empty)
        {
            GameDataManager.start_up_json = null;
        }
        else
        {
            // Replaying with firstLoad true rebuilds flags and routes from the stored JSON without
            // version checks or saving.
            GameDataManager.SetStartUpJson(new JSONObject(this.m_pGameData.start_up_json_str, -2, false, false), true);
        }

        if (LoadEnd != null) LoadEnd(this.m_pGameData);
    }

    // 各ゲームデータ等を保存
    private void save()
    {
        if (this.m_pGameData != null)
        {
            // The full GameData is serialized and stored as one PlayerPrefs string under the same
            // key that load reads.
            string json = JsonMapper.ToJson(this.m_pGameData);
            if (json != string.Empty)
            {
                if (this.IS_DEBUG) Debug.Log("save data = " + json);
                PlayerPrefs.SetString(GameConfig.game_data, json);
            }
        }
        if (SaveEnd != null) SaveEnd(this.m_pGameData);
    }


    public static void LoadData()
    {
        GameDataManager.s_pInstance.load();
    }

    public static void SaveData()
    {
        GameDataManager.s_pInstance.save();
    }

    // 体力消費
    public static void ConsumeStamina(int action_index, string text)
    {
        if (GameDataManager.s_pInstance == null) return;

        GameData pGameData = GameDataManager.s_pInstance.m_pGameData;
        pGameData.action_index = action_index;
        if (pGameData.route_id != "1")
        {
            pGameData.tap_stamina -= TapConsumeEnergy;
        }
        // At zero or below, stamina is clamped to 0 and the shortage is counted, so tapping while
        // empty counts a shortage every time.
        if (pGameData.tap_stamina <= 0)
        {
            pGameData.tap_stamina = 0;
            pGameData.energy_shortage_count++;//残機不足カウント
            TimeManager.Instance.ResetRecoveryTime();

            // The popup flag is cleared on each shortage and set only on the listed counts.
            // Example: shortages 1, 2, 5, 15 and 30 set it, and 30 resets the count, so the cycle
            // starts again at 1.
            ReviewPopupFlag = false;
            if(ReviewFlag)
            {
                switch(pGameData.energy_shortage_count)
                {
                    case 1:
                    case 2:
                    case 5:
                    case 15: ReviewPopupFlag = true; break;
                    case 30: ReviewPopupFlag = true; pGameData.energy_shortage_count = 0; break;
                }
            }
        }
        if (GameDataManager.s_pInstance.IS_DEBUG) Debug.Log("stamina @" + pGameData.tap_stamina);

        GameDataManager.SaveData();

        // チュートリアルのみスタミナ更新からはずす
        if (pGameData.route_id != "1")
        {
            GameObject userRouteGo = new GameObject("user_route_update");
            ServerRequest pUserRouteRequest = userRouteGo.AddComponent<ServerRequest>();
            WWWForm pForm = new WWWForm();
            pForm.AddField("route_id", pGameData.route_id);
            pForm.AddField("scenario_id", pGameData.scenario_index.ToString());
            pForm.AddField("line", pGameData.action_index.ToString());
            pForm.AddField("line_text", text);
            // The energy field is added as an int here, while RecoveryStamina sends it as text.
            pForm.AddField("energy", pGameData.tap_stamina);
            
            pUserRouteRequest.SetParam(ServerRequest.eApi.user_route_update, pForm, true, true, false);
        }

    }

    // 体力回復
    public static void RecoveryStamina(int recovery_num, bool show_message = true)
    {
        if (recovery_num == 0) return;

        if (GameDataManager.s_pInstance == null) return;

        GameData pGameData = GameDataManager.s_pInstance.m_pGameData;
        if (show_message)
        {
            Hashtable arg = new Hashtable();
            arg.Add("message_text", string.Format(CommonResourceManager.GetLabelText(GameConfig.GetLabelKey(GameConfig.LabelKeys.label_stamina_recovery)), recovery_num));
            PopupController.CallPopup(PopupController.ePopup.MessagePopup, arg);
        }
        //マジックナンバー
        pGameData.tap_stamina += recovery_num;


        GameDataManager.SaveData();

        GameObject userGo = new GameObject("user_update");
        ServerRequest pUserRequest = userGo.AddComponent<ServerRequest>();
        WWWForm pForm = new WWWForm();
        pForm.AddField("energy", pGameData.tap_stamina.ToString());
        pUserRequest.SetParam(ServerRequest.eApi.user_update, pForm, true, true, false);
    }

    /// <summary>
    /// This returns null only before the instance exists; otherwise it can still be null until
    /// LoadData runs.
    /// </summary>
    public static GameData GameDatas
    {
        get
        {
            if (GameDataManager.s_pInstance == null) return null;
            return GameDataManager.s_pInstance.m_pGameData;
        }
    }

    public static bool IsGameData
    {
        get
        {
            return !(GameDataManager.s_pInstance.m_pGameData == null);
        }
    }

    public static PageController.ePage BootPage
    {
        get { return s_eBootPage; }
        set { s_eBootPage = value; }
    }

    /// <summary>
    /// Returns 0 until a route entry has been selected.
    /// </summary>
    public static int SelectedRouteScenarioCount
    {
        get
        {
            if (s_pSelectRouteData == null) return 0;
            return s_pSelectRouteData["scenario"].list.Count;
        }
    }

    public static Dictionary<string, JSONObject> RouteList
    {
        get { return s_pRouteList; }
    }


    /// <summary>
    /// Before any check has added to the total, both counters are 0, and the float division gives
    /// NaN rather than throwing. Example: one check over an old list of 10 gives a total of 20 and
    /// reaches 1.0 only if the new list also has 10 entries.
    /// </summary>
    public static float VersionCheckProgress
    {
        get { return s_fCurVerCheckNum / s_fVerCheckNum; }
    }
}
