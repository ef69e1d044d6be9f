/*
 * Runs a story branch that offers a normal path or a special path gated on the saved good_feeling
 * value. Initialize compares the player's value with the good select's threshold, and Start sets
 * the labels from that result. When the player is short, the special button starts a purchase. A
 * completed purchase raises good_feeling to the threshold, saves, and takes the special route.
 * Each choice reports through ChoseRoute, then closes.
 */
using UnityEngine;
using System.Collections;

public class TurningPointPopup : TorsatoBasePopup {
	public System.Action<eTurningPoint, Torsato.Adventure.Select> ChoseRoute;
	public GameObject ConnectingImgObj;
	public UILabel MessageLbl;
	public UILabel SpecialRouteBtnLbl;

	public enum eTurningPoint {
		ToAdvance,
		SpecialRoute,
	}
	private Torsato.Adventure.LoveSelectData m_pLoveSelectData;
	private bool m_bHaveEnoughGoodFeeling;




	/// <summary>
	/// Purchase events reach this popup only while it is enabled. AndroidPurchaseMng.Instance must
	/// exist here.
	/// </summary>
	void OnEnable() {
		AndroidPurchaseMng.Instance.PurchaseComplete += OnPurchaseComplete;
		AndroidPurchaseMng.Instance.PurchaseFailed += OnPurchaseFailed;
	}
	void OnDisable() {
		AndroidPurchaseMng.Instance.PurchaseComplete -= OnPurchaseComplete;
		AndroidPurchaseMng.Instance.PurchaseFailed -= OnPurchaseFailed;
	}

	public override void Initialize (Hashtable args) {
		// args must contain "select_data", or the cast or the later GetGoodSelect call fails.
		m_pLoveSelectData = (Torsato.Adventure.LoveSelectData)args["select_data"];
		// For example, good_feeling 30 against a threshold of 50 gives false.
		m_bHaveEnoughGoodFeeling = GameDataManager.GameDatas.good_feeling >= m_pLoveSelectData.GetGoodSelect().good_feeling;
		Debug.Log("have enough good feeling = " + m_bHaveEnoughGoodFeeling);
	}

	protected override void Start () {
		base.Start ();
		if(m_bHaveEnoughGoodFeeling){
			MessageLbl.text = CommonResourceManager.GetLabelText("label_good_feeling_is_enough");
			SpecialRouteBtnLbl.text = CommonResourceManager.GetLabelText("label_move_special_route");
		}
		else{
			MessageLbl.text = CommonResourceManager.GetLabelText("label_good_feeling_is_in_short_supply");
			SpecialRouteBtnLbl.text = CommonResourceManager.GetLabelText("label_to_supply_good_feeling");
		}
		if(ConnectingImgObj != null){
			ConnectingImgObj.SetActive(false);
		}
	}

	public void OnClickSpcialRouteBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
		if(m_bHaveEnoughGoodFeeling){
			goSpecialRoute();
		}
		else if(AndroidPurchaseMng.Instance != null && AndroidPurchaseMng.ProductIds != null){
			AndroidPurchaseMng.Instance.BuyItem("good_feeling_potion");
		}
		else{
			Debug.Log("purchase skip");
			OnPurchaseComplete();
		}
	}

	void OnPurchaseComplete () {
		if(ConnectingImgObj != null){
			ConnectingImgObj.SetActive(false);
		}
		// This sets the value to the threshold rather than adding to it, so 30 becomes 50.
		GameDataManager.GameDatas.good_feeling = m_pLoveSelectData.GetGoodSelect().good_feeling;
		GameDataManager.SaveData();
		goSpecialRoute();
	}


	void goSpecialRoute () {
		if(ChoseRoute != null){
			ChoseRoute(eTurningPoint.SpecialRoute, m_pLoveSelectData.GetGoodSelect());
		}
		Close();
	}

	public void OnClickToAdvanceBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
		if(ChoseRoute != null){
			ChoseRoute(eTurningPoint.ToAdvance, m_pLoveSelectData.GetNormalSelect());
		}
		Close();
	}

	public void OnClickCloseBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);
		Close();
	}

	/// <summary>
	/// Only the connecting image is hidden, and the popup stays open for another choice.
	/// </summary>
	private void OnPurchaseFailed () {
		if(ConnectingImgObj != null){
			ConnectingImgObj.SetActive(false);
		}
	}
}
