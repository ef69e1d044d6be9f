/*
 * Shows the stored BGM, SE and voice volumes on sliders. Each slider change writes a two-decimal
 * rounded value into the shared game data and passes the unrounded value to the sound manager.
 * Closing saves the data.
 */
using UnityEngine;

/// <summary>
/// 設定ポップアップ
/// </summary>
public class SettingPopup : TorsatoBasePopup {
	public UISlider BgmSlider;
	public UISlider SeSlider;
	public UISlider VoiceSlider;

	/******************** 公開メソッド ********************/
	protected override void Start(){
		base.Start();

		// The change handlers write through this reference, so Start must set it before any change
		// event arrives.
		m_pGameData = GameDataManager.GameDatas;
		BgmSlider.value = (float)m_pGameData.bgm_volume;
		SeSlider.value = (float)m_pGameData.se_volume;
		VoiceSlider.value = (float)m_pGameData.voice_volume;
	}

	public void OnChangeBgmValue(float val){
		// Away-from-zero rounding turns 0.125 into 0.13 rather than 0.12.
		double result = System.Math.Round(val, 2, System.MidpointRounding.AwayFromZero);
		m_pGameData.bgm_volume = result;
		m_pSoundMng.SetBgmVolume(val);
	}

	public void OnChangeSeValue(float val){
		double result = System.Math.Round(val, 2, System.MidpointRounding.AwayFromZero);
		m_pGameData.se_volume = result;
		m_pSoundMng.SetSeVolume(val);
	}

	public void OnChangeVoiceValue(float val){
		double result = System.Math.Round(val, 2, System.MidpointRounding.AwayFromZero);
		m_pGameData.voice_volume = result;
		m_pSoundMng.SetVoiceVolume(val);
	}

	public void OnClickCloseBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);
		// Volumes are persisted only here, not on each slider change.
		GameDataManager.SaveData();

		Close();
	}

	/******************** フィールド ********************/
	private GameData m_pGameData;
}
