/*
 * Runs an in-game menu panel that slides between a closed and an open height, closes itself after
 * a timeout, and sends its buttons to popups, scenes, external URLs and sound settings. Update
 * moves the panel while m_bIsMove is set and otherwise counts the time it stays open.
 * OnClickMenuBtn is the single toggle that starts every move, and most button handlers call it
 * afterwards to close the menu. The stamina label is polled each frame from GameDataManager and is
 * also rebuilt when CommonResourceManager reports a language change.
 */
using UnityEngine;
using System.Collections;
using Torsato.Adventure;
using Torsato.Lib;

public class MenuContentsCtrl : MonoBehaviour 
{
	/// <summary>
	/// Opening decreases y until it passes MenuWindowOpenHeight, and closing increases y up to this
	/// value.
	/// </summary>
	public float MenuWindowDefHeight;
	public float MenuWindowOpenHeight;
	public Transform MenuWindowTra;
	public UILabel StaminaLbl;
	public UITexture MuteBtnTex;
	public GameObject InviteBtnObj;
	public UITexture MenuBgTex;
	/// <summary>
	/// Units per second: at 100 and 50 frames per second the panel moves 2 units a frame, so a
	/// 200-unit gap takes 2 seconds.
	/// </summary>
	public float MoveSpeed = 100.0f;
	/// <summary>
	/// Seconds the menu may rest open with no new toggle before Update closes it.
	/// </summary>
	public float MenuOpenTime = 5.0f;
	public string ContactMailAddress = "sample@sample.com";
	public string ContactSubject = "Support";
	/// <summary>
	/// Placeholders {0} to {5} are filled in OnClickContactBtn with the device identifier, three
	/// fixed strings, the OS and the device name.
	/// </summary>
	public string ContactBodyFormat = "\n\n\n\n-----\nid : {0}\nBundle : {1}\nVersion : {2}\nOS : {3}\nDevice : {4}\nLang : {5}";
	public string MuteBtnOnKey = "resource/texture/button/mute_icon_btn_on.png";
	public string MuteBtnOffKey = "resource/texture/button/mute_icon_btn_off.png";

	private bool m_bIsOpen;
	private bool m_bIsMove;
	private Vector2 m_vCurPos;
	private SoundManager m_pSoundMng;
	private float m_fCurMenuCloseTimer;
	private int m_sPrevStamina;
	private Texture2D m_pMuteBtnOffImg;
	private Texture2D m_pMuteBtnOnImg;
	private string m_pShopBtnText;

	#region MonoBehaviour函数
	/// <summary>
	/// Paired with the removal in OnDisable, so a disabled menu gets no language-change calls.
	/// </summary>
	void OnEnable()
	{
		CommonResourceManager.Instance.ChangeLanguage += OnChangeLanguage;
	}

	void OnDisable()
	{
		CommonResourceManager.Instance.ChangeLanguage -= OnChangeLanguage;
	}
	#endregion MonoBehaviour函数
	
	private void OnChangeLanguage()
	{
		this.m_pShopBtnText			= CommonResourceManager.GetLabelText("label_shop_btn");
		StaminaLbl.text = string.Format("{0}\n{1}", m_pShopBtnText, m_sPrevStamina);
	}

	// Use this for initialization
	void Start () 
	{
		m_bIsOpen = false;
		m_vCurPos = MenuWindowTra.localPosition;
		// The panel starts closed at MenuWindowDefHeight and keeps its scene x.
		m_vCurPos.y = MenuWindowDefHeight;
		MenuWindowTra.localPosition = m_vCurPos;
		m_pSoundMng = SoundManager.Instance;
		m_sPrevStamina = GameDataManager.GameDatas.tap_stamina;
		m_pShopBtnText = CommonResourceManager.GetLabelText("label_shop_btn");
		StaminaLbl.text = string.Format("{0}\n{1}", m_pShopBtnText, m_sPrevStamina);
		m_pMuteBtnOffImg = CommonResourceManager.GetTexture(MuteBtnOffKey);
		m_pMuteBtnOnImg = CommonResourceManager.GetTexture(MuteBtnOnKey);
		MuteBtnTex.mainTexture = GameDataManager.GameDatas.sound_mute ? m_pMuteBtnOnImg : m_pMuteBtnOffImg;
		bool inviteFlag = GameDataManager.InviteFlag;
		InviteBtnObj.SetActive(inviteFlag);
		// The background grows by 88 only when the invite button is shown.
		if(inviteFlag) MenuBgTex.height += 88;
	}
	
