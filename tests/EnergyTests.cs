/*
 * Covers energy running out, coming back over time and through shares or invites, the shop, and
 * the review popup. Saves are changed between runs by disposing one GameRun, editing its save and
 * starting another GameRun on the same data path.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>Energy, its shop and the review popup.</summary>
public class EnergyTests
{
	/// <summary>Route "2" entered again with one energy left: the next taps spend it, then the next-story effect.</summary>
	static GameRun OutOfEnergy()
	{
		string data;
		using( GameRun first = Story.Route2() )
		{
			data = first.DataPath;
			// Disposed here, before its save is edited; the using block disposes it again on exit,
			// and the edited save is what the next GameRun on this path starts from.
			first.Dispose();
			JsonObject saved = first.SavedGame;
			saved["tap_stamina"] = 1;
			first.SavedGame = saved;
		}
		GameRun game = new GameRun( dataPath: data );
		game.ScreenUntil( "top: HomePage" );
		game.Send( "click StartBtn" );
		game.ScreenUntil( "TalkSystem" );
		Story.TapUntil( game, "top: ReviewPopup" );
		game.Printed( "AudioSource.Play mu_aano" );
		return game;
	}

	[Fact]
	public void Energy_OutOfEnergyShowsReviewThenTheCountdown_AndShareOrInviteCountsRecoverIt()
	{
		using( GameRun game = OutOfEnergy() )
		{
			game.Send( "click CloseBtn" );
			// The countdown must show 02 or 03 hours, for example 02:59:58 just after the last
			// energy is spent.
			Assert.Matches( "AtTimeLbl \"0[23]:[0-9]{2}:[0-9]{2}\"", game.ScreenUntil( "AtTimeLbl \"0" ) );
			game.Send( "click ShareBtn" );
			game.ScreenUntil( "top: SharePopup" );
			game.Send( "click ShareBtn" );
			string url = game.WaitFor( "WebView: http" );
			Assert.Contains( "/web/share?", url );
			Assert.Equal( 2, url.Split( '?' ).Length );
			Assert.Equal( 20, (int)game.SavedGame["tap_stamina"] );
		}
		try
		{
			// The server answers this count on invite/show and sets it to 0 on invite/received, so
			// the later check for 0 shows the game claimed the invites. The finally block resets
			// it because the field is static and shared by every test.
			GameServer.Server.InviteCount = 2;
			using( GameRun game = Story.Route2() )
			{
				game.ScreenUntil( "top: MessagePopup" );
				Assert.Equal( 230, (int)game.SavedGame["tap_stamina"] );
				Assert.Equal( 0, GameServer.Server.InviteCount );
			}
		}
		finally
		{
			GameServer.Server.InviteCount = 0;
		}
	}

	[Fact]
	public void Recovery_GivesTheEnergyBackOnlyOnceTheRecoveryTimeHasPassed()
	{
		string data;
		using( GameRun game = new GameRun() )
		{
			data = game.DataPath;
			game.ScreenUntil( "top: HomePage" );
		}
		// 3600 seconds is one hour, short of three hours. 3*3600+5 is three hours and five
		// seconds, just past it, so only that case expects 30 energy back.
		foreach( long ago in new long[] { 3600, 3 * 3600 + 5 } )
		{
			JsonObject prefs = (JsonObject)JsonNode.Parse( File.ReadAllText( Path.Combine( data, "PlayerPrefs.json" ) ) );
			// game_data holds the save as a JSON string inside PlayerPrefs.json, so it is parsed
			// separately and written back as a string.
			JsonObject saved = (JsonObject)JsonNode.Parse( (string)prefs["game_data"] );
			saved["tap_stamina"] = 0;
			prefs["game_data"] = saved.ToJsonString();
			prefs["prev_recovery_time"] = ( DateTimeOffset.UtcNow.ToUnixTimeSeconds() - ago ).ToString();
			File.WriteAllText( Path.Combine( data, "PlayerPrefs.json" ), prefs.ToJsonString() );
			using( GameRun game = new GameRun( dataPath: data ) )
			{
				game.ScreenUntil( "top: HomePage" );
				game.Send( "click StartBtn" );
				game.ScreenUntil( "TalkSystem" );
				game.Wait( 1 );
				Assert.Equal( ago > 3 * 3600 ? 30 : 0, (int)game.SavedGame["tap_stamina"] );
			}
		}
	}

	[Fact]
	public void Shop_ShowsFourPotionsWithPriceAndImage_AndBuyingAnswersUnpaid()
	{
		using( GameRun game = Story.Route2() )
		{
			game.Send( "click MenuBtn" );
			game.Wait( 0.5 );
			game.Send( "click ShopBtn" );
			string screen = game.ScreenUntil( "Img [tex 4_thumb.png]" );
			Assert.Matches( "Item1\\s+Img \\[tex 1_thumb.png\\]\\s+NameLbl \"[^\"]+\"\\s+PriceLbl \"¥120\"", screen );
			Assert.Contains( "PriceLbl \"¥1200\"", screen );
			int energy = (int)game.SavedGame["tap_stamina"];
			game.Send( "click PotionBtn1" );
			game.WaitFor( "purchaseProduct energy_potion_small" );
			game.Wait( 1 );
			Assert.Contains( "top: ShopPopup_Landscape", game.Screen() );
			// Buying answers unpaid, so energy must stay as it was before the click.
			Assert.Equal( energy, (int)game.SavedGame["tap_stamina"] );
			game.Send( "click FreeEnergyBtn" );
			game.Send( "click CloseBtn" );
			game.ScreenUntil( "top: none" );
		}
	}

	[Fact]
	public void Review_LeadsToTheFeedbackMailOrTheStore()
	{
		using( GameRun game = OutOfEnergy() )
		{
			game.Send( "click RightBtn" );
			game.Send( "click RightBtn" );
			game.WaitFor( "OpenURL: http://127.0.0.1/store" );
		}
		using( GameRun game = OutOfEnergy() )
		{
			game.Send( "click LeftBtn" );
			game.Send( "click RightBtn" );
			game.WaitFor( "OpenURL: mailto:support@game-feedback.example" );
		}
	}
}
