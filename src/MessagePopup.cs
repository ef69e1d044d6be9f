/*
 * Generic message popup. Its text and optional OK callback arrive through Initialize, which has to
 * run before Start. Start shows the text and hides the OK button when no callback was given.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// メッセージポップアップ
/// </summary>
public class MessagePopup : TorsatoBasePopup {
	public UILabel MessageLbl;
	public GameObject OKBtnObj;

	/******************** 公開メソッド ********************/
	public override void Initialize(Hashtable args){
		// A Hashtable returns null for a missing key, so a table without ok_btn_callback leaves
		// the callback null and the OK button hidden. The args table itself must not be null.
		this.m_pMessageText = (string)args["message_text"];
		this.m_pOkBtnCallback = (System.Action)args["ok_btn_callback"];
	}

	protected override void Start(){
		base.Start();

		this.MessageLbl.text = this.m_pMessageText;

		// メッセージにOKボタンの操作を引き継ぎたくない場合
		if(this.m_pOkBtnCallback == null){
			this.OKBtnObj.SetActive(false);
		}
	}

	public void OnClickCloseBtn(){
		this.m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);

		Close();
	}

	public void OnClickOKBtn(){
		this.m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		// When the callback is set, it runs before Close.
		if(this.m_pOkBtnCallback != null){
			this.m_pOkBtnCallback();
		}

		Close();
	}

	/******************** フィールド ********************/
	private string m_pMessageText;
	private System.Action m_pOkBtnCallback;
	private Color m_pBgColor;
}
