/*
 * Shows debug values from the shared game data and lets a tester zero or add energy, zero good
 * feeling, jump to a scenario and line, or wipe the save. Initialize takes the talk system from
 * its argument table, Start fills the labels, and each change writes to GameDataManager.GameDatas,
 * saves, then refreshes its label.
 */
using UnityEngine;
using System.Collections;
using Torsato.Lib;

public class DebugPopup : TorsatoBasePopup
{
	public UILabel RouteIdLbl;
	public UILabel ScenarioIdLbl;
	public UILabel LineIdLbl;
	public UILabel EnergyLbl;
	public UILabel GoodFeelingLbl;
	public UILabel InputScenarioIdLbl;
	public UILabel InputLineIdLbl;

	private GameData m_pGameData;
	private Torsato.Adventure.TalkSystem m_pTalkSystem;

	/// <summary>
	/// A missing key leaves the field null, while a value of another type makes the cast throw.
	/// </summary>
	public override void Initialize( Hashtable args )
	{
		m_pTalkSystem = (Torsato.Adventure.TalkSystem)args["talk_system"];
	}

	protected override void Start()
	{
		base.Start();

		m_pGameData = GameDataManager.GameDatas;
		RouteIdLbl.text = string.Format("route id : {0}",m_pGameData.route_id);
		ScenarioIdLbl.text = string.Format("scenario id : {0}",m_pGameData.scenario_index);
		LineIdLbl.text = string.Format("line index : {0}",m_pGameData.action_index);
		EnergyLbl.text = string.Format("energy : {0}",m_pGameData.tap_stamina);
		GoodFeelingLbl.text = string.Format("good feeling : {0}",m_pGameData.good_feeling);
		// The inputs start at the current indices, so pressing update unchanged reloads the same
		// spot.
		InputScenarioIdLbl.text = m_pGameData.scenario_index.ToString();
		InputLineIdLbl.text = m_pGameData.action_index.ToString();
	}

	// ===================================================================== //
	// On clicks
	// ===================================================================== //
	public void OnClickCloseBtn()
	{
		m_pSoundMng.PlaySe(SoundManager.eSe.Cancel);
		Close();
	}
	public void OnClickZeroEnergyBtn()
	{
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
		setEnergy( 0 );
	}
	public void OnClickZeroGoodFeelingBtn()
	{
		m_pSoundMng.PlaySe( SoundManager.eSe.Decide );
		GameDataManager.GameDatas.good_feeling = 0;
		GameDataManager.SaveData( );
		GoodFeelingLbl.text = string.Format("good feeling : {0}",m_pGameData.good_feeling);
	}
	public void OnClickAddEnergyBtn()
	{
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
		setEnergy(300);
	}

	private void setEnergy( int energy )
	{
		// Zero resets rather than adds; any other value is added, e.g. 300 from the add button
		// turns 120 into 420.
		if( energy == 0 )
		{
			GameDataManager.GameDatas.tap_stamina = 0;
		}
		else
		{
			GameDataManager.GameDatas.tap_stamina += energy;
		}
		GameDataManager.SaveData( );
		EnergyLbl.text = string.Format("energy : {0}",GameDataManager.GameDatas.tap_stamina);
	}

	public void OnClickUpdateBtn()
	{
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
		// An empty field stops after the sound; non-numeric text makes int.Parse throw before
		// anything is saved.
		if(InputScenarioIdLbl.text == string.Empty || InputLineIdLbl.text == string.Empty)
		{
			return;
		}

		m_pGameData.scenario_index = int.Parse( InputScenarioIdLbl.text );
		m_pGameData.action_index = int.Parse( InputLineIdLbl.text );
		
		GameDataManager.SaveData( );
		Application.LoadLevel( "Home" );
		Application.LoadLevel("Adventure");
	}

	/// <summary>
	/// セーブデータ削除
	/// </summary>
	public void OnClickDeleteUserData()
	{
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
		// Clears the stored "game_data" string, then quits; in the editor Application.Quit has no
		// effect.
		PlayerPrefs.SetString( "game_data", string.Empty );
		Application.Quit();
	}
}
