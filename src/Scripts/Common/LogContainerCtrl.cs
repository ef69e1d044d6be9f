/*
 * Builds a vertical list of log entries inside a scroll view, with markup stripped from each text,
 * and slides the whole container on or off screen.
 */
namespace Torsato.Adventure
{
	using UnityEngine;
	using Torsato.Adventure;

	public class LogContainerCtrl : MonoBehaviour 
	{
		public UIScrollView ScrollViewCom;
		public UISlider UIScrollBarCom;
		public GameObject LogFieldPrefab;
		public float LogFieldHeight = 300.0f;

		/// <summary>
		/// Y position for the next entry; it starts at 0 and falls by LogFieldHeight per entry, so
		/// with 300 the entries sit at 0, -300 and -600.
		/// </summary>
		private float m_fCurEndPosY;
		/// <summary>
		/// Hidden position, taken from the container's starting position in Awake.
		/// </summary>
		private Vector2 m_vOffset;
		private bool m_bShow;
		private int m_sLogCnt;

		void Awake()
		{
			m_vOffset = transform.localPosition;
			m_sLogCnt = 0;
		}

		public void AddLog(string name, string text, int unitId)
		{
			GameObject logObj = Instantiate(LogFieldPrefab) as GameObject;
			logObj.transform.parent = ScrollViewCom.transform;
			logObj.transform.localScale = Vector2.one;
			logObj.transform.localPosition = new Vector2(0,m_fCurEndPosY);

			LogCtrl logCtrl = logObj.GetComponent<LogCtrl>();
			// The non-greedy match with Singleline removes each tag, even one spanning newlines:
			// "<b>Hi</b>" becomes "Hi".
			System.Text.RegularExpressions.Regex reg = 
				new System.Text.RegularExpressions.Regex("<.*?>",System.Text.RegularExpressions.RegexOptions.Singleline);
			text = reg.Replace(text,string.Empty);
			logCtrl.SetLog(name,text,unitId);

			m_fCurEndPosY -= LogFieldHeight;
			m_sLogCnt++;
		}

		public void ShowChange()
		{
			ShowLog(!m_bShow);
		}

		public void ShowLog(bool visible)
		{
			if(visible)
			{
				// With more than two entries the scroll bar is moved to its end value 1.0.
				if(m_sLogCnt > 2) UIScrollBarCom.value = 1.0f;
				transform.localPosition = Vector2.zero;
			}
			else
			{
				transform.localPosition = m_vOffset;
			}
			m_bShow = visible;
		}
	}
}
