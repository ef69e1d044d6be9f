/*
 * Slides the object left from StartPosX toward EndPosX at MoveSpeed units per second while
 * playing. TransCenter fires once per pass when x first reaches 0. TransEnd fires after x passes
 * EndPosX, once the object is reset to StartPosX and play stops. Pause halts without resetting.
 */
namespace Torsato.Adventure
{
	using UnityEngine;
	using System;

	/// <summary>
	/// 遷移エフェクト
	/// </summary>
	public class TransformEffectCtrl : MonoBehaviour
	{
		public Action TransCenter;
		public Action TransEnd;

		public float StartPosX = 1920f;
		public float EndPosX = -1920f;
		public float MoveSpeed = 100f;

		private bool m_bIsPlay;

		private Vector2 m_pTmpPos;

		private bool m_bIsCenter;

		void Start()
		{
			this.transform.localPosition = new Vector3(this.StartPosX, 0f);
		}

		/// <summary>
		/// 更新
		/// </summary>
		void Update()
		{
			if (this.m_bIsPlay)
			{
				m_pTmpPos = this.transform.localPosition;
				m_pTmpPos.x -= this.MoveSpeed *Time.deltaTime;

				// Because of the else, the end check is skipped on the frame the center fires.
				if(!this.m_bIsCenter && m_pTmpPos.x <= 0f)
				{
					this.m_bIsCenter = true;
					if(this.TransCenter != null)
					{
						this.TransCenter();
					}
				}
				else if (m_pTmpPos.x < this.EndPosX)
				{
					m_pTmpPos.x = this.StartPosX;
					this.m_bIsPlay = false;
					if (this.TransEnd != null)
					{
						this.TransEnd();
					}
				}

				this.transform.localPosition = this.m_pTmpPos;
			}
		}

		public void Play(bool isCenter = false)
		{
			this.m_bIsPlay = true;
			this.m_bIsCenter = false;
			if(isCenter)
			{
				// Starting at zero makes the next Update fire TransCenter at once.
				this.transform.localPosition = Vector2.zero;
			}
		}

		public void Pause()
		{
			this.m_bIsPlay = false;
		}

		public bool IsPlay
		{
			get
			{
				return this.m_bIsPlay;
			}
		}
	}
}
