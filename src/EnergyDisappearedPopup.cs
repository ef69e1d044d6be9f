/*
 * Shows the popup that appears when stamina runs out, with a countdown to the next recovery and
 * close, shop and share buttons. Start reads the remaining time from TimeManager, may show a
 * Chartboost interstitial, and then turns the timer on. Update subtracts frame time and redraws
 * the label only when the whole-second value changes. Resuming from pause reads the remaining time
 * again, so time spent in the background is counted.
 */
using UnityEngine;

/// <summary>
/// スタミナが無くなったとき（街メニューシーン）に表示される
/// </summary>
public class EnergyDisappearedPopup : TorsatoBasePopup {
	public UILabel AtTimeLbl;

	/******************** 公開メソッド ********************/
	protected override void Start(){
		base.Start();

		// Seconds left until recovery, as a float so that Time.deltaTime can be subtracted each
		// frame.
		m_fAtTimer = TimeManager.Instance.GetAtRecoveryTime();

		// チャートブースト判定
		if(GameDataManager.ChartBoostFlag){
			int timing_cnt = GameDataManager.GameDatas.chartboost_timing_cnt;
			// The saved counter cycles from 0 to ChartBoostTiming-1 and shows an ad only at 0.
			// With a timing of 3, the 1st, 4th and 7th openings show one. A timing of 1 or less
			// resets the counter every time, so every opening shows an ad.
			if(timing_cnt == 0){
				ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.HomeScreen);
			}
			timing_cnt++;
			if(timing_cnt >= GameDataManager.ChartBoostTiming){
				timing_cnt = 0;
			}
			GameDataManager.GameDatas.chartboost_timing_cnt = timing_cnt;
			// The counter is saved at once so that the cycle continues across app restarts.
			GameDataManager.SaveData();
		}

		m_bIsTimer = true;
	}

	/******************** 内部メソッド ********************/
	void OnApplicationPause(bool isPause){
		if(!isPause){
			m_fAtTimer = TimeManager.Instance.GetAtRecoveryTime();
		}
	}

	protected override void Update(){
		base.Update();

		if(m_bIsTimer){
			m_fAtTimer -= Time.deltaTime;
			int time = (int)m_fAtTimer;
			// Once the countdown goes below zero, the label is held at 00:00:00 and counting
			// stops.
			if(time < 0){
				time = 0;
				m_bIsTimer = false;
			}
			// Redrawing only on a change keeps string formatting to once per second. For example,
			// 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
			if(time != m_sPrefTime){
				m_sPrefTime = time;
				m_sHour = time / 3600;
				time = time % 3600;
				m_sMinute = time / 60;
				m_sSecond = time % 60;

				AtTimeLbl.text = string.Format("{0:00}:{1:00}:{2:00}", m_sHour, m_sMinute, m_sSecond);
			}
		}
	}

	public void OnClickCloseBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Cancel);

		Close();
	}

	public void OnClickGoShopBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		// Opens the shop layout that matches the saved screen orientation, then closes this popup.
		PopupController.CallPopup((GameDataManager.GameDatas.screen_portrait)? PopupController.ePopup.ShopPopup_Portrait : PopupController.ePopup.ShopPopup_Landscape, null);
		Close();
	}

	public void OnClickShareBtn(){
		m_pSoundMng.PlaySe(Torsato.Lib.SoundManager.eSe.Decide);

		PopupController.CallPopup(PopupController.ePopup.SharePopup, null);
		Close();
	}

	/******************** メンバ変数 ********************/
	private bool m_bIsTimer;

	private float m_fAtTimer;
	private int m_sPrefTime;
	private int m_sHour;
	private int m_sMinute;
	private int m_sSecond;
}
