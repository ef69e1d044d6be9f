/*
 * A test panel that loads the shared resources named in the resource_list asset and can return to
 * the Home scene. Pressing space plays the decide sound effect taken from CommonResourceManager.
 */
using UnityEngine;

public class test_load : MonoBehaviour 
{
	void OnGUI()
	{
		if(GUI.Button(new Rect(10f,10f,200f,200f), "common resource load"))
		{
			TextAsset text_asset = Resources.Load("AdventureData/resource_list") as TextAsset;
			
			if(text_asset != null)
			{
				JSONObject json = new JSONObject(text_asset.text);
				
				// The resource paths are set before Load runs on the parsed list: the local
				// persistent data folder with a trailing slash, and the dev server path.
				ResourceLoader.SetResourcePath(Application.persistentDataPath + "/", GameConfig.dev_server_path);
				
				CommonResourceManager.Instance.Load(json);
				
				
			}
		}
		
		if(GUI.Button(new Rect(10f,430f,200f,200f), "Return Home"))
		{
			Application.LoadLevel("Home");
		}
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Space))
		{
			// The clip is looked up by its path in CommonResourceManager, which the load button
			// above feeds with the parsed resource list.
			Torsato.Lib.SoundManager.Instance.PlaySe(CommonResourceManager.Instance.GetAudioClip("se/decide.mp3"));
		}
	}
}
