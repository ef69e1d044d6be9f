/*
 * Registers scenes and views before loading the scene named by the first argument, or Home, and
 * then runs the player on standard input.
 */
using UnityEngine;

/// <summary>
/// 起動: シーンとビューを登録し、Home（または引数で指定したシーン）を読み込んでプレイヤーを回す
/// </summary>
public static class Program
{
	public static void Main( string[] args )
	{
		HomeScene.Register();
		AdventureScene.Register();
		TestScenes.Register();
		Engine.LoadScene( args.Length > 0 ? args[0] : "Home" );
		Player.Run( System.Console.In );
	}
}
