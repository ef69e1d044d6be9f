/*
 * Destroys its GameObject DestroyDelay seconds after the assigned particle system, children
 * included, stops being alive; with none assigned it is never destroyed.
 */
using UnityEngine;

/// <summary>
/// パーティクルを自動で破棄する
/// </summary>
public class ParticleDestroy : MonoBehaviour
{
	/// <summary>
	/// パーティクルのControllerもしくは親
	/// </summary>
	public ParticleSystem RootParticleSystem;
	public float DestroyDelay = 0.1f;


	void LateUpdate()
	{
		if( RootParticleSystem != null && !RootParticleSystem.IsAlive() )
		{
			Destroy( this.gameObject, DestroyDelay );
		}
	}
}
