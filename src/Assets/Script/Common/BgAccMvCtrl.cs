using UnityEngine;

/// <summary>
/// 背景加速度移動コントローラ
/// </summary>
public class BgAccMvCtrl : MonoBehaviour
{
	public float MoveDisLimit = 100f;
	public float MoveSpeed = 10f;
	public float LandscapeMvRate = 2f;

	private Vector2 m_vPortraitDefPos;
	private Vector2 m_vLandscapeDefPos;

	private Vector2 m_vCurPos;

	private bool m_bIsDebug = false;

	private float m_fMinX;
	private float m_fMaxX;

	private float m_fCurDisLimit;
	private float m_fCurMoveSpeed;

	private bool m_bPortrait;

	private bool m_bInit = true;

	void Awake()
	{
		// 現在のPOSを記録
		this.m_vPortraitDefPos = this.m_vLandscapeDefPos = this.m_vCurPos = this.transform.localPosition;

		this.m_fCurMoveSpeed = this.MoveSpeed;
#if UNITY_EDITOR
		this.m_bIsDebug = true;
#endif // UNITY_EDITOR
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="portraitPos"></param>
	/// <param name="landscapePos"></param>
	public void Initialize(Vector2 portraitPos, Vector2 landscapePos)
	{
		this.m_vPortraitDefPos = portraitPos;
		this.m_vLandscapeDefPos = landscapePos;
	}

	/// <summary>
	/// 移動比率のセット
	/// </summary>
	/// <param name="isPortrait"></param>
	/// <param name="init"></param>
	void setMoveRate(bool isPortrait, bool init = false)
	{
		if(this.m_bPortrait != isPortrait || init)
		{
			this.transform.localPosition = this.m_vCurPos = isPortrait ? m_vPortraitDefPos : m_vLandscapeDefPos;

			this.m_fMinX = m_vCurPos.x - MoveDisLimit;
			this.m_fMaxX = m_vCurPos.x + MoveDisLimit;
			this.m_fCurMoveSpeed = this.MoveSpeed;
			if (!isPortrait)
			{
				this.m_fMinX = m_vCurPos.x - MoveDisLimit * LandscapeMvRate;
				this.m_fMaxX = m_vCurPos.x + MoveDisLimit * LandscapeMvRate;
				this.m_fCurMoveSpeed *= 0.5f;
			}
			this.m_bPortrait = isPortrait;
		}
	}

	void Update()
	{
		if(GameDataManager.GameDatas == null)
		{
			return;
		}
		setMoveRate(GameDataManager.GameDatas.screen_portrait, this.m_bInit);
		this.m_bInit = false;

		float pVal = this.m_bIsDebug ? Input.GetAxis("Horizontal") : Input.acceleration.x;

		if (Mathf.Abs(pVal) < 0.1f)
		{
			return;
		}

		this.transform.localPosition = Vector2.Lerp(this.transform.localPosition, new Vector2(pVal > 0 ? this.m_fMaxX : this.m_fMinX, this.m_vCurPos.y), this.m_fCurMoveSpeed * Time.deltaTime);
	}
}
