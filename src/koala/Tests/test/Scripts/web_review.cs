/*
 * A test panel of eight buttons that open web pages in the platform browser through
 * Application.OpenURL. The left column at x 10 opens the news, recommend, help and info pages of
 * the first web section. The right column at x 230 opens the same four pages of the second
 * section. Each button is 200 pixels square, and buttons are spaced 210 pixels apart vertically.
 */
using UnityEngine;

public class web_review : MonoBehaviour 
{
	void OnGUI()
	{
		if(GUI.Button(new Rect(10f,10f,200f,200f), "news 1"))
		{
			Application.OpenURL("http://203.0.113.20/web/news");
		}
		
		if(GUI.Button(new Rect(10f,220f,200f,200f), "recommend 1"))
		{
			Application.OpenURL("http://203.0.113.20/web/recommend");
		}
		
		if(GUI.Button(new Rect(10f,430f,200f,200f), "help 1"))
		{
			Application.OpenURL("http://203.0.113.20/web/help");
		}
		
		if(GUI.Button(new Rect(10f,640f,200f,200f), "info 1"))
		{
			Application.OpenURL("http://203.0.113.20/web/info");
		}
		
		
		if(GUI.Button(new Rect(230f,10f,200f,200f), "news 2"))
		{
			Application.OpenURL("http://203.0.113.20/web2/news");
		}
		
		if(GUI.Button(new Rect(230f,220f,200f,200f), "recommend 2"))
		{
			Application.OpenURL("http://203.0.113.20/web2/recommend");
		}
		
		if(GUI.Button(new Rect(230f,430f,200f,200f), "help 2"))
		{
			Application.OpenURL("http://203.0.113.20/web2/help");
		}
		
		if(GUI.Button(new Rect(230f,640f,200f,200f), "info 2"))
		{
			Application.OpenURL("http://203.0.113.20/web2/info");
		}
	}
}
