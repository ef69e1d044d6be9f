using Xunit;

/// <summary>Helpers for the story tests: reaching route "2" from Home and tapping through its lines.</summary>
public static class Story
{
	/// <summary>A new save that changes to route "2" from the Home route list and enters the story.</summary>
	public static GameRun Route2()
	{
		GameRun game = new GameRun();
		game.ScreenUntil( "top: HomePage" );
		game.Send( "click CharaSelectBtn" );
		game.ScreenUntil( "RouteThumb2" );
		game.Send( "click RouteThumb2" );
		// Confirms the route change popup.
		game.Send( "click OKBtn" );
		game.ScreenUntil( "TextLbl" );
		return game;
	}

	/// <summary>Plays the first scenario of route "2": its choice, then its album image closed.</summary>
	public static void FirstScenario( GameRun game, string choice )
	{
		TapUntil( game, "SelectBtn1" );
		game.Send( "click " + choice );
		TapUntil( game, "top: StillPopup" );
		game.ScreenUntil( "StillImg [tex 1.jpg]" );
		game.Send( "click CloseBtn" );
	}

	/// <summary>Taps (Space) until the screen shows the text; returns that screen.</summary>
	public static string TapUntil( GameRun game, string text, int taps = 60 )
	{
		// Taps are bounded, 60 by default, so a text that never appears fails with the game's log
		// instead of hanging.
		for( int i = 0; i < taps; i++ )
		{
			// The screen is checked before each tap, so a text already shown costs no tap.
			string screen = game.Screen();
			if( screen.Contains( text ) ) return screen;
			game.Send( "key Space" );
		}
		Assert.Fail( "\"" + text + "\" not reached:\n" + game.Log );
		// Assert.Fail throws; this return only satisfies the compiler.
		return null;
	}
}
