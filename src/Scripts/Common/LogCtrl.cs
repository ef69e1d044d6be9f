/*
 * Fills one log entry with a speaker name and a line of text.
 */
namespace Torsato.Adventure
{
	using UnityEngine;
	using Torsato.Adventure;

	public class LogCtrl :MonoBehaviour
	{
		public UILabel NameLbl;
		public UILabel TextLbl;

		public void SetLog(string name, string text, int unitId)
		{
			// Nothing here re-enables the name label, so once it is hidden, a reused entry keeps
			// it hidden even for a later named line.
			if(name == string.Empty || name == null)
			{
				NameLbl.enabled = false;
			}
			NameLbl.text = name;
			TextLbl.text = text;
		}
	}
}
