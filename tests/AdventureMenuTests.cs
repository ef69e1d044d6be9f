/*
 * Each test starts a run on route 2 through Story.Route2, drives it with console-player commands
 * (click, type, gui) and checks what gets printed. Screen texts follow the player's dump: label
 * text in quotes, textures as [tex name], and a last line "top:" naming the newest active Popup,
 * or else Page.
 */
using Xunit;

/// <summary>The in-story menu, the album and the debug menu.</summary>
public class AdventureMenuTests
{
	[Fact]
	public void InStoryMenu_OpensAndClosesItselfAndReachesItsPages()
	{
		using( GameRun game = Story.Route2() )
		{
			game.Send( "click MenuBtn" );
			game.WaitFor( "clip OpenMenu" );
			game.WaitFor( "clip CloseMenu", 10 );
			game.Send( "click MenuBtn" );
			game.Wait( 0.5 );
			game.Send( "click ContactBtn" );
			// The expected text is URL-encoded, with %0A a line break, %20 a space and %3A a
			// colon, so the mail body must begin with four empty lines, a line of dashes and "id :
			// ".
			Assert.Contains( "&body=%0A%0A%0A%0A-----%0Aid%20%3A%20", game.WaitFor( "OpenURL: mailto:" ) );
			game.Wait( 0.5 );
			game.Send( "click MuteBtn" );
			Assert.Contains( "MuteBtn [tex mute_icon_btn_on.png]", game.ScreenUntil( "mute_icon_btn_on" ) );
			Assert.True( (bool)game.SavedGame["sound_mute"] );
			game.Send( "click MenuBtn" );
			game.Wait( 0.5 );
			game.Send( "click InviteBtn" );
			Assert.Contains( "&os=Android%20OS%204.4.2%20%2F%20API-19&model=Console%20Player", game.WaitFor( "WebView: http" ) );
			game.Send( "click CloseBtn" );
			game.Wait( 0.5 );
			game.Send( "click HomeMenuBtn" );
			game.ScreenUntil( "top: MessagePopup" );
			game.Send( "click OKBtn" );
			game.ScreenUntil( "top: HomePage" );
		}
	}

	[Fact]
	public void Album_ShowsReleasedImagesAndMosaicsTheOthers_AndScalesUpToTheStillAndBack()
	{
		using( GameRun game = Story.Route2() )
		{
			Story.FirstScenario( game, "SelectBtn1" );
			game.Send( "click MenuBtn" );
			game.Wait( 0.5 );
			game.Send( "click AlbumBtn" );
			string screen = game.ScreenUntil( "AlbumContents2" );
			Assert.Matches( "AlbumContents0\\s+ScaleUpBtn\\s+Img \\[tex 1.jpg\\]\\n", screen );
			// The dump indents children under their parent, so a Mosaic line right after the
			// second image's Img line means that image is still covered, while the first one shows
			// its own texture.
			Assert.Matches( "AlbumContents1\\s+ScaleUpBtn\\s+Img[^\\n]*\\n\\s+Mosaic", screen );
			game.Send( "click AlbumContents0" );
			game.ScreenUntil( "top: StillPopup" );
			game.Send( "click CloseBtn" );
			game.ScreenUntil( "top: AlbumPopup_Landscape" );
		}
	}

	[Fact]
	public void DebugMenu_ChangesEnergyAndGoodFeelingJumpsAndSkips()
	{
		using( GameRun game = Story.Route2() )
		{
			game.Send( "gui debug popup" );
			game.ScreenUntil( "top: DebugPopup" );
			game.Send( "click AddEnergyBtn" );
			game.Send( "click ZeroGoodFeelingBtn" );
			game.Send( "type ScenarioInput 2" );
			game.Send( "type LineInput 0" );
			game.Send( "click UpdateBtn" );
			Story.TapUntil( game, "来てくれたんだ" );
			Assert.True( (int)game.SavedGame["tap_stamina"] > 30 );
			game.Send( "gui skip on" );
			game.ScreenUntil( "SelectBtn3" );
		}
	}
}
