/*
 * Shows a speaker name and reveals dialogue character by character in NGUI labels. PlayText fills
 * name placeholders, sets a reveal duration and start time, and turns playback on. Update turns
 * elapsed time into a visible character count and rebuilds the shown prefix, keeping bracket tags
 * whole and removing angle-bracket tags. It then fires TextActionFnish once the duration has
 * passed. Enter sets the duration to zero, so the rest of the text appears on the next Update.
 */
namespace Torsato.Adventure
{
	using UnityEngine;
	using System;
	using System.Text.RegularExpressions;

	/// <summary>
	/// テキストコントローラクラス
	/// </summary>
	public class TextController : MonoBehaviour
	{
		public Action TextActionFnish;

		public UILabel NameField;
		public UITexture NameBaseTex;

		public UILabel TextField;
		public UITexture TextBaseTex;
		public UITexture CursorTex;

		public UITexture BgTex;

		private bool m_bIsPlay;

		private string m_pCurName;
		private string m_pCurText = string.Empty;

		private float m_fTimeUntilDisplay;
		private float m_fTimeElapsed = 1f;
		private int m_sLastUpdateCharacter = -1;

		private TalkSystem m_pTalkSys;

		private Regex m_pRegex;

		public string ProhibitionRuleStr = "[,)｝、〕〉》」』】〙〗〟’”｠»ゝゞーァィゥェォッャュョヮヵヶぁぃぅぇぉっゃゅょゎゕゖㇰㇱㇲㇳㇴㇵㇶㇷㇸㇹㇷ゚ㇺㇻㇼㇽㇾㇿ々〻‐゠–〜～ ?!‼⁇⁈⁉・:;/。.？]";

		public int DefaultTextWindowWidth = 1245;
		public int ProhibitionRuleWindowWidth = 1290;

		[SerializeField, Range(0.001f, 0.3f)]
		private float IntervalForCharacterDisplay = 0.05f;

		public int MaxRowCnt = 3;

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			this.NameField.text = string.Empty;
			this.TextField.text = string.Empty;

			this.NameBaseTex.enabled = false;

			this.m_pRegex = new Regex(this.ProhibitionRuleStr);

			this.CursorTex.enabled = false;
		}

		/// <summary>
		/// マネージャライズ
		/// </summary>
		/// <param name="system"></param>
		public void Initialize(TalkSystem system)
		{
			this.m_pTalkSys = system;
		}

		/// <summary>
		/// テキスト表示開始
		/// </summary>
		/// <param name="data"></param>
		public void PlayText(TextData data, bool allDisplay, int fontSize = 60)
		{
			// 名前文字列取得
			this.m_pCurName = data.name;
			if (this.m_pCurName != string.Empty)
			{
				this.NameBaseTex.enabled = true;

				// Placeholders are replaced with the user's stored names from GameDataManager, in
				// both the name and the text.
				if (this.m_pCurName.IndexOf("%first_name%") != -1)
				{
					this.m_pCurName = this.m_pCurName.Replace("%first_name%", GameDataManager.GameDatas.user_first_name);
				}
				if (this.m_pCurName.IndexOf("%last_name%") != -1)
				{
					this.m_pCurName = this.m_pCurName.Replace("%last_name%", GameDataManager.GameDatas.user_last_name);
				}
			}
			else
			{
				this.NameBaseTex.enabled = false;
			}
			this.NameField.text = this.m_pCurName;

			// テキスト文字列取得
			this.TextField.text = string.Empty;

			this.m_pCurText = string.Empty;
			// "<br>" markers become real newlines before Update counts rows.
			this.m_pCurText = data.text.Replace("<br>", "\n");

			if (this.m_pCurText != string.Empty)
			{
				if (this.m_pCurText.IndexOf("%first_name%") != -1)
				{
					this.m_pCurText = this.m_pCurText.Replace("%first_name%", GameDataManager.GameDatas.user_first_name);
				}
				if (this.m_pCurText.IndexOf("%last_name%") != -1)
				{
					this.m_pCurText = this.m_pCurText.Replace("%last_name%", GameDataManager.GameDatas.user_last_name);
				}

				this.TextBaseTex.enabled = this.CursorTex.enabled = true;
			}
			else
			{
				this.TextBaseTex.enabled = this.CursorTex.enabled = false;
			}

			if (allDisplay)
			{
				this.m_fTimeUntilDisplay = 0f;
			}
			else
			{
				// For example, 40 characters at 0.05 seconds each gives a 2-second reveal;
				// allDisplay skips the reveal by using a duration of zero.
				this.m_fTimeUntilDisplay = m_pCurText.Length * IntervalForCharacterDisplay;
			}
			this.m_fTimeElapsed = Time.time;
			// -1 ensures the first non-zero character count differs from it and triggers a redraw.
			this.m_sLastUpdateCharacter = -1;

			this.IsPlay = true;
		}

