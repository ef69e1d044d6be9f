/*
 * Builds one button per language key listed under "app"/"lang" in the start-up JSON, cloning a
 * template into a scroll view. Each clone is named "LangBtn" plus its list index. OnClickLangBtn
 * reads that index back from the name to pick the same key, then selects it and closes.
 */
using UnityEngine;

/// <summary>
/// 言語設定ポップアップ
/// </summary>
public class LanguagePopup : TorsatoBasePopup {
	public UIScrollView ScrollViewCom;
	public GameObject LangBtnTemplateObj;

	/******************** 公開メソッド ********************/
	protected override void Start(){
		base.Start();

		BtnContents contentsCom = null;
		string indexStr = string.Empty;
		JSONObject list = GameDataManager.start_up_json["app"]["lang"];
		for(int i = 0; i < list.list.Count; i++){
			// ボタンテンプレートオブジェクトを生成
			GameObject btnObj = (GameObject)Instantiate(LangBtnTemplateObj);
			if(btnObj == null){
				continue;
			}

			// ボタンオブジェクト名を記録
			indexStr = i.ToString();
			btnObj.name = "LangBtn"+ indexStr;
			btnObj.transform.parent = ScrollViewCom.transform;
			btnObj.transform.localScale = Vector2.one;
			// Buttons are stacked downward 150 units apart: index 0 sits at y=150, 1 at 0 and 2 at
			// -150.
			btnObj.transform.localPosition = new Vector2(0.0f, 150.0f - (i * 150.0f));

			contentsCom = new BtnContents(btnObj, GameConfig.GetLocaleText(list.keys[i]));
			// Linking the scroll view lets a drag that starts on a button scroll the list.
			contentsCom.DragScrollView.scrollView = ScrollViewCom;
		}
		// The template is destroyed only after every clone is made from it.
		Destroy(LangBtnTemplateObj);
		ScrollViewCom.ResetPosition();
	}

	public void OnClickCloseBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);

		Close();
	}

	public void OnClickLangBtn(GameObject btnObj){
		string btn_name = btnObj.name;
		if(btn_name.IndexOf("LangBtn") == -1){
			return;
		}
		// Removes the 7-character "LangBtn" prefix, so "LangBtn2" gives "2", an index into the
		// same key list Start iterated.
		string tmp = btn_name.Remove(0, 7);
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		GameDataManager.SelectLang(GameDataManager.start_up_json["app"]["lang"].keys[int.Parse(tmp)]);

		Close();
	}

	/******************** 内部メソッド ********************/
	private class BtnContents {
		public GameObject ContentsObj;
		public UILabel BtnLbl;
		public UIDragScrollView DragScrollView;

		public BtnContents(GameObject obj, string langText){
			this.ContentsObj = obj;

			Transform obj_trans = obj.transform;
			this.DragScrollView = obj_trans.GetComponent<UIDragScrollView>();
			// The template must have a child named "Label" with a UILabel.
			this.BtnLbl = obj_trans.FindChild("Label").GetComponent<UILabel>();
			this.BtnLbl.text = langText;
		}

		public bool Visible {
			set {
				this.ContentsObj.SetActive(value);
			}
			get { 
				return this.ContentsObj.activeInHierarchy;
			}
		}
	}
}
