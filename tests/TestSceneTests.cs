/*
 * Starts the game in a named test scene and drives it through its GUI buttons. Each test checks
 * the printed log or the screen.
 */
using Xunit;

/// <summary>The test scenes of koala/Tests, started by name, driven by their GUI buttons.</summary>
public class TestSceneTests
{
	[Fact]
	public void ServerTest_CallsEveryApiAndPrintsTheAnswers()
	{
		// Thirteen buttons in order; each must print "callback..." and then a timestamp line that
		// holds a status field.
		string[] buttons = { "start up", "user show", "user update", "item list", "item pay", "route update", "route show",
			"album open", "album show", "invite show", "invite received", "share show", "share received" };
		using( GameRun game = new GameRun( "server_test" ) )
		{
			foreach( string button in buttons )
			{
				game.Send( "gui " + button );
				game.WaitFor( "callback..." );
				Assert.Contains( "\"status\":", game.WaitFor( "timestamp" ) );
			}
		}
	}

	[Fact]
	public void TestLoadAndAudioLoad_LoadTheResourcesAndPlayThem()
	{
		using( GameRun game = new GameRun( "test_load" ) )
		{
			game.Send( "gui common resource load" );
			game.Wait( 2 );
			game.Send( "key Space" );
			game.WaitFor( "AudioSource.Play decide" );
			game.Send( "gui Return Home" );
			game.ScreenUntil( "top: HomePage" );
		}
		using( GameRun game = new GameRun( "audio_load" ) )
		{
			game.Send( "gui bgm load" );
			game.WaitFor( "AudioSource.Play main_theme" );
			game.Send( "gui se load" );
			game.WaitFor( "AudioSource.Play gaya" );
		}
	}

	[Fact]
	public void ScriptLoadAndWebReview_ParseTheStoryAndPrintTheUrls()
	{
		using( GameRun game = new GameRun( "script_load" ) )
		{
			// The half-second wait lets the script parse. The log must then hold no error and no
			// broken script line.
			game.Wait( 0.5 );
			Assert.DoesNotContain( "[Error]", game.Log );
			Assert.DoesNotContain( "script line", game.Log );
		}
		using( GameRun game = new GameRun( "web_review" ) )
		{
			game.Send( "gui news 1" );
			// Each button opens its own page, checked through the printed OpenURL line.
			game.WaitFor( "OpenURL: http://203.0.113.20/web/news" );
			game.Send( "gui info 2" );
			game.WaitFor( "OpenURL: http://203.0.113.20/web2/info" );
		}
	}
}
