/*
 * Feeds script text directly to AdventureData.ScriptConvert_NewFormat, with no game process. It
 * then checks the kind and fields of each ScriptData the conversion yields.
 */
using System.Collections.Generic;
using Torsato.Adventure;
using Xunit;

/// <summary>The story script format (AdventureData.ScriptConvert_NewFormat), every line kind TalkSystem plays.</summary>
public class StoryScriptTests
{
	static List<ScriptData> Parse( string script )
	{
		// Parse sets script, converts it, then reads ScriptDatas; conversion needs script to be
		// set first.
		AdventureData data = new AdventureData();
		data.script = script;
		data.ScriptConvert_NewFormat();
		return data.ScriptDatas;
	}

	[Fact]
	public void EveryLineKindBecomesItsScriptData_BlankAndCommentLinesAreSkipped()
	{
		// Lines are joined with CRLF. The comment and blank lines yield nothing, so the 21 lines
		// become 19 items in script order.
		List<ScriptData> datas = Parse( string.Join( "\r\n",
			"// comment", "", "アイ|%first_name%くん<br>おはよう", "地の文", "@bg bg/room.png", "@bgm play bgm/daily.wav", "@bgm stop",
			"@se play se/rain.wav loop", "@se play se/bell.wav 1500", "@se stop se/rain.wav", "@voice play voice/ai_001.wav",
			"@chara chara/ai.png slidein_left", "@chara - pop", "@select 1,YES,うん|0,NO,いや|2,MAYBE,たぶん",
			"@love_select 10,SPECIAL|0,NORMAL", "@label YES", "@go AFTER", "@effect camera_h_shake", "@album 3", "@name_edit", "@route_end" ) );

		Assert.Equal( 19, datas.Count );
		TextData text = (TextData)datas[0];
		Assert.Equal( "アイ", text.name );
		Assert.Equal( "%first_name%くん<br>おはよう", text.text );
		// A line without a bar gets an empty name instead of null.
		Assert.Equal( string.Empty, ( (TextData)datas[1] ).name );
		Assert.Equal( "bg/room.png", ( (BgData)datas[2] ).file_name );

		AudioData bgm = (AudioData)datas[3], stop = (AudioData)datas[4], loop = (AudioData)datas[5], timed = (AudioData)datas[6];
		Assert.Equal( AudioData.AudioType.bgm, bgm.audio_type );
		Assert.Equal( AudioData.AudioState.stop, stop.audio_state );
		Assert.True( loop.loop );
		// The "loop" flag gives time -1; a number such as 1500 gives that time and no loop.
		Assert.Equal( -1, loop.time );
		Assert.False( timed.loop );
		Assert.Equal( 1500, timed.time );
		Assert.Equal( AudioData.AudioState.stop, ( (AudioData)datas[7] ).audio_state );
		Assert.Equal( AudioData.AudioType.voice, ( (AudioData)datas[8] ).audio_type );

		Assert.Equal( CharaData.AnimType.slidein_left, ( (CharaData)datas[9] ).anim_type );
		// A file of "-" still parses and keeps only the animation.
		Assert.Equal( CharaData.AnimType.pop, ( (CharaData)datas[10] ).anim_type );
		SelectData select = (SelectData)datas[11];
		// Choices are split on bars into number, jump label and text, so "0,NO,いや" gives jump
		// label NO.
		Assert.Equal( 3, select.select_list.Count );
		Assert.Equal( "NO", select.select_list[1].jump_label );
		Assert.Equal( "たぶん", select.select_list[2].select_text );
		// In @love_select the first field of each choice is its good feeling, 10 here.
		Assert.Equal( 10, ( (LoveSelectData)datas[12] ).select_list[0].good_feeling );
		Assert.Equal( "YES", ( (LabelData)datas[13] ).label_name );
		Assert.Equal( "AFTER", ( (GoLabelData)datas[14] ).label_name );
		Assert.IsType<EffectData>( datas[15] );
		Assert.Equal( "3", ( (AlbumReleaseData)datas[16] ).album_id );
		Assert.IsType<NameEditData>( datas[17] );
		Assert.IsType<RouteEndData>( datas[18] );
	}

	[Fact]
	public void ABrokenLineIsSkippedAndTheRestIsKept()
	{
		// A non-numeric select number, an unknown command and a @voice line without a file are
		// each dropped, while the text after them is kept.
		List<ScriptData> datas = Parse( "@select x,YES,うん\n@unknown\n@voice stop\nあと" );
		Assert.Single( datas );
		Assert.Equal( "あと", ( (TextData)datas[0] ).text );
	}
}
