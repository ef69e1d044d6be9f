// Stand-ins for the web view plug-in (WebViewObject, unity-webview), SocialConnector and E-mote (EmotePlayer):
// they print what they were asked.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public void Init(Action<string> callback)
	{
	}

	public void LoadURL(string url)
	{
		Console.WriteLine("WebView: " + url);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	public void SetVisibility(bool visible)
	{
		Console.WriteLine(visible ? "WebView: shown" : "WebView: hidden");
	}

	public void EvaluateJS(string js)
	{
	}
}

public static class SocialConnector
{
	public static void Share(string text, string url = null, string textureUrl = null)
	{
		Console.WriteLine("SocialConnector: Share " + text + " " + url);
	}
}

public class EmotePlayer : MonoBehaviour
{
}
