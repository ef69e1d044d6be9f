/*
 * Keeps a small static cache of animation texture lists keyed by resource id, held in a private
 * singleton instance. Adding an id that is already present is ignored, and a new id beyond
 * CHARA_IMAGE_KEEP_NUM entries evicts the first entry in the dictionary's enumeration.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ResourceManager
{
	private static ResourceManager s_pInstance = new ResourceManager();
	private const int CHARA_IMAGE_KEEP_NUM = 5;			//キャラクターイメージリソースの保持数
	private OrderedDictionary<int, AnimationImgResource> m_pAnimationResource;

	private ResourceManager()
	{
		m_pAnimationResource = new OrderedDictionary<int, AnimationImgResource>();
	}

	public static bool IsAnimationImage(int resourceId)
	{
		return s_pInstance.m_pAnimationResource.ContainsKey(resourceId);
	}

	/// <summary>
	/// アニメーション画像を保持リストへ追加
	/// </summary>
	/// <param name="resourceId">アニメーションリソースID</param>
	/// <param name="imageList"></param>
	public static void AddAnimationImage(int resourceId, List<Texture2D> imageList)
	{
		//リストに存在していたら処理を終了
		if (s_pInstance.m_pAnimationResource.ContainsKey(resourceId)) return;

		//リストにリソースを追加
		s_pInstance.m_pAnimationResource.Add(resourceId, new AnimationImgResource(imageList));

		//保存可能数をオーバーしていたら古いリソースを削除する。
		if (s_pInstance.m_pAnimationResource.Count > CHARA_IMAGE_KEEP_NUM)
		{
			// Runs after each new insert, so the count never stays above 5: adding a sixth id
			// removes one entry and leaves five.
			s_pInstance.m_pAnimationResource.Remove(s_pInstance.m_pAnimationResource.First().Key);
		}
	}

	public static AnimationImgResource GetCharaImage(int resourceId)
	{
		if (s_pInstance.m_pAnimationResource.ContainsKey(resourceId))
		{
			return s_pInstance.m_pAnimationResource[resourceId];
		}
		else
		{
			// A missing id logs a warning and returns null, so callers must check the result;
			// IsAnimationImage tests for the id without logging.
			Debug.LogWarning(string.Format("resourceId = {0} is undefind...", resourceId));
			return null;
		}
	}

	/// <summary>
	/// アニメーションリソースをリストをクリアする
	/// </summary>
	public static void ClearAnimationImages()
	{
		s_pInstance.m_pAnimationResource.Clear();
	}
}

/// <summary>
/// アニメーション画像リソース
/// </summary>
public class AnimationImgResource
{
	private List<Texture2D> m_pImgList;
    public List<Texture2D> ImageList { get { return m_pImgList; } }
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="imageList"></param>
	public AnimationImgResource(List<Texture2D> imageList)
	{
        // Stores the caller's list reference, so later changes to that list show through
        // ImageList.
        m_pImgList = imageList;
	}
}
