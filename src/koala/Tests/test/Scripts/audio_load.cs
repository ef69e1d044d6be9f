/*
 * A test panel with two buttons. One starts a background music track by its path; the other builds
 * an AudioData for a sound effect and hands it to the SoundManager.
 */
using UnityEngine;
using Torsato.Lib;
using Torsato.Adventure;

public class audio_load : MonoBehaviour
{
    public SoundManager SoundManagerCom;

	void OnGUI ()
	{
		if(GUI.Button(new Rect(10f,10f,200f,200f), "bgm load"))
		{
			SoundManagerCom.PlayBgm( "bgm/main_theme.mp3" );
		}
		
		if(GUI.Button(new Rect(10f,220f,200f,200f), "se load"))
		{
            AudioData audio_data = new AudioData("se/gaya.mp3", AudioData.AudioType.se, AudioData.AudioState.play, false, -1);
			
			SoundManagerCom.PlaySe(audio_data);
		}
	}
}
