/*
 * Registers the Adventure scene and the popups the story screen opens, each as a builder function
 * that assembles its objects in code. Register hands Build to Engine for the scene and, through
 * View, one builder per popup; the orientation popups get _Portrait and _Landscape entries that
 * share one builder. Build creates the SoundManager, the TalkSystem and the UI tree under the
 * camera, storing each created part in the TalkSystem field that uses it, and MenuContents does
 * the same for the header menu. Each popup builder returns its root object and binds button names
 * to handler method names on the popup component.
 */
using UnityEngine;
using Torsato.Adventure;
using Torsato.Lib;
using V = ViewBuilder;

/// <summary>
/// シーン Adventure（ストーリー再生）と、ストーリーが開くポップアップのビュー
/// </summary>
public static class AdventureScene
{
	public static void Register()
	{
		Engine.RegisterScene( "Adventure", Build );
		foreach( string dir in new string[] { "_Portrait", "_Landscape" } )
		{
			// The names are declared inside the loop body, so each lambda captures its own; e.g.,
			// the second pass registers "ShopPopup_Landscape" and its builder also receives
			// "ShopPopup_Landscape".
			string turning = "TurningPointPopup" + dir, shop = "ShopPopup" + dir, album = "AlbumPopup" + dir;
			View( turning, () => TurningPointPopupView( turning ) );
			View( shop, () => ShopPopupView( shop ) );
			View( album, () => AlbumPopupView( album ) );
		}
		View( "StillPopup", StillPopupView );
		View( "EnergyDisappearedPopup", EnergyDisappearedPopupView );
		View( "ReviewPopup", ReviewPopupView );
		View( "DebugPopup", DebugPopupView );
		View( "SharePopup", SharePopupView );
	}

	static void View( string name, System.Func<GameObject> build )
	{
		// The registration key is the name after "Prefabs/Popup/", e.g., "StillPopup" is
		// registered as "Prefabs/Popup/StillPopup".
		Engine.RegisterView( "Prefabs/Popup/" + name, build );
	}

