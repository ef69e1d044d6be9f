using UnityEngine;
using System.Collections;

public class WebViewPopup : TorsatoBasePopup {
	public System.Action<string> WebViewCallback;
	public UIWidget CloseBtnWdt;

	private string m_pUrl;
	private GameObject m_pWebViewObj;
	private WebViewObject m_pWebViewObjCom;

	public override void Initialize (Hashtable args) {
		m_pUrl = args["url"] as string;
		m_pUrl = string.Format("{0}{6}uid={1}&application_id={2}&language={3}&os={4}&model={5}", m_pUrl, 
		             SystemInfo.deviceUniqueIdentifier, 
		             GameConfig.application_id,
		             GameDataManager.GameDatas == null ? "ja" : GameDataManager.GameDatas.select_lang,
		             System.Uri.EscapeDataString(SystemInfo.operatingSystem), 
		             System.Uri.EscapeDataString(SystemInfo.deviceModel),
		             m_pUrl.IndexOf('?') == -1 ? "?" : "&");
	}

	protected override void  Start () {
		base.Start ();

		m_pWebViewObj = new GameObject("WebViewObject");
		m_pWebViewObjCom = m_pWebViewObj.AddComponent<WebViewObject>();
		m_pWebViewObjCom.Init(OnInitWebViewCallback);
		m_pWebViewObjCom.LoadURL(m_pUrl);
		int y = CloseBtnWdt.height + 50;
		m_pWebViewObjCom.SetMargins(50, y, 50, 50);
		m_pWebViewObjCom.SetVisibility(true);
		
		#if !UNITY_WEBPLAYER && !UNITY_WEBGL
		switch (Application.platform) {
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
			if(Application.platform != RuntimePlatform.Android){
				m_pWebViewObjCom.EvaluateJS("window.addEventListener('load', function() {" +
					"\twindow.Unity = {" +
					"\t\tcall:function(msg) {" +
					"\t\t\tvar iframe = document.createElement('IFRAME');" +
					"\t\t\tiframe.setAttribute('src', 'unity:' + msg);" +
					"\t\t\tdocument.documentElement.appendChild(iframe);" +
					"\t\t\tiframe.parentNode.removeChild(iframe);" +
					"\t\t\tiframe = null;" +
					"\t\t}" +
					"\t}}, false);");
			}
			break;
		case RuntimePlatform.OSXWebPlayer:
		case RuntimePlatform.WindowsWebPlayer:
			m_pWebViewObjCom.EvaluateJS("parent.$(function() {" +
				"\twindow.Unity = {" +
				"\t\tcall:function(msg) {" +
				"\t\t\tparent.unityWebView.sendMessage('WebViewObject', msg)" +
				"\t\t}" +
				"\t};});");
			break;
		}
		#endif
	}

	void OnInitWebViewCallback (string msg) {
		if(WebViewCallback != null){
			WebViewCallback(msg);
		}
	}

	public void OnClickCloseBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);
		Close();
	}

	public override void PopupDispose () {
		if(m_pWebViewObjCom != null){
			m_pWebViewObjCom.SetVisibility(false);
			m_pWebViewObjCom = null;
		}
		Destroy(m_pWebViewObj);
	}

}
