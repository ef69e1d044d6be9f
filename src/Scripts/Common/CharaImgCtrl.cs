/*
 * Cycles a UITexture through a list of character images. Frame time is accumulated, and the next
 * image is shown each time the total reaches timeRate seconds, wrapping back to the first.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharaImgCtrl : MonoBehaviour
{
	//----- コンポーネント取得用 -----
	public UITexture ImgTex;
	public UIWidget Widget;

	//-----キャラ画像用プロパティ-----
	private List<Texture2D> m_pImgList;	//キャラ画像用リスト
	private int m_sImgCnt;	//現在のキャラ画像枚数
	private float m_fTmpTime;
	private float m_fCurTimer;
	private float m_fTimeRate;
	private int m_sImgIndex;

	public void SetTextures(List<Texture2D> tex_list, float timeRate)
	{
		m_pImgList = null;
		m_pImgList = tex_list;
		m_sImgCnt = tex_list.Count;
		// 初めて画像を設定する時は画像を表示しておく
		if(m_sImgCnt > 0)
		{
			ImgTex.enabled = true;
			ImgTex.mainTexture = tex_list[0];
			// The widget is sized from the first texture only; later images keep this size.
			ImgTex.width = tex_list[0].width;
			ImgTex.height = tex_list[0].height;
		}
		m_fTimeRate = timeRate;
		m_sImgIndex = 0;
	}

	public void DisableTexture()
	{
		ImgTex.enabled = false;
	}

	void Update()
	{
		m_fTmpTime = Time.deltaTime;
		if(m_sImgCnt > 0)
		{
			m_fCurTimer += m_fTmpTime;
			// The timer resets to 0 rather than subtracting timeRate, so any overshoot is dropped.
			// The timer is also not reset by SetTextures.
			if(m_fCurTimer >= m_fTimeRate)
			{
				m_fCurTimer = 0.0f;
				m_sImgIndex++;
				// Wraps to the start, so with three images the index runs 0, 1, 2, 0.
				if(m_sImgIndex > m_sImgCnt-1) m_sImgIndex = 0;
				ImgTex.mainTexture = m_pImgList[m_sImgIndex];
			}
		}
	}
}