	/// <summary>TalkSystem とその全部品。Awake は組み立て後（SoundManager が最初）</summary>
	static void Build()
	{
		// The same SoundManager is later handed to the PopupController, so the story and its
		// popups use one sound manager.
		SoundManager sound = V.Add<SoundManager>( null, "SoundManager" );
		TalkSystem talk = V.Add<TalkSystem>( null, "TalkSystem" );
		talk.SoundMngCom = sound;
		talk.TransformScreenMt = new Material( Shader.Find( "Unlit/Transparent Cutout" ) );

		GameObject root = V.Child( null, "UI Root" );
		GameObject cam = V.Child( root, "Camera" );
		talk.CameraAnim = cam.AddComponent<Animator>();
		// This background texture is also given to the TextController below, so both hold the same
		// object.
		talk.BackgourndTex = V.Tex( cam, "Bg" );

		// キャラ（アニメーターと画像）
		CharaImgCtrl chara = V.Add<CharaImgCtrl>( cam, "Chara" );
		// ImgTex and Widget are one UITexture, and Charas holds only this single character.
		chara.ImgTex = chara.gameObject.AddComponent<UITexture>();
		chara.Widget = chara.ImgTex;
		talk.Charas = new CharaImgCtrl[] { chara };
		talk.CharaAnimatorCom = chara.gameObject.AddComponent<Animator>();
		talk.EmotePlayerCom = V.Add<EmotePlayer>( cam, "EmotePlayer" );

		talk.TouchScreenCtrlCom = V.Add<TouchScreenCtrl>( cam, "TouchScreen" );

		// 下部：テキスト欄とコマンド
		talk.LowerContents = V.Child( cam, "LowerContents" );
		TextController text = V.Add<TextController>( talk.LowerContents, "TextField" );
		GameObject field = text.gameObject;
		talk.TextControllerCom = text;
		talk.TextFieldAnim = field.AddComponent<Animator>();
		// Shares the talk background instead of creating a second one.
		text.BgTex = talk.BackgourndTex;
		text.NameBaseTex = V.Tex( field, "NameBase" );
		text.NameField = V.Label( field, "NameLbl" );
		text.TextBaseTex = V.Tex( field, "TextBase" );
		text.TextField = V.Label( field, "TextLbl" );
		text.CursorTex = V.Tex( field, "Cursor" );
		talk.ArrowMarkObj = V.Tex( field, "ArrowMark" ).gameObject;
		talk.AutoMarkObj = V.Tex( field, "AutoMark" ).gameObject;
		talk.CommandPnl = V.Child( talk.LowerContents, "CommandPnl" );
		talk.AutoButtonSprite = V.Add<UISprite>( talk.CommandPnl, "AutoIcon" );

		// 上部：メニュー
		talk.HeaderContents = V.Child( cam, "HeaderContents" );
		MenuContents( talk.HeaderContents );

		// 選択肢（押したボタンの名前の番号が選ばれる）
		SelectWindowCtrl select = V.Add<SelectWindowCtrl>( cam, "SelectWindow" );
		talk.SelectWindowCtrlCom = select;
		// All three buttons call the same handler; they sit 200 units apart from top to bottom,
		// with the second at the centre.
		select.SelectBtnObj_1 = V.Button( select.gameObject, "SelectBtn1", talk, "OnClickSelectBtn" );
		select.SelectBtnObj_2 = V.Button( select.gameObject, "SelectBtn2", talk, "OnClickSelectBtn" );
		select.SelectBtnObj_3 = V.Button( select.gameObject, "SelectBtn3", talk, "OnClickSelectBtn" );
		select.SelectBtnPos_1 = new Vector2( 0f, 200f );
		select.SelectBtnPos_2 = Vector2.zero;
		select.SelectBtnPos_3 = new Vector2( 0f, -200f );

		talk.SkipScreen = V.Child( cam, "SkipScreen" );
		talk.SkipLbl = V.Label( talk.SkipScreen, "SkipLbl", "SKIP" );
		// The skip screen starts hidden.
		talk.SkipScreen.SetActive( false );

		// 次回予告演出（エネルギー切れ）
		NextStoryEffectCtrl next = V.Add<NextStoryEffectCtrl>( cam, "NextStoryEffect" );
		GameObject effect = next.gameObject;
		talk.NextStoryEffectCtrlCom = next;
		effect.AddComponent<Animation>();
		// The fill amount starts at 1.
		next.NextFillAmount = 1f;
		next.BlackScreenTex = V.Tex( effect, "BlackScreen" );
		next.SepiaScreenTex = V.Tex( effect, "SepiaScreen" );
		next.CharaTex1 = V.Tex( effect, "CharaTex1" );
		next.CharaTex2 = V.Tex( effect, "CharaTex2" );
		next.NextTextTex = V.Tex( effect, "NextText" );
		next.TextLbl1 = V.Label( effect, "TextLbl1" );
		next.TextLbl2 = V.Label( effect, "TextLbl2" );
		next.TextLbl3 = V.Label( effect, "TextLbl3" );

		// ポップアップはこの下に出る
		talk.PopupControllerCom = V.Add<PopupController>( root, "PopupController" );
		// Built last, as a child of the UI root rather than the camera, and given the shared
		// SoundManager.
		talk.PopupControllerCom.SoundManager = sound;
	}

