using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

/// <summary>
/// Runs the game as a user does: the program fed with console commands on its standard input, against the
/// game server stand-in (started once, in-process, on a free loopback port). Each run has its own save folder.
/// </summary>
public sealed class GameRun : IDisposable
{
	static int s_port;
	static readonly object s_lock = new object();

	/// <summary>
	/// The first call picks a free loopback port by opening a TcpListener on port 0, frees it, and
	/// starts the in-process server there. The lock makes runs that start at the same time share
	/// that one server.
	/// </summary>
	public static string ServerUrl
	{
		get
		{
			lock( s_lock )
			{
				if( s_port == 0 )
				{
					TcpListener l = new TcpListener( IPAddress.Loopback, 0 );
					l.Start();
					s_port = ( (IPEndPoint)l.LocalEndpoint ).Port;
					l.Stop();
					GameServer.Server.Start( s_port, Path.Combine( AppContext.BaseDirectory, "data" ) );
				}
				return "http://127.0.0.1:" + s_port + "/";
			}
		}
	}

	public readonly string DataPath;
	readonly Process m_pProcess;
	readonly List<string> m_pLines = new List<string>();
	/// <summary>
	/// Index just past the last line a WaitFor matched. WaitFor only searches from here, so each
	/// wait goes on from the line after the previous match.
	/// </summary>
	int m_sMark;

