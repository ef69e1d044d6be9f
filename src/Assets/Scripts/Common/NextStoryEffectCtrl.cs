/*
 * Plays a "next time" end-of-episode effect. StartEffect activates the object, starts one texture
 * load per character file name, fills three labels, scales the text for portrait or landscape, and
 * plays the Animation component. Each load callback puts its texture into a character slot. Update
 * copies NextFillAmount into the fill of the next-text image. Once the animation stops, Update
 * deactivates the object and invokes AnimEnd, so AnimEnd needs a subscriber before then.
 */
using UnityEngine;
using Torsato.Lib;

[ExecuteInEditMode]
public class NextStoryEffectCtrl : MonoBehaviour
{
	public System.Action AnimEnd;					// アニメ終了通知
	public UITexture BlackScreenTex;				// 黒画面画像コンポーネント
	public UITexture NextTextTex;					// 「次回をお楽しみに」画像コンポーネント
    public UITexture SepiaScreenTex;                // セピア調要素

    public UITexture CharaTex1;                     // キャラ画像
    public UITexture CharaTex2;                     // キャラ画像
    
    public UILabel TextLbl1;
    public UILabel TextLbl2;
    public UILabel TextLbl3;
    public float NextFillAmount;
	public float NextStoryLblAlphaRate = 2.0f;
	public Vector2 PortraitLblScale = new Vector2(0.3f, 0.3f);
    private Animation m_pAnimation;					// アニメーションコンポーネント
    private bool m_bAnimPlay;                       // アニメが再生中か
	private AnimatorStateInfo m_pAnimInfo;
	private int m_sLoadCnt;

    private void Awake()
    {
    }

    public bool IsPlayAnimation
    {
        get { return m_bAnimPlay; }
    }
    
    /// <summary>
    /// 演出開始
    /// </summary>
    public void StartEffect(string[] charaFileNames, string[] texts)
    {
        // When the effect is already playing, this only logs; the method still goes on and
        // restarts everything.
        if (m_bAnimPlay)
        {
            Debug.Log("already anim start...");
        }

        gameObject.SetActive(true);
        NextTextTex.fillAmount = 0.0f;

        // キャラ画像登録
		m_sLoadCnt = 0;
		string fileStr = string.Empty;
        // Each file name gets its own loader object, and all of them report back to
        // OnCharaTexLoadEnd.
        for (int i = 0; i < charaFileNames.Length; i++)
		{
			GameObject loaderObj = new GameObject("CharaTexLoader");
			ResourceLoader loader = loaderObj.AddComponent<ResourceLoader>();
			loader.TextureLoadEnd += OnCharaTexLoadEnd;
			fileStr = charaFileNames[i];
			// The "texture/" prefix is stripped before loading, so "texture/chara/a" is loaded as
			// "chara/a".
			fileStr = fileStr.Replace("texture/", string.Empty);
			loader.Load(ResourceLoader.eResourceType.texture, fileStr);
		}

        // テキスト登録
        TextLbl1.text = texts[0];
        // The texts array must hold at least three entries, because indices 0 to 2 are read
        // directly.
        TextLbl2.text = texts[1];
        TextLbl3.text = texts[2];

		// 縦はラベルのサイズを調整
		if(GameDataManager.GameDatas.screen_portrait)
		{
			// In portrait, every label and the next-text image shrink to PortraitLblScale, and
			// label 3 gets a smaller font, width and shadow offset than in landscape.
			NextTextTex.transform.localScale = PortraitLblScale;
			TextLbl1.transform.localScale = PortraitLblScale;
			TextLbl2.transform.localScale = PortraitLblScale;
			TextLbl3.transform.localScale = PortraitLblScale;
			TextLbl3.fontSize = 40;
			TextLbl3.width = 750;
			TextLbl3.effectDistance = new Vector2(2,2);
		}
		else
		{
			NextTextTex.transform.localScale = Vector2.one;
			TextLbl1.transform.localScale = Vector2.one;
			TextLbl2.transform.localScale = Vector2.one;
			TextLbl3.transform.localScale = Vector2.one;
			TextLbl3.fontSize = 80;
			TextLbl3.width = 2374;
			TextLbl3.effectDistance = new Vector2(5,5);
		}

        // アニメーション開始
        if (m_pAnimation == null)
        {
            m_pAnimation = GetComponent<Animation>();
        }
        m_pAnimation.Play();
        m_bAnimPlay = true;
    }

    /// <summary>
    /// キャラ画像ロード完了
    /// </summary>
    private void OnCharaTexLoadEnd(int seqIndex, Texture2D tex)
    {
		// Slots are filled in the order the loads finish, not in the order of charaFileNames, and
		// seqIndex is ignored. A third or later texture is counted but not shown.
		switch(m_sLoadCnt)
		{
			case 0:
				CharaTex1.mainTexture = tex;
				break;
			case 1:
				CharaTex2.mainTexture = tex;
				break;
		}

		m_sLoadCnt++;
    }

	/// <summary>
	/// 毎フレーム毎の処理
	/// </summary>
	private void Update()
	{
		// Values outside 0 to 1 leave the fill unchanged, so it keeps its last value, which
		// StartEffect sets to 0.
		if(0.0f <= NextFillAmount && NextFillAmount <= 1.0f) NextTextTex.fillAmount = NextFillAmount;
		// m_bAnimPlay is set only by StartEffect, which also fetches m_pAnimation, so the flag
		// test comes before isPlaying is read.
		if(m_bAnimPlay && !m_pAnimation.isPlaying)
		{
			// The flag is cleared before AnimEnd runs, so a handler that calls StartEffect again
			// starts from a consistent state.
			m_bAnimPlay = false;
			gameObject.SetActive(false);
			AnimEnd();
		}
	}
}
