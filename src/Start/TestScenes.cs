/*
 * Registers test scenes, each built as root objects holding one test component, some with a
 * SoundManager beside it, so that a test can be opened by name from the command line without
 * passing through Home.
 */
using UnityEngine;
using Torsato.Lib;
using V = ViewBuilder;

/// <summary>
/// koala/Tests のテストシーン（起動時のコマンドライン引数でシーン名を指定して開く）
/// </summary>
public static class TestScenes
{
	public static void Register()
	{
		Engine.RegisterScene( "server_test", () => V.Add<server_test>( null, "server_test" ) );
		Engine.RegisterScene( "web_review", () => V.Add<web_review>( null, "web_review" ) );
		Engine.RegisterScene( "test_load", () => {
			V.Add<test_load>( null, "test_load" );
			V.Add<SoundManager>( null, "SoundManager" );
		} );
		Engine.RegisterScene( "audio_load", () => {
			// Home を経ずに開くので、ResourceLoader のパスはここで設定する
			ResourceLoader.SetResourcePath( Application.persistentDataPath + "/", GameConfig.dev_server_path );
			audio_load com = V.Add<audio_load>( null, "audio_load" );
			com.SoundManagerCom = V.Add<SoundManager>( null, "SoundManager" );
		} );
		Engine.RegisterScene( "script_load", () => {
			// ScriptFileName is set before the engine wakes the component, because scene building
			// holds back Awake until the builder returns.
			V.Add<script_load>( null, "script_load" ).ScriptFileName = "story";
		} );
	}
}
