/*
 * Plays background music, sound effects and voices through one component that Awake publishes as
 * the static Instance. Awake builds pools of audio sources on its own game object: a current and
 * an incoming music source, ten sources each for effects and voices, and one ambience source.
 * Effect and voice calls use their pools in turn through a wrapping index. Clips named by file are
 * fetched asynchronously by a ResourceLoader, and its completion callbacks put the clip on the
 * next pool slot. Update runs the music crossfade, the music fade-out and the expiry of timed
 * effects kept in m_pSeDataDic. Initialize must run after Awake to apply stored volumes and mute.
 */
using UnityEngine;
using System.Collections.Generic;
using Torsato.Adventure;

namespace Torsato.Lib
{
	public class SoundManager : MonoBehaviour
	{
		public enum eSoundType
		{
			Bgm,
			Se,
			Voice,
			
			Max,
		}
		
		public enum eBgm
		{
			None,
			
			GameBgm,
			NextStoryBgm,
		}
		
		public enum eSe
		{
			None,
			
			Decide,
			Cancel,
			OpenMenu,
			CloseMenu,
		}
		
		public enum eUnitType
		{
			Kaji,
		}
		
		public enum eVoice
		{
			None
		}
		
		/// <summary>
		/// Pool sizes: the index wraps from 9 back to 0, so the eleventh play reuses the slot of
		/// the first even if that sound is still playing.
		/// </summary>
		const int SE_MAX_CNT	= 10;
		const int VOICE_MAX_CNT	= 10;
		
		const string SOUND_DIR_NAME = "Sounds";
		const string BGM_DIR_NAME = "Bgm";
		const string SE_DIR_NAME = "Se";
		const string AMBIENCE_DIR_NAME = "Ambience";
		const string VOICE_DIR_NAME = "Voice";
		
		bool m_bDebug;
		
		AudioSource	m_pCurBgm;
		AudioSource	m_pNextBgm;
		AudioSource[]	m_pSe = new AudioSource[SE_MAX_CNT];
		AudioSource 	m_pAmbience;
		AudioSource[]	m_pVoice = new AudioSource[VOICE_MAX_CNT];
		
		AudioClip	m_pGameBgm;
		AudioClip	m_pNextStoryBgm;
		
		static string s_pServerSoundDirPath	= string.Empty;
		static string s_pSoundDirPath		= string.Empty;
		
		Dictionary<int, SeData> m_pSeDataDic;
		
		AudioClip	m_pSeBtnDecide;
		AudioClip	m_pSeBtnCancel;
		
		static SoundManager s_pInstance;
		
		int		m_sSeIndex;
		int		m_sVoiceIndex;
		
		/// <summary>
		/// Level the music returns to after a crossfade or fade-out, captured from the current
		/// source just before each fade starts.
		/// </summary>
		float 	m_fCurBgmVolume;
		
		bool 	m_bFadeChangeBgm;
		bool 	m_bMute;
		
		bool	m_bBgmFadein;
		bool	m_bBgmFadeout;

		float	m_fTmpTime;

		/// <summary>
		/// Count of tracked effects with a time limit; while it is zero, Update skips the expiry
		/// scan.
		/// </summary>
		int		m_sChkSeLifeTimeCnt;
		
		public static SoundManager Instance
		{
			get{ return s_pInstance; }
		}
		
