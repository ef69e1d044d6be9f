/*
 * Title popup that closes with the decide sound on the first frame in which the primary mouse
 * button is pressed.
 */
using UnityEngine;

/// <summary>
/// タイトル表示
/// </summary>
public class TitlePopup : TorsatoBasePopup {
	protected override void Update(){
		base.Update();

		if(Input.GetKeyDown(KeyCode.Mouse0)){
			m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

			Close();
		}
	}
}