	/// <summary>メニュー：MenuBtn で MenuWindow が開閉する</summary>
	static void MenuContents( GameObject parent )
	{
		MenuContentsCtrl menu = V.Add<MenuContentsCtrl>( parent, "MenuContents" );
		GameObject obj = menu.gameObject;
		menu.MenuWindowDefHeight = 800f;
		menu.MenuWindowOpenHeight = 300f;
		menu.MoveSpeed = 2500f;
		V.Button( obj, "MenuBtn", menu, "OnClickMenuBtn" );
		V.Button( obj, "HomeMenuBtn", menu, "OnClickHomeMenuBtn" );
		V.Button( obj, "CameraBtn", menu, "OnClickCameraBtn" );
		// Only the mute button's UITexture is kept; the other buttons are reached only through
		// their handler names.
		menu.MuteBtnTex = V.Button( obj, "MuteBtn", menu, "OnClickMuteBtn" ).GetComponent<UITexture>();

		GameObject win = V.Child( obj, "MenuWindow" );
		menu.MenuWindowTra = win.transform;
		menu.MenuBgTex = V.Tex( win, "MenuBg" );
		V.Button( win, "HomeBtn", menu, "OnClickHomeBtn" );
		V.Button( win, "AlbumBtn", menu, "OnClickAlbumBtn" );
		// StaminaLbl is created as a child of ShopBtn, so the label sits inside that button.
		menu.StaminaLbl = V.Label( V.Button( win, "ShopBtn", menu, "OnClickShopBtn" ), "StaminaLbl" );
		V.Button( win, "RecommendBtn", menu, "OnClickRecommendBtn" );
		V.Button( win, "ShareBtn", menu, "OnClickShareBtn" );
		V.Button( win, "ContactBtn", menu, "OnClickContactBtn" );
		// The invite button is kept as an object reference on MenuContentsCtrl.
		menu.InviteBtnObj = V.Button( win, "InviteBtn", menu, "OnClickInviteBtn" );
	}

	static GameObject TurningPointPopupView( string name )
	{
		TurningPointPopup popup = V.Root<TurningPointPopup>( name, "OnClickCloseBtn" );
		GameObject root = popup.gameObject;
		popup.MessageLbl = V.Label( root, "MessageLbl" );
		// The button label is a child named "Label" inside SpecialRouteBtn and is stored on the
		// popup.
		popup.SpecialRouteBtnLbl = V.Label( V.Button( root, "SpecialRouteBtn", popup, "OnClickSpcialRouteBtn" ), "Label" );
		V.Button( root, "ToAdvanceBtn", popup, "OnClickToAdvanceBtn" );
		// Only the GameObject of the connecting image is kept.
		popup.ConnectingImgObj = V.Tex( root, "ConnectingImg" ).gameObject;
		return root;
	}

	static GameObject StillPopupView()
	{
		StillPopup popup = V.Root<StillPopup>( "StillPopup", "OnClickCloseBtn" );
		popup.StillTex = V.Tex( popup.gameObject, "StillImg" );
		return popup.gameObject;
	}

	static GameObject EnergyDisappearedPopupView()
	{
		EnergyDisappearedPopup popup = V.Root<EnergyDisappearedPopup>( "EnergyDisappearedPopup", "OnClickCloseBtn" );
		popup.AtTimeLbl = V.Label( popup.gameObject, "AtTimeLbl" );
		V.Button( popup.gameObject, "GoShopBtn", popup, "OnClickGoShopBtn" );
		V.Button( popup.gameObject, "ShareBtn", popup, "OnClickShareBtn" );
		return popup.gameObject;
	}

	static GameObject ReviewPopupView()
	{
		ReviewPopup popup = V.Root<ReviewPopup>( "ReviewPopup", "OnClickCloseBtn" );
		GameObject root = popup.gameObject;
		popup.ContentsLbl = V.Label( root, "ContentsLbl" );
		// Each side button gets its own handler, and its inner "Label" is stored on the popup.
		popup.LeftBtnLbl = V.Label( V.Button( root, "LeftBtn", popup, "OnClickLeftBtn" ), "Label" );
		popup.RightBtnLbl = V.Label( V.Button( root, "RightBtn", popup, "OnClickRightBtn" ), "Label" );
		return root;
	}

