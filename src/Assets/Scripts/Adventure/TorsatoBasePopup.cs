/*
 * Base component for popups opened by a PopupController. SetParentScript stores the controller,
 * its sound manager and an optional close callback, and Initialize and PopupDispose are empty
 * hooks. A UIWidget on the same object fades in from alpha 0 by a fixed step each frame. In
 * landscape, Start moves a child named CloseBtn. Close runs CloseCallback, then PopupDispose, then
 * destroys the GameObject.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// アリスの冒険ポップアップ基底クラス
/// </summary>
public class TorsatoBasePopup : MonoBehaviour 
{
	public Action CloseCallback;

	protected PopupController m_pParentScript;
	protected Torsato.Lib.SoundManager m_pSoundMng;
	protected UIWidget m_pWidget;

	protected Transform m_pCloseBtnTra;
	protected UIWidget m_pCloseBtnWidget;

	protected float m_fFadeInAlphaRate = 0.05f;
	
	/// <summary>
	/// 親スクリプトのセット
	/// </summary>
	/// <param name="parentScript"></param>
	public void SetParentScript(PopupController parentScript, Action closeCallback = null)
	{
		m_pParentScript = parentScript;
		m_pSoundMng = parentScript.SoundMng;
		this.CloseCallback = closeCallback;
	}
	
	public virtual void Initialize(Hashtable args)
	{
		
	}
	
	public virtual void PopupDispose()
	{
		
	}
	
	#region MonoBehaviour function
	
	/// <summary>
	/// 初期化
	/// </summary>
	protected virtual void Awake()
	{
		m_pWidget = GetComponent<UIWidget>();
		m_pCloseBtnTra = this.transform.FindChild("CloseBtn");
	}
	
	protected virtual void Start()
	{
		// フェードイン初期化処理
		if (m_pWidget != null)
		{
			m_pWidget.alpha = 0f;
		}
		if (m_pCloseBtnTra != null && !GameDataManager.GameDatas.screen_portrait)
		{
			// The x offset 370 is scaled by landscape width over portrait width; if landscape were
			// twice as wide, x would be 740. y stays at 660.
			m_pCloseBtnTra.localPosition = new Vector2(GameDataManager.LandscapeScreenWidth * 370f / GameDataManager.PortraitScreenWidth, 660f);
		}
	}
	
	protected virtual void Update()
	{
		// フェードイン処理
		if (this.m_pWidget != null && m_pWidget.alpha < 1f)
		{
			m_pWidget.alpha += m_fFadeInAlphaRate;
		}
	}
	public virtual void Close()
	{
		if(this.CloseCallback != null)
		{
			this.CloseCallback();
		}
		// The callback runs before disposal and destruction, so it can still reach this popup.
		this.PopupDispose();
		GameObject.Destroy(this.gameObject);
	}


	#endregion // MonoBehaviour function
}