	public GameRun( string scene = null, string dataPath = null, string server = null )
	{
		// Without dataPath a new empty save folder is made. Passing an earlier run's DataPath
		// continues that save.
		DataPath = dataPath ?? Path.Combine( Path.GetTempPath(), "torsato-test-" + Guid.NewGuid().ToString( "N" ) );
		Directory.CreateDirectory( DataPath );
		ProcessStartInfo info = new ProcessStartInfo( "dotnet" )
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			StandardOutputEncoding = Encoding.UTF8,
			UseShellExecute = false,
		};
		info.ArgumentList.Add( Path.Combine( AppContext.BaseDirectory, "Game.dll" ) );
		if( scene != null ) info.ArgumentList.Add( scene );
		info.Environment["TORSATO_SERVER"] = server ?? ServerUrl;
		info.Environment["TORSATO_DATA_PATH"] = DataPath;
		info.Environment["TORSATO_CACHE_PATH"] = Path.Combine( DataPath, "cache" );
		m_pProcess = new Process { StartInfo = info };
		m_pProcess.OutputDataReceived += ( s, e ) => { if( e.Data != null ) lock( m_pLines ) m_pLines.Add( e.Data ); };
		m_pProcess.ErrorDataReceived += ( s, e ) => { if( e.Data != null ) lock( m_pLines ) m_pLines.Add( "stderr: " + e.Data ); };
		m_pProcess.Start();
		m_pProcess.BeginOutputReadLine();
		m_pProcess.BeginErrorReadLine();
	}

	/// <summary>Types one console command.</summary>
	public void Send( string command )
	{
		m_pProcess.StandardInput.WriteLine( command );
		m_pProcess.StandardInput.Flush();
	}

	/// <summary>Waits for a printed line holding the text, after the last line waited for; returns it.</summary>
	public string WaitFor( string text, double seconds = 30 )
	{
		DateTime end = DateTime.Now.AddSeconds( seconds );
		while( true )
		{
			lock( m_pLines )
			{
				for( int i = m_sMark; i < m_pLines.Count; i++ )
				{
					if( m_pLines[i].Contains( text ) )
					{
						m_sMark = i + 1;
						return m_pLines[i];
					}
				}
			}
			// Output events can arrive after the process has exited, so Pending gives them 200 ms
			// before the wait fails.
			if( DateTime.Now > end || m_pProcess.HasExited && !Pending( text ) )
			{
				Assert.Fail( "no line with \"" + text + "\" in:\n" + Log );
			}
			Thread.Sleep( 50 );
		}
	}

	/// <summary>Waits until any printed line, earlier ones too, holds the text.</summary>
	public void Printed( string text, double seconds = 30 )
	{
		DateTime end = DateTime.Now.AddSeconds( seconds );
		while( !Log.Contains( text ) )
		{
			if( DateTime.Now > end ) Assert.Fail( "never printed \"" + text + "\":\n" + Log );
			Thread.Sleep( 50 );
		}
	}

	bool Pending( string text )
	{
		Thread.Sleep( 200 );
		lock( m_pLines ) for( int i = m_sMark; i < m_pLines.Count; i++ ) if( m_pLines[i].Contains( text ) ) return true;
		return false;
	}

	/// <summary>The `screen` printout, from the command to its `top:` line.</summary>
	public string Screen()
	{
		Send( "screen" );
		WaitFor( "> screen" );
		// The printout starts after the echoed "> screen" and ends with the "top:" line. Anything
		// the game prints in between is included.
		int start = m_sMark;
		WaitFor( "top:" );
		lock( m_pLines ) return string.Join( "\n", m_pLines.GetRange( start, m_sMark - start ) );
	}

	/// <summary>Prints `screen` until the printout holds the text; returns that printout.</summary>
	public string ScreenUntil( string text, double seconds = 30 )
	{
		DateTime end = DateTime.Now.AddSeconds( seconds );
		string screen = Screen();
		while( !screen.Contains( text ) )
		{
			if( DateTime.Now > end ) Assert.Fail( "no \"" + text + "\" on the screen:\n" + screen + "\n---- log:\n" + Log );
			Thread.Sleep( 300 );
			screen = Screen();
		}
		return screen;
	}

	/// <summary>The saved game (PlayerPrefs `game_data`).</summary>
	public JsonObject SavedGame
	{
		// game_data is a JSON string inside PlayerPrefs.json, so it is parsed a second time.
		get { return (JsonObject)JsonNode.Parse( (string)Prefs["game_data"] ); }
		// Rewrites the whole prefs file. OutOfEnergy uses it only after the game has quit.
		set
		{
			JsonObject prefs = Prefs;
			prefs["game_data"] = value.ToJsonString();
			File.WriteAllText( Path.Combine( DataPath, "PlayerPrefs.json" ), prefs.ToJsonString() );
		}
	}

	public JsonObject Prefs
	{
		get { return (JsonObject)JsonNode.Parse( File.ReadAllText( Path.Combine( DataPath, "PlayerPrefs.json" ) ) ); }
	}

	/// <summary>Asks the server stand-in for this save's user (its uid is the device id of the save folder).</summary>
	public JsonObject Api( string path )
	{
		// The uid is the lowercase hex SHA-1 of the UTF-8 DataPath, 40 characters. For example,
		// any run with the same DataPath gets the same user.
		string uid = Convert.ToHexString( SHA1.HashData( Encoding.UTF8.GetBytes( DataPath ) ) ).ToLowerInvariant();
		using( HttpClient client = new HttpClient() )
		{
			HttpResponseMessage res = client.PostAsync( ServerUrl + path, new FormUrlEncodedContent( new Dictionary<string, string> { { "uid", uid } } ) ).Result;
			return (JsonObject)JsonNode.Parse( res.Content.ReadAsStringAsync().Result );
		}
	}

	/// <summary>Runs `wait SECONDS` and returns once it is done.</summary>
	public void Wait( double seconds )
	{
		Send( "wait " + seconds.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
		// The player takes no command until the wait has run out, so the echo of this unknown
		// command marks the wait's end. The timeout allows 30 seconds beyond the wait.
		Send( "echo-mark" );
		WaitFor( "> echo-mark", seconds + 30 );
	}

	public string Log
	{
		get { lock( m_pLines ) return string.Join( "\n", m_pLines ); }
	}

	/// <summary>Everything printed since the last line waited for.</summary>
	public string Since
	{
		get { lock( m_pLines ) return string.Join( "\n", m_pLines.GetRange( m_sMark, m_pLines.Count - m_sMark ) ); }
	}

	public void Dispose()
	{
		try
		{
			Send( "quit" );
			// Closing input lets the player's reader end, even if "quit" was never taken. If the
			// process is still running after 5 s, the process and its children are killed.
			m_pProcess.StandardInput.Close();
			if( !m_pProcess.WaitForExit( 5000 ) ) m_pProcess.Kill( true );
		}
		catch( Exception ) { }
	}
}
