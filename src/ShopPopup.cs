/*
 * Shop popup that lists stamina potion products, starts purchases and shows Tapjoy content. Start
 * builds one ShopItemContents per product key from the purchase manager's product list and starts
 * a thumbnail download for each product that is found. Each finished download is matched back to
 * its item by sequence index. Purchase and Tapjoy events are subscribed in OnEnable and removed in
 * OnDisable. A completed purchase opens a message popup, and closing shows a Tapjoy popup ad if
 * one is ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TapjoyUnity;



/// <summary>
/// ショップポップアップ
/// </summary>
public class ShopPopup : TorsatoBasePopup {
	public UITexture GuideCharaTex;
	public GameObject[] ItemObjs;
	/// <summary>
	/// Keyed by the 1-based slot number as a string, such as "1" to "4", not by product id.
	/// </summary>
	private Dictionary<string, ShopItemContents> m_pShopItemContentsList;
	/// <summary>
	/// True for half a second after a potion tap, so repeated taps are dropped.
	/// </summary>
	private bool m_bBtnDisable;
	// 課金アイテムに対応したプロダクトID
	private string[] m_pKeys = new string[4] {
		"energy_potion_small",
		"energy_potion_middle",
		"energy_potion_large",
		"energy_potion_extra_large"
	};
	/// <summary>
	/// Both placements are created along with the component, but content is requested only in
	/// Start, and only when Tapjoy is connected.
	/// </summary>
	private TJPlacement m_pInsufficientCurrency = TJPlacement.CreatePlacement("InsufficientCurrency");
	private TJPlacement m_pPopupAdTapJoy = TJPlacement.CreatePlacement("PopupAdTapJoy");

	/******************** 公開メソッド ********************/
	void OnEnable(){
		AndroidPurchaseMng.Instance.PurchaseComplete += OnPurchaseComplete;
		TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
		TJPlacement.OnContentReady += HandlePlacementContentReady;
		TJPlacement.OnContentShow += HandlePlacementContentShow;
		TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
	}

	void OnDisable(){
		AndroidPurchaseMng.Instance.PurchaseComplete -= OnPurchaseComplete;
		TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
		TJPlacement.OnContentReady -= HandlePlacementContentReady;
		TJPlacement.OnContentShow -= HandlePlacementContentShow;
		TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
	}

	protected override void Start(){
		base.Start();

		m_pShopItemContentsList = new Dictionary<string, ShopItemContents>();

		Dictionary<string, ProductData> productList = null;
		productList = AndroidPurchaseMng.ProductList;
			
		ShopItemContents contentsCom = null;
		string key = string.Empty;
		ProductData productData = null;
		// ItemObjs needs at least as many entries as m_pKeys, because slot i uses ItemObjs[i]
		// whether or not its product exists.
		for(int i = 0; i < m_pKeys.Length; i++){
			contentsCom = new ShopItemContents(ItemObjs[i]);
			key = m_pKeys[i];
			// A key missing from the product list leaves its slot's labels unset, but the slot is
			// still added to the dictionary.
			if(productList.ContainsKey(key)){
				productData = productList[key];
				contentsCom.SetInfo(key, productData.recovery_value, productData.GetPriceText());
				
				GameObject loader = new GameObject("item img loader");
				ResourceLoader loaderCom = loader.AddComponent<ResourceLoader>();
				loaderCom.TextureLoadEnd += OnItemImgLoadEnd;
				string path = string.Format("resource/texture/shop/{0}_thumb.png", productData.id);
				Debug.Log(path);
				loaderCom.DownLoad(ResourceLoader.eResourceType.texture, path);
				// The loader's SeqIndex links the later TextureLoadEnd callback back to this item.
				contentsCom.SeqIndex = loaderCom.SeqIndex;
			}

			m_pShopItemContentsList.Add((i+1).ToString(), contentsCom);
		}

		if(Tapjoy.IsConnected){
			m_pPopupAdTapJoy.RequestContent();
			m_pInsufficientCurrency.RequestContent();
		}
	}

	void OnItemImgLoadEnd(int seqIndex, Texture2D tex){
		foreach(KeyValuePair<string, ShopItemContents> item in m_pShopItemContentsList){
			// Sets the image on the first item whose sequence index matches, then stops.
			if(item.Value.SeqIndex == seqIndex){
				item.Value.ItemImgTex.mainTexture = tex;
				break;
			}
		}
	}

	public void OnClickCloseBtn(){
		 m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);

		 if(m_pPopupAdTapJoy != null && m_pPopupAdTapJoy.IsContentReady()){
			 m_pPopupAdTapJoy.ShowContent();
		 }else{
			 Debug.Log("tapjoy PopupAdTapJoy is not content ready...");
		 }

		 Close();
	}

	public void OnClickPotionBtn(GameObject obj){
		if(m_bBtnDisable){
			return;
		}
		// The lockout starts before the name check, so even an ignored tap blocks potion taps for
		// 0.5 s.
		StartCoroutine(btnDisable());

		string obj_name = obj.name;
		if(obj_name.IndexOf("PotionBtn") == -1){
			return;
		}
		// Names are PotionBtn followed by a 1-based number. PotionBtn2 becomes 2, and after the
		// pre-decrement below it selects m_pKeys[1], energy_potion_middle.
		string tmp = obj_name.Remove(0, 9);
		int index = int.Parse(tmp);

		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
		// The list is empty only until Start has filled it.
		if(m_pShopItemContentsList.Count <= 0){
			Debug.Log("shop contents is undefind...");
			return;
		}

		string productId = m_pKeys[--index];

		// 課金処理
		AndroidPurchaseMng.Instance.BuyItem(productId);
	}

	IEnumerator btnDisable(float disableTime = 0.5f){
		m_bBtnDisable = true;
		yield return new WaitForSeconds(disableTime);
		m_bBtnDisable = false;
	}

	void OnPurchaseComplete(){
		Hashtable args = new Hashtable();
		args.Add("message_text", CommonResourceManager.GetLabelText("label_stamina_recovery"));
		PopupController.CallPopup(PopupController.ePopup.MessagePopup, args);
	}

	/// <summary>
	/// The offer wall opens only while Tapjoy is connected; otherwise the tap only plays the sound.
	/// </summary>
	public void OnClickFreeEnergyBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		if(Tapjoy.IsConnected){
			Tapjoy.ShowOffers();
		}
	}

	public void HandlePlacementRequestSuccess(TJPlacement placement){
		Debug.Log("*********************HandlePlacementRequestSuccess");
	}

	public void HandlePlacementRequestFailure(TJPlacement placement, string error){
		Debug.Log("*********************HandlePlacementRequestFailure");
	}

	public void HandlePlacementContentReady(TJPlacement placement){
		Debug.Log("*********************HandlePlacementContentReady");
	}

	public void HandlePlacementContentShow(TJPlacement placement){
		Debug.Log("*********************HandlePlacementContentShow");
	}

	public void HandlePlacementContentDismiss(TJPlacement placement){
		Debug.Log("*********************HandlePlacementContentDismiss");
	}

	/******************** 内部メソッド ********************/
	// 個々のショップ項目を格納するクラス
	private class ShopItemContents {
		public GameObject ContentsObj;
		public UITexture ItemImgTex;
		public UILabel ItemNameLbl;
		public UILabel ItemPriceLbl;

		public string ProductId;
		public int SeqIndex;

		/// <summary>
		/// The slot object needs children named Img, NameLbl and PriceLbl, each with the matching
		/// component.
		/// </summary>
		public ShopItemContents(GameObject obj){
			this.ContentsObj = obj;

			Transform obj_trans = obj.transform;
			this.ItemImgTex = obj_trans.FindChild("Img").GetComponent<UITexture>();
			this.ItemNameLbl = obj_trans.FindChild("NameLbl").GetComponent<UILabel>();
			this.ItemPriceLbl = obj_trans.FindChild("PriceLbl").GetComponent<UILabel>();
		}

		/// <summary>
		/// The name label shows the product's recovery value, not a product name.
		/// </summary>
		public void SetInfo(string productId, string recoveryVal, string price){
			this.ProductId = productId;
			this.ItemNameLbl.text = recoveryVal;
			this.ItemPriceLbl.text = price;
		}
	}
}
