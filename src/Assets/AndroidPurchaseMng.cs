/*
 * Runs Google in-app billing on Android and passes each purchase through the game server before it
 * is consumed. Awake starts billing. When billing is supported, the android product rows from the
 * startup JSON fill a static dictionary, and then the store inventory is queried. A new purchase,
 * or the first unconsumed purchase found in the inventory, is posted to the server as item_pay. A
 * status "0" reply consumes the product. A successful consume grants stamina for energy items and
 * raises PurchaseComplete. Failures raise PurchaseFailed. The product in flight is kept in
 * m_pProductId, which links the purchase, the server reply and the consume.
 */
using UnityEngine;
using System.Collections.Generic;


public class AndroidPurchaseMng : MonoBehaviour {
	public System.Action PurchaseComplete;
	/// <summary>
	/// Raised when the inventory query fails, when a purchase fails for any reason other than
	/// already being owned, or when a consume fails.
	/// </summary>
	public System.Action PurchaseFailed;

	/// <summary>
	/// Fixed SKU list queried once billing is supported; every SKU the store returns must also be a
	/// product_id key in s_pProductList.
	/// </summary>
	private static string[] s_pProductIds = new string[]{"energy_potion_small", "energy_potion_middle", "energy_potion_large", "energy_potion_extra_large", "good_feeling_potion"};
	/// <summary>
	/// Only one product is tracked at a time: BuyItem or the first inventory purchase sets it, and
	/// the server reply and Consume read it.
	/// </summary>
	private string m_pProductId;

	private static AndroidPurchaseMng s_pInstance;
	private static bool s_bInit;
	/// <summary>
	/// Keyed by product_id; each entry gets its store sku later, in the inventory callback.
	/// </summary>
	private static Dictionary<string, ProductData> s_pProductList;

	public static AndroidPurchaseMng Instance { get{ return s_pInstance; } }
	public static string[] ProductIds { get{ return s_pProductIds; } }
	public static Dictionary<string, ProductData> ProductList { get{ return s_pProductList; } }

	private bool IS_DEBUG = false;

	void Awake () {
		// The last instance to wake becomes the singleton.
		s_pInstance = this;
		s_pProductList = new Dictionary<string, ProductData>();

		GoogleIAB.init(GameConfig.public_key);
	}

	public void BuyItem (string productId) {
		// Stored before buying so that the success handler knows which product row to send.
		m_pProductId = productId;
		GoogleIAB.purchaseProduct(productId);
	}

	
	void OnEnable() {
		// Store events reach this object only between OnEnable and OnDisable.
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}

	void OnDisable() {
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}

	
	void billingSupportedEvent() {
		if(IS_DEBUG){
			Debug.Log("billingSupportedEvent");
		}

		JSONObject json = GameDataManager.start_up_json["app"]["item"];
		// Cleared so a repeated billing-supported event refills the dictionary rather than adding
		// twice; Add still throws on duplicate product_id rows.
		s_pProductList.Clear();
		ProductData tmpProData = null;
		foreach (JSONObject d in json.list) {
			if(d["target"].str == "android"){
				tmpProData = new ProductData(d);
				s_pProductList.Add(tmpProData.product_id, tmpProData);
			}
		}


		QueryInventory(s_pProductIds);
	}

	void OnServerRequestCallback(ServerRequest.eApi api, JSONObject json){
		switch (api) {
		case ServerRequest.eApi.item_pay:
			// Any other status or a null reply leaves the purchase unconsumed, so a later
			// inventory query finds it and sends it again.
			if(json != null && json["status"].str == "0"){
				GoogleIAB.consumeProduct(m_pProductId);
			}
			break;
		}
	}

	public void Consume () {
		GoogleIAB.consumeProduct(m_pProductId);
	}
	void billingNotSupportedEvent(string error)
	{
		if(IS_DEBUG){
			Debug.Log("billingNotSupportedEvent: " + error);
		}
	}

	public void QueryInventory (string[] productIds) {
		GoogleIAB.queryInventory(productIds);
	}

