/*
 * Handles a chapter popup's close button and its chapter buttons, playing a cancel or decide sound
 * for each.
 */
using UnityEngine;
using Torsato.Lib;

public class ChapterPopup : TorsatoBasePopup
{
	// ===================================================================== //
	// On clicks
	// ===================================================================== //
	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnClickCloseBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Cancel );
		Close();
	}

	/// <summary>
	/// チャプターボタン
	/// </summary>
	public void OnClickChapterBtn( GameObject btnObj )
	{
		string objectName = btnObj.name;
		if( objectName.IndexOf( "ChapterBtn" ) == -1 )
		{
			return;
		}

		// Drops the first 10 characters, the length of "ChapterBtn", so "ChapterBtn3" gives 3; a
		// non-numeric rest makes int.Parse throw.
		string index = objectName.Remove( 0, 10 );
		int i = int.Parse( index );
		Debug.Log( "selected chapter = " + i );
		
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
	}
}
