/*
 * Defines the per-line command objects that AdventureData builds from a scenario script. Each
 * class holds the parsed values of one line, and the base class records the runtime type in
 * TypeName so code can branch on the concrete kind. AudioData also has Execute, which forwards the
 * command to the given SoundManager according to its sound type and state, and keeps the saved BGM
 * name in step for play and stop.
 */
namespace Torsato.Adventure
{
	/// <summary>
	/// スクリプトデータ基底
	/// </summary>
	public class ScriptData
	{
		/// <summary>
		/// データ種別
		/// </summary>
		public System.Type TypeName;

		public ScriptData()
		{
			// GetType returns the derived type even when called from the base constructor, so a
			// TextData gets TypeName typeof(TextData).
			this.TypeName = this.GetType();
		}
	}

	/// <summary>
	/// テキストデータ
	/// </summary>
	public class TextData : ScriptData
	{
		public string name;
		public string text;

		public TextData(string name, string text)
		{
			this.name = name;
			this.text = text;
		}

		public override string ToString()
		{
			return string.Format("text data:name={0},text={1}", this.name, this.text);
		}
	}

	/// <summary>
	/// 背景データ
	/// </summary>
	public class BgData : ScriptData
	{
		/// <summary>
		/// 背景画像（resource/texture/ 以下）
		/// </summary>
		public string file_name;

		public BgData(string file_name)
		{
			this.file_name = file_name;
		}

		public override string ToString()
		{
			return string.Format("bg data:file_name={0}", this.file_name);
		}
	}

	/// <summary>
	/// サウンドデータ
	/// </summary>
	public class AudioData : ScriptData
	{
		public enum AudioType
		{
			bgm,
			se,
			voice,
		}

		public enum AudioState
		{
			play,
			stop,
			pause,
			restart,
		}

		/// <summary>
		/// サウンドファイル（resource/audio/ 以下）、空は全て対象
		/// </summary>
		public string file_name;
		public AudioType audio_type;
		public AudioState audio_state;
		public bool loop;

		/// <summary>
		/// 再生時間（ms）、-1は指定なし
		/// </summary>
		public int time;

		public AudioData(string file_name, AudioType audio_type, AudioState audio_state, bool loop, int time)
		{
			this.file_name = file_name;
			this.audio_type = audio_type;
			this.audio_state = audio_state;
			this.loop = loop;
			this.time = time;
		}

		/// <summary>
		/// 実行
		/// </summary>
		public void Execute(Torsato.Lib.SoundManager sound_mng)
		{
			switch (this.audio_type)
			{
			case AudioType.bgm:
				switch (this.audio_state)
				{
				case AudioState.play:
					sound_mng.PlayBgm(this.file_name);
					GameDataManager.GameDatas.prev_bgm_file_name = this.file_name;	// 再開時に再生するため
					break;
				case AudioState.stop:
					sound_mng.StopBgm();
					// Cleared so nothing is resumed after a stop; pause and restart leave the
					// saved name unchanged.
					GameDataManager.GameDatas.prev_bgm_file_name = string.Empty;
					break;
				case AudioState.pause:
					sound_mng.PauseBgm();
					break;
				case AudioState.restart:
					sound_mng.RestartBgm();
					break;
				}
				break;
			case AudioType.se:
				switch (this.audio_state)
				{
				case AudioState.play:
					// Sound effect calls receive the whole object, so file name, loop and time all
					// reach the sound manager.
					sound_mng.PlaySe(this);
					break;
				case AudioState.stop:
					sound_mng.StopSe(this);
					break;
				case AudioState.pause:
					sound_mng.PauseSe(this);
					break;
				case AudioState.restart:
					sound_mng.RestartSe(this);
					break;
				}
				break;
			case AudioType.voice:
				// Voice ignores audio_state; AdventureData builds voice entries only for play.
				sound_mng.PlayVoice(this);
				break;
			}
		}

		public override string ToString()
		{
			return string.Format("audio data:type={0},state={1},file_name={2},loop={3},time={4}",
				this.audio_type, this.audio_state, this.file_name, this.loop, this.time);
		}
	}
}
