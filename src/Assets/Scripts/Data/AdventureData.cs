/*
 * Turns a scenario script text into a list of ScriptData objects, one per meaningful line.
 * ScriptConvert_NewFormat splits the text into lines, skips blank and "//" lines, and sends lines
 * starting with '@' to convertCommand and all others to convertText. convertCommand dispatches on
 * the command word and hands audio commands to convertAudio. A line that yields null or throws is
 * logged with its 1-based line number and skipped, so one bad line does not stop the remaining
 * lines from converting.
 */
namespace Torsato.Adventure
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// シナリオデータ（1行1データのスクリプトを変換）
	/// </summary>
	public class AdventureData
	{
		/// <summary>
		/// スクリプト本文
		/// </summary>
		public string script;

		/// <summary>
		/// 変換後のデータリスト
		/// </summary>
		public List<ScriptData> ScriptDatas = new List<ScriptData>();

		private static readonly char[] SPACE = new char[] { ' ', '\t' };

		/// <summary>
		/// スクリプト変換
		/// </summary>
		public void ScriptConvert_NewFormat()
		{
			// The list is replaced even when the script is empty, so a second conversion never
			// keeps old entries.
			this.ScriptDatas = new List<ScriptData>();
			if (string.IsNullOrEmpty(this.script))
			{
				return;
			}

			string[] lines = this.script.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				// Trimming '\r' lets text with CRLF line ends, split on '\n' alone, parse the
				// same.
				string line = lines[i].Trim(' ', '\t', '\r');
				if (line == string.Empty || line.StartsWith("//"))	// 空行・コメント
				{
					continue;
				}

				try
				{
					ScriptData data = (line[0] == '@') ? convertCommand(line) : convertText(line);
					if (data != null)
					{
						this.ScriptDatas.Add(data);
					}
					else
					{
						Debug.LogWarning(string.Format("script line {0} is unknown : {1}", i + 1, line));
					}
				}
				catch (System.Exception e)
				{
					Debug.LogWarning(string.Format("script line {0} is error : {1} ({2})", i + 1, line, e.Message));
				}
			}
		}

		/// <summary>
		/// テキスト行  NAME|TEXT または TEXT
		/// </summary>
		private ScriptData convertText(string line)
		{
			// Splits at the first '|' only, e.g., "Ann | Hi|there" gives name "Ann" and text
			// "Hi|there"; without '|' the name is empty.
			int index = line.IndexOf('|');
			if (index == -1)
			{
				return new TextData(string.Empty, line);
			}
			return new TextData(line.Substring(0, index).Trim(), line.Substring(index + 1).Trim());
		}

		/// <summary>
		/// コマンド行  @command arg...
		/// </summary>
		private ScriptData convertCommand(string line)
		{
			// e.g., "@bgm play town loop" gives args "bgm", "play", "town", "loop".
			string[] args = line.Substring(1).Split(SPACE, System.StringSplitOptions.RemoveEmptyEntries);
			if (args.Length == 0)
			{
				return null;
			}
			// param keeps the raw text after the command word, so select items may contain spaces,
			// e.g., "@select 1,Go left,L1|2,Go right,L2" gives "1,Go left,L1|2,Go right,L2".
			string param = line.Substring(1 + args[0].Length).Trim();	// コマンド名以降

			switch (args[0])
			{
			case "bg":
				// Commands that read args[1] throw IndexOutOfRangeException when the argument is
				// missing; ScriptConvert_NewFormat catches and logs it.
				return new BgData(args[1]);
			case "bgm":
				return convertAudio(AudioData.AudioType.bgm, args);
			case "se":
				return convertAudio(AudioData.AudioType.se, args);
			case "voice":
				return convertAudio(AudioData.AudioType.voice, args);
			case "chara":
				{
					CharaData.AnimType anim_type = CharaData.AnimType.none;
					// An unknown or missing animation name falls back to none instead of failing
					// the line.
					if (args.Length > 2 && System.Enum.IsDefined(typeof(CharaData.AnimType), args[2]))
					{
						anim_type = (CharaData.AnimType)System.Enum.Parse(typeof(CharaData.AnimType), args[2]);
					}
					// "-" as the image name gives an empty name.
					return new CharaData(args[1] == "-" ? string.Empty : args[1], anim_type);
				}
			case "select":
				{
					SelectData select = new SelectData();
					foreach (string item in param.Split('|'))
					{
						// The limit of 3 keeps any commas after the second inside the third value.
						string[] values = item.Split(new char[] { ',' }, 3);
						select.AddSelect(int.Parse(values[0]), values[1].Trim(), values[2].Trim());
					}
					return select;
				}
			case "love_select":
				{
					LoveSelectData love_select = new LoveSelectData();
					foreach (string item in param.Split('|'))
					{
						// Splits on every comma; only the first two values are used.
						string[] values = item.Split(',');
						love_select.AddSelect(int.Parse(values[0]), values[1].Trim());
					}
					return love_select;
				}
			case "label":
				return new LabelData(args[1]);
			case "go":
				return new GoLabelData(args[1]);
			case "effect":
				return new EffectData(args[1]);
			case "album":
				return new AlbumReleaseData(args[1]);
			case "name_edit":
				return new NameEditData();
			case "route_end":
				return new RouteEndData();
			}
			return null;
		}

		/// <summary>
		/// サウンド  @bgm|se|voice play FILE [loop|MS] / stop|pause|restart [FILE]
		/// </summary>
		private ScriptData convertAudio(AudioData.AudioType type, string[] args)
		{
			// Enum.Parse throws on an unknown state word, which the caller logs.
			AudioData.AudioState state = (AudioData.AudioState)System.Enum.Parse(typeof(AudioData.AudioState), args[1]);
			string file_name = (args.Length > 2) ? args[2] : string.Empty;
			bool loop = false;
			int time = -1;

			if (state == AudioData.AudioState.play)
			{
				if (file_name == string.Empty)
				{
					return null;
				}
				if (args.Length > 3)
				{
					loop = args[3] == "loop";
					if (!loop)
					{
						// Any fourth argument other than "loop" must be milliseconds, e.g., "@se
						// play door 1500" gives loop false and time 1500; without it time stays
						// -1.
						time = int.Parse(args[3]);
					}
				}
			}
			else if (type == AudioData.AudioType.voice)	// ボイスは再生のみ
			{
				// stop, pause or restart on a voice gives null, which the caller logs as an
				// unknown line.
				return null;
			}
			return new AudioData(file_name, type, state, loop, time);
		}
	}
}