		/// <summary>
		/// Removes the span from the first '&lt;' to the first '&gt;' and recurses, so every such
		/// tag is stripped when each '&lt;' comes before its '&gt;'.
		/// </summary>
		private string removeAnimTag(string tmp)
		{
			int pStart = tmp.IndexOf("<");
			if (pStart != -1)
			{
				int pEnd = tmp.IndexOf(">");
				if (pEnd != -1)
				{
					tmp = tmp.Remove(pStart, pEnd - pStart + 1);
					tmp = removeAnimTag(tmp);
				}
			}

			return tmp;
		}

		/// <summary>
		/// 更新
		/// </summary>
		void Update()
		{
			if (!this.m_bIsPlay) return;

			// Elapsed fraction of the duration times text length: with 20 characters, a 1-second
			// duration and 0.5 seconds elapsed, 0.5 × 20 = 10 characters. A zero duration divides
			// to infinity once time has advanced, which clamps to 1 and shows everything.
			int curCharacter = (int)(Mathf.Clamp01((Time.time - this.m_fTimeElapsed) / this.m_fTimeUntilDisplay) * this.m_pCurText.Length);

			if ((curCharacter > 0) && (curCharacter != this.m_sLastUpdateCharacter))
			{
				string pTmp = this.m_pCurText.Substring(0, curCharacter);

				int pCnt = pTmp.Length;

				string pCmd = string.Empty;
				string pColor = string.Empty;
				bool bTag = false;

				for (int i = 0; i < pCnt; i++)
				{
					// A '[' or '<' starts a tag whose characters are held in pColor instead of
					// shown, so a half-revealed tag never appears.
					if (pTmp[i] == '[' || pTmp[i] == '<')
					{
						bTag = true;
					}

					// タグでなければ現在のテキストをそのまま連結
					if (!bTag)
					{
						pCmd += pTmp[i];
					}
					else
					{
						if (pTmp[i] == ']')
						{
							bTag = false;
							// Bracket tags are appended whole, opening bracket included, once
							// their ']' has been revealed.
							pCmd += pColor + "]";
							pColor = string.Empty;
						}
						else if (pTmp[i] == '>')
						{
							bTag = false;
							pColor = pColor.Substring(1);
							Debug.Log("***************escape str = " + pColor);
							int pStart = m_pCurText.IndexOf("<");
							int pEnd = m_pCurText.IndexOf(">");
							// Angle tags are left out of the output and also cut from the stored
							// text, so the stored text gets shorter as tags are passed.
							m_pCurText = m_pCurText.Substring(0, pStart) + m_pCurText.Substring(pEnd+1);
							pColor = string.Empty;
						}
						else
						{
							pColor += pTmp[i];
						}
					}
				}

				// テキスト文字の改行の数によって空行を連結する
				string[] pStrList = pCmd.Split('\n');
				int sRowCnt = pStrList.Length;
				// Pads with blank lines so the label has at least MaxRowCnt rows: with 3 rows and
				// one newline, one "\n" is added; text with more rows than the maximum gets no
				// padding.
				int sLoopRetCnt = MaxRowCnt - sRowCnt;

				for (int i = 0; i < sLoopRetCnt; i++)
				{
					pCmd += "\n";
				}

				TextField.text = pCmd;

				this.m_sLastUpdateCharacter = curCharacter;
			}

			// Runs once per PlayText: m_bIsPlay is cleared right after the callback, which stops
			// Update until the next call.
			if (IsCompleteDisplayText)
			{
				if (this.TextActionFnish != null)
				{
					this.TextActionFnish();
				}
				this.m_bIsPlay = false;
			}
		}

		/// <summary>
		/// 即テキスト表示
		/// </summary>
		public void Enter()
		{
			if (!IsCompleteDisplayText)
			{
				this.m_fTimeUntilDisplay = 0f;
			}
		}

		/// <summary>
		/// テキスト表示完了
		/// </summary>
		public bool IsCompleteDisplayText
		{
			get
			{
				return (Time.time > this.m_fTimeElapsed + this.m_fTimeUntilDisplay);
			}
		}

		/// <summary>
		/// 再生状態
		/// </summary>
		public bool IsPlay
		{
			get { return this.m_bIsPlay; }
			private set { this.m_bIsPlay = value; }
		}

		/// <summary>
		/// 名前の取得
		/// </summary>
		public string CurName { get { return this.m_pCurName; } }

		/// <summary>
		/// テキストの取得
		/// </summary>
		public string CurText { get { return this.m_pCurText; } }
	}
}
