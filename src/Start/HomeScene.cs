/*
 * Builds, in code, the Home scene and the home-side page and popup views, which Resources.Load
 * hands out by prefab path through Engine.View. Register has to run before any scene or view is
 * loaded. It stores Build under the scene name and each view builder under its path. Engine.View
 * then calls a builder the first time its path is asked for and keeps the result as a template.
 * Each builder makes a root holding the screen's script, creates the children that the script's
 * fields point at, and wires buttons and sliders to handler names given as strings.
 */
using UnityEngine;
using Torsato.Lib;
using V = ViewBuilder;

/// <summary>
/// シーン Home と、ホーム側で開くページ・ポップアップのビュー
/// </summary>
public static class HomeScene
{
	public static void Register()
	{
		// Program loads this scene when no command-line argument names another one.
		Engine.RegisterScene( "Home", Build );
		Engine.RegisterView( "Prefabs/Page/HomePage", HomePageView );
		Engine.RegisterView( "Prefabs/Popup/MessagePopup", MessagePopupView );
		Engine.RegisterView( "Prefabs/Popup/ConnectingPopup", ConnectingPopupView );
		// The portrait and landscape paths share one builder and differ only in the name given to
		// the popup's root object.
		Engine.RegisterView( "Prefabs/Popup/MenuPopup_Portrait", () => MenuPopupView( "MenuPopup_Portrait" ) );
		Engine.RegisterView( "Prefabs/Popup/MenuPopup_Landscape", () => MenuPopupView( "MenuPopup_Landscape" ) );
		Engine.RegisterView( "Prefabs/Popup/SettingPopup_Portrait", () => SettingPopupView( "SettingPopup_Portrait" ) );
		Engine.RegisterView( "Prefabs/Popup/SettingPopup_Landscape", () => SettingPopupView( "SettingPopup_Landscape" ) );
		Engine.RegisterView( "Prefabs/Popup/LanguagePopup", LanguagePopupView );
		Engine.RegisterView( "Prefabs/Popup/NameInputPopup", NameInputPopupView );
		Engine.RegisterView( "Prefabs/Popup/WebViewPopup", WebViewPopupView );
	}

	/// <summary>GameManager と BootPopup・SoundManager・PageController・PopupController</summary>
	static void Build()
	{
		// A null parent makes GameManager a root object; the managers and BootPopup below hang
		// under it, so whenever this root is destroyed its whole tree goes with it.
		GameManager gameMng = V.Add<GameManager>( null, "GameManager" );
		GameObject root = gameMng.gameObject;

		// The references are set right after each AddComponent. While a scene is being built, the
		// engine holds back Awake and OnEnable until Build returns, so those methods already see
		// every field assigned here.
		gameMng.SoundManagerCom = V.Add<SoundManager>( root, "SoundManager" );
		gameMng.PageControllerCom = V.Add<PageController>( root, "PageController" );
		gameMng.PopupControllerCom = V.Add<PopupController>( root, "PopupController" );

		GameObject bootObj = V.Child( root, "BootPopup" );
		bootObj.AddComponent<UIWidget>();
		BootPopup boot = bootObj.AddComponent<BootPopup>();
		boot.ComNameTex = V.Tex( bootObj, "ComName" );
		boot.GuideTextTex = V.Tex( bootObj, "GuideText" );
		boot.ProgressBgObj = V.Child( bootObj, "ProgressBg" );
		// ProgressBar is a child of ProgressBg, not of the popup root.
		boot.ProgressBarTex = V.Tex( boot.ProgressBgObj, "ProgressBar" );
		boot.LoadingImg = new Texture2D( 1, 1 ) { name = "guide_loading" };
		boot.VersionCheckImg = new Texture2D( 1, 1 ) { name = "guide_version_check" };
		gameMng.BootPopupCom = boot;

		// MenuBtn targets the GameManager object, so a click calls OnClickMenuBtn on whichever of
		// that object's components has a method of that name.
		V.Button( root, "MenuBtn", gameMng, "OnClickMenuBtn" );
	}

