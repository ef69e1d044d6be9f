/*
 * Stores the NGUI press state in IsTouch and invokes TouchScreen on both press and release;
 * listeners read IsTouch to tell them apart.
 */
namespace Torsato.Adventure
{
	using UnityEngine;
	using System;

	/// <summary>
	/// タッチスクリーンコントローラクラス
	/// </summary>
	public class TouchScreenCtrl : MonoBehaviour
	{
		public Action TouchScreen;

		public bool IsTouch;

		/// <summary>
		/// プレス処理
		/// </summary>
		/// <param name="isPress"></param>
		private void OnPress(bool isPress)
		{
			this.IsTouch = isPress;
			if (this.TouchScreen != null)
			{
				this.TouchScreen();
			}
		}
	}
}
