/*
 * Carries one character-display step, made of an image path and an animation type, and applies it
 * when Execute is given an image controller and an Animator. A non-empty path is rewritten, and
 * for a single .png a ResourceLoader is started; the load callback counts down, hands the textures
 * to the controller and then starts or stops the animation. An empty path skips loading and only
 * drives the Animator, or hides the character. The controller, Animator and texture list are held
 * in fields from Execute until the last load finishes.
 */
namespace Torsato.Adventure
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// キャラ演出用データ
	/// </summary>
	public class CharaData : ScriptData
	{
		/// <summary>
		/// Each value is sent as its integer to the Animator's UnitState parameter, so order
		/// matters: none is 0, shake is 9 and swing is 16. MAX (17) is only an upper bound and is
		/// never sent, and inserting a member shifts every later number.
		/// </summary>
		public enum AnimType	// アニメーション種別
		{
			none,
			slidein_left,
			slidein_right,
			slidein_top,
			slidein_bottom,
			slideout_left,
			slideout_right,
			slideout_top,
			slideout_bottom,
			shake,
			pop,
			nod,
			question_right,
			question_left,
			jump,
			double_jump,
			swing,
			MAX
		}

		/// <summary>
		/// アニメーション種別
		/// </summary>
		public AnimType anim_type;

		/// <summary>
		/// キャラ画像
		/// </summary>
		public string anim_name;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CharaData(string anim_name, AnimType anim_type)
		{
			this.TypeName = typeof(CharaData);

			this.anim_name = anim_name;
			this.anim_type = anim_type;
		}
		
		/// <summary>
		/// 文字列化
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("chara data:anim_type={0},anim_name={1}",
				this.anim_type, this.anim_name);
		}

		//-----キャラ画像-----------------------
		private CharaImgCtrl m_pCharaImgCtrl;
		private List<Texture2D> m_pImgList;
		/// <summary>
		/// Number of texture loads still pending; OnCharaTexLoadEnd finishes the step when this
		/// reaches zero.
		/// </summary>
		private int m_sLoadCnt;

		//-----会話演出情報---------------------
		Animator m_pCharaAnimator;

		/// <summary>
		/// 実行
		/// </summary>
		public void Execute(CharaImgCtrl chara_img_ctrl, Animator animator)
		{
			this.m_pCharaImgCtrl = chara_img_ctrl;
			this.m_pImgList = new List<Texture2D>();
			this.m_pCharaAnimator = animator;
			if (anim_name != string.Empty)
			{
				// Stays empty unless the path names a .png, and while it is empty the loop below
				// starts no loader.
				string[] fileStrArr = new string[0];

				//キャラアニメ名を変換
				this.anim_name = this.anim_name.Replace("/chara/", "/animation/");
				this.anim_name = this.anim_name.Replace("texture/", string.Empty);

				if (this.anim_name.IndexOf(".png") == -1)					//.pngがなければ
				{
					GameDataManager.GameDatas.prev_chara_file_name =		//今回指定されたキャラ名を今後の会話で使い回すため
						this.anim_name;
				}
				else
				{															//一枚画像の場合はそのまま
					fileStrArr = new string[] { anim_name };
					GameDataManager.GameDatas.prev_chara_file_name = anim_name;
				}
				m_sLoadCnt = fileStrArr.Length;
				for (int i = 0; i < m_sLoadCnt; i++)						//ファイルの数だけ
				{
					//キャラ画像を読み込むローダー生成
					GameObject loader_obj = new GameObject("CharaTexLoader");
					var loader = loader_obj.AddComponent<ResourceLoader>();	//キャラ画像ローダーコンポーネント追加
					loader.TextureLoadEnd += OnCharaTexLoadEnd;				//ロード終了通知を受けたいメソッド登録
					loader.Load(ResourceLoader.eResourceType.texture, fileStrArr[i]);
				}
			}
			else
			{	//アニメ指定のみ＝アニメOnly演出
				int anim_type_int = (int)anim_type;
				// Only values 1 to 16 start an animation; none, or any cast value outside the
				// enum, hides the character instead.
				if (anim_type_int > 0 && anim_type_int < (int)AnimType.MAX)
				{
					animator.enabled = true;
					animator.SetInteger("UnitState", anim_type_int);
				}
				else		//NONEが指定された場合はキャラ消去処理
				{
					m_pCharaImgCtrl.DisableTexture();
				}
				GameDataManager.GameDatas.prev_chara_file_name = string.Empty;
			}
		}
		/// <summary>
		/// キャラ画像ロード完了メソッド
		/// </summary>
		private void OnCharaTexLoadEnd(int seqIndex, Texture2D tex)
		{
			// Every callback adds its texture, but only the one that brings the count to zero
			// applies the list.
			m_pImgList.Add(tex);	//登録
			m_sLoadCnt--;

			//最後のファイルであれば
			if (m_sLoadCnt <= 0)
			{
				//読み込んだテクスチャを再生用リストにセット
				m_pCharaImgCtrl.SetTextures(m_pImgList, 0.3f);

				//演出情報が指定されていてアニメが必要なら再生
				int anim_type_int = (int)anim_type;
				// Same range check as in Execute, but here none leaves the image shown and still,
				// with the animator off, full alpha and a centred position.
				if (anim_type_int > 0 && anim_type_int < (int)AnimType.MAX)
				{
					m_pCharaAnimator.enabled = true;
					m_pCharaAnimator.SetInteger("UnitState", anim_type_int);
				}
				else		//NONEが指定された場合はアニメを止めて表示
				{
					m_pCharaAnimator.enabled = false;
					m_pCharaImgCtrl.Widget.alpha = 1.0f;
					m_pCharaImgCtrl.transform.localPosition = Vector2.zero;
				}
				// References are dropped once used so the step holds no scene objects, and
				// UnloadUnusedAssets then lets Unity free assets nothing references any more.
				m_pCharaAnimator = null;
				m_pCharaImgCtrl = null;
				m_pImgList = null;
				Resources.UnloadUnusedAssets();
			}
		}
	}

}