	static GameObject HomePageView()
	{
		// Root gets no close handler here, so the page has no CloseBtn child.
		HomePage page = V.Root<HomePage>( "HomePage" );
		GameObject root = page.gameObject;
		page.CharaSelectContentsMoveSpeed = 4000f;

		page.Layer2_RotateBgScalerCom = V.Add<RotateBgScaler>( root, "Layer2" );
		// Each background layer carries its RotateBgScaler and BgAccMvCtrl on one object, and the
		// AppName texture object gets a TextureSetter and the same pair; the page keeps each
		// component in its own field.
		page.Layer2_BgAccMvCtrlCom = page.Layer2_RotateBgScalerCom.gameObject.AddComponent<BgAccMvCtrl>();
		page.Layer3_RotateBgScalerCom = V.Add<RotateBgScaler>( root, "Layer3" );
		page.Layer3_BgAccMvCtrlCom = page.Layer3_RotateBgScalerCom.gameObject.AddComponent<BgAccMvCtrl>();
		GameObject appName = V.Tex( root, "AppName" ).gameObject;
		page.AppNameTextureSetter = appName.AddComponent<TextureSetter>();
		page.AppName_RotateBgScalerCom = appName.AddComponent<RotateBgScaler>();
		page.AppName_BgAccMvCtrlCom = appName.AddComponent<BgAccMvCtrl>();
		// Add<RotateBgScaler> creates no widget, so the two layers get their UITexture here;
		// AppName already has one from Tex.
		page.Layer2_RotateBgScalerCom.gameObject.AddComponent<UITexture>();
		page.Layer3_RotateBgScalerCom.gameObject.AddComponent<UITexture>();

		GameObject btns = V.Child( root, "BtnContainer" );
		page.BtnContainerTra = btns.transform;
		// Bind always puts a UITexture on a button object, and that texture is what GetComponent
		// returns here.
		page.StartBtnTex = V.Button( btns, "StartBtn", page, "OnClickStartBtn" ).GetComponent<UITexture>();
		page.CharaSelectBtnTex = V.Button( btns, "CharaSelectBtn", page, "OnClickChoseRouteBtn" ).GetComponent<UITexture>();

		GameObject contents = V.Child( root, "CharaSelectContents" );
		page.CharaSelectContentsTra = contents.transform;
		page.ScrollViewCom = V.Add<UIScrollView>( contents, "ScrollView" );
		// The route thumbnail is built once, with Bg, Img and Frame textures and Name and
		// NowPlaying labels, and handed to the page as RouteThumbTemplateObj; of the labels, only
		// NowPlaying gets text.
		GameObject thumb = V.Button( page.ScrollViewCom.gameObject, "RouteThumb", page, "OnClickRouteThumb" );
		thumb.AddComponent<UIDragScrollView>();
		V.Tex( thumb, "Bg" );
		V.Tex( thumb, "Img" );
		V.Tex( thumb, "Frame" );
		V.Label( thumb, "Name" );
		V.Label( thumb, "NowPlaying", "NOW PLAYING" );
		page.RouteThumbTemplateObj = thumb;
		return root;
	}

	static GameObject MessagePopupView()
	{
		// Passing a close handler makes Root add a CloseBtn child wired to OnClickCloseBtn;
		// ConnectingPopup and NameInputPopup are built without one.
		MessagePopup popup = V.Root<MessagePopup>( "MessagePopup", "OnClickCloseBtn" );
		popup.MessageLbl = V.Label( popup.gameObject, "Message" );
		popup.OKBtnObj = V.Button( popup.gameObject, "OKBtn", popup, "OnClickOKBtn" );
		return popup.gameObject;
	}

