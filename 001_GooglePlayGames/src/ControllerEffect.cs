/*
 * Plays a one-shot particle effect at the cursor's world position each time the left mouse button
 * is released, using an effect object found by name at init.
 */
using UnityEngine;
using Cyterix;

public class ControllerEffect : AdvanceComponent
{
	private GameObject mMouseFX;
	private ParticleSystem mFxParticleSystem;

	protected override void OnInit()
	{
		mMouseFX = GameObject.Find( "MouseDownFxObj" );
		mFxParticleSystem = mMouseFX.transform.Find( "MouseDownFx" ).gameObject.GetComponent< ParticleSystem >();
		// Stopped and set non-looping so that each release plays the effect once.
		mFxParticleSystem.Stop();
		mFxParticleSystem.loop = false;
	}

	protected override void OnUpdate( float dt )
	{
		if( Input.GetMouseButtonUp( (int) MouseKey.Left ) )
		{
			//點擊滑鼠後播放特效 
			// 使特效出現在滑鼠點擊點後便開始播放
			if( Camera.main )
			{
				Vector3 mousePosition = Camera.main.ScreenToWorldPoint( Input.mousePosition );
				// Depth is forced to 999 after the conversion.
				mousePosition.z = 999.0f;
				mMouseFX.transform.position = mousePosition;
				mFxParticleSystem.Play();
			}
		}
	}

	private enum MouseKey
	{
		Left
	}
}
