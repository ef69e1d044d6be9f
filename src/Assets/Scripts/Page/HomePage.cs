/*
 * Runs the home page. It fades in the start and character select buttons and slides a route
 * selection panel between a hidden and a shown height. It also builds a horizontal list of route
 * thumbnails from GameDataManager.RouteList, downloading each thumbnail and attaching it when its
 * loader reports back. Initialize receives the page arguments before Start, and Update keeps the
 * button layout in step with the screen orientation. The start button, or confirming a different
 * route, first downloads extra resources when needed, with Update showing progress each frame, and
 * then loads the "Adventure" scene. Language change events relabel route names and reload the app
 * name texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Torsato.Lib;

/// <summary>
/// タイトルページ
/// </summary>
public class HomePage : TorsatoBasePage
{
	public UITexture StartBtnTex;
	public UITexture CharaSelectBtnTex;

	public float ShowSpeed = 10f;
	/// <summary>
	/// The panel's y moves between DefHeight (hidden) and ShowHeight (shown) at MoveSpeed units per
	/// second.
	/// </summary>
	public float CharaSelectContentsDefHeight = -1337f;
	public float CharaSelectContentsShowHeight;
	public float CharaSelectContentsMoveSpeed = 100f;

	/// <summary>
	/// キャラ選択 ADVLIST 
	/// </summary>
	public Transform CharaSelectContentsTra;

	//	ログインユーザーの選択言語によって split 画像が変わる
	public TextureSetter AppNameTextureSetter;

	public Transform BtnContainerTra;
	public RotateBgScaler AppName_RotateBgScalerCom;
	public RotateBgScaler Layer2_RotateBgScalerCom;
	public RotateBgScaler Layer3_RotateBgScalerCom;
	public BgAccMvCtrl AppName_BgAccMvCtrlCom;
	public BgAccMvCtrl Layer2_BgAccMvCtrlCom;
	public BgAccMvCtrl Layer3_BgAccMvCtrlCom;
	public Vector2 BtnContainer_PortraitPos = new Vector2(0f, -200f);
	public Vector2 AppName_PortraitPos = new Vector2(0f, -667f);
	public Vector2 Layer2_PortraitPos = new Vector2(0f, -667f);
	public Vector2 Layer3_PortraitPos = new Vector2(0f, -667f);
	public Vector2 BtnContainer_LandscapePos = new Vector2(780f, -460f);
	public Vector2 AppName_LandscapePos = new Vector2(-373f, -667f);
	public Vector2 Layer2_LandscapePos = new Vector2(-569f, -1319f);
	public Vector2 Layer3_LandscapePos = new Vector2(546f, -793f);
	private bool m_bPortrait;
	/// <summary>
	/// Forces setBtnLayout to place the buttons on the first Update, even when orientation matches
	/// the default.
	/// </summary>
	private bool m_bInit = true;

	public GameObject RouteThumbTemplateObj;
	public UIScrollView ScrollViewCom;

	private bool m_bShowAnim;
	private bool m_bIsMove;
	private bool m_bCharaContents;
	private Vector2 m_vCurPos;

	private class RouteThumbContents
	{
		public GameObject ContentsObj;
		public UITexture BgTex;
		public UITexture ImgTex;
		public UITexture FrameTex;
		public UILabel NameLbl;
		public UILabel NowPlayingLbl;
		public UIDragScrollView DragScrollView;

		public RouteThumbContents( GameObject obj, JSONObject json )
		{
			ContentsObj = obj;

			Transform tra = obj.transform;
			DragScrollView = tra.GetComponent<UIDragScrollView>();
			BgTex = tra.FindChild( "Bg" ).GetComponent<UITexture>();
			ImgTex = tra.FindChild( "Img" ).GetComponent<UITexture>();
			FrameTex = tra.FindChild( "Frame" ).GetComponent<UITexture>();
			NameLbl = tra.FindChild( "Name" ).GetComponent<UILabel>();
			NowPlayingLbl = tra.FindChild( "NowPlaying" ).GetComponent<UILabel>();
		}
		public bool Visible
		{
			set{ ContentsObj.SetActive( value ); }
			get{ return ContentsObj.activeInHierarchy; }
		}
	}
	/// <summary>
	/// Keyed by route id string ("1", "2", …); m_pTexLoadList maps each loader's SeqIndex to the
	/// route id, so OnTextureLoadEnd can find the matching thumbnail.
	/// </summary>
	private Dictionary<string,RouteThumbContents> m_pChoseRouteList;
	private Dictionary<int,string> m_pTexLoadList;
	/// <summary>
	/// Holds the route waiting for confirmation; cleared when the message popup closes.
	/// </summary>
	private string m_pSelectedRouteIndex = string.Empty;

	private GameData m_pGameData;
	private bool m_bLoadAdditionalResource;
	private bool m_bShowChoseRouteWindow;


	private void OnEnable()
	{
		CommonResourceManager.Instance.ChangeLanguage += OnChangeLanguage;
	}
	
	private void OnDisable()
	{
		CommonResourceManager.Instance.ChangeLanguage -= OnChangeLanguage;
	}

	private void OnChangeLanguage()
	{
		foreach( KeyValuePair<string,RouteThumbContents> data in m_pChoseRouteList )
		{
			JSONObject name = GameDataManager.RouteList[data.Key]["name"][m_pGameData.select_lang];
			// "Comming Soon" is also the marker OnClickRouteThumb checks to refuse a route, so the
			// text must match exactly.
			data.Value.NameLbl.text = ( name != null && name.str != string.Empty ) ? name.str : "Comming Soon";
		}
		
		AppNameTextureSetter.TextureKeyName = CommonResourceManager.GetLabelText( "img_home_app_name" );
		AppNameTextureSetter.Reload();
	}

	public override void Initialize( Hashtable args )
	{
		// Only whether a non-null value exists under the key matters; the value itself is not
		// read.
		if( args["show_choise_route_window"] != null )
		{
			m_bShowChoseRouteWindow = true;
		}
	}

	protected override void Start()
	{
		base.Start();

		m_pGameData = GameDataManager.GameDatas;

		StartBtnTex.alpha = 0f;
		CharaSelectBtnTex.alpha = 0f;
		m_bShowAnim = false;
		m_bCharaContents = m_bIsMove = false;

		// The panel always starts at the hidden height, whatever the prefab sets.
		m_vCurPos = CharaSelectContentsTra.localPosition;
		m_vCurPos.y = CharaSelectContentsDefHeight;
		CharaSelectContentsTra.localPosition = m_vCurPos;

		Layer2_BgAccMvCtrlCom.LandscapeMvRate = 1f;
		Layer3_BgAccMvCtrlCom.LandscapeMvRate = 1f;
		AppName_BgAccMvCtrlCom.LandscapeMvRate = 1f;

		Layer2_BgAccMvCtrlCom.Initialize( Layer2_PortraitPos, Layer2_LandscapePos );
		Layer3_BgAccMvCtrlCom.Initialize( Layer3_PortraitPos, Layer3_LandscapePos );
		AppName_BgAccMvCtrlCom.Initialize( AppName_PortraitPos, AppName_LandscapePos );

		Layer2_RotateBgScalerCom.SetLandscapeScale( 1.5f );
		Layer3_RotateBgScalerCom.SetLandscapeScale( 1.5f );


		m_pChoseRouteList = new Dictionary<string, RouteThumbContents>();
		m_pTexLoadList = new Dictionary<int, string>();
		JSONObject json = null;
		string route_index_str = string.Empty;
		RouteThumbContents contents = null;
		string url = string.Empty;
		int questionMarkIndex = -1;

		// Route keys are built as i+1, so RouteList must hold keys "1" to "Count". For i=2 the key
		// is "3" and the thumbnail sits at x = 820.
		for( int i = 0, max = GameDataManager.RouteList.Count; i < max; i ++ )
		{
			GameObject contentsObj = Instantiate( RouteThumbTemplateObj ) as GameObject;
			if( contentsObj == null ){ continue; }
			route_index_str = (i + 1).ToString();

			json = GameDataManager.RouteList[route_index_str];
			contentsObj.name = "RouteThumb" + route_index_str;
			contentsObj.transform.parent = ScrollViewCom.transform;
			contentsObj.transform.localScale = Vector2.one;
			contentsObj.transform.localPosition = new Vector2( i * 410f, 0 );

			contents = new RouteThumbContents( contentsObj, json );
			if( json["name"][m_pGameData.select_lang] != null && json["name"][m_pGameData.select_lang].str != string.Empty )
			{
				contents.NameLbl.text = json["name"][m_pGameData.select_lang].str;
			}
			else
			{
				contents.NameLbl.text = "Comming Soon";
			}
			contents.DragScrollView.scrollView = ScrollViewCom;
			// The "now playing" label shows only on the route stored in the save data.
			contents.NowPlayingLbl.enabled = route_index_str == m_pGameData.route_id;
			m_pChoseRouteList.Add( route_index_str,  contents);

			GameObject loaderObj = new GameObject( "thumb loader" );
			ResourceLoader loader = loaderObj.AddComponent<ResourceLoader>();
			loader.TextureLoadEnd += OnTextureLoadEnd;
			url = json["thumb"].str;
			// Any query string is removed before downloading: "a.png?v=2" becomes "a.png".
			questionMarkIndex = url.IndexOf( "?" );
			if( questionMarkIndex != -1 )
			{
				url = url.Substring( 0, questionMarkIndex );
			}
			loader.DownLoad( ResourceLoader.eResourceType.texture, url );
			// Each loader's sequence number is linked to its route so the texture callback can
			// find the thumbnail.
			m_pTexLoadList.Add( loader.SeqIndex, route_index_str );	

		}
		Destroy( RouteThumbTemplateObj );
		ScrollViewCom.ResetPosition();

		// Runs after the thumbnails exist, so the panel opens already filled.
		if( m_bShowChoseRouteWindow )
		{
			OnClickChoseRouteBtn();
		}

		AppNameTextureSetter.TextureKeyName = CommonResourceManager.GetLabelText( "img_home_app_name" );
	}


	/// <summary>
	/// Callbacks whose sequence number was not registered are ignored.
	/// </summary>
	private void OnTextureLoadEnd( int seqIndex, Texture2D tex )
	{
		if( m_pTexLoadList.ContainsKey( seqIndex ) )
		{
			m_pChoseRouteList[ m_pTexLoadList[seqIndex] ].ImgTex.mainTexture = tex;
		}
	}
	
	
	private void setBtnLayout( bool isPortrait, bool init = false )
	{
		// Moves the buttons only when orientation changes or on the first call, then remembers the
		// new orientation.
		if( m_bPortrait != isPortrait || init )
		{
			if( isPortrait )
			{
				BtnContainerTra.localPosition = BtnContainer_PortraitPos;
			}
			else
			{
				BtnContainerTra.localPosition = BtnContainer_LandscapePos;
				
			}
			m_bPortrait = isPortrait;
		}
	}

	// ===================================================================== //
	// Inherit functions
	// ===================================================================== //
	protected override void Update()
	{
		base.Update();

		if( m_bShowAnim == false )
		{
			// CharaSelectBtnTex.alpha is raised and StartBtnTex.alpha copies it. With ShowSpeed
			// 10, both reach 1 after about 0.1 s, then are clamped and the fade stops.
			StartBtnTex.alpha = CharaSelectBtnTex.alpha += ShowSpeed * Time.deltaTime;
			if( StartBtnTex.alpha >= 1f )
			{
				CharaSelectBtnTex.alpha = StartBtnTex.alpha = 1f;
				m_bShowAnim = true;
			}
		}

		if( m_bIsMove )
		{
			m_vCurPos = CharaSelectContentsTra.localPosition;
			if( m_bCharaContents )
			{
				m_vCurPos.y += CharaSelectContentsMoveSpeed * Time.deltaTime;
				// At speed 100, a rise from -1337 to a show height of 0 takes about 13.4 s. On
				// arrival y is clamped and the hidden scroll view comes back.
				if( m_vCurPos.y > CharaSelectContentsShowHeight )
				{
					m_vCurPos.y = CharaSelectContentsShowHeight;
					m_bIsMove = false;

					ScrollViewCom.gameObject.SetActive( true );
				}
			}
			else
			{
				m_vCurPos.y -= CharaSelectContentsMoveSpeed * Time.deltaTime;
				if( m_vCurPos.y < CharaSelectContentsDefHeight )
				{
					m_vCurPos.y = CharaSelectContentsDefHeight;
					m_bIsMove = false;

					ScrollViewCom.gameObject.SetActive( true );
				}
			}
			CharaSelectContentsTra.localPosition = m_vCurPos;
		}

		// The fade and slide above still run when save data is missing; only layout and progress
		// are skipped.
		if( GameDataManager.GameDatas == null )
		{
			return;
		}
		setBtnLayout( GameDataManager.GameDatas.screen_portrait, m_bInit );
		m_bInit = false;

		// ロード進捗程度を画面に反映させる
		if( m_bLoadAdditionalResource )
		{
			// ボタン連打していたら追加コンテンツロード画面が止まったり見えなくなることがあった.
			// そのため毎フレーム進捗を反映させる.
			GameManager.Instance.BootPopupCom.SetProgress( AdditionalResourceLoader.Instance.Progress );
		}
	}


	// ===================================================================== //
	// On clicks
	// ===================================================================== //
	/// <summary>
	/// スタートボタン
	/// </summary>
	public void OnClickStartBtn()
	{
		if( GameManager.BootProcess )
		{
			return;
		}
		
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
		
		// Extra resources are loaded when the saved route has a version update or its scenario
		// must be fetched again.
		if( m_pGameData.route_version_up_list.Contains( m_pGameData.route_id ) || checkScenarioDownload() )
		{
			// 追加アセット・シナリオをダウンロード・展開
			AdditionalResourceLoader.Instance.LoadEnd += OnAdditionalResourceLoadEnd; 
			AdditionalResourceLoader.Instance.Load( m_pGameData.route_id, false );

			GameManager.Instance.BootPopupCom.Initialize();
			m_bLoadAdditionalResource = true;
		}
		else
		{
			OnAdditionalResourceLoadEnd();
		}
	}
	
	/// <summary>
	/// Returns true only when the saved scenario file is missing and its scenario_index is listed
	/// in the route's "scenario" array. Before returning true it deletes the route's directory,
	/// found under persistentDataPath from the "script" name with ".zip" removed.
	/// </summary>
	private bool checkScenarioDownload()
	{
		string path1st = m_pGameData.GetScenarioPath();
		string dataIndex = m_pGameData.scenario_index.ToString();
		if( !System.IO.File.Exists( path1st ) )
		{
			// 保存データシナリオID
			JSONObject json = GameDataManager.RouteList[m_pGameData.route_id]["scenario"];
			foreach( JSONObject indexset in json.list )
			{
				if( indexset.str == dataIndex )
				{
					path1st = Application.persistentDataPath + "/" + GameDataManager.RouteList[m_pGameData.route_id]["script"].str.Replace( ".zip", string.Empty );
					if( System.IO.Directory.Exists( path1st ) )
					{
						System.IO.Directory.Delete( path1st,true );
					}
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// キャラセレクトボタン
	/// </summary>
	public void OnClickChoseRouteBtn()
	{
		// Clicks during a slide are ignored, so direction only flips once the panel has stopped.
		if( m_bIsMove )
		{
			return;
		}

		m_bCharaContents = !m_bCharaContents;
		m_bIsMove = true;

		// The scroll view stays hidden while the panel moves; Update turns it back on when the
		// slide ends.
		ScrollViewCom.gameObject.SetActive( false );

		m_pSoundMng.PlaySe( m_bCharaContents ? SoundManager.eSe.Decide : SoundManager.eSe.Cancel );
		
	}

	public void OnClickRouteThumb( GameObject obj )
	{
		string objectName = obj.name;
		if( objectName.IndexOf( "RouteThumb" ) == -1 )
		{
			return;
		}

		// "RouteThumb" is 10 characters, so "RouteThumb3" gives route id "3".
		m_pSelectedRouteIndex = objectName.Remove( 0, 10 );

		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );

		// 現在のルートが選択されたら何もしない
		if( m_pSelectedRouteIndex == m_pGameData.route_id )
		{
			return;
		}

		if( m_pChoseRouteList[m_pSelectedRouteIndex].NameLbl.text == "Comming Soon" )
		{
			return;
		}
				
		Hashtable param = new Hashtable();
		param.Add( "message_text", CommonResourceManager.GetLabelText( "label_route_chose_confirm" ) );
		// OK runs OnChangeRoute; closing the popup runs OnCloseMsgPopup, which clears the
		// selection and shows the scroll view again.
		param.Add( "ok_btn_callback", (System.Action)OnChangeRoute );
		param.Add( "bg_color", Color.black );
		PopupController.CallPopup( PopupController.ePopup.MessagePopup, param, OnCloseMsgPopup );
	
		ScrollViewCom.gameObject.SetActive( false );
	}

	/// <summary>
	/// ルート変更OK
	/// </summary>
	private void OnChangeRoute()
	{
		// 選択したルートが保存データのルートと違っている場合はプレイデータ初期化
		GameDataManager.ChangeRoute( m_pSelectedRouteIndex, true );
		// Toggles the panel back toward hidden; it is ignored if the panel is still sliding.
		OnClickChoseRouteBtn();

		if( m_pGameData.route_version_up_list.Contains( m_pSelectedRouteIndex ) || checkScenarioDownload() )
		{
			// 追加アセット・シナリオをダウンロード・展開
			AdditionalResourceLoader.Instance.LoadEnd += OnAdditionalResourceLoadEnd; 
			AdditionalResourceLoader.Instance.Load( m_pSelectedRouteIndex, false );
			
			GameManager.Instance.BootPopupCom.Initialize();
			m_bLoadAdditionalResource = true;
		}
		else
		{
			OnAdditionalResourceLoadEnd();
		}
	}
	
	/// <summary>
	/// 追加アセットのローディング完了
	/// </summary>
	private void OnAdditionalResourceLoadEnd()
	{
		// Also runs on the direct call path, where removing an unsubscribed handler does nothing.
		AdditionalResourceLoader.Instance.LoadEnd -= OnAdditionalResourceLoadEnd;
		
		// Clears the selected route and shows the scroll view before the scene changes.
		OnCloseMsgPopup();
		
		Application.LoadLevel( "Adventure" );
	}
	private void OnCloseMsgPopup()
	{
		m_pSelectedRouteIndex = string.Empty;
		ScrollViewCom.gameObject.SetActive( true );
	}
}
