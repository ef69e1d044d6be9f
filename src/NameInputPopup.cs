/*
 * Player name entry popup. It shows the saved last and first names, and on Decide writes the label
 * texts back to the game data, saves locally and sends both names to the server.
 */
using UnityEngine;

/// <summary>
/// プレイヤー名入力画面
/// </summary>
public class NameInputPopup : TorsatoBasePopup {
	public UILabel LastNameLbl;
	public UILabel FirstNameLbl;

	/******************** 公開メソッド ********************/
	protected override void Start(){
		base.Start();

		this.m_pGameData = GameDataManager.GameDatas;
		this.LastNameLbl.text = this.m_pGameData.user_last_name;
		this.FirstNameLbl.text = this.m_pGameData.user_first_name;
	}

	public void OnClickDecideBtn(){
		this.m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		// The new values are read from the two labels, so whatever edits the names has to write
		// into these labels.
		string last_name = this.LastNameLbl.text;
		string first_name = this.FirstNameLbl.text;

		this.m_pGameData.user_last_name = last_name;
		this.m_pGameData.user_first_name = first_name;

		GameDataManager.SaveData();

		// A new GameObject carries the ServerRequest that performs the user_update call. This
		// popup keeps no reference to it after SetParam.
		GameObject api_requester = new GameObject("user_up_date_request");
		ServerRequest request_comp = api_requester.AddComponent<ServerRequest>();

		WWWForm form = new WWWForm();
		form.AddField("last_name", last_name);
		form.AddField("first_name", first_name);

		request_comp.SetParam(ServerRequest.eApi.user_update, form, true, true, false, 0);

		Close();
	}

	/******************** フィールド ********************/
	private GameData m_pGameData;
}