	static GameObject ConnectingPopupView()
	{
		ConnectingPopup popup = V.Root<ConnectingPopup>( "ConnectingPopup" );
		V.Label( popup.gameObject, "Message", "Connecting..." );
		return popup.gameObject;
	}

	static GameObject MenuPopupView( string name )
	{
		MenuPopup popup = V.Root<MenuPopup>( name, "OnClickCloseBtn" );
		GameObject root = popup.gameObject;
		V.Button( root, "NewsBtn", popup, "OnClickNewsBtn" );
		V.Button( root, "RecommendBtn", popup, "OnClickRecommendBtn" );
		V.Button( root, "HelpBtn", popup, "OnClickHelpBtn" );
		// Handler names are matched exactly as written against the methods of the receiver's
		// components, so this string must equal the method name on MenuPopup.
		V.Button( root, "NameEditBtn", popup, "OnClickdNameEditBtn" );
		V.Button( root, "AccountBtn", popup, "OnClickAccountBtn" );
		V.Button( root, "SettingBtn", popup, "OnClickSettingBtn" );
		// Label makes a child named Label under LanguageBtn, and the popup keeps that label rather
		// than the button.
		popup.LanguageBtnLbl = V.Label( V.Button( root, "LanguageBtn", popup, "OnClickAppInfoBtn" ), "Label" );
		popup.PortraitBtnTex = V.Button( root, "PortraitBtn", popup, "OnClickSO_PortraitBtn" ).GetComponent<UITexture>();
		popup.LandscapeBtnTex = V.Button( root, "LandscapeBtn", popup, "OnClickSO_LandscapeBtn" ).GetComponent<UITexture>();
		return root;
	}

	static GameObject SettingPopupView( string name )
	{
		SettingPopup popup = V.Root<SettingPopup>( name, "OnClickCloseBtn" );
		// Each slider sends its new value, clamped to 0 to 1, to the named handler, and only when
		// the value actually changes.
		popup.BgmSlider = V.Slider( popup.gameObject, "BgmSlider", popup, "OnChangeBgmValue" );
		popup.SeSlider = V.Slider( popup.gameObject, "SeSlider", popup, "OnChangeSeValue" );
		popup.VoiceSlider = V.Slider( popup.gameObject, "VoiceSlider", popup, "OnChangeVoiceValue" );
		return popup.gameObject;
	}

	static GameObject LanguagePopupView()
	{
		LanguagePopup popup = V.Root<LanguagePopup>( "LanguagePopup", "OnClickCloseBtn" );
		popup.ScrollViewCom = V.Add<UIScrollView>( popup.gameObject, "ScrollView" );
		GameObject btn = V.Button( popup.ScrollViewCom.gameObject, "LangBtn", popup, "OnClickLangBtn" );
		btn.AddComponent<UIDragScrollView>();
		V.Label( btn, "Label" );
		popup.LangBtnTemplateObj = btn;
		return popup.gameObject;
	}

	static GameObject NameInputPopupView()
	{
		NameInputPopup popup = V.Root<NameInputPopup>( "NameInputPopup" );
		// Input returns the label inside the UIInput, so the popup holds the two labels, and
		// setting an input's value rewrites its label's text.
		popup.LastNameLbl = V.Input( popup.gameObject, "LastNameInput" );
		popup.FirstNameLbl = V.Input( popup.gameObject, "FirstNameInput" );
		V.Button( popup.gameObject, "DecideBtn", popup, "OnClickDecideBtn" );
		return popup.gameObject;
	}

	static GameObject WebViewPopupView()
	{
		WebViewPopup popup = V.Root<WebViewPopup>( "WebViewPopup", "OnClickCloseBtn" );
		// FindChild finds CloseBtn only because Root was given a close handler above; the
		// UITexture that Bind put on it is the UIWidget returned.
		popup.CloseBtnWdt = popup.transform.FindChild( "CloseBtn" ).GetComponent<UIWidget>();
		return popup.gameObject;
	}
}
