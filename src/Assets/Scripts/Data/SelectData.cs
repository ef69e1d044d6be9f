/*
 * Script records for an adventure script: normal and love choices, labels, jumps, album unlocks,
 * effects, name input and route end. Several constructors store their own type in TypeName.
 * AlbumReleaseData looks up a cached album image or downloads it, then shows it in a popup. On the
 * first unlock of an id, it also records the id locally and sends it to the server.
 */
namespace Torsato.Adventure
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// 選択肢データ
	/// </summary>
	public class SelectData : ScriptData
	{
		/// <summary>
		/// 選択リスト
		/// </summary>
		public List<Select> select_list;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SelectData()
		{
			select_list = new List<Select>();
		}

		/// <summary>
		/// 選択肢追加
		/// </summary>
		/// <param name="good_feeling"></param>
		/// <param name="jump_label"></param>
		/// <param name="select_text"></param>
		public void AddSelect(int good_feeling, string jump_label, string select_text)
		{
			select_list.Add(new Select(good_feeling, jump_label, select_text));
		}

		/// <summary>
		/// Builds one numbered line per choice. For example, choices "Yes" and "No" give "[1]
		/// Yes\n[2] No".
		/// </summary>
		public TextData GetTextData()
		{
			string text = string.Empty;
			for (int i = 0; i < select_list.Count; i++)
			{
				text += string.Format("[{0}] {1}\n", i + 1, select_list[i].select_text);
			}
			// The last character, the trailing newline, is removed. This needs at least one
			// choice, because removing from an empty string throws. The returned TextData has an
			// empty name.
			return new TextData(string.Empty, text.Remove(text.Length - 1, 1));
		}

		/// <summary>
		/// The index is zero-based, so the choice shown as [1] is index 0.
		/// </summary>
		public string GetLabel(int index)
		{
			return select_list[index].jump_label;
		}

		public int GetGoodFeeling(int index)
		{
			return select_list[index].good_feeling;
		}

		/// <summary>
		/// 文字列化
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string str = "love select data:";
			foreach (Select select in select_list)
			{
				str += string.Format("good_feeling={0},jump_label={1},text={2}/", select.good_feeling, select.jump_label, select.select_text);
			}
			return str;
		}
	}

	/// <summary>
	/// Holds one choice: its good_feeling value, the label to jump to, and the text to display.
	/// </summary>
	public class Select
	{
		public int good_feeling;
		public string jump_label;
		public string select_text;
		public Select(int good_feeling, string jump_label, string select_text)
		{
			this.good_feeling = good_feeling;
			this.jump_label = jump_label;
			this.select_text = select_text;
		}
	}

	/// <summary>
	/// Love choices carry no text and are told apart only by the sign of good_feeling.
	/// </summary>
	public class LoveSelectData : ScriptData
	{
		/// <summary>
		/// 選択リスト
		/// </summary>
		public List<Select> select_list;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LoveSelectData()
		{
			this.TypeName = typeof(LoveSelectData);

			select_list = new List<Select>();
		}

		/// <summary>
		/// 選択肢追加
		/// </summary>
		/// <param name="good_feeling"></param>
		/// <param name="jump_label"></param>
		public void AddSelect(int good_feeling, string jump_label)
		{
			select_list.Add(new Select(good_feeling, jump_label, string.Empty));
		}

		/// <summary>
		/// Returns the first choice with good_feeling of zero or less, or null if there is none.
		/// With (0,"a") and (3,"b") it returns "a", and GetGoodSelect returns "b".
		/// </summary>
		public Select GetNormalSelect()
		{
			foreach (Select select in select_list)
			{
				if (select.good_feeling <= 0)
				{
					return select;
				}
			}
			return null;
		}

		public Select GetGoodSelect()
		{
			foreach (Select select in select_list)
			{
				if (select.good_feeling > 0)
				{
					return select;
				}
			}
			return null;
		}

		/// <summary>
		/// 文字列化
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string str = "love select data:";
			foreach (Select select in select_list)

			{
				str += string.Format("good_feeling={0},jump_label={1},text={2}/", select.good_feeling, select.jump_label, select.select_text);
			}
			return str;
		}
	}

	/// <summary>
	/// ラベルデータ
	/// </summary>
	public class LabelData : ScriptData
	{
		public string label_name;
		public LabelData(string label_name)
		{
			this.TypeName = typeof(LabelData);

			this.label_name = label_name;
		}
		public override string ToString()
		{
			return string.Format("label data:label_name={0}", this.label_name);
		}
	}

	/// <summary>
	/// goラベルデータ
	/// </summary>
	public class GoLabelData : ScriptData
	{
		public string label_name;
		public GoLabelData(string label_name)
		{
			this.TypeName = typeof(GoLabelData);

			this.label_name = label_name;
		}
		public override string ToString()
		{
			return string.Format("go label data:label_name={0}", this.label_name);
		}
	}

	/// <summary>
	/// アルバム解放データ
	/// </summary>
	public class AlbumReleaseData : ScriptData
	{
		/// <summary>
		/// アルバムID
		/// </summary>
		public string album_id;

		public string file_name;

		public AlbumReleaseData(string album_id)
		{
			this.album_id = album_id;
			// file_name is both the cache key and the download path. Album id "a01" gives
			// "resource/texture/album/a01.jpg".
			this.file_name = string.Format("resource/texture/album/{0}.jpg", album_id);
		}

		/// <summary>
		/// 開放処理実行
		/// </summary>
		public void Execute()
		{
			// ロード済場合はそのまま表示
			Texture2D tex = null;
			// A cached entry whose image is null also falls through to a download.
			if (CommonResourceManager.AlbumDataList.ContainsKey(this.file_name))
			{
				tex = CommonResourceManager.AlbumDataList[this.file_name].album_image;
			}

			// ロードしていない場合はロードして表示
			if (tex == null)
			{
				var loader_obj = new GameObject("album loader");
				var loader = loader_obj.AddComponent<ResourceLoader>();
				loader.TextureLoadEnd += OnLoadEndAlbumImage;
				loader.DownLoad(ResourceLoader.eResourceType.texture, this.file_name);
			}
			else
			{
				// A cached image goes straight to the same handler, with seqIndex 0.
				this.OnLoadEndAlbumImage(0, tex);
			}
		}

		/// <summary>
		/// アルバムローダー終了
		/// ポレコレ表示
		/// </summary>
		/// <param name="tex"></param>
		private void OnLoadEndAlbumImage(int seqIndex, Texture2D tex)
		{
			// テクスチャがある場合は処理実行
			if (tex != null)
			{
				// ポレコレ表示
				var hash = new Hashtable();
				hash.Add("still_image", tex);
				PopupController.CallPopup(PopupController.ePopup.StillPopup, hash);

				// 解放IDをサーバーに投げる（かぶってる場合は送らない）
				List<string> album_list = GameDataManager.GameDatas.release_album_list;
				// The id is added to the local list before the request is sent, so running Execute
				// again for the same album does not send it twice.
				if (!album_list.Contains(this.album_id))
				{
					GameDataManager.GameDatas.release_album_list.Add(this.album_id);
					var server = new GameObject("AlbumReleaseRequest").AddComponent<ServerRequest>();
					var param = new WWWForm();
					param.AddField("album_id", this.album_id);
					server.SetParam(ServerRequest.eApi.user_album_open, param, true, true, false);
				}
			}
		}
	}

	/// <summary>
	/// 特殊演出データ
	/// </summary>
	public class EffectData : ScriptData
	{
		public enum AnimType
		{	//アニメ名
			camera_h_shake
		}

		/// <summary>
		/// 演出名
		/// </summary>
		public string effect_name;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="effect_name"></param>
		public EffectData(string effect_name)
		{
			this.effect_name = effect_name;
		}

		/// <summary>
		/// 実行処理:画面振動OnOFF切り替えのみ可能
		/// </summary>
		public void Execute(TalkSystem talkSys)
		{
			// Enum.Parse is case-sensitive and throws for any name not in AnimType.
			AnimType val = (AnimType)System.Enum.Parse(typeof(AnimType), this.effect_name);

			switch (val)
			{
				case EffectData.AnimType.camera_h_shake:
					// This only turns shaking on; nothing in this class turns it off.
					talkSys.SHAKE_SCREEN = true;
					break;
			}

			return;
		}
	}

	public class NameEditData : ScriptData
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NameEditData()
		{
			// None
		}

		/// <summary>
		/// 実行処理:名前入力ポップアップ表示
		/// </summary>
		public void Execute()
		{
			PopupController.CallPopup(PopupController.ePopup.NameInputPopup);
		}
	}

	/// <summary>
	/// Carries no data; the type alone marks the end of a route.
	/// </summary>
	public class RouteEndData : ScriptData
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RouteEndData()
		{
			// None
		}
	}
}
