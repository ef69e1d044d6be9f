/*
 * Tracks one sound effect whose playback is timed or looping: its source data, the audio source
 * and clip assigned once loaded, and a countdown in seconds.
 */
using UnityEngine;
using Torsato.Adventure;

namespace Torsato.Lib
{
	public class SeData
	{
		public AudioData audio_data;
		public AudioSource audio_source;
		public AudioClip audio_clip;
		
		public bool is_delete;
		
		public float life_time;
		
		public SeData(AudioData audio_data)
		{
			this.audio_data = audio_data;
			
			// A time of -1 means no limit; otherwise milliseconds become seconds, so 1500 gives
			// 1.5.
			if(audio_data.time == -1)
			{
				life_time = -1f;
			}
			else
			{
				life_time = audio_data.time * 0.001f;
			}
			
			is_delete = false;
		}
		
		public void SetAudio(AudioSource audio_source, AudioClip audio_clip)
		{
			this.audio_source = audio_source;
			this.audio_clip = audio_clip;
		}
		
		public void Clear()
		{
			is_delete = true;
			audio_data = null;
			if(audio_source != null)
			{
				audio_source.Stop();
				audio_source.clip = null;
			}
			
			audio_source = null;
			audio_clip = null;
		}
	}
}