	// Update is called once per frame
	void Update () 
	{
		//----- メニュー開閉時の移動 -----
		if(m_bIsMove)
		{
			m_vCurPos = MenuWindowTra.localPosition;
			if(m_bIsOpen)
			{
				m_vCurPos.y -= MoveSpeed * Time.deltaTime;
				// Clamping at the target stops overshoot and clears m_bIsMove, which lets button
				// clicks through again.
				if(m_vCurPos.y < MenuWindowOpenHeight)
				{
					m_vCurPos.y = MenuWindowOpenHeight;
					m_bIsMove = false;
				}
			}
			else
			{
				m_vCurPos.y += MoveSpeed * Time.deltaTime;
				if(m_vCurPos.y > MenuWindowDefHeight)
				{
					m_vCurPos.y = MenuWindowDefHeight;
					m_bIsMove = false;
				}
			}
			MenuWindowTra.localPosition = m_vCurPos;
		}
		else
		{
			if(m_bIsOpen)
			{
				// The timer counts only while the menu rests open; reaching MenuOpenTime calls the
				// toggle, which closes the menu and resets the timer.
				m_fCurMenuCloseTimer += Time.deltaTime;
				if(m_fCurMenuCloseTimer >= MenuOpenTime)
				{
					this.OnClickMenuBtn();
				}
			}
		}

		//----- スタミナラベル反映 -----
		if(m_sPrevStamina != GameDataManager.GameDatas.tap_stamina)
		{
			// Compared with the last shown value, so the label is rebuilt only when stamina
			// changes.
			m_sPrevStamina = GameDataManager.GameDatas.tap_stamina;
			StaminaLbl.text = string.Format("{0}\n{1}", m_pShopBtnText,m_sPrevStamina);
		}
	}

	// メニューボタンを押したら
	public void OnClickMenuBtn()
	{
		// Ignored mid-slide, so every toggle runs a full move; the close timer restarts on each
		// toggle.
		if(m_bIsMove) return;
		m_bIsOpen = !m_bIsOpen;
		m_bIsMove = true;
		m_fCurMenuCloseTimer = 0.0f;
		m_pSoundMng.PlaySe( m_bIsOpen ? SoundManager.eSe.OpenMenu : SoundManager.eSe.CloseMenu);
	}

	// ハウスボタンを押したら
	public void OnClickHomeBtn()
	{
		if(m_bIsMove) return;
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
		// The first time route "1" is left, the prologue is marked as read and saved before the
		// Home scene loads.
		if(GameDataManager.GameDatas.route_id == "1" && GameDataManager.GameDatas.read_prologue == false)
		{
			GameDataManager.GameDatas.read_prologue = true;
			GameDataManager.SaveData();
		}
		Application.LoadLevel("Home");
	}

	// ポレコレボタンを押したら
	public void OnClickAlbumBtn()
	{	//ポレコレを呼びだす
		if(m_bIsMove) return;
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
		PopupController.CallPopup(
			GameDataManager.GameDatas.screen_portrait ? PopupController.ePopup.AlbumPopup_Portrait : PopupController.ePopup.AlbumPopup_Landscape
			);
		// The toggle after the popup call closes the menu when it was open.
		this.OnClickMenuBtn();
	}

