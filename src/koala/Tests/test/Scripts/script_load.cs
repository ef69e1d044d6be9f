/*
 * Parses a JSON text asset from the AdventureData resources folder into an AdventureData array at
 * startup, then converts the first entry's script with ScriptConvert_NewFormat.
 */
using UnityEngine;
using Torsato.Adventure;
using LitJson;

public class script_load : MonoBehaviour
{
	public string ScriptFileName = string.Empty;

	void Start ()
	{
		TextAsset text_data = Resources.Load("AdventureData/" + ScriptFileName) as TextAsset;
			
		AdventureData[] datas = JsonMapper.ToObject<AdventureData[]>(text_data.text);
		
		// Only the first parsed entry is converted; any others are left as they are.
		AdventureData script = datas[0];
		
		script.ScriptConvert_NewFormat();
	}
}
