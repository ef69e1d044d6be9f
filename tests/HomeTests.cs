/*
 * Drives the game through GameRun and checks the Home scene in four ways: `screen` printouts, the
 * saved PlayerPrefs JSON, files in the save folder, and the server's user API. Each GameRun starts
 * a fresh process with its own save folder against the one in-process server. Two tests boot twice
 * over the same folder. Between the runs they edit the save, after the first process has quit, to
 * see what the next boot does with it. The server switches and the bundled data files are shared
 * by every run, so tests that change them restore them in a finally block.
 */
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>What is reached from scene Home: boot, routes, start, menu, settings, language, server errors, resources.</summary>
public class HomeTests
{
	[Fact]
	public void Boot_ShowsHomeInTheSavedLanguage_AndAVersionUpDeletesOutdatedFiles()
	{
		// Declared outside the first run so the second run can boot over the same save folder.
		string data;
		using( GameRun game = new GameRun() )
		{
			data = game.DataPath;
			string screen = game.ScreenUntil( "top: HomePage" );
			Assert.Contains( "Name \"プロローグ\"", screen );
			// Quits the game before reading and editing the save, so the edits are made only once
			// the process has exited (or been killed after five seconds); the using block's own
			// Dispose later swallows its errors.
			game.Dispose();
			JsonObject saved = game.SavedGame;
			// The startup document from the server is cached in the save as a JSON string;
			// route_build_version shows it is that document.
			Assert.Contains( "route_build_version", (string)saved["start_up_json_str"] );

			// the save says English, and its startup document an older version of a cached thumbnail
			saved["select_lang"] = "en";
			// Lowering the cached version of thumb_2 from 1 to 0 and writing "old" into the file
			// makes the saved thumbnail outdated for the next boot.
			saved["start_up_json_str"] = ( (string)saved["start_up_json_str"] ).Replace( "thumb_2.png?ver=1", "thumb_2.png?ver=0" );
			game.SavedGame = saved;
			File.WriteAllText( Path.Combine( data, "resource/texture/route/thumb_2.png" ), "old" );
		}
		// Passing dataPath reuses the folder instead of creating a new temp one.
		using( GameRun game = new GameRun( dataPath: data ) )
		{
			string screen = game.ScreenUntil( "top: HomePage" );
			Assert.Contains( "Name \"Prologue\"", screen );
			game.ScreenUntil( "[tex thumb_2.png]" );
		}
		// Checked after the second process has exited: the outdated file must have been replaced,
		// so its text is no longer "old".
		Assert.NotEqual( "old", File.ReadAllText( Path.Combine( data, "resource/texture/route/thumb_2.png" ) ) );
	}

	[Fact]
	public void RouteList_ShowsEveryRouteWithItsNameAndTheNowPlayingMark_AndClosesOnASecondClick()
	{
		using( GameRun game = new GameRun() )
		{
			game.ScreenUntil( "top: HomePage" );
			game.Send( "click CharaSelectBtn" );
			// Thumbnails appear one by one, so each is awaited before the whole printout is
			// matched.
			game.ScreenUntil( "Img [tex thumb_1.png]" );
			game.ScreenUntil( "Img [tex thumb_2.png]" );
			string screen = game.ScreenUntil( "Img [tex thumb_3.png]" );
			// The regexes pin the printout order per route; NowPlaying followed by a quoted text
			// marks the current route 1, while NowPlaying ending the line marks route 2 as not
			// playing.
			Assert.Matches( "RouteThumb1\\s+Bg\\s+Img \\[tex thumb_1.png\\]\\s+Frame\\s+Name \"プロローグ\"\\s+NowPlaying \"", screen );
			Assert.Matches( "RouteThumb2\\s+Bg\\s+Img \\[tex thumb_2.png\\]\\s+Frame\\s+Name \"アイ\"\\s+NowPlaying\\n", screen );
			Assert.Contains( "Name \"Comming Soon\"", screen );
			// Wait returns only after the game has echoed a later command, so the closing click
			// comes after everything sent before it has been handled.
			game.Wait( 1 );
			game.Send( "click CharaSelectBtn" );
			// The list closing is seen through the cancel sound it logs.
			game.WaitFor( "AudioSource.Play cancel" );
		}
	}