		/// <summary>
		/// Setting true pauses the music, and setting false resumes it through the crossfade in
		/// RestartBgm. The flag is stored first so RestartBgm's mute check passes. It dereferences
		/// s_pInstance, so Awake must have run.
		/// </summary>
		public static bool Mute
		{
			get
			{
				return s_pInstance.m_bMute;
			}
			set
			{
				s_pInstance.m_bMute = value;
				
				if(value)
				{
					s_pInstance.PauseBgm();
				}
				else
				{
					s_pInstance.RestartBgm();
				}
			}
		}
		
		
		void Awake()
		{
			s_pInstance = this;
			
			// Each source is added here, so every pool slot is filled before any play call.
			m_pCurBgm = gameObject.AddComponent<AudioSource>();
			m_pNextBgm = gameObject.AddComponent<AudioSource>();
			
			for(int i = 0; i < SE_MAX_CNT; i++)
			{
				m_pSe[i] = gameObject.AddComponent<AudioSource>();
			}
			
			m_pAmbience = gameObject.AddComponent<AudioSource>();
			
			for(int i = 0; i < VOICE_MAX_CNT; i++)
			{
				m_pVoice[i] = gameObject.AddComponent<AudioSource>();
			}
			
			// Clips are loaded once from Resources. If a path doesn't resolve, the cast yields
			// null and PlayBgm or PlaySe logs a warning instead of playing.
			m_pGameBgm = Resources.Load(GameConfig.game_bgm_path) as AudioClip;
			m_pNextStoryBgm = Resources.Load(GameConfig.next_story_bgm_path) as AudioClip;
			
			m_pSeBtnDecide = Resources.Load(GameConfig.decide_btn_se_path) as AudioClip;
			m_pSeBtnCancel = Resources.Load(GameConfig.cancel_btn_se_path) as AudioClip;
			
			s_pSoundDirPath = string.Format("{0}/{1}", Application.temporaryCachePath , SOUND_DIR_NAME);
			
			if(!System.IO.File.Exists(s_pSoundDirPath))
			{
				if(m_bDebug)
				{
					Debug.Log("create dir " + s_pSoundDirPath);
				}
				
				System.IO.Directory.CreateDirectory(s_pSoundDirPath);
				System.IO.Directory.CreateDirectory(s_pSoundDirPath+"/"+BGM_DIR_NAME);
				System.IO.Directory.CreateDirectory(s_pSoundDirPath+"/"+SE_DIR_NAME);
				System.IO.Directory.CreateDirectory(s_pSoundDirPath+"/"+VOICE_DIR_NAME);
			}
			
			if(m_bDebug)
			{
				Debug.Log(s_pSoundDirPath);
			}
			
			m_pSeDataDic = new Dictionary<int, SeData>();
		}
		
		
		/// <summary>
		/// Sets m_bMute directly instead of through Mute, so music that is already playing is not
		/// paused here.
		/// </summary>
		public void Initialize()
		{
			GameData gameData = GameDataManager.GameDatas;
			
			SetBgmVolume((float)gameData.bgm_volume);
			SetSeVolume((float)gameData.se_volume);
			SetVoiceVolume((float)gameData.voice_volume);
			
			m_bMute = gameData.sound_mute;
		}
		
		
		void Update()
		{
			m_fTmpTime = Time.deltaTime;
			
			// A non-null incoming clip means a crossfade is running. Each frame the volumes move
			// by deltaTime in opposite directions, so with a saved level of 0.8 the swap comes
			// after about 0.8 s. The clip then moves to the current source, which restarts it
			// looping at the saved level. Clearing the incoming clip ends the fade.
			if(m_pNextBgm.clip != null)
			{
				m_pCurBgm.volume -= m_fTmpTime;
				m_pNextBgm.volume += m_fTmpTime;

				if(m_pNextBgm.volume >= m_fCurBgmVolume)
				{
					m_pCurBgm.Stop();
					m_pCurBgm.volume = m_fCurBgmVolume;
					m_pCurBgm.clip = m_pNextBgm.clip;
					m_pCurBgm.loop = true;
					m_pCurBgm.Play();
					m_pNextBgm.clip = null;
				}
			}

			// Once the volume reaches zero, the clip is dropped and the saved volume restored, so
			// the next PlayBgm starts at the right level.
			if(m_bBgmFadeout)
			{
				m_pCurBgm.volume -= m_fTmpTime;

				if(m_pCurBgm.volume <= 0f)
				{
					m_bBgmFadeout = false;
					m_pCurBgm.Stop();
					m_pCurBgm.clip = null;
					m_pCurBgm.volume = m_fCurBgmVolume;
				}
			}

			// At most one expired effect is removed per frame. The break after Remove is needed
			// because changing the dictionary inside foreach invalidates the enumerator. Entries
			// with life_time -1 are never counted down.
			if(m_pSeDataDic.Count > 0 && m_sChkSeLifeTimeCnt > 0)
			{
				foreach(var seMapData in m_pSeDataDic)
				{
					if(seMapData.Value.life_time > 0f)
					{
						seMapData.Value.life_time -= m_fTmpTime;
						
						if(seMapData.Value.life_time <= 0f)
						{
							seMapData.Value.Clear();
							m_pSeDataDic.Remove(seMapData.Key);
							m_sChkSeLifeTimeCnt--;
							break;
						}
					}
				}
			}

		}
		
