// Stand-in for Prime31's Google Play In-App Billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo, Prime31.Utils). Answers come on a later frame: billing supported, the asked products with a price
// and no purchases; a purchase fails (unpaid) unless a test has called GoogleIAB.SetPurchaseSucceedsForTest(true).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	static bool s_bPurchaseSucceeds;
	static readonly Dictionary<string, int> s_pPrices = new Dictionary<string, int>
	{
		{ "energy_potion_small", 120 }, { "energy_potion_middle", 360 }, { "energy_potion_large", 600 },
		{ "energy_potion_extra_large", 1200 }, { "good_feeling_potion", 240 }
	};
	static readonly HashSet<string> s_pOwned = new HashSet<string>();

	// テスト専用：購入を成功させる（ゲームとプレイヤーは呼ばない）
	public static void SetPurchaseSucceedsForTest(bool succeeds)
	{
		s_bPurchaseSucceeds = succeeds;
	}

	/// <summary>
	/// publicKey is ignored here, while the Prime31 plug-in uses it to verify purchases with Google
	/// Play; billingNotSupportedEvent is never raised.
	/// </summary>
	public static void init(string publicKey)
	{
		Console.WriteLine("GoogleIAB: init");
		GoogleIABManager.Later(() => GoogleIABManager.billingSupportedEvent?.Invoke());
	}

	public static void queryInventory(string[] skus)
	{
		Console.WriteLine("GoogleIAB: queryInventory " + string.Join(",", skus));
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			int yen;
			if (!s_pPrices.TryGetValue(sku, out yen)) yen = 120;
			// Every asked SKU gets a price, 120 yen when it is not in the table, whereas Google
			// Play leaves unknown SKUs out of the returned details.
			infos.Add(new GoogleSkuInfo { productId = sku, price = "¥" + yen, priceAmountMicros = yen * 1000000L, priceCurrencyCode = "JPY" });
		}
		GoogleIABManager.Later(() => GoogleIABManager.queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), infos));
	}

	public static void purchaseProduct(string sku)
	{
		Console.WriteLine("GoogleIAB: purchaseProduct " + sku);
		if (!s_bPurchaseSucceeds)
		{
			GoogleIABManager.Later(() => GoogleIABManager.purchaseFailedEvent?.Invoke("User canceled (unpaid)", 1));
			return;
		}
		s_pOwned.Add(sku);
		GooglePurchase purchase = new GooglePurchase(sku);
		GoogleIABManager.Later(() => GoogleIABManager.purchaseSucceededEvent?.Invoke(purchase));
	}

	public static void consumeProduct(string sku)
	{
		Console.WriteLine("GoogleIAB: consumeProduct " + sku);
		if (sku != null && s_pOwned.Remove(sku))
		{
			GooglePurchase purchase = new GooglePurchase(sku);
			GoogleIABManager.Later(() => GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(purchase));
		}
		else
		{
			GoogleIABManager.Later(() => GoogleIABManager.consumePurchaseFailedEvent?.Invoke("Item not owned"));
		}
	}
}

// 課金プラグインの通知を受けるオブジェクト（DontDestroyOnLoad）。次のフレーム以降に通知する
public class GoogleIABManager : MonoBehaviour
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
	public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string, int> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager s_pInstance;
	List<Action> m_pQueued = new List<Action>();
	List<Action> m_pReady = new List<Action>();

	internal static void Later(Action answer)
	{
		if (s_pInstance == null)
		{
			GameObject obj = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(obj);
			s_pInstance = obj.AddComponent<GoogleIABManager>();
		}
		s_pInstance.m_pQueued.Add(answer);
	}

	void Update()
	{
		List<Action> ready = m_pReady;
		m_pReady = new List<Action>();
		foreach (Action answer in ready)
		{
			try { answer(); }
			catch (Exception e) { Debug.LogError(e.ToString()); }
		}
	}

	void LateUpdate()
	{
		m_pReady.AddRange(m_pQueued);
		m_pQueued.Clear();
	}
}

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased, Canceled, Refunded }

	public string productId;
	public string originalJson;
	public string signature;
	public GooglePurchaseState purchaseState;

	public GooglePurchase(string sku)
	{
		productId = sku;
		originalJson = "{\"productId\":\"" + sku + "\",\"purchaseState\":0}";
		// A fixed text takes the place of Google Play's signature of originalJson.
		signature = "test-signature";
	}

	public override string ToString()
	{
		return "<GooglePurchase> productId: " + productId + ", purchaseState: " + purchaseState;
	}
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;
	public long priceAmountMicros;
	public string priceCurrencyCode;

	public override string ToString()
	{
		return "<GoogleSkuInfo> productId: " + productId + ", price: " + price;
	}
}

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			System.Collections.IEnumerable items = obj as System.Collections.IEnumerable;
			List<string> texts = new List<string>();
			if (items != null) foreach (object item in items) texts.Add(item.ToString());
			Debug.Log(items != null ? "[" + string.Join(", ", texts) + "]" : obj + "");
		}
	}
}
