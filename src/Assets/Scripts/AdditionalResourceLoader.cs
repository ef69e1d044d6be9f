/*
 * Downloads and unpacks the extra resources of story routes, one route at a time. Load queues a
 * route id and starts the load coroutine only when the queue was empty. load runs load_route for
 * the head of the queue, removes it, and repeats until the queue is empty; it then resets the
 * counters and raises LoadEnd. load_route first downloads and unpacks the route's scenario zip,
 * then downloads its additional asset files, each time waiting on m_sWaitNum, which the download
 * callbacks count down. m_fAllNum and m_fLoadNum accumulate over every queued route, so Progress
 * covers the whole batch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

/// <summary>
/// ルートの追加リソース（シナリオzip・追加アセット）のダウンロードと展開
/// </summary>
public class AdditionalResourceLoader : MonoBehaviour
{
    private const float BACKGROUND_LOAD_DELAY = 0.05f;  // バックグラウンド時のファイル間の待ち（秒）

    public System.Action LoadEnd;

    private static AdditionalResourceLoader s_pInstance;

    /// <summary>
    /// The head entry is the route being loaded and stays in the list until its load_route
    /// finishes, so the Contains check in Load also rejects the route already in progress.
    /// </summary>
    private List<string> m_pRouteIdList = new List<string>();   // ロード待ちのルート
    private bool m_bBackground;
    private float m_fAllNum;
    private float m_fLoadNum;
    /// <summary>
    /// Downloads still pending for the current step; load_route yields each frame until the
    /// BytesLoadEnd callbacks bring it to zero.
    /// </summary>
    private int m_sWaitNum;
    private bool m_bUnpack;

    public static AdditionalResourceLoader Instance
    {
        get { return s_pInstance; }
    }

    // 進捗 0～1
    public float Progress
    {
        // Reports 1 when nothing is counted, including after load resets both counters; e.g., 3 of
        // 4 files done gives 3 / 4 = 0.75.
        get { return m_fAllNum <= 0f ? 1f : m_fLoadNum / m_fAllNum; }
    }

    void Awake()
    {
        s_pInstance = this;
    }

    public void Load(string route_id, bool background)
    {
        // The first route of a batch sets the mode. A later foreground request switches the rest
        // of the batch to foreground, but a later background request never switches it back.
        if (m_pRouteIdList.Count == 0)
        {
            m_bBackground = background;
        }
        else if (!background)
        {
            m_bBackground = false;
        }

        // ロード中・待ちのルートは重ねない
        if (m_pRouteIdList.Contains(route_id))
        {
            return;
        }
        m_pRouteIdList.Add(route_id);
        // Only the first queued route starts the coroutine; later ones are picked up by the loop
        // already running.
        if (m_pRouteIdList.Count == 1)
        {
            StartCoroutine(load());
        }
    }

    private IEnumerator load()
    {
        while (m_pRouteIdList.Count > 0)
        {
            yield return StartCoroutine(load_route(m_pRouteIdList[0]));
            m_pRouteIdList.RemoveAt(0);
        }
        // The counters are reset only after the whole queue drains, so routes queued mid-batch add
        // to the same totals.
        m_fAllNum = m_fLoadNum = 0f;

        if (LoadEnd != null)
        {
            LoadEnd();
        }
    }

    private IEnumerator load_route(string route_id)
    {
        string pScript = null;
        if (GameDataManager.RouteList.ContainsKey(route_id) && GameDataManager.RouteList[route_id]["script"] != null)
        {
            pScript = GameDataManager.RouteList[route_id]["script"].str;
        }

        // 追加アセット
        List<string> pFileList = new List<string>();
        JSONObject pAdditional = GameDataManager.start_up_json["route"]["additional_resources"];
        if (pAdditional != null && pAdditional["routes"] != null && pAdditional["routes"][route_id] != null)
        {
            foreach (JSONObject data in pAdditional["routes"][route_id].list)
            {
                // Drops a version query, e.g., "img/a.png?ver=3" becomes "img/a.png".
                int pIndex = data.str.IndexOf("?ver=");
                pFileList.Add(pIndex == -1 ? data.str : data.str.Substring(0, pIndex));
            }
        }

        // This route's file count, plus one for a script, is added to the batch total before any
        // callback can raise m_fLoadNum.
        m_fAllNum += pFileList.Count + (pScript == null ? 0 : 1);
        // Reset per route so a previous route's unpack result cannot mark this route as unpacked.
        m_bUnpack = false;

        // シナリオzip ダウンロード・展開
        if (pScript != null)
        {
            int pIndex = pScript.IndexOf("?");
            if (pIndex != -1)
            {
                pScript = pScript.Substring(0, pIndex);
            }
            string pZipPath = Application.persistentDataPath + "/" + pScript;
            if (File.Exists(pZipPath))
            {
                File.Delete(pZipPath);
            }

            m_sWaitNum = 1;
            ResourceLoader pLoader = new GameObject("RouteScriptLoader").AddComponent<ResourceLoader>();
            pLoader.BytesLoadEnd += (seqIndex, bytes) =>
            {
                if (bytes != null)
                {
                    // The target folder is the zip path without ".zip", e.g., ".../route1.zip"
                    // unpacks into ".../route1".
                    m_bUnpack = unpack(bytes, pZipPath.Replace(".zip", string.Empty));
                }
                else
                {
                    Debug.Log("route script load failed. " + pScript);
                }
                // Counted as loaded even when the download failed, so the wait loop below ends and
                // the asset files are still fetched.
                m_fLoadNum++;
                m_sWaitNum--;
            };
            pLoader.DownLoad(ResourceLoader.eResourceType.bytes, pScript);
            while (m_sWaitNum > 0)
            {
                yield return null;
            }
            if (File.Exists(pZipPath))
            {
                File.Delete(pZipPath);
            }
        }

        if (pFileList.Count > 0)
        {
            m_sWaitNum = pFileList.Count;
            GameObject pObj = new GameObject("AdditionalResourceLoader");
            ResourceLoader pLoader = pObj.AddComponent<ResourceLoader>();
            pLoader.BytesLoadEnd += (seqIndex, bytes) =>
            {
                m_fLoadNum++;
                m_sWaitNum--;
            };
            // All files go in one call, and each per-file callback takes one off m_sWaitNum.
            pLoader.DownLoad(ResourceLoader.eResourceType.bytes, pFileList, true, m_bBackground ? BACKGROUND_LOAD_DELAY : 0f);
            while (m_sWaitNum > 0)
            {
                yield return null;
            }
            Destroy(pObj);
        }

        // シナリオを展開できたら（シナリオが無いルートも）バージョンアップ対象から外す
        if ((m_bUnpack || pScript == null) && GameDataManager.GameDatas.route_version_up_list.Remove(route_id))
        {
            GameDataManager.SaveData();
        }
    }

    // zipを dirPath 以下に展開
    private static bool unpack(byte[] bytes, string dirPath)
    {
        try
        {
            using (ZipArchive pZip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in pZip.Entries)
                {
                    string pPath = Path.Combine(dirPath, entry.FullName);
                    // An entry with an empty Name is a folder entry and only creates its
                    // directory.
                    if (entry.Name == string.Empty)
                    {
                        Directory.CreateDirectory(pPath);
                        continue;
                    }
                    // Parent folders are created for every file because an archive need not list
                    // folder entries; existing files are overwritten.
                    Directory.CreateDirectory(Path.GetDirectoryName(pPath));
                    entry.ExtractToFile(pPath, true);
                }
            }
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("route script unpack failed. " + e.Message);
            return false;
        }
    }
}
