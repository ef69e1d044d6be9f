/*
 * Swaps TargetTex to ChangeTex when pressed and restores the previous texture about 1.5 seconds
 * later in Update. Presses made during a swap, or while the component is disabled, are ignored.
 */
using UnityEngine;

public class ChangeTexture : MonoBehaviour 
{
	public Texture ChangeTex;
	public UITexture TargetTex;

	private bool m_bIsChange;
	private float m_fCurTimer;

	private Texture m_pPrevTex;

	public void OnPress()
	{
		if(this.m_bIsChange || this.enabled == false)
		{
			return;
		}

		this.m_bIsChange = true;

		if(this.TargetTex != null && this.ChangeTex != null)
		{
			this.m_pPrevTex = this.TargetTex.mainTexture;
			this.TargetTex.mainTexture = this.ChangeTex;
		}
	}

	void Update()
	{
		if(this.m_bIsChange)
		{
			this.m_fCurTimer += Time.deltaTime;
			// The timer adds up frame deltas, so the restore happens on the first frame after 1.5
			// seconds.
			if(this.m_fCurTimer > 1.5f)
			{
				this.m_fCurTimer = 0f;
				this.m_bIsChange = false;

				if (this.TargetTex != null && this.ChangeTex != null)
				{
					this.TargetTex.mainTexture = this.m_pPrevTex;
				}
			}
		}
	}
}
