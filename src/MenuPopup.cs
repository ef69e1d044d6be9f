/*
 * Main menu popup that opens other popups (web pages, name input, settings, language) and switches
 * the screen orientation. Awake marks the saved orientation on the two orientation buttons and
 * labels the language button from the startup JSON. The orientation buttons act only when they
 * change the setting. They then repaint both buttons, set Screen.orientation, save the new flag
 * and close the menu.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// メニューポップアップ
/// </summary>
public class MenuPopup : TorsatoBasePopup {
	public UITexture PortraitBtnTex;
	public UITexture LandscapeBtnTex;
	public UILabel LanguageBtnLbl;
	/// <summary>
	/// Resource keys for button images. The two generic keys at the end are used when an
	/// orientation-specific image is not found.
	/// </summary>
	public string portrait_btn_enable_key = "button/portrait_btn_enable.png";
	public string portrait_btn_disable_key = "button/portrait_btn_disable.png";
	public string landscape_btn_enable_key = "button/landscape_btn_enable.png";
	public string landscape_btn_disable_key = "button/landscale_btn_disable.png";
	public string btn_enable_key = "button/common_btn_off.png";
	public string btn_disable_key = "button/common_btn_disable.png";

	/******************** 公開メソッド ********************/
	protected override void Awake(){
		base.Awake();

		// The current orientation's button gets the enabled image and the other button gets the
		// disabled image.
		if(GameDataManager.GameDatas.screen_portrait){
			PortraitBtnTex.mainTexture = getEnableBtnTex(portrait_btn_enable_key);
			LandscapeBtnTex.mainTexture = getDisableBtnTex(landscape_btn_disable_key);
		}else{
			PortraitBtnTex.mainTexture = getDisableBtnTex(portrait_btn_disable_key);
			LandscapeBtnTex.mainTexture = getEnableBtnTex(landscape_btn_enable_key);
		}

		// select_lang indexes the app's available_languages list from the startup JSON, so it has
		// to be within that list's range.
		LanguageBtnLbl.text = GameDataManager.start_up_json["app"]["available_languages"][GameDataManager.GameDatas.select_lang].str;
	}

	/// <summary>
	/// Returns the texture for key, or the generic enabled image when that lookup gives null.
	/// </summary>
	Texture2D getEnableBtnTex(string key){
		Texture2D tex = CommonResourceManager.GetTexture(key);
		if(tex == null){
			tex = CommonResourceManager.GetTexture(btn_enable_key);
		}
		return tex;
	}

	/// <summary>
	/// Same fallback as getEnableBtnTex, but it uses the generic disabled image.
	/// </summary>
	Texture2D getDisableBtnTex(string key){
		Texture2D tex = CommonResourceManager.GetTexture(key);
		if(tex == null){
			tex = CommonResourceManager.GetTexture(btn_disable_key);
		}
		return tex;
	}

	public void OnClickCloseBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);

		Close();
	}

	public void OnClickNewsBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		Hashtable args = new Hashtable();
		// The web buttons pass a URL taken from a label text entry under the url key. They do not
		// call Close.
		args.Add("url", CommonResourceManager.GetLabelText("news_url"));
		PopupController.CallPopup(PopupController.ePopup.WebViewPopup, args);
	}

	public void OnClickRecommendBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		Hashtable args = new Hashtable();
		args.Add("url", CommonResourceManager.GetLabelText("recommend_url"));
		PopupController.CallPopup(PopupController.ePopup.WebViewPopup, args);
	}

	public void OnClickHelpBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		Hashtable args = new Hashtable();
		args.Add("url", CommonResourceManager.GetLabelText("help_url"));
		PopupController.CallPopup(PopupController.ePopup.WebViewPopup, args);
	}

	public void OnClickdNameEditBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		PopupController.CallPopup(PopupController.ePopup.NameInputPopup, null);
	}

	public void OnClickAccountBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
	}

	public void OnClickSettingBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		// Opens the settings layout that matches the saved orientation.
		PopupController.CallPopup((GameDataManager.GameDatas.screen_portrait)? PopupController.ePopup.SettingPopup_Portrait : PopupController.ePopup.SettingPopup_Landscape, null);
	}

	public void OnClickAppInfoBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		PopupController.CallPopup(PopupController.ePopup.LanguagePopup, null);
	}

	public void OnClickSO_PortraitBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		// Does nothing when portrait is already selected, so a repeated tap neither saves nor
		// closes.
		if(!GameDataManager.GameDatas.screen_portrait){
			PortraitBtnTex.mainTexture = getEnableBtnTex(portrait_btn_enable_key);
			LandscapeBtnTex.mainTexture = getDisableBtnTex(landscape_btn_disable_key);
			Screen.orientation = ScreenOrientation.Portrait;

			GameDataManager.GameDatas.screen_portrait = true;
			// Saving the flag lets later popups, and the next Awake, read the new orientation.
			GameDataManager.SaveData();

			Close();
		}
	}
	public void OnClickSO_LandscapeBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		if(GameDataManager.GameDatas.screen_portrait){
			PortraitBtnTex.mainTexture = getDisableBtnTex(portrait_btn_disable_key);
			LandscapeBtnTex.mainTexture = getEnableBtnTex(landscape_btn_enable_key);
			Screen.orientation = ScreenOrientation.LandscapeLeft;

			GameDataManager.GameDatas.screen_portrait = false;
			GameDataManager.SaveData();

			Close();
		}
	}
}
