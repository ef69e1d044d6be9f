// Stand-in for Unity 4's UnityEngine audio, animation and rendering components: AudioSource, Animator, Animation,
// AnimatorStateInfo, Shader, Material, ParticleSystem, Camera. Plain holders of the values set on them; AudioSource prints what it plays, at what volume.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool m_playing, m_paused;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop, mute;

		public bool isPlaying { get { return m_playing; } }

		public void Play()
		{
			m_playing = true;
			m_paused = false;
			Print("Play");
		}

		public void Stop()
		{
			if (m_playing || m_paused) Print("Stop");
			m_playing = m_paused = false;
		}

		public void Pause()
		{
			if (m_playing) Print("Pause");
			m_paused = m_playing;
			m_playing = false;
		}

		void Print(string what) { Console.WriteLine("AudioSource." + what + " " + (clip == null ? "(none)" : clip.name) + " volume " + volume.ToString("0.00", CultureInfo.InvariantCulture)); }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

		public void SetBool(string name, bool value) { m_values[name] = value; }
		public void SetInteger(string name, int value) { m_values[name] = value; }
		public void SetFloat(string name, float value) { m_values[name] = value; }
		public float GetFloat(string name) { object v; return m_values.TryGetValue(name, out v) ? (float)v : 0f; }
	}

	public struct AnimatorStateInfo
	{
	}

	public class Animation : Behaviour
	{
		int m_playFrame = -1;

		// playing from Play until the next frame
		public bool isPlaying { get { return m_playFrame >= 0 && Engine.FrameCount <= m_playFrame; } }

		/// <summary>
		/// Ignores clips, so isPlaying stays true for only this frame, unlike Unity, where it lasts
		/// as long as the clip plays.
		/// </summary>
		public bool Play()
		{
			m_playFrame = Engine.FrameCount;
			return true;
		}

		public void Stop() { m_playFrame = -1; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

		public Material(Shader shader) { }

		public Texture mainTexture;

		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return m_floats.TryGetValue(propertyName, out v) ? v : 0f; }
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Always false, unlike Unity, which gives true while particles live.
		/// </summary>
		public bool IsAlive() { return false; }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Returns the point unchanged, whereas Unity projects it through the camera.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}
}
