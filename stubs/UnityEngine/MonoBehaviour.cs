// Stand-in for Unity 4's UnityEngine.MonoBehaviour and its coroutines (Coroutine, YieldInstruction, WaitForSeconds).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal readonly string m_name;
		internal bool m_done;
		object m_wait;
		float m_until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
			// a C# iterator's class is named "<Method>d__N"
			string type = routine.GetType().Name;
			int end = type.IndexOf('>');
			// The iterator class "<Fade>d__3" gives "Fade"; Unity's StopCoroutine(string) instead
			// matches only coroutines started by the string overload of StartCoroutine.
			m_name = type.StartsWith("<") && end > 0 ? type.Substring(1, end - 1) : type;
		}

		internal void Wait(object y)
		{
			m_wait = y;
			if (y is WaitForSeconds) m_until = Time.time + ((WaitForSeconds)y).m_seconds;
		}

		internal bool Ready
		{
			get
			{
				if (m_wait is WaitForSeconds) return Time.time >= m_until;
				if (m_wait is WWW) return ((WWW)m_wait).isDone;
				if (m_wait is Coroutine) return ((Coroutine)m_wait).m_done;
				return true;
			}
		}
	}
}
