/*
 * Positions and activates the choice buttons according to how many choices the SelectData holds.
 */
using UnityEngine;
using Torsato.Adventure;

public class SelectWindowCtrl : MonoBehaviour
{
	public GameObject SelectBtnObj_1;
	public GameObject SelectBtnObj_2;
	public GameObject SelectBtnObj_3;
	public Vector2 SelectBtnPos_1;
	public Vector2 SelectBtnPos_2;
	public Vector2 SelectBtnPos_3;

	public void SetContentsData(SelectData data)
	{
		var num = data.select_list.Count;
		// With three choices, every button goes to its configured position and is shown.
		if(num == 3)
		{
			this.SelectBtnObj_1.transform.localPosition = this.SelectBtnPos_1;
			this.SelectBtnObj_1.SetActive(true);
			this.SelectBtnObj_2.transform.localPosition = this.SelectBtnPos_2;
			this.SelectBtnObj_2.SetActive(true);
			this.SelectBtnObj_3.transform.localPosition = this.SelectBtnPos_3;
			this.SelectBtnObj_3.SetActive(true);
		}
		else if(num == 2)
		{
			// With two choices, positions 1 and 3 are halved, so (0,200) and (0,-200) become
			// (0,100) and (0,-100). Buttons 1 and 2 are not activated here, and any other count
			// changes nothing.
			this.SelectBtnObj_1.transform.localPosition = this.SelectBtnPos_1 / 2.0f;
			this.SelectBtnObj_2.transform.localPosition = this.SelectBtnPos_3 / 2.0f;
			this.SelectBtnObj_3.SetActive(false);
		}
	}
}
