/*
 * Episode selection popup. Start collects each episode button's UIButton and child UITexture into
 * parallel arrays. A click reads the episode number from the button's object name and logs it. The
 * close button plays the cancel sound and closes.
 */
using UnityEngine;

/// <summary>
/// ストーリー選択ポップアップ
/// </summary>
public class EpisodeSelectPopup : TorsatoBasePopup {
	public UITexture BgTex;
	public UITexture CharaTex;
	public GameObject[] EpisodeBtnObjs;
	public Texture DisableBtnImg;

	/******************** 公開メソッド ********************/
	protected override void Start(){
		base.Start();

		int n = EpisodeBtnObjs.Length;
		m_pEpisodeBtns = new UIButton[n];
		m_pEpisodeBtnTexs = new UITexture[n];
		for(int i = 0; i < n; i++){
			m_pEpisodeBtns[i] = EpisodeBtnObjs[i].GetComponent<UIButton>();
			// Each button object needs a child named Texture that has a UITexture. Otherwise
			// FindChild returns null and this line throws.
			m_pEpisodeBtnTexs[i] = EpisodeBtnObjs[i].transform.FindChild("Texture").GetComponent<UITexture>();
		}
	}

	public void OnClickDecideBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
	}

	public void OnClickEpsodeBtn(GameObject obj){
		string obj_name = obj.name;
		// Names are read as EpBtn followed by digits: removing the first five characters of EpBtn3
		// leaves 3. Digits are required after those five characters, or int.Parse throws.
		if(obj_name.IndexOf("EpBtn") == -1){
			return;
		}
		string tmp = obj_name.Remove(0, 5);
		int episode = int.Parse(tmp);

		Debug.Log("select episode = "+ episode);
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);
	}

	public void OnClickCloseBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);

		Close();
	}

	/******************** メンバ変数 ********************/
	private UIButton[] m_pEpisodeBtns;
	private UITexture[] m_pEpisodeBtnTexs;
}