		#region bgm methods...
		/// <summary>
		/// Plays a preloaded clip at once with no fade, restarting from the beginning even if that
		/// clip is already playing.
		/// </summary>
		public void PlayBgm(eBgm type)
		{
			if(m_bMute)	{	return;	}
			
			if(m_pCurBgm == null)
			{
				Debug.LogWarning("bgm audio source is null...");
				return;
			}
			
			AudioClip clip = null;
			
			switch(type)
			{
			case eBgm.GameBgm:
				clip = m_pGameBgm;
				break;
			
			case eBgm.NextStoryBgm:
				clip = m_pNextStoryBgm;
				break;
			}
			
			
			if(clip == null)
			{
				Debug.LogWarning(string.Format("clip {0} is undefind...", type));
				return;
			}
			
			m_pCurBgm.Stop();
			m_pCurBgm.clip = clip;
			m_pCurBgm.loop = true;
			m_pCurBgm.Play();
		}
		
		
		/// <summary>
		/// The crossfade to the named clip starts only when OnBgmLoadEnd runs after the
		/// asynchronous load.
		/// </summary>
		public void PlayBgm(string fileName)
		{
			if(m_bMute)	{	return;	}
				
			GameObject obj = new GameObject("BgmLoader");
			ResourceLoader ldr = obj.AddComponent<ResourceLoader>();
			ldr.AudioLoadEnd += OnBgmLoadEnd;
			ldr.Load(ResourceLoader.eResourceType.audio, fileName);
		}
		
		/// <summary>
		/// Arms the crossfade in Update: the incoming source gets the clip at volume 0, and the
		/// current volume becomes the target level.
		/// </summary>
		void OnBgmLoadEnd(int seqIndex, AudioClip clip)
		{
			m_pNextBgm.volume = 0f;
			m_pNextBgm.clip = clip;
			m_fCurBgmVolume = m_pCurBgm.volume;
		}
		
		
		public void SetBgmVolume(float volume)
		{
			if(m_pCurBgm != null)
			{
				m_pCurBgm.volume = volume;
			}
		}
		
		public void PauseBgm()
		{
			if(m_pCurBgm != null)
			{
				m_pCurBgm.Pause();
			}
		}
		
		/// <summary>
		/// Resumes by crossfading to the same clip. When the fade ends, Update stops the current
		/// source and plays the clip from its start, not from the paused position.
		/// </summary>
		public void RestartBgm()
		{
			if(m_bMute)	{	return;	}
			
			if(m_pCurBgm != null)
			{
				m_pNextBgm.volume = 0f;
				m_pNextBgm.clip = m_pCurBgm.clip;
				m_fCurBgmVolume = m_pCurBgm.volume;
			}
		}
		
		/// <summary>
		/// Begins the fade-out that Update runs, saving the current volume so it can be restored
		/// after the clip stops.
		/// </summary>
		public void StopBgm()
		{
			if(m_pCurBgm != null)
			{
				m_fCurBgmVolume = m_pCurBgm.volume;
				m_bBgmFadeout = true;
			}
		}
		#endregion
		
		#region se methods...
		/// <summary>
		/// Plays the clip once on the next pool slot without tracking, then advances the index.
		/// </summary>
		public void PlaySe(AudioClip clip)
		{
			if(m_bMute)	{	return;	}
			
			if(clip == null)
			{
				Debug.LogWarning("clip {0} is null...");
				return;
			}
			
			if(m_pSe[m_sSeIndex] != null)
			{
				m_pSe[m_sSeIndex].clip = clip;
				m_pSe[m_sSeIndex].loop = false;
				m_pSe[m_sSeIndex].Play();
				m_sSeIndex++;
				
				if(m_sSeIndex > SE_MAX_CNT -1)
				{
					m_sSeIndex = 0;
				}
			}
		}
		
