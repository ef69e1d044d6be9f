/*
 * Share popup. It opens the share URL in a web view, with the application id and device id in the
 * query string. It then grants the share stamina recovery right away and records the share in
 * TimeManager. The recovery is granted when the web view opens, not in response to anything the
 * web view sends back.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Share（シェア）ページ表示
/// </summary>
public class SharePopup : TorsatoBasePopup {
	public void OnClickCloseBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);
		Close();
	}

	public void OnClickShareBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		Hashtable args = new Hashtable();
		args.Add("url", string.Format("{0}?application_id={1}&uid={2}", CommonResourceManager.GetLabelText("sns_url"), GameConfig.application_id, SystemInfo.deviceUniqueIdentifier));
		WebViewPopup webView = (WebViewPopup)PopupController.CallPopup(PopupController.ePopup.WebViewPopup, args);
		// The handler is attached to the web view returned by CallPopup. The cast assumes that
		// CallPopup returns a WebViewPopup for this enum value.
		webView.WebViewCallback += OnWebViewCallback;

		GameDataManager.RecoveryStamina(GameDataManager.ShareRecoveryEnergy, true);
		TimeManager.Instance.SetShare();
	}

	private void OnWebViewCallback(string msg){
		// WebViewからのコールバック処理
	}
}