	[Fact]
	public void ChangeRoute_ConfirmsThenSavesTheRouteDownloadsItAndOpensTheStory()
	{
		using( GameRun game = new GameRun() )
		{
			game.ScreenUntil( "top: HomePage" );
			game.Send( "click CharaSelectBtn" );
			game.ScreenUntil( "RouteThumb3" );
			// Neither route 3 (coming soon) nor the current route 1 may open a popup, which the
			// single Screen snapshot below confirms.
			game.Send( "click RouteThumb3" );
			game.Send( "click RouteThumb1" );
			Assert.Contains( "top: HomePage", game.Screen() );
			game.Send( "click RouteThumb2" );
			Assert.Contains( "Message \"このルートに変更しますか？\"", game.ScreenUntil( "top: MessagePopup" ) );
			game.Send( "click OKBtn" );
			game.ScreenUntil( "TalkSystem" );
			// Confirming downloads the route's scenario files, saves route_id and posts it; Api
			// finds this save's user by the SHA1 of DataPath.
			Assert.True( File.Exists( Path.Combine( game.DataPath, "route/2/scenario/ja/1" ) ) );
			Assert.Equal( "2", (string)game.SavedGame["route_id"] );
			Assert.Equal( "2", (string)game.Api( "api/user/show" )["user"]["select_route_id"] );
		}
	}

	[Fact]
	public void StartStory_DownloadsAndUnpacksTheRouteThenOpensTheStory()
	{
		using( GameRun game = new GameRun() )
		{
			game.ScreenUntil( "top: HomePage" );
			// The route folder is absent before the click, so the file afterwards proves StartBtn
			// downloaded and unpacked it.
			Assert.False( Directory.Exists( Path.Combine( game.DataPath, "route/1" ) ) );
			game.Send( "click StartBtn" );
			game.ScreenUntil( "TalkSystem" );
			Assert.True( File.Exists( Path.Combine( game.DataPath, "route/1/scenario/ja/1" ) ) );
		}
	}

	[Fact]
	public void Menu_SavesTheOrientationAndOpensItsPagesWithTheUid()
	{
		using( GameRun game = new GameRun() )
		{
			game.ScreenUntil( "top: HomePage" );
			game.Send( "click MenuBtn" );
			game.ScreenUntil( "top: MenuPopup_Landscape" );
			// Choosing portrait closes the menu and saves screen_portrait, so the menu reopens in
			// its portrait variant.
			game.Send( "click PortraitBtn" );
			game.ScreenUntil( "top: HomePage" );
			Assert.True( (bool)game.SavedGame["screen_portrait"] );
			game.Send( "click MenuBtn" );
			game.ScreenUntil( "top: MenuPopup_Portrait" );
			game.Send( "click NewsBtn" );
			// WaitFor returns the printed WebView line, which must carry the uid query.
			Assert.Contains( "?uid=", game.WaitFor( "WebView" ) );
			game.ScreenUntil( "top: WebViewPopup" );
			game.Send( "click CloseBtn" );
			game.Send( "click MenuBtn" );
			game.Send( "click NameEditBtn" );
			game.ScreenUntil( "top: NameInputPopup" );
		}
	}

	[Fact]
	public void Settings_SlidersChangeTheVolumesWhichAreSavedOnClose()
	{
		using( GameRun game = new GameRun() )
		{
			game.ScreenUntil( "top: HomePage" );
			game.Send( "click MenuBtn" );
			game.Send( "click SettingBtn" );
			game.ScreenUntil( "top: SettingPopup_Landscape" );
			game.Send( "slide BgmSlider 0.2" );
			game.Send( "slide VoiceSlider 0.75" );
			game.Send( "click CloseBtn" );
			game.ScreenUntil( "top: HomePage" );
			// Volumes are saved only when the settings popup closes, so they are read after Home
			// is back on top.
			Assert.Equal( 0.2, (double)game.SavedGame["bgm_volume"] );
			Assert.Equal( 0.75, (double)game.SavedGame["voice_volume"] );
		}
	}