	/// <summary>デバッグ：ScenarioInput と LineInput に type してから UpdateBtn</summary>
	static GameObject DebugPopupView()
	{
		DebugPopup popup = V.Root<DebugPopup>( "DebugPopup", "OnClickCloseBtn" );
		GameObject root = popup.gameObject;
		popup.RouteIdLbl = V.Label( root, "RouteIdLbl" );
		popup.ScenarioIdLbl = V.Label( root, "ScenarioIdLbl" );
		popup.LineIdLbl = V.Label( root, "LineIdLbl" );
		popup.EnergyLbl = V.Label( root, "EnergyLbl" );
		popup.GoodFeelingLbl = V.Label( root, "GoodFeelingLbl" );
		// The two inputs are stored on the popup, which reads them in OnClickUpdateBtn.
		popup.InputScenarioIdLbl = V.Input( root, "ScenarioInput" );
		popup.InputLineIdLbl = V.Input( root, "LineInput" );
		V.Button( root, "ZeroEnergyBtn", popup, "OnClickZeroEnergyBtn" );
		V.Button( root, "AddEnergyBtn", popup, "OnClickAddEnergyBtn" );
		V.Button( root, "ZeroGoodFeelingBtn", popup, "OnClickZeroGoodFeelingBtn" );
		V.Button( root, "UpdateBtn", popup, "OnClickUpdateBtn" );
		V.Button( root, "DeleteUserDataBtn", popup, "OnClickDeleteUserData" );
		return root;
	}

	static GameObject SharePopupView()
	{
		SharePopup popup = V.Root<SharePopup>( "SharePopup", "OnClickCloseBtn" );
		V.Button( popup.gameObject, "ShareBtn", popup, "OnClickShareBtn" );
		return popup.gameObject;
	}

	/// <summary>ショップ：Item1..4（Img/NameLbl/PriceLbl）と PotionBtn1..4</summary>
	static GameObject ShopPopupView( string name )
	{
		ShopPopup popup = V.Root<ShopPopup>( name, "OnClickCloseBtn" );
		GameObject root = popup.gameObject;
		popup.GuideCharaTex = V.Tex( root, "GuideChara" );
		// Sized to match the loop: names run 1 to 4, array slots 0 to 3.
		popup.ItemObjs = new GameObject[4];
		for( int i = 1; i <= 4; i++ )
		{
			GameObject item = V.Child( root, "Item" + i );
			V.Tex( item, "Img" );
			V.Label( item, "NameLbl" );
			V.Label( item, "PriceLbl" );
			// All four potion buttons share one handler.
			V.Button( item, "PotionBtn" + i, popup, "OnClickPotionBtn" );
			popup.ItemObjs[i - 1] = item;
		}
		V.Button( root, "FreeEnergyBtn", popup, "OnClickFreeEnergyBtn" );
		return root;
	}

	/// <summary>アルバム：ひな形の複製 AlbumContentsN をクリックで拡大（NGUI では一枚全体がボタン）</summary>
	static GameObject AlbumPopupView( string name )
	{
		AlbumPopup popup = V.Root<AlbumPopup>( name, "OnClickCloseBtn" );
		GameObject root = popup.gameObject;
		popup.LoadingTextLbl = V.Label( root, "LoadingTextLbl", "Loading..." );
		popup.ScrollViewCom = V.Add<UIScrollView>( root, "ScrollView" );
		// The template is itself a button for OnClickScaleUpBtn, and UIDragScrollView lets drags
		// that start on it scroll the view.
		GameObject contents = V.Button( popup.ScrollViewCom.gameObject, "AlbumContents", popup, "OnClickScaleUpBtn" );
		contents.AddComponent<UIDragScrollView>();
		V.Add<UIButton>( contents, "ScaleUpBtn" );
		V.Tex( contents, "Img" );
		V.Tex( contents, "Mosaic" );
		// Stored as the template that the popup copies into AlbumContentsN entries.
		popup.AlbumContainerTemplateObj = contents;
		return root;
	}
}
