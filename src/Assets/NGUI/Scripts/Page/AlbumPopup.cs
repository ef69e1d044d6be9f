/*
 * Shows every loaded album image in a scroll view as a clone of a template, with a mosaic cover
 * over each image whose id is not in the saved release list. If album data is already loaded,
 * Start builds the list at once. Otherwise it subscribes to AlbumLoadEnd, starts the load and
 * builds the list when the event fires. The scale-up button reads the entry's index from its
 * object name and, for unlocked entries, opens StillPopup with the image. Closing StillPopup calls
 * the album popup again for the current orientation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Torsato.Lib;

public class AlbumPopup : TorsatoBasePopup
{
	/// <summary>
	/// Wraps one clone and expects children named "ScaleUpBtn", "Img" and "Mosaic". The Img widget
	/// is sized to the image's pixel width and height.
	/// </summary>
	private class AlbumContents
	{
		public GameObject ContentsObj;
		public UIDragScrollView DragScrollView;
		public UIButton ScaleUpBtn;
		public UITexture ImgTex;
		public UITexture MosaicTex;
		public string Album_id;
		
		public AlbumContents( GameObject obj, AlbumImageData album_data )
		{
			ContentsObj = obj;
			DragScrollView = obj.GetComponent<UIDragScrollView>();
			
			Transform tra = obj.transform;
			ScaleUpBtn = tra.FindChild( "ScaleUpBtn" ).GetComponent<UIButton>();
			ImgTex = tra.FindChild( "Img" ).GetComponent<UITexture>();
			MosaicTex = obj.transform.FindChild( "Mosaic" ).GetComponent<UITexture>();

			ImgTex.mainTexture = album_data.album_image;
			ImgTex.width = album_data.album_image.width;
			ImgTex.height = album_data.album_image.height;

			Album_id = album_data.id;
		}

		/// <summary>
		/// Unlocking is one-way: the mosaic object is destroyed, and IsLock reads false from then
		/// on.
		/// </summary>
		public void DisableMosaic()
		{
			Destroy( MosaicTex.gameObject );
			MosaicTex = null;
		}

		public bool IsLock
		{
			get{ return MosaicTex != null; }
		}
	}

	public UILabel LoadingTextLbl;

	public GameObject AlbumContainerTemplateObj;
	public UIScrollView ScrollViewCom;

	private AlbumContents[] m_pAlbumContents;
	/// <summary>
	/// Only gates the debug log in OnClickScaleUpBtn.
	/// </summary>
	private bool IS_DEBUG = false;

	protected override void Start()
	{
		base.Start();

		AlbumContainerTemplateObj.SetActive( false );

		if( CommonResourceManager.AlbumDataList.Count > 0 )
		{
			createContents();
		}
		else
		{
			CommonResourceManager.Instance.AlbumLoadEnd += OnResourceLoadEnd;
			CommonResourceManager.Instance.LoadAlbumResource();
		}
	}

	/// <summary>
	/// Removing the handler here covers a popup closed before loading ends; removing a handler that
	/// is not subscribed does nothing.
	/// </summary>
	void OnDestroy()
	{
		CommonResourceManager.Instance.AlbumLoadEnd -= OnResourceLoadEnd;
	}

	private void OnResourceLoadEnd()
	{
		CommonResourceManager.Instance.AlbumLoadEnd -= OnResourceLoadEnd;
		createContents();
	}

	private void createContents()
	{
		// The template is activated so its clones start active, and it is destroyed after the
		// loop.
		AlbumContainerTemplateObj.SetActive( true );

		bool portrait = GameDataManager.GameDatas.screen_portrait;
		Dictionary<string,AlbumImageData> albumDataList = CommonResourceManager.AlbumDataList;
		int albumMax = albumDataList.Count;
		// The array is sized to every entry, but entries with no image are skipped without
		// advancing i. Slots after the last built entry stay null, and i always matches the number
		// in the clone's name.
		m_pAlbumContents = new AlbumContents[ albumMax ];
		AlbumImageData albumData = null;

		List<string> releaseIdList = GameDataManager.GameDatas.release_album_list;
		int i = 0;
		foreach( KeyValuePair<string, AlbumImageData> data in albumDataList )
		{
			albumData = data.Value;
			
			if( albumData.album_image == null )
			{
				continue;
			}

			GameObject contentsObj = Instantiate( AlbumContainerTemplateObj ) as GameObject;
			if( contentsObj == null ){ continue; }

			contentsObj.name = "AlbumContents" + i;
			contentsObj.transform.parent = ScrollViewCom.transform;
			contentsObj.transform.localScale = Vector2.one * ( portrait ? 1f : 1.25f );
			// Portrait stacks entries downward: i=2 gives y = 122 - 1644 = -1522. Landscape lays
			// them out sideways: i=2 gives x = 1728, y = -88, at 1.25 scale.
			contentsObj.transform.localPosition = portrait ? new Vector2( 0f, 122 - ( i * 822f ) ) : new Vector2( i * 864f, -88f );

			m_pAlbumContents[i] = new AlbumContents( contentsObj, albumData );
			m_pAlbumContents[i].DragScrollView.scrollView = ScrollViewCom;

			foreach( string id in releaseIdList )
			{
				if( id == albumData.id )
				{
					m_pAlbumContents[i].DisableMosaic();
					break;
				}
			}
			
			i ++;
		}
		Destroy( AlbumContainerTemplateObj );
		
		ScrollViewCom.ResetPosition();
		LoadingTextLbl.enabled = false;
	}


	// ===================================================================== //
	// On clicks
	// ===================================================================== //
	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnClickCloseBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Cancel );
		Close();
	}

	/// <summary>
	/// 拡大ボタン
	/// </summary>
	public void OnClickScaleUpBtn( GameObject albumContents )
	{
		string objectName = albumContents.name;
		// "AlbumContents" is 13 characters, so Remove(0, 13) turns "AlbumContents3" into "3".
		// int.Parse throws if the remainder is not a number.
		if( objectName.IndexOf( "AlbumContents" ) == -1 )
		{
			return;
		}
		
		string index = objectName.Remove( 0, 13 );
		int i = int.Parse( index );
		if( IS_DEBUG ){ Debug.Log( "click scale up : selected album = " + index ); }

		if( m_pAlbumContents[i].IsLock )
		{
			return;
		}
		
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
		
		Texture2D tex = null;
		string album_id = m_pAlbumContents[i].Album_id;
		// The download branch runs only when the id is no longer in AlbumDataList or its image is
		// now null.
		if( CommonResourceManager.AlbumDataList.ContainsKey( album_id ) )
		{
			tex = CommonResourceManager.AlbumDataList[album_id].album_image;
		}
		
		if( tex == null )
		{
			// =====
			// まだ画像をロードしていなかったので画像をロードする
			// =====
			GameObject loaderObj = new GameObject( "album loader" );
			ResourceLoader loader = loaderObj.AddComponent<ResourceLoader>();
			loader.TextureLoadEnd += OnLoadEndAlbumImage;
			loader.DownLoad( ResourceLoader.eResourceType.texture, string.Format( "resource/texture/album/{0}.jpg", album_id ) );
		}
		else
		{
			// OnLoadEndAlbumImage ignores seqIndex, so 0 is passed.
			OnLoadEndAlbumImage( 0, tex );
		}
	}
	
	private void OnLoadEndAlbumImage( int seqIndex, Texture2D tex )
	{
		// =====
		// 静止画を表示
		// =====
		Hashtable param = new Hashtable();
		param.Add( "still_image", tex );
		// OnCloseStillPopup runs when the still popup closes and brings the album popup back.
		PopupController.CallPopup( PopupController.ePopup.StillPopup, param, OnCloseStillPopup );
	}
	
	private void OnCloseStillPopup()
	{
		// =====
		// 静止画の表示元ポップアップに戻る
		// =====
		PopupController.CallPopup( GameDataManager.GameDatas.screen_portrait ? PopupController.ePopup.AlbumPopup_Portrait : PopupController.ePopup.AlbumPopup_Landscape, null, null );
	}
}