		/// <summary>
		/// Only Decide and Cancel have clips; None, OpenMenu and CloseMenu reach the warning and
		/// play nothing.
		/// </summary>
		public void PlaySe(eSe type)
		{
			if(m_bMute)	{	return;	}
			
			AudioClip clip = null;
			switch(type)
			{
			case eSe.Decide:
				clip = m_pSeBtnDecide;
				break;
			
			case eSe.Cancel:
				clip = m_pSeBtnCancel;
				break;
			}
			
			
			if(clip == null)
			{
				Debug.LogWarning(string.Format("clip {0} is undefind...", type));
				return;
			}
			
			if(m_pSe[m_sSeIndex] != null)
			{
				m_pSe[m_sSeIndex].clip = clip;
				m_pSe[m_sSeIndex].loop = false;
				m_pSe[m_sSeIndex].Play();
				m_sSeIndex++;
				
				if(m_sSeIndex > SE_MAX_CNT -1)
				{
					m_sSeIndex = 0;
				}
			}
		}
		
		
		/// <summary>
		/// Starts an asynchronous load. A looping or time-limited effect is registered under the
		/// loader's sequence index so OnSeLoadEnd can find it, and a duplicate index keeps the
		/// first entry. One-shot effects are not tracked.
		/// </summary>
		public void PlaySe(AudioData audioData)
		{
			if(m_bMute)	{	return;	}
			
			GameObject obj = new GameObject("SeLoader");
			ResourceLoader ldr = obj.AddComponent<ResourceLoader>();
			ldr.AudioLoadEnd += OnSeLoadEnd;
			ldr.Load(ResourceLoader.eResourceType.audio, audioData.file_name);
			
			if(audioData.loop || audioData.time != -1)
			{
				if(!m_pSeDataDic.ContainsKey(ldr.SeqIndex))
				{
					m_pSeDataDic.Add(ldr.SeqIndex, new SeData(audioData));
				}
			}
		}
		
		/// <summary>
		/// If the sequence index is tracked, the entry gets this slot and clip so PauseSe,
		/// RestartSe and StopSe can reach it by file name. A time-limited entry is also counted for
		/// Update's expiry scan. The loop flag comes from the tracked AudioData, so untracked clips
		/// play once.
		/// </summary>
		void OnSeLoadEnd(int seqIndex, AudioClip clip)
		{
			if(m_pSe[m_sSeIndex] != null)
			{
				m_pSe[m_sSeIndex].clip = clip;

				bool loop = false;
				
				if(m_pSeDataDic.ContainsKey(seqIndex))
				{
					if(m_pSeDataDic[seqIndex].life_time > -1f)
					{
						m_sChkSeLifeTimeCnt++;
					}

					loop = m_pSeDataDic[seqIndex].audio_data.loop;

					if(loop || m_pSeDataDic[seqIndex].life_time > -1f)
					{
						m_pSeDataDic[seqIndex].SetAudio(m_pSe[m_sSeIndex], clip);
					}
					else
					{
						Debug.LogWarning("audio leak!!!");
					}
				}
				
				m_pSe[m_sSeIndex].loop = loop;
				m_pSe[m_sSeIndex].Play();
				m_sSeIndex++;

				if(m_sSeIndex > SE_MAX_CNT -1)
				{
					m_sSeIndex = 0;
				}
			}
		}
		
		
		/// <summary>
		/// One volume is applied to all ten effect slots.
		/// </summary>
		public void SetSeVolume(float volume)
		{
			if(m_pSe != null)
			{
				foreach(AudioSource ads in m_pSe)
				{
					ads.volume = volume;
				}
			}
		}
		
		/// <summary>
		/// An empty file name pauses every effect slot. Otherwise only tracked entries with that
		/// name and an assigned source are paused, so untracked one-shots can't be paused by name.
		/// </summary>
		public void PauseSe(AudioData audioData)
		{
			if(audioData.file_name == string.Empty)
			{
				foreach(AudioSource ads in m_pSe)
				{
					ads.Pause();
				}
			}
			else
			{
				foreach(var pair in m_pSeDataDic)
				{
					if(pair.Value.audio_data.file_name == audioData.file_name && pair.Value.audio_source != null)
					{
						pair.Value.audio_source.Pause();
					}
				}
			}
		}
		
		/// <summary>
		/// Uses the same selection as PauseSe and does nothing while muted.
		/// </summary>
		public void RestartSe(AudioData audioData)
		{
			if(m_bMute)	{	return;	}
			
			if(audioData.file_name == string.Empty)
			{
				foreach(AudioSource ads in m_pSe)
				{
					ads.Play();
				}
			}
			else
			{
				foreach(var pair in m_pSeDataDic)
				{
					if(pair.Value.audio_data.file_name == audioData.file_name && pair.Value.audio_source != null)
					{
						pair.Value.audio_source.Play();
					}
				}
			}
		}
		
