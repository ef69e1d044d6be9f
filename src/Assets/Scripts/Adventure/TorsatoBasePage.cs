/*
 * Base component for pages under a PageController. SetParentScript stores the controller and its
 * sound manager for subclasses, and Initialize and PageDispose are empty hooks. A UIWidget on the
 * same object fades in from alpha 0.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// アリスの冒険ページ基底クラス
/// </summary>
public class TorsatoBasePage : MonoBehaviour 
{
	protected PageController m_pParentScript;
	protected Torsato.Lib.SoundManager m_pSoundMng;
	protected UIWidget m_pWidget;
	
	protected float m_fFadeInAlphaRate = 0.05f;
	
	/// <summary>
	/// 親スクリプトのセット
	/// </summary>
	/// <param name="parentScript"></param>
	public void SetParentScript(PageController parentScript)
	{
		m_pParentScript = parentScript;
		m_pSoundMng = parentScript.SoundMng;
	}
	
	public virtual void Initialize(Hashtable args)
	{
		
	}

	public virtual void PageDispose()
	{

	}
	
	#region MonoBehaviour function

	/// <summary>
	/// 初期化
	/// </summary>
	protected virtual void Awake()
	{
		m_pWidget = GetComponent<UIWidget>();
	}
	
	protected virtual void Start()
	{
		// フェードイン初期化処理
		if (m_pWidget != null)
		{
			m_pWidget.alpha = 0f;
		}
	}
	
	protected virtual void Update()
	{
		// フェードイン処理
		if (m_pWidget != null && m_pWidget.alpha < 1f)
		{
			// At the default 0.05 per frame, full opacity takes 20 frames, so fade speed follows
			// frame rate.
			m_pWidget.alpha += m_fFadeInAlphaRate;
		}
	}
	
	#endregion // MonoBehaviour function
}
