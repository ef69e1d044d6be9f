/*
 * Full-screen still image popup. Initialize takes the texture from the still_image argument, and
 * Start shows it sized for the saved orientation.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 静止画表示
/// </summary>
public class StillPopup : TorsatoBasePopup {
	public UITexture StillTex;

	/******************** 公開メソッド ********************/
	public override void Initialize(Hashtable args){
		// The as cast yields null for a missing or non-texture value, and Start then leaves
		// StillTex unchanged.
		this.m_pStillImg = args["still_image"] as Texture2D;
	}

	protected override void Start(){
		base.Start();

		if(this.m_pStillImg != null){
			this.StillTex.mainTexture = this.m_pStillImg;
			// In portrait, the height follows a fixed width of 750. In landscape, the aspect is
			// based on height and the width is set to 1334.
			if(GameDataManager.GameDatas.screen_portrait){
				this.StillTex.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
				this.StillTex.width = 750;
			}else{
				this.StillTex.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				this.StillTex.width = 1334;
			}
		}
	}

	public void OnClickCloseBtn(){
		this.m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);

		Close();
	}

	/******************** フィールド ********************/
	private Texture2D m_pStillImg;
}
