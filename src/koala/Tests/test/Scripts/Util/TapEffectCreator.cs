/*
 * Spawns the tap effect prefab at the pointer's world position on each primary mouse button press,
 * and can also play the decide sound effect.
 */
using UnityEngine;
using Torsato.Lib;

public class TapEffectCreator : MonoBehaviour
{
	public GameObject TapEffectPrefab;
	public Camera TargetCamera;
    public SoundManager SoundMng;
    public bool PlaySe;
	
	void Update()
	{
		if ( Input.GetMouseButtonDown(0) )
		{
			// If either reference is unset, the whole tap is skipped, including the sound.
			if ( TapEffectPrefab == null )
				return;

			if ( TargetCamera == null )
				return;
				
			Instantiate( 
				TapEffectPrefab,
				TargetCamera.ScreenToWorldPoint( new Vector3( Input.mousePosition.x, Input.mousePosition.y, 5.0f ) ),
				Quaternion.identity );

            if (PlaySe)
            {
                SoundMng.PlaySe(SoundManager.eSe.Decide);
            }
		}
	}
}