	// ショップボタンを押したら
	public void OnClickShopBtn()
	{	//ショップ表示
		if(m_bIsMove) return;
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
		PopupController.CallPopup(
			GameDataManager.GameDatas.screen_portrait ? PopupController.ePopup.ShopPopup_Portrait : PopupController.ePopup.ShopPopup_Landscape
			);
		this.OnClickMenuBtn();
	}

	/// <summary>
	/// レコメンドボタンを押したら
	/// </summary>
	public void OnClickRecommendBtn()
	{	//レコメンド表示
		if(m_bIsMove) return;
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
		Application.OpenURL("http://203.0.113.10/web/recommend");
		this.OnClickMenuBtn();
	}

	/// <summary>
	/// シェアボタンを押したら
	/// </summary>
	public void OnClickShareBtn()
	{
		if(m_bIsMove) return;
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
		SocialConnector.Share("Social Connector", "https://github.com/anchan828/social-connector");
		this.OnClickMenuBtn();
	}

	/// <summary>
	/// お問い合わせボタンを押したら
	/// </summary>
	public void OnClickContactBtn()
	{
		if (m_bIsMove) return;
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
		string mailAddress = System.Uri.EscapeDataString(ContactMailAddress);
		string subject = System.Uri.EscapeDataString(ContactSubject);
		// Each part is escaped with Uri.EscapeDataString, so spaces, newlines and separators in
		// the body stay inside the mailto query.
		string body = System.Uri.EscapeDataString(string.Format(this.ContactBodyFormat, SystemInfo.deviceUniqueIdentifier, "package_name", "version", SystemInfo.operatingSystem, SystemInfo.deviceName, "lang"));
		Application.OpenURL("mailto:" + mailAddress + "?subject=" + subject + "&body=" + body);
		this.OnClickMenuBtn();
	}

	/// <summary>
	/// カメラ起動ボタンを押したら
	/// </summary>
	public void OnClickCameraBtn()
	{
		if(m_bIsMove) return;
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
		SocialConnector.Share("Social Connector", "https://github.com/anchan828/social-connector");
		// Toggles only when open, so this handler never opens the menu.
		if(m_bIsOpen) this.OnClickMenuBtn();
	}

	/// <summary>
	/// サウンドミュートボタン押下
	/// </summary>
	public void OnClickMuteBtn()
	{
		// Mute skips the m_bIsMove guard; if the menu is open but still moving, the toggle returns
		// early while the mute still changes.
		if(m_bIsOpen)
		{
			this.OnClickMenuBtn();
		}
		bool mute = !GameDataManager.GameDatas.sound_mute;
		GameDataManager.GameDatas.sound_mute = mute;
		// The setting is saved at once and applied to SoundManager.Mute, and the button shows the
		// on image while muted.
		GameDataManager.SaveData();
		SoundManager.Mute = mute;
		MuteBtnTex.mainTexture = mute ? m_pMuteBtnOnImg : m_pMuteBtnOffImg;
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
	}

    //ホーム画面移行ボタン押下
    public void OnClickHomeMenuBtn()
    {
		if (m_bIsMove) return;
		m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
        Hashtable param = new Hashtable();
        param.Add("message_text", CommonResourceManager.GetLabelText("label_home_btn"));
        // The confirmation popup's OK calls OnClickHomeBtn, so the prologue save and the scene
        // change happen only after confirming.
        param.Add("ok_btn_callback", (System.Action)OnClickHomeBtn);
        PopupController.CallPopup(PopupController.ePopup.MessagePopup, param);
		if(m_bIsOpen) this.OnClickMenuBtn();
    }

    /// <summary>
    /// 友達招待ボタン押下
    /// </summary>
    public void OnClickInviteBtn()
    {
        if (m_bIsMove) return;
        m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
        Hashtable hash = new Hashtable();
        // The invite target is read from the label table under invite_url.
        hash.Add("url", CommonResourceManager.GetLabelText("invite_url"));
        PopupController.CallPopup(PopupController.ePopup.WebViewPopup, hash);
        if (m_bIsOpen) this.OnClickMenuBtn();
    }
}