	void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if(IS_DEBUG){
			Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
		}
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );
		
		foreach (GoogleSkuInfo sku in skus) {
			// The indexer throws for a SKU with no android row, so every queried SKU needs one.
			s_pProductList[sku.productId].sku = sku;
		}

		// Only the first outstanding purchase is sent; any others wait for a later query.
		if(purchases.Count > 0 && skus.Count > 0){
			m_pProductId = purchases[0].productId;
			GameObject tmpObj = new GameObject("pay_request");
			ServerRequest request = tmpObj.AddComponent<ServerRequest>();
			request.ApiCallback += OnServerRequestCallback;
			WWWForm param = new WWWForm();
			param.AddField("item_id", s_pProductList[m_pProductId].id);
			param.AddField("signedData", purchases[0].originalJson);
			param.AddField("signature", purchases[0].signature);
			param.AddField("route_id", GameDataManager.GameDatas.route_id);
			param.AddField("scenario_id", GameDataManager.GameDatas.scenario_index.ToString());
			// Whole-unit division drops the fraction, e.g. 1990000 micros gives 1, while the
			// consume handler reports 1.99 to analytics.
			param.AddField("price", (s_pProductList[m_pProductId].sku.priceAmountMicros / 1000000).ToString());
			param.AddField("currency_code", s_pProductList[m_pProductId].sku.priceCurrencyCode);
			// The reply arrives in OnServerRequestCallback, which consumes on success.
			request.SetParam(ServerRequest.eApi.item_pay, param, true, true, true, 0);
		}
	}

	void queryInventoryFailedEvent(string error)
	{
		Debug.Log("queryInventoryFailedEvent: " + error);
		if(PurchaseFailed != null){
			PurchaseFailed();
		}
	}

	void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
	{
		if(IS_DEBUG){
			Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
		}
	}

	void purchaseSucceededEvent(GooglePurchase purchase)
	{
		if(IS_DEBUG){
			Debug.Log("purchaseSucceededEvent: " + purchase);
			Debug.Log(purchase.originalJson);
		}

		// Builds the same server request as the inventory path, but with the fresh purchase's
		// signed data.
		GameObject tmpObj = new GameObject("pay_request");
		ServerRequest request = tmpObj.AddComponent<ServerRequest>();
		request.ApiCallback += OnServerRequestCallback;
		WWWForm param = new WWWForm();
		param.AddField("item_id", s_pProductList[m_pProductId].id);
		param.AddField("signedData", purchase.originalJson);
		param.AddField("signature", purchase.signature);
		param.AddField("route_id", GameDataManager.GameDatas.route_id);
		param.AddField("scenario_id", GameDataManager.GameDatas.scenario_index.ToString());
		param.AddField("price", (s_pProductList[m_pProductId].sku.priceAmountMicros / 1000000).ToString());
		param.AddField("currency_code", s_pProductList[m_pProductId].sku.priceCurrencyCode);
		request.SetParam(ServerRequest.eApi.item_pay, param, true, true, true, 0);
	}
	void purchaseFailedEvent(string result, int response)
	{
		Debug.Log("purchaseFailedEvent: " + result);
		// An already-owned item means an earlier purchase was never consumed; re-querying just
		// that product sends it through the inventory path to the server and consume, instead of
		// reporting failure.
		if(result != string.Empty && result.IndexOf("Item Already Owned") != -1){
			string[] productIds = new string[]{m_pProductId};
			GoogleIAB.queryInventory(productIds);
		}
		else if(PurchaseFailed != null){
			PurchaseFailed();
		}
	}

	void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		if(IS_DEBUG){
			Debug.Log("consumePurchaseSucceededEvent: " + purchase);
		}
		ProductData tmpData = s_pProductList[purchase.productId];
		// int.Parse throws if recovery_value is not an integer string.
		int recoveryVal = int.Parse(tmpData.recovery_value);
		// Analytics are sent only for the Purchased state on the release server; the product is
		// granted either way.
		if(purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased && GameDataManager.CurrentServer == GameDataManager.eServer.RELEASE_SERVER){
			double price = tmpData.sku.priceAmountMicros / 1000000.0;
			TapjoyUnity.Tapjoy.TrackPurchase(tmpData.product_id, tmpData.sku.priceCurrencyCode, price, null);
			// A value of -1 turns off the LTV report.
			if(GameConfig.fox_ltv_purchase != -1){
				FoxPlugin.addParameter("_currency", tmpData.sku.priceCurrencyCode);
				FoxPlugin.addParameter("_price", price.ToString());
				FoxPlugin.sendLtv( GameConfig.fox_ltv_purchase );
			}
			FoxPlugin.sendEventPurchase("purchase", null, null, null, null, tmpData.sku.productId, price, 1, tmpData.sku.priceCurrencyCode);
		}
		switch (tmpData.product_type) {
		case ProductData.ProductType.energy:
			GameDataManager.RecoveryStamina(recoveryVal, true);
			if(PurchaseComplete != null){
				PurchaseComplete();
			}
			break;
		// good_feeling grants nothing here and only signals completion; other product types raise
		// no event.
		case ProductData.ProductType.good_feeling:
			if(PurchaseComplete != null){
				PurchaseComplete();
			}
			break;
		}
	}

	void consumePurchaseFailedEvent(string error)
	{
		Debug.Log("consumePurchaseFailedEvent: " + error);
		if(PurchaseFailed != null){
			PurchaseFailed();
		}
	}
}
