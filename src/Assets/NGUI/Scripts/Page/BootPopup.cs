/*
 * Shows the boot popup: a progress bar, a company-name texture and a guide image picked by mode.
 * Callers run Initialize to reset and show it, pick the guide with SetGuideImg, then feed
 * SetProgress; in Loading mode Update fades the widget out once the bar is full and deactivates
 * the object, so each new showing needs Initialize again.
 */
using UnityEngine;

/// <summary>
/// 起動中のPopup
/// </summary>
public class BootPopup : MonoBehaviour
{
	public enum GuideType
	{
		Loading = 0,
		VersionCheck = 1,
	}
	
	public GameObject ProgressBgObj;
	public UITexture ComNameTex;
	public UITexture ProgressBarTex;
	public UITexture GuideTextTex;
	public Texture2D LoadingImg;
	public Texture2D VersionCheckImg;

	public float FadeoutRate = 1.0f;

	private UIWidget m_pWidget;
	GuideType m_eGuideType;

	void Awake()
	{
		m_pWidget = this.GetComponent<UIWidget>();

		ProgressBgObj.SetActive( false );
		ComNameTex.enabled = false;
	}

	public void Initialize()
	{
		// Reset first so Update does not see a full bar left from the last run and start fading at
		// once.
		ProgressBarTex.fillAmount = 0;
		this.gameObject.SetActive( true );
		ComNameTex.enabled = true;
		ProgressBgObj.SetActive( true );

		if( m_pWidget != null )
		{
			m_pWidget.alpha = 1.0f;
		}
	}

	/// <summary>
	/// ガイド画像をセット
	/// </summary>
	/// <param name="type">タイプ</param>
	public void SetGuideImg( GuideType type )
	{
		m_eGuideType = type;

		switch( type )
		{
		case GuideType.Loading:
			GuideTextTex.mainTexture = LoadingImg;
			break;
		case GuideType.VersionCheck:
			GuideTextTex.mainTexture = VersionCheckImg;
			break;
		}
	}

	/// <summary>
	/// ローディングの進行度をSet
	/// </summary>
	/// <param name="fillAmount">FillAmount.</param>
	public void SetProgress( float fillAmount )
	{
		ProgressBarTex.fillAmount = fillAmount;
	}
	
	void Update()
	{
		// ローディング中
		if( m_eGuideType != GuideType.Loading )
		{
			return;
		}

		// ロード完了時
		if( ProgressBarTex.fillAmount >= 1f )
		{
			if( m_pWidget.alpha > 0f )
			{
				// Alpha falls by FadeoutRate per second, so a rate of 1.0 fades from 1 to 0 in
				// about one second and 0.5 in about two.
				m_pWidget.alpha -= Time.deltaTime * FadeoutRate;
			}
			else
			{
				// Clamps any negative overshoot; deactivating this object also stops Update.
				m_pWidget.alpha = 0f;
				ComNameTex.enabled = false;
				ProgressBgObj.SetActive( false );
				this.gameObject.SetActive( false );
			}
		}
	}
	
	// getter/setter
	public bool ProgressVisible
	{
		set{ ProgressBgObj.SetActive( value ); }
		// activeInHierarchy is false while any parent is inactive, so this can read false right
		// after being set true.
		get{ return ProgressBgObj.activeInHierarchy; }
	}
	public bool ComNameVisible
	{
		set{ ComNameTex.enabled = value; }
		get{ return ComNameTex.enabled; }
	}
}
