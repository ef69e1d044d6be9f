/*
 * Review prompt with a three-state flow held in m_sState: 0 asks whether the player enjoys the
 * game, 1 offers to send feedback and 2 asks for a store rating. From state 0, the left button
 * moves to 1 and the right button to 2. In state 1 the right button opens a prefilled mail draft,
 * and in state 2 it opens the store page. In either of those states the left button closes.
 */
using UnityEngine;

public class ReviewPopup : TorsatoBasePopup {
	public UILabel ContentsLbl;
	public UILabel LeftBtnLbl;
	public UILabel RightBtnLbl;

	/******************** 公開メソッド ********************/
	// unity methods.........
	protected override void Start(){
		base.Start();

		this.ContentsLbl.text = CommonResourceManager.GetLabelText("label_review_enjoy");
		this.LeftBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_not_really");
		this.RightBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_yes");
	}

	// UIEventListner common methods ........
	public void OnClickCloseBtn(){
		this.m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);
		Close();
	}

	public void OnClickLeftBtn(){
		this.m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		// Any state other than 0 closes on the left button.
		if(this.m_sState == 0){
			this.m_sState = 1;
			this.ContentsLbl.text = CommonResourceManager.GetLabelText("label_review_feedback");
			this.LeftBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_no_thanks");
			this.RightBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_ok_sure");
		}else{
			Close();
		}
	}

	public void OnClickRightBtn(){
		this.m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		switch(this.m_sState){
		case 0:
			this.m_sState = 2;
			this.ContentsLbl.text = CommonResourceManager.GetLabelText("label_review_please_star");
			this.LeftBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_no_thanks");
			this.RightBtnLbl.text = CommonResourceManager.GetLabelText("label_review_btn_ok_sure");
			break;
		case 1:
			// The body template's {0} to {4} are filled with the app id, device id, OS, device
			// model and selected language. The subject and body are then URI-escaped so that
			// spaces, newlines and symbols survive inside the mailto query string.
			this.m_pEmailSubject = System.Uri.EscapeDataString(this.m_pEmailSubject);
			this.m_pEmailBody = string.Format(this.m_pEmailBody, GameConfig.application_id, SystemInfo.deviceUniqueIdentifier, SystemInfo.operatingSystem, SystemInfo.deviceModel, GameDataManager.GameDatas.select_lang);
			this.m_pEmailBody = System.Uri.EscapeDataString(this.m_pEmailBody);
			Application.OpenURL("mailto:"+ this.m_pEmailAddress +"?subject="+ this.m_pEmailSubject +"&body="+ this.m_pEmailBody);
			Close();
			break;
		case 2:
			Application.OpenURL(GameDataManager.StoreUrl);
			Close();
			break;
		}
	}

	/******************** フィールド ********************/
	private int m_sState;

	private string m_pEmailAddress = "support@game-feedback.example";
	private string m_pEmailSubject = string.Empty;
	private string m_pEmailBody = "Please write...\n\n\nInformation\naid:{0}\nuid:{1}\nos:{2}\nmodel:{3}\nlang:{4}";
}
