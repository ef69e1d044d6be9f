/*
 * Loads popup prefabs from Resources by enum name and instantiates them under this object's
 * transform. It keeps at most one ordinary popup and a separate connecting popup, each in its own
 * slot. Initialize stores the static instance that every static call uses, so it must run first;
 * before that, the create calls log a warning and return null. Opening a popup first initializes
 * the new one, then disposes and destroys the previous one in that slot. Closing calls Close on it
 * and clears the slot.
 */
using UnityEngine;
using System.Collections;
using Torsato.Lib;

public class PopupController : MonoBehaviour {
	/// <summary>
	/// Each name must match a prefab file name, because the enum value's name builds the load path.
	/// </summary>
	public enum ePopup {
		NONE,
		AlbumPopup_Portrait,
		AlbumPopup_Landscape,
		ShopPopup_Portrait,
		ShopPopup_Landscape,
		MessagePopup,
		NameInputPopup,
		MenuPopup_Portrait,
		MenuPopup_Landscape,
		SettingPopup_Portrait,
		SettingPopup_Landscape,
		WebViewPopup,
		EnergyDisappearedPopup,
		ConnectingPopup,
		TurningPointPopup_Portrait,
		TurningPointPopup_Landscape,

		StillPopup,

		SharePopup,
		ReviewPopup,

		LanguagePopup,
		DebugPopup,
	}

	/// <summary>
	/// The enum value fills the placeholder as its name, so ShopPopup_Portrait loads
	/// "Prefabs/Popup/ShopPopup_Portrait".
	/// </summary>
	public string PrefabDirPathFormat = "Prefabs/Popup/{0}";
	public Torsato.Lib.SoundManager SoundManager;
	public Torsato.Lib.SoundManager SoundMng { get{ 
			if(SoundManager == null){
				return null;
			}
			return SoundManager;
		}}


	private static PopupController s_pInstance;
	private Transform m_pPopupParent;
	private TorsatoBasePopup m_pCurPopup;
	/// <summary>
	/// A separate slot lets a connecting popup sit over the current popup without replacing it.
	/// </summary>
	private TorsatoBasePopup m_pConnectintPopup;

	public static bool IsCurrentPopup { get{ 
			if(s_pInstance == null || s_pInstance.m_pCurPopup == null){
				return false;
			}
			return true;
		}}

	public static TorsatoBasePopup CurrentPopup { get{ 
			if(s_pInstance == null || s_pInstance.m_pCurPopup == null){
				return null;
			}
			return s_pInstance.m_pCurPopup;
		}}

	/// <summary>
	/// Without gameMng, the SoundManager assigned in the inspector is kept. A later call replaces
	/// the static instance.
	/// </summary>
	public void Initialize (GameManager gameMng = null) {
		if(gameMng != null){
			SoundManager = gameMng.SoundManagerCom;
		}
		s_pInstance = this;
		m_pPopupParent = transform;
	}

	public static TorsatoBasePopup CallPopup (ePopup popupType, Hashtable args = null, System.Action closeCallback = null) {
		if(s_pInstance == null){
			Debug.LogWarning("PopupController is null.");
			return null;
		}
		string path = string.Format(s_pInstance.PrefabDirPathFormat, popupType);
		GameObject popupObj = Resources.Load(path) as GameObject;
		if(popupObj == null){
			Debug.LogWarning(string.Format("popup is undefind... path={0}", path));
			return null;
		}
		GameObject tmpObj = GameObject.Instantiate(popupObj) as GameObject;
		// After reparenting, the prefab's local position and scale are copied so the popup keeps
		// its prefab layout relative to the parent.
		tmpObj.transform.parent = s_pInstance.m_pPopupParent;
		tmpObj.transform.localPosition = popupObj.transform.localPosition;
		tmpObj.transform.localScale = popupObj.transform.localScale;
		TorsatoBasePopup popupScr = tmpObj.GetComponent<TorsatoBasePopup>();
		// If the prefab has no TorsatoBasePopup, the object is still created and the slot becomes
		// null, so IsCurrentPopup then reports false.
		if(popupScr != null){
			popupScr.SetParentScript(s_pInstance, closeCallback);
			popupScr.Initialize(args);
		}
		// The old popup is removed only after the new one is initialized, so the two coexist
		// briefly.
		if(s_pInstance.m_pCurPopup != null){
			s_pInstance.m_pCurPopup.PopupDispose();
			Destroy(s_pInstance.m_pCurPopup.gameObject);
		}
		s_pInstance.m_pCurPopup = popupScr;
		return popupScr;
	}
	
	public static void ClosePopup () {
		if(s_pInstance == null){
			return;
		}
		if(s_pInstance.m_pCurPopup != null){
			// Only Close is called here, not PopupDispose or Destroy as on replacement. The
			// reference is then dropped.
			s_pInstance.m_pCurPopup.Close();
			s_pInstance.m_pCurPopup = null;
		}
	}

	/// <summary>
	/// Same load and instantiate steps as CallPopup, fixed to ConnectingPopup and kept in its own
	/// slot.
	/// </summary>
	public static TorsatoBasePopup CreateConnectingPopup (Hashtable args = null, System.Action closeCallback = null) {
		if(s_pInstance == null){
			Debug.LogWarning("PopupController is null.");
			return null;
		}
		string path = string.Format(s_pInstance.PrefabDirPathFormat, ePopup.ConnectingPopup);
		GameObject popupObj = Resources.Load(path) as GameObject;
		if(popupObj == null){
			Debug.LogWarning(string.Format("popup is undefind... path={0}", path));
			return null;
		}
		GameObject tmpObj = GameObject.Instantiate(popupObj) as GameObject;
		tmpObj.transform.parent = s_pInstance.m_pPopupParent;
		tmpObj.transform.localPosition = popupObj.transform.localPosition;
		tmpObj.transform.localScale = popupObj.transform.localScale;
		TorsatoBasePopup popupScr = tmpObj.GetComponent<TorsatoBasePopup>();
		if(popupScr != null){
			popupScr.SetParentScript(s_pInstance, closeCallback);
			popupScr.Initialize(args);
		}
		if(s_pInstance.m_pConnectintPopup != null){
			s_pInstance.m_pConnectintPopup.PopupDispose();
			Destroy(s_pInstance.m_pConnectintPopup.gameObject);
		}
		s_pInstance.m_pConnectintPopup = popupScr;
		return popupScr;
	}

	public static void CloseConnectingPopup () {
		if(s_pInstance == null){
			return;
		}
		if(s_pInstance.m_pConnectintPopup != null){
			s_pInstance.m_pConnectintPopup.Close();
			s_pInstance.m_pConnectintPopup = null;
		}
	}
}
