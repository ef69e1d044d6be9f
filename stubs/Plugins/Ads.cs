// Stand-ins for the ad and analytics plug-ins: Tapjoy (TapjoyUnity.Tapjoy, TJPlacement), Chartboost
// (ChartboostSDK) and F.O.X (FoxPlugin). They print what they were asked; Tapjoy is never connected.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static bool IsConnected { get { return false; } }

		public static void ShowOffers()
		{
			Console.WriteLine("Tapjoy: ShowOffers");
		}

		public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId)
		{
			Console.WriteLine("Tapjoy: TrackPurchase " + productId + " " + price + " " + currencyCode);
		}
	}

	public class TJPlacement
	{
		public static Action<TJPlacement> OnRequestSuccess;
		public static Action<TJPlacement, string> OnRequestFailure;
		public static Action<TJPlacement> OnContentReady;
		public static Action<TJPlacement> OnContentShow;
		public static Action<TJPlacement> OnContentDismiss;

		string m_sName;

		public static TJPlacement CreatePlacement(string name)
		{
			return new TJPlacement { m_sName = name };
		}

		/// <summary>
		/// Only prints: the Tapjoy SDK answers a request through OnRequestSuccess or
		/// OnRequestFailure and later OnContentReady, but here no callback is ever raised and
		/// IsContentReady stays false.
		/// </summary>
		public void RequestContent()
		{
			Console.WriteLine("Tapjoy: RequestContent " + m_sName);
		}

		public bool IsContentReady()
		{
			return false;
		}

		public void ShowContent()
		{
			Console.WriteLine("Tapjoy: ShowContent " + m_sName);
		}
	}
}

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");
		readonly string m_sName;

		CBLocation(string name)
		{
			m_sName = name;
		}

		public override string ToString()
		{
			return m_sName;
		}
	}

	public static class Chartboost
	{
		public static void showInterstitial(CBLocation location)
		{
			Console.WriteLine("Chartboost: showInterstitial " + location);
		}
	}
}

public static class FoxPlugin
{
	public static void sendLtv(int ltvId)
	{
		Console.WriteLine("FoxPlugin: sendLtv " + ltvId);
	}

	public static void addParameter(string name, string value)
	{
		Console.WriteLine("FoxPlugin: addParameter " + name + "=" + value);
	}

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku2, string sku, double price, int quantity, string currency)
	{
		Console.WriteLine("FoxPlugin: sendEventPurchase " + eventName + " " + sku + " " + price + " " + currency);
	}
}