	[Fact]
	public void Language_SwitchesTheLabelsAndRouteNames_AndAMissingLanguageFallsBack()
	{
		string data;
		using( GameRun game = new GameRun() )
		{
			data = game.DataPath;
			game.ScreenUntil( "top: HomePage" );
			game.Send( "click MenuBtn" );
			game.Send( "click LanguageBtn" );
			game.ScreenUntil( "LangBtn1" );
			// LangBtn1 switches to English, shown by the route name and the story text below.
			game.Send( "click LangBtn1" );
			game.Send( "click CharaSelectBtn" );
			game.ScreenUntil( "Name \"Prologue\"" );
			game.Send( "click StartBtn" );
			game.ScreenUntil( "TextLbl \"The morning light" );
			game.Dispose();
			JsonObject saved = game.SavedGame;
			// The second boot must report "fr" as unsupported and fall back to the Japanese app
			// name texture.
			saved["select_lang"] = "fr";
			game.SavedGame = saved;
		}
		using( GameRun game = new GameRun( dataPath: data ) )
		{
			game.WaitFor( "lang not support = fr" );
			Assert.Contains( "AppName [tex app_name_ja.png]", game.ScreenUntil( "top: HomePage" ) );
		}
	}

	[Fact]
	public void ServerErrors_ShowTheMessage_AndMaintenanceOrForcedUpdateStopTheBoot()
	{
		// No server answers at this address, so the boot must end in the error popup.
		using( GameRun game = new GameRun( server: "http://127.0.0.1:9/" ) )
		{
			game.ScreenUntil( "top: MessagePopup" );
		}
		try
		{
			// Fail500 and ForceStatus are static switches on the shared server; the finally block
			// resets them even when an assert fails.
			GameServer.Server.Fail500 = true;
			using( GameRun game = new GameRun() )
			{
				Assert.Contains( "500", game.ScreenUntil( "top: MessagePopup" ) );
			}
			GameServer.Server.Fail500 = false;
			GameServer.Server.ForceStatus = "99";
			using( GameRun game = new GameRun() )
			{
				Assert.Contains( "maintenance", game.ScreenUntil( "top: MessagePopup" ) );
				// After two seconds Home must still be absent, so a maintenance status stops the
				// boot.
				game.Wait( 2 );
				Assert.DoesNotContain( "HomePage", game.Screen() );
			}
			GameServer.Server.ForceStatus = "4";
			using( GameRun game = new GameRun() )
			{
				game.ScreenUntil( "top: MessagePopup" );
				game.Send( "click OKBtn" );
				// With status forced to 4, OK opens the store page instead of continuing to Home.
				game.WaitFor( "OpenURL: http://127.0.0.1/store" );
				Assert.DoesNotContain( "HomePage", game.Screen() );
			}
		}
		finally
		{
			GameServer.Server.Fail500 = false;
			GameServer.Server.ForceStatus = null;
		}
	}

	[Fact]
	public void Resources_AreReadLocallyWhenSaved_ElseDownloadedAndSaved_AndAMissingOneIsNull()
	{
		string thumb = Path.Combine( System.AppContext.BaseDirectory, "data/resource/texture/route/thumb_3.png" );
		// Moving thumb_3 out of the server's data folder leaves that resource missing; the finally
		// block moves it back.
		File.Move( thumb, thumb + ".bak" );
		try
		{
			using( GameRun game = new GameRun() )
			{
				string local = Path.Combine( game.DataPath, "resource/texture/route/thumb_2.png" );
				Directory.CreateDirectory( Path.GetDirectoryName( local ) );
				// A different image saved locally as thumb_2: if its bytes stay unchanged, the
				// game read it instead of downloading it.
				File.Copy( Path.Combine( System.AppContext.BaseDirectory, "data/resource/texture/home/app_name_ja.png" ), local );
				byte[] before = File.ReadAllBytes( local );
				game.ScreenUntil( "top: HomePage" );
				game.Send( "click CharaSelectBtn" );
				game.ScreenUntil( "Img [tex thumb_1.png]" );
				string screen = game.ScreenUntil( "Img [tex thumb_2.png]" );
				// Img followed by a line end means route 3 got no texture, so the missing resource
				// became null.
				Assert.Matches( "RouteThumb3\\s+Bg\\s+Img\\n", screen );
				Assert.Equal( before, File.ReadAllBytes( local ) );
				// thumb_1 was not saved before, so it was downloaded and then stored in the save
				// folder.
				Assert.True( File.Exists( Path.Combine( game.DataPath, "resource/texture/route/thumb_1.png" ) ) );
			}
		}
		finally
		{
			File.Move( thumb + ".bak", thumb );
		}
	}
}
