/*
 * Loads page prefabs from Resources by enum name, parents each under this object and makes it the
 * single current page. Initialize must run first, because it sets the static instance that the
 * static CallPage depends on; until then CallPage only logs a warning and returns null.
 */
using UnityEngine;
using System.Collections;

/// <summary>
///  ページコントローラー
/// </summary>
public class PageController : MonoBehaviour
{
	/// <summary>
	/// ページ一覧　※NONEは無しの意味
	/// </summary>
	public enum ePage
	{
		NONE,
		HomePage
	}

	public string PrefabDirPathFormat = "Prefabs/Page/{0}";
	
	private static PageController s_pInstance;
	private Transform m_pPageParent;
	private TorsatoBasePage m_pCurPage;
	private GameManager m_pGameMng;
	
	// ========== 外部参照変数 ==========
	public Torsato.Lib.SoundManager SoundMng{ get{ return m_pGameMng.SoundManagerCom; } }

	public void Initialize( GameManager gameMng )
	{
		m_pGameMng = gameMng;

		s_pInstance = this;
		m_pPageParent = transform;
	}
	
	/// <summary>
	/// 呼び出し
	/// </summary>
	/// <param name="pageType">ページタイプ</param>
	/// <param name="args">何かしらのパラメータ</param>
	public static TorsatoBasePage CallPage( ePage pageType, Hashtable args = null )
	{
		if( s_pInstance == null )
		{
			Debug.LogWarning( "PageController is null." );
			return null;
		}
		
		// {0} takes the enum's name, so ePage.HomePage with the default format loads
		// "Prefabs/Page/HomePage".
		string resourcePath = string.Format( s_pInstance.PrefabDirPathFormat, pageType );
		GameObject pagePrefab = Resources.Load( resourcePath ) as GameObject;
		
		if( pagePrefab == null )
		{
			Debug.LogWarning( "page is undefind... path=" + resourcePath );
			return null;
		}
		
		// Pageインスタンスを生成
		GameObject pageObj = Instantiate( pagePrefab ) as GameObject;
		pageObj.transform.parent = s_pInstance.m_pPageParent;
		pageObj.transform.localPosition = pagePrefab.transform.localPosition;
		pageObj.transform.localScale = pagePrefab.transform.localScale;
		
		TorsatoBasePage page = pageObj.GetComponent<TorsatoBasePage>();
		// A prefab with no TorsatoBasePage still replaces the current page: m_pCurPage becomes
		// null, so the next call has no old page to destroy.
		if( page != null )
		{
			page.SetParentScript( s_pInstance );
			page.Initialize( args );
		}
		
		// 前のページがあれば破棄
		if( s_pInstance.m_pCurPage != null )
		{
			s_pInstance.m_pCurPage.PageDispose();
			Destroy( s_pInstance.m_pCurPage.gameObject );
		}
		
		s_pInstance.m_pCurPage = page;

		return page;
	}
}
