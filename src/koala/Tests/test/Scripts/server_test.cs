/*
 * A manual test panel for server API calls. Each button creates a new GameObject, attaches a
 * ServerRequest component to it and subscribes OnRequestCallBack to its ApiCallback. It then
 * passes an eApi value and a WWWForm to SetParam. Because the handler is subscribed before
 * SetParam is called, it is already in place when the request is set up. All replies reach the one
 * callback, which logs them and walks the item list for item_list replies.
 */
using UnityEngine;

public class server_test : MonoBehaviour 
{
	void OnGUI()
	{
		// Buttons are 100x100 and sit in columns at x = 10, 120, 240, 360, 480 and 600. The first
		// column stacks at y 10, 240 and 360, the others at y 10 and 120.
		if( GUI.Button(new Rect(10, 10,100, 100), "start up") )
		{
			GameObject obj = new GameObject("start up");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			// Every call in this panel passes true for both trailing SetParam flags.
			request.SetParam(ServerRequest.eApi.start_up, new WWWForm(), true, true);
		}

		if( GUI.Button(new Rect(10, 240, 100, 100), "user show") )
		{
			GameObject obj = new GameObject("user show");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			// The form is empty, so the eApi value alone selects what is requested.
			request.SetParam(ServerRequest.eApi.user_show, form, true, true);
		}

		if( GUI.Button(new Rect(10, 360, 100, 100), "user update") )
		{
			GameObject obj = new GameObject("user update");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			// user_update sends fixed test values for the profile fields, the selected route and
			// energy, all passed as strings.
			form.AddField("first_name", "tester");
			form.AddField("last_name", "tester");
			form.AddField("email", "tester@mail.example");
			form.AddField("password", "PASSWORD_PLACEHOLDER");
			form.AddField("device", "testdroid");
			form.AddField("select_route_id", "2");
			form.AddField("energy", "333");
			request.SetParam(ServerRequest.eApi.user_update, form, true, true);
		}

		if( GUI.Button(new Rect(120, 10, 100, 100), "item list") )
		{
			GameObject obj = new GameObject("item list");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			request.SetParam(ServerRequest.eApi.item_list, form, true, true);
		}

		if( GUI.Button(new Rect(120, 120, 100, 100), "item pay") )
		{
			GameObject obj = new GameObject("item pay");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			request.SetParam(ServerRequest.eApi.item_pay, form, true, true);
		}

		if( GUI.Button(new Rect(240, 10, 100, 100), "route update") )
		{
			// The object is named "route add" while the button reads "route update"; the API sent
			// is user_route_update.
			GameObject obj = new GameObject("route add");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			form.AddField("route_id", "59");
			form.AddField("line", "111");
			form.AddField("line_text", "テストユーザーですが何か？");
			// Here energy goes through the integer overload of AddField, whereas user_update
			// passes it as a string.
			form.AddField("energy", 123);
			request.SetParam(ServerRequest.eApi.user_route_update, form, true, true);
		}

		if( GUI.Button(new Rect(240, 120, 100, 100), "route show") )
		{
			GameObject obj = new GameObject("route show");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			request.SetParam(ServerRequest.eApi.user_route_show, form, true, true);
		}

		if( GUI.Button(new Rect(360, 10, 100, 100), "album open") )
		{
			GameObject obj = new GameObject("album open");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			// Asks user_album_open to open album 37.
			form.AddField("album_id", "37");
			request.SetParam(ServerRequest.eApi.user_album_open, form, true, true);
		}

		if( GUI.Button(new Rect(360, 120, 100, 100), "album show") )
		{
			GameObject obj = new GameObject("album show");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			request.SetParam(ServerRequest.eApi.user_album_show, form, true, true);
		}

		if( GUI.Button(new Rect(480, 10, 100, 100), "invite show") )
		{
			GameObject obj = new GameObject("invite show");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			request.SetParam(ServerRequest.eApi.invite_show, form, true, true);
		}

		if( GUI.Button(new Rect(480, 120, 100, 100), "invite received") )
		{
			// This object reuses the name "invite show", but the API sent is invite_received.
			GameObject obj = new GameObject("invite show");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			request.SetParam(ServerRequest.eApi.invite_received, form, true, true);
		}

		if( GUI.Button(new Rect(600, 10, 100, 100), "share show") )
		{
			GameObject obj = new GameObject("share show");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			request.SetParam(ServerRequest.eApi.share_show, form, true, true);
		}

		if( GUI.Button(new Rect(600, 120, 100, 100), "share received") )
		{
			GameObject obj = new GameObject("share received");
			ServerRequest request = obj.AddComponent<ServerRequest>();
			request.ApiCallback += OnRequestCallBack;
			WWWForm form = new WWWForm();
			request.SetParam(ServerRequest.eApi.share_received, form, true, true);
		}
	}

	/// <summary>
	/// Shared handler for every request from this panel. It logs which API answered and the full
	/// JSON; only item_list replies get further handling.
	/// </summary>
	void OnRequestCallBack(ServerRequest.eApi apiType, JSONObject json)
	{
		Debug.Log(string.Format("request {0} callback...", apiType));

		Debug.Log(json);

		switch(apiType)
		{
		case ServerRequest.eApi.item_list:

			// Expects the item_list reply to hold a "list" array, and logs each element before
			// reading its item_type string.
			foreach(JSONObject temp_json in json["list"].list)
			{
				Debug.Log(temp_json.ToString());
				
				if(temp_json["item_type"].str == "recover_stamina")
				{
					
				}
			}
			break;
		}
	}
}