		/// <summary>
		/// An empty name stops every slot and drops all tracked entries. With a name, only the
		/// first matching entry is stopped and removed, and the break keeps foreach from continuing
		/// over the changed dictionary.
		/// </summary>
		public void StopSe(AudioData audioData)
		{
			if(audioData.file_name == string.Empty)
			{
				foreach(AudioSource ads in m_pSe)
				{
					ads.Stop();
					ads.clip = null;
				}
				
				m_pSeDataDic.Clear();
			}
			else
			{
				foreach(var pair in m_pSeDataDic)
				{
					if(pair.Value.audio_data.file_name == audioData.file_name)
					{
						if(pair.Value.audio_source != null)
						{
							pair.Value.audio_source.Stop();
							pair.Value.audio_source.clip = null;
						}
						
						pair.Value.Clear();
						m_pSeDataDic.Remove(pair.Key);

						break;
					}
				}
			}
		}
		#endregion
		
		#region voice methods...
		public void PlayVoice(eVoice type)
		{
			if(m_bMute)	{	return;	}
			
			AudioClip clip = null;
		
			
			if(clip == null)
			{
				Debug.LogWarning(string.Format("clip {0} is undefind...", type));
				return;
			}
				
			
			if(m_pVoice[m_sVoiceIndex] != null)
			{
				m_pVoice[m_sVoiceIndex].clip = clip;
				m_pVoice[m_sVoiceIndex].loop = false;
				m_pVoice[m_sVoiceIndex].Play();
				m_sVoiceIndex++;
				
				if(m_sVoiceIndex > VOICE_MAX_CNT -1)
				{
					m_sVoiceIndex = 0;
				}
			}
		}
		
		public void PlayVoice(eUnitType type, int talkIndex)
		{
			if(m_bMute)	{	return;	}
			
			string path = "Sounds/Voice/";
			AudioClip clip = Resources.Load(path) as AudioClip;
			
			if(clip == null)
			{
				Debug.LogWarning(string.Format("voice file {0} is undefind....", path));
				return;
			}
			
			if(m_pVoice[m_sVoiceIndex] != null)
			{
				m_pVoice[m_sVoiceIndex].clip = clip;
				m_pVoice[m_sVoiceIndex].loop = false;
				m_pVoice[m_sVoiceIndex].Play();
				m_sVoiceIndex++;
				
				if(m_sVoiceIndex > VOICE_MAX_CNT -1)
				{
					m_sVoiceIndex = 0;
				}
			}
		}
		
		public void SetVoiceVolume(float volume)
		{
			if(m_pVoice != null)
			{
				foreach(AudioSource ads in m_pVoice)
				{
					ads.volume = volume;
				}
			}
		}
		
		/// <summary>
		/// Voices load asynchronously with no tracking, and OnVoiceLoadEnd plays each one once on
		/// the next voice slot.
		/// </summary>
		public void PlayVoice(AudioData audioData)
		{
			if(m_bMute)	{	return;	}
			
			GameObject obj = new GameObject("VoiceLoader");
			ResourceLoader ldr = obj.AddComponent<ResourceLoader>();
			ldr.AudioLoadEnd += OnVoiceLoadEnd;
			ldr.Load(ResourceLoader.eResourceType.audio, audioData.file_name);
		}



		/// <summary>
		/// Takes the slot at the current voice index whenever the load completes, so voices
		/// requested close together fill slots in order of completion, not of request.
		/// </summary>
		void OnVoiceLoadEnd(int seqIndex, AudioClip clip)
		{
			if(m_pVoice[m_sVoiceIndex] != null)
			{
				m_pVoice[m_sVoiceIndex].clip = clip;
				m_pVoice[m_sVoiceIndex].loop = false;
				m_pVoice[m_sVoiceIndex].Play();
				m_sVoiceIndex++;
				
				if(m_sVoiceIndex > VOICE_MAX_CNT -1)
				{
					m_sVoiceIndex = 0;
				}
			}
		}
		
		#endregion
	}
}
