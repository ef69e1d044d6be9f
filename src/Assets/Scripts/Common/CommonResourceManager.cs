/*
 * Singleton cache of textures, audio clips, album images and label strings. Load reads texture and
 * audio path lists from JSON and runs resource_load as a coroutine: all textures go to one
 * ResourceLoader batch, then audio files load one at a time. LoadAlbumResource loads album images
 * the same one-at-a-time way. Each download is tracked by sequence index so its completion
 * callback can map the result back to a name. Callbacks raise m_sLoadCount and free a slot in
 * m_sLoadProcessCnt; the coroutines wait on these counters, then set the load-end flag and fire
 * LoadEnd or AlbumLoadEnd. Label text loads synchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 共通リソース管理クラス
/// </summary>
public class CommonResourceManager
{
	public Action LoadEnd;
	public Action AlbumLoadEnd;
	public Action ChangeLanguage;

	//-----------------------------------------------------------------
	// member 
	//-----------------------------------------------------------------
	private Dictionary<string, Texture2D> m_pTextureList;
	private Dictionary<string, AlbumImageData> m_pAlbumImageList;
	/// <summary>
	/// Maps a ResourceLoader sequence index to the file name or album key it was started for;
	/// completion callbacks look names up here. It is cleared at the start of each load coroutine.
	/// </summary>
	private Dictionary<int, string> m_pLoadFileNameList = new Dictionary<int, string>();
	private Dictionary<string, AudioClip> m_pAudioList;
	private Dictionary<string, string> m_pLabelTextList;

	private int m_sLoadCount;
	private int m_sTextureLoadNum;
	private int m_sAlbumLoadNum;
	private int m_sAudioLoadNum;

	private string m_pLoadFileName;

	private bool m_bLoad;

	/// <summary>
	/// With a cap of 1, audio files and album images load strictly one at a time.
	/// </summary>
	private const int MAX_LOAD_PROCESS_COUNT = 1;
	private int m_sLoadProcessCnt;
	private int m_sLoadProcessNum;

	/// <summary>
	/// Static and shared by both load paths, so IsLoading reports true from startup until either
	/// coroutine finishes.
	/// </summary>
	private static bool s_bLoadEnd;

	/// <summary>
	/// Floats, so Progress divides without integer truncation.
	/// </summary>
	private float m_fAllResNum;
	private float m_fLoadNum;

	private JSONObject m_pTextureJsonDatas;
	private JSONObject m_pAlbumJsonDatas;
	private JSONObject m_pAudioJsonDatas;

	private bool IS_DEBUG = false;
	/// <summary>
	/// コンストラクタ
	/// </summary>
	private CommonResourceManager()
	{
		this.m_pTextureList = new Dictionary<string, Texture2D>();
		this.m_pAlbumImageList = new Dictionary<string, AlbumImageData>();
		this.m_pAudioList = new Dictionary<string, AudioClip>();
		this.m_pLabelTextList = new Dictionary<string, string>();
		this.m_sLoadCount = 0;
	}

	/// <summary>
	/// 共通リソース管理クラスのシングルトンオブジェクト
	/// </summary>
	private static CommonResourceManager s_pInstance = new CommonResourceManager();

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// Resets the load flag and empties the texture, album and audio caches; label text is left
		// as it is.
		s_bLoadEnd = false;
		this.m_pTextureList.Clear();
		this.m_pAlbumImageList.Clear();
		this.m_pAudioList.Clear();
	}

	/// <summary>
	/// リソースの読み込み
	/// </summary>
	public void Load(JSONObject resource_list)
	{
		m_pTextureJsonDatas = resource_list["texture"];
		m_sTextureLoadNum = m_pTextureJsonDatas.Count;
		// Audio is optional; the texture list is read unconditionally.
		if(resource_list["audio"] != null)
		{
			m_pAudioJsonDatas = resource_list["audio"];
			m_sAudioLoadNum = m_pAudioJsonDatas.Count;
		}

		m_fAllResNum = m_sTextureLoadNum + m_sAudioLoadNum;
		m_fLoadNum = 0f;

		// The class is not a MonoBehaviour, so a temporary GameObject hosts the coroutine and is
		// destroyed when the coroutine ends.
		GameObject pLoadObj = new GameObject("LoadObj");
		MonoBehaviour pMono = pLoadObj.AddComponent<MonoBehaviour>();
		pMono.StartCoroutine(resource_load(pLoadObj));
	}

	/// <summary>
	/// リソースの読み込み
	/// </summary>
	/// <param name="parent"></param>
	/// <returns></returns>
	private IEnumerator resource_load(GameObject parent)
	{
		// Skips one frame, so the work below starts on the frame after Load returns.
		yield return null;
		this.m_pLoadFileNameList.Clear();
		int pTargetIndex = -1;
		this.m_sLoadCount = 0;
		this.m_sLoadProcessCnt = 0;
		this.m_sLoadProcessNum = 0;

		List<string> pTexList = new List<string>();
		string pPath = string.Empty;
		// Sequence keys are predicted as this index plus 1, 2, 3 and so on. OnTextureLoadEnd finds
		// file names by the seqIndex it receives, so these keys must match the indices the batch
		// loader assigns.
		int pStartIndex = ResourceLoader.SequenceIndex;

		for (int i = 0; i < this.m_sTextureLoadNum; i++)
		{
			// Each texture takes a process slot and each texture callback returns one, so after
			// all callbacks the counter is back to zero for the audio cap.
			this.m_sLoadProcessCnt++;
			this.m_sLoadProcessNum++;

			pPath = m_pTextureJsonDatas[i].str;
			// Drops any query string: "tex/a.png?v=2" becomes "tex/a.png", which is also the cache
			// key.
			pTargetIndex = pPath.IndexOf("?");
			if(pTargetIndex != -1)
			{
				pPath = pPath.Substring(0, pTargetIndex);
			}

			this.m_pLoadFileNameList.Add(++pStartIndex, pPath);
			pTexList.Add(pPath);

			if(this.IS_DEBUG)
			{
				Debug.Log(string.Format("add tex : seq = {0} , img = {1}", pStartIndex, pPath));
			}

		}

		GameObject pObj = new GameObject("TextureLoader");
		{
			ResourceLoader pScript = pObj.AddComponent<ResourceLoader>();

			pScript.TextureLoadEnd += OnTextureLoadEnd;
			pScript.DownLoad(ResourceLoader.eResourceType.texture, pTexList, true);
		}

		// Waits until one callback per listed texture has arrived, whether or not the texture was
		// null.
		while (this.m_sLoadCount < this.m_sTextureLoadNum)
		{
			yield return null;
		}

		this.m_sLoadCount = 0;
		this.m_sLoadProcessNum = 0;
		// Starts a new audio download only when no other is outstanding; otherwise it yields a
		// frame and checks again as callbacks free the slot.
		while (this.m_sLoadCount < m_sAudioLoadNum)
		{
			// 最大処理数以下の場合
			if (this.m_sLoadProcessCnt < MAX_LOAD_PROCESS_COUNT)
			{
				if(this.m_sLoadProcessNum < m_sAudioLoadNum)
				{
					this.m_sLoadProcessCnt++;
					this.m_pLoadFileName = m_pAudioJsonDatas[this.m_sLoadProcessNum].str;

					GameObject pObj2 = new GameObject("AudioLoader");
					ResourceLoader pScript = pObj2.AddComponent<ResourceLoader>();
					pScript.AudioLoadEnd += OnAudioLoadEnd;
					pScript.DownLoad(ResourceLoader.eResourceType.audio, this.m_pLoadFileName);
					// The loader's own SeqIndex is recorded so OnAudioLoadEnd can resolve the file
					// name.
					this.m_pLoadFileNameList.Add(pScript.SeqIndex, this.m_pLoadFileName);
					this.m_sLoadProcessNum++;
				}
				else
				{
					yield return null;
				}
			}
			else
			{
				yield return null;
			}
		}

		if (IS_DEBUG)
		{
			Debug.Log("common resource load end...");
			Debug.Log("texture = " + m_sTextureLoadNum);
			Debug.Log("audio = " + m_sAudioLoadNum);
		}

		// The flag is set, then LoadEnd fires, then the host object is destroyed, which ends this
		// coroutine.
		s_bLoadEnd = true;
		if(this.LoadEnd != null)
		{
			this.LoadEnd();
		}

		GameObject.Destroy(parent);
	}

	/// <summary>
	/// テクスチャ読み込み完了処理
	/// </summary>
	/// <param name="seqIndex"></param>
	/// <param name="tex"></param>
	private void OnTextureLoadEnd(int seqIndex, Texture2D tex)
	{
		if (IS_DEBUG)
		{
			Debug.Log(string.Format("load tex : seq = {0} , img = {1}", seqIndex, this.m_pLoadFileNameList[seqIndex]));
		}
		// Null textures are not cached but still count as done; for a duplicate name the first
		// texture is kept.
		if (tex != null && !this.m_pTextureList.ContainsKey(this.m_pLoadFileNameList[seqIndex]))
		{
			this.m_pTextureList.Add(this.m_pLoadFileNameList[seqIndex], tex);
		}
		this.m_sLoadCount++;
		this.m_fLoadNum++;

		this.m_bLoad = false;

		// Frees the process slot that resource_load counts against.
		this.m_sLoadProcessCnt--;

		if (IS_DEBUG)
		{
			Debug.Log(this.m_sLoadCount + "/" + m_sTextureLoadNum);
		}
	}

	/// <summary>
	/// 音声読み込み完了処理
	/// </summary>
	/// <param name="seqIndex"></param>
	/// <param name="clip"></param>
	private void OnAudioLoadEnd(int seqIndex, AudioClip clip)
	{
		// Same contract as OnTextureLoadEnd, for audio: non-null clips are cached, every callback
		// is counted and the slot is freed.
		if (clip != null && !this.m_pAudioList.ContainsKey(this.m_pLoadFileNameList[seqIndex]))
		{
			this.m_pAudioList.Add(this.m_pLoadFileNameList[seqIndex], clip);
		}
		this.m_sLoadCount++;
		this.m_fLoadNum++;

		this.m_bLoad = false;

		this.m_sLoadProcessCnt--;
	}

	/// <summary>
	/// アルバムリソースの読み込み
	/// </summary>
	public void LoadAlbumResource()
	{
		s_bLoadEnd = false;
		this.m_pAlbumImageList.Clear();
		// Album entries come from the startup JSON, and Progress is measured against the album
		// count alone.
		this.m_pAlbumJsonDatas = GameDataManager.start_up_json["app"]["album"];
		this.m_sAlbumLoadNum = m_pAlbumJsonDatas.Count;
		m_fAllResNum = m_sAlbumLoadNum;
		m_fLoadNum = 0f;

		GameObject pLoadObj = new GameObject("LoadObj");
		MonoBehaviour pMono = pLoadObj.AddComponent<MonoBehaviour>();
		pMono.StartCoroutine(album_resource_load(pLoadObj));
	}

	/// <summary>
	/// アルバムリソースの読み込み
	/// </summary>
	/// <param name="parent"></param>
	/// <returns></returns>
	private IEnumerator album_resource_load(GameObject parent)
	{
		// There is no initial frame skip here, so the first download starts inside
		// LoadAlbumResource's StartCoroutine call.
		this.m_pLoadFileNameList.Clear();

		string pPath = string.Empty;
		int pTargetIndex = -1;
		this.m_sLoadCount = 0;
		this.m_sLoadProcessCnt = 0;
		this.m_sLoadProcessNum = 0;
		while (this.m_sLoadCount < m_sAlbumLoadNum)
		{
			// 最大処理数以下の場合
			if (this.m_sLoadProcessCnt < MAX_LOAD_PROCESS_COUNT)
			{
				if (this.m_sLoadProcessNum < m_sAlbumLoadNum)
				{
					this.m_sLoadProcessCnt++;

					// album image
					GameObject pAlbumImageObj = new GameObject("AlbumImageLoader");
					ResourceLoader pAlbumImageScript = pAlbumImageObj.AddComponent<ResourceLoader>();
					pAlbumImageScript.TextureLoadEnd += OnAlbumImageLoadEnd;
					pPath = this.m_pAlbumJsonDatas[this.m_sLoadProcessNum]["resource"].str;
					pTargetIndex = pPath.IndexOf("?");
					if(pTargetIndex != -1)
					{
						pPath = pPath.Substring(0, pTargetIndex);
					}
					pAlbumImageScript.DownLoad(ResourceLoader.eResourceType.texture, pPath);
					// The album key is the path with its folder and ".jpg" removed:
					// "resource/texture/album/x01.jpg" gives "x01".
					this.m_pLoadFileName = pPath.Replace("resource/texture/album/", string.Empty);
					this.m_pLoadFileName = this.m_pLoadFileName.Replace(".jpg", string.Empty);
					if (!this.m_pAlbumImageList.ContainsKey(this.m_pLoadFileName))
					{
						// The entry exists before its image arrives; OnAlbumImageLoadEnd later
						// fills album_image by key.
						this.m_pAlbumImageList.Add(this.m_pLoadFileName, new AlbumImageData(this.m_pLoadFileName));
					}
					this.m_pLoadFileNameList.Add(pAlbumImageScript.SeqIndex, this.m_pLoadFileName);
					this.m_sLoadProcessNum++;
				}
				else
				{
					yield return null;
				}
			}
			else
			{
				yield return null;
			}
		}

		if (IS_DEBUG)
		{
			Debug.Log("album resource load end...");
			Debug.Log("album = " + m_sAlbumLoadNum);
		}

		s_bLoadEnd = true;
		if(this.AlbumLoadEnd != null)
		{
			this.AlbumLoadEnd();
		}

		GameObject.Destroy(parent);
	}

	/// <summary>
	/// アルバム画像読み込み完了処理
	/// </summary>
	/// <param name="seqIndex"></param>
	/// <param name="tex"></param>
	private void OnAlbumImageLoadEnd(int seqIndex, Texture2D tex)
	{
		if (IS_DEBUG)
		{
			Debug.Log(string.Format("load tex : seq = {0} , img = {1}", seqIndex, this.m_pLoadFileNameList[seqIndex]));
		}
		if (tex != null)
		{
			// Finds the entry created in album_resource_load through the key saved for this
			// sequence index.
			this.m_pAlbumImageList[this.m_pLoadFileNameList[seqIndex]].album_image = tex;
		}
		this.m_sLoadCount++;
		this.m_fLoadNum++;

		this.m_bLoad = false;

		this.m_sLoadProcessCnt--;
	}

	/// <summary>
	/// アルバムサムネイル画像読み込み完了処理
	/// </summary>
	/// <param name="seqIndex"></param>
	/// <param name="tex"></param>
	private void OnAlbumThumbLoadEnd(int seqIndex, Texture2D tex)
	{
		if (tex != null)
		{
			// Fills thumb_image for the same key and uses the same counters and slot as the other
			// callbacks.
			this.m_pAlbumImageList[this.m_pLoadFileNameList[seqIndex]].thumb_image = tex;
		}
		this.m_sLoadCount++;
		this.m_fLoadNum++;

		this.m_bLoad = false;

		this.m_sLoadProcessCnt--;
	}

	/// <summary>
	/// ラベルリストの読み込み
	/// </summary>
	/// <param name="lang_json"></param>
	public void LoadLabelList(JSONObject lang_json)
	{
		this.m_pLabelTextList.Clear();

		string pValue = string.Empty;
		int pTargetIndex = -1;
		foreach (string key in lang_json.keys)
		{
			// Entries with no string value are skipped; a "?ver=" suffix is cut, so "a.png?ver=5"
			// is stored as "a.png".
			pValue = lang_json[key].str;

			if (pValue == null)
			{
				continue;
			}
			else
			{
				pTargetIndex = pValue.IndexOf("?ver=");
				if (pTargetIndex != -1)
				{
					pValue = pValue.Substring(0, pTargetIndex);
				}
			}

			this.m_pLabelTextList.Add(key, pValue);
		}

		// ChangeLanguage fires only after the whole table has been rebuilt.
		if(this.ChangeLanguage != null)
		{
			this.ChangeLanguage();
		}
	}
	#region get用メゾット

	/// <summary>
	/// テクスチャの取得
	/// </summary>
	/// <param name="fileName"></param>
	/// <returns></returns>
	public static Texture2D GetTexture(string fileName)
	{
		// Returns null for any name not cached, including textures that OnTextureLoadEnd skipped
		// because they were null.
		if(s_pInstance == null)
		{
			return null;
		}
		if (s_pInstance.m_pTextureList.ContainsKey(fileName))
		{
			return s_pInstance.m_pTextureList[fileName];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// オーディオクリップの取得
	/// </summary>
	/// <param name="fileName"></param>
	/// <returns></returns>
	public AudioClip GetAudioClip(string fileName)
	{
		// Reads the singleton's cache rather than this instance's fields.
		if (s_pInstance == null)
		{
			return null;
		}
		if (s_pInstance.m_pAudioList.ContainsKey(fileName))
		{
			return s_pInstance.m_pAudioList[fileName];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// ラベルキー情報の取得
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public static string GetLabelText(string key)
	{
		if (s_pInstance == null)
		{
			return string.Empty;
		}

		// A missing key yields an empty string rather than null.
		if (s_pInstance.m_pLabelTextList.ContainsKey(key))
		{
			return s_pInstance.m_pLabelTextList[key];
		}
		else
		{
			return string.Empty;
		}
	}
	#endregion

	#region プロパティ
	
	/// <summary>
	/// 現在のプログレス取得
	/// </summary>
	public float Progress
	{
		// For example, 3 of 12 resources done gives 0.25; with nothing listed this is 0/0, which
		// is NaN.
		get { return this.m_fLoadNum / this.m_fAllResNum; }
	}
	
	/// <summary>
	/// 自身のインスタンス取得
	/// </summary>
	public static CommonResourceManager Instance
	{
		get { return s_pInstance; }
	}

	/// <summary>
	/// テクスチャの所持数
	/// </summary>
	public static int TextureCount
	{
		get { return s_pInstance.m_sTextureLoadNum; }
	}
	
	/// <summary>
	/// オーディオの所持数
	/// </summary>
	public static int AudioCount
	{
		get { return s_pInstance.m_sAudioLoadNum; }
	}

	/// <summary>
	/// ロード状態
	/// </summary>
	public static bool IsLoading
	{
		// True until a load coroutine finishes, including before any load has started.
		get { return !s_bLoadEnd; }
	}

	/// <summary>
	/// アルバムリストの取得
	/// </summary>
	public static Dictionary<string, AlbumImageData> AlbumDataList
	{
		// Returns the live dictionary, so callers see entries fill in as album images arrive.
		get { return s_pInstance.m_pAlbumImageList; }
	}

	/// <summary>
	/// ラベルリストの取得
	/// </summary>
	public static Dictionary<string, string> LabelTextList
	{
		get { return s_pInstance.m_pLabelTextList; }
	}
	#endregion // プロパティ
}
