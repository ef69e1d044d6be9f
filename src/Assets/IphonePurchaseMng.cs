/*
 * A MonoBehaviour with only an empty constructor, holding no state or behaviour.
 */
using UnityEngine;

public class IphonePurchaseMng : MonoBehaviour {


	public IphonePurchaseMng () {
	}
}
