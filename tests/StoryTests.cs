/*
 * Plays route 2 through the Story helpers, which start a fresh save and enter the story. Each test
 * checks `screen` printouts, logged AudioSource lines, the saved game and the server's route,
 * album and user APIs. Progress is made with Story.TapUntil, which presses Space until the wanted
 * text is on screen.
 */
using Xunit;

/// <summary>What is played in scene Adventure: story, choices, turning point, album release, name input.</summary>
public class StoryTests
{
	[Fact]
	public void StoryPlay_TypesTheTextPlaysTheMediaSpendsEnergyThenGoesToTheNextScenarioAndHome()
	{
		using( GameRun game = Story.Route2() )
		{
			// a looping sound stopped before it has loaded
			string scenario = System.IO.Path.Combine( game.DataPath, "route/2/scenario/ja/2" );
			System.IO.File.WriteAllText( scenario, System.IO.File.ReadAllText( scenario ).Replace( "来てくれたんだ。\n", "来てくれたんだ。\n@se play se/gaya.mp3 loop\n@se stop se/gaya.mp3\n" ) );
			string screen = game.ScreenUntil( "TextLbl \"くん、おはよう！" );
			Assert.Contains( "Bg [tex school.png]", screen );
			Assert.Contains( "[tex ai_normal.png]", screen );
			Assert.Contains( "NameLbl \"アイ\"", screen );
			// Printed searches the whole log, because the bgm line may come before the last line
			// waited for.
			game.Printed( "AudioSource.Play daily" );
			game.Send( "key Space" );
			Story.TapUntil( game, "TextLbl \"今日はいい天気だ。" );
			// After the energy spent, the stamina label must read 29.
			Assert.Contains( "StaminaLbl \"ショップ\\n29\"", game.Screen() );
			Assert.NotEqual( "0", (string)game.Api( "api/route/show" )["route"][1]["line"] );
			game.Send( "key T" );
			Story.FirstScenario( game, "SelectBtn1" );
			Story.TapUntil( game, "来てくれたんだ" );
			game.Printed( "AudioSource.Play bell" );
			game.Printed( "AudioSource.Play ai_001" );
			game.Printed( "AudioSource.Play rain" );
			game.Wait( 1 );
			// The daily bgm is logged exactly twice, with identical lines.
			string[] bgmPlays = System.Array.FindAll( game.Log.Split( '\n' ), line => line.StartsWith( "AudioSource.Play daily" ) );
			Assert.Equal( 2, bgmPlays.Length );
			Assert.Equal( bgmPlays[0], bgmPlays[1] );
			Assert.Equal( 2, (int)game.SavedGame["scenario_index"] );
			Story.TapUntil( game, "SelectBtn3" );
			// The inserted sound still plays, and stopping it early must not raise a
			// NullReferenceException.
			game.Printed( "AudioSource.Play gaya" );
			Assert.DoesNotContain( "NullReferenceException", game.Log );
			game.Send( "click SelectBtn3" );
			Story.TapUntil( game, "TurningPointPopup" );
			game.Send( "click ToAdvanceBtn" );
			Story.TapUntil( game, "top: MessagePopup" );
			game.Send( "click CloseBtn" );
			game.ScreenUntil( "top: HomePage" );
		}
	}

	[Fact]
	public void Choices_ShowTwoOrThreeButtonsReachTheChosenLabelAndAddItsGoodFeeling()
	{
		using( GameRun game = Story.Route2() )
		{
			string screen = Story.TapUntil( game, "SelectBtn2" );
			// The first choice offers two buttons only.
			Assert.DoesNotContain( "SelectBtn3", screen );
			game.Send( "click SelectBtn1" );
			Story.TapUntil( game, "やった！" );
			Story.TapUntil( game, "急に雨が降り出した" );
			// Each chosen label adds its good feeling, so the total goes from 1 after the first
			// choice to 2 after the second.
			Assert.Equal( 1, (int)game.SavedGame["good_feeling"] );
			Story.TapUntil( game, "top: StillPopup" );
			game.Send( "click CloseBtn" );
			Story.TapUntil( game, "SelectBtn3" );
			game.Send( "click SelectBtn2" );
			Story.TapUntil( game, "のんびりするのもいいね" );
			Story.TapUntil( game, "……ねえ" );
			Assert.Equal( 2, (int)game.SavedGame["good_feeling"] );
		}
	}

	[Fact]
	public void TurningPoint_EnoughGoodFeelingTakesTheSpecialRoute_ElseBillingAnswersUnpaidAndToAdvanceTakesTheNormalOne()
	{
		using( GameRun game = Story.Route2() )
		{
			Story.FirstScenario( game, "SelectBtn1" );
			Story.TapUntil( game, "SelectBtn3" );
			game.Send( "click SelectBtn1" );
			Story.TapUntil( game, "top: TurningPointPopup" );
			// With enough good feeling SpecialRouteBtn enters the special route directly.
			game.Printed( "have enough good feeling = True" );
			game.Send( "click SpecialRouteBtn" );
			Story.TapUntil( game, "ずっと、あなたのことが好きだった" );
		}
		using( GameRun game = Story.Route2() )
		{
			Story.FirstScenario( game, "SelectBtn2" );
			Story.TapUntil( game, "SelectBtn3" );
			game.Send( "click SelectBtn3" );
			Story.TapUntil( game, "top: TurningPointPopup" );
			game.Printed( "have enough good feeling = False" );
			game.Send( "click SpecialRouteBtn" );
			// Without enough, SpecialRouteBtn starts a purchase. It goes unpaid, so the popup
			// stays and good feeling stays 0.
			game.WaitFor( "purchaseProduct good_feeling_potion" );
			game.Wait( 1 );
			Assert.Contains( "top: TurningPointPopup", game.Screen() );
			Assert.Equal( 0, (int)game.SavedGame["good_feeling"] );
			game.Send( "click ToAdvanceBtn" );
			Story.TapUntil( game, "今日はありがとう" );
		}
	}

	[Fact]
	public void AlbumRelease_ShowsTheImageAndStoresAndPostsTheAlbum()
	{
		using( GameRun game = Story.Route2() )
		{
			Story.FirstScenario( game, "SelectBtn1" );
			Story.TapUntil( game, "来てくれたんだ" );
			// The album is both stored in the save and posted to the server.
			Assert.Equal( "1", (string)game.SavedGame["release_album_list"][0] );
			Assert.Equal( "1", (string)game.Api( "api/album/show" )["album"][0] );
		}
	}

	[Fact]
	public void NameInput_SavesAndPostsTheNamesWhichTheNextTextUses()
	{
		using( GameRun game = new GameRun() )
		{
			game.ScreenUntil( "top: HomePage" );
			game.Send( "click StartBtn" );
			game.ScreenUntil( "TalkSystem" );
			Story.TapUntil( game, "top: NameInputPopup" );
			// The quotes typed into the last name are kept literally, as the server answer shows.
			game.Send( "type LastNameInput \"佐藤\"" );
			game.Send( "type FirstNameInput 太郎" );
			game.Send( "click DecideBtn" );
			Story.TapUntil( game, "太郎っていうんだ" );
			Assert.Equal( "太郎", (string)game.SavedGame["user_first_name"] );
			Assert.Equal( "\"佐藤\"", (string)game.Api( "api/user/show" )["user"]["last_name"] );
			// The log must hold no raw JSONObject dump.
			Assert.DoesNotContain( "JSONObject:", game.Log );
		}
	}
}
