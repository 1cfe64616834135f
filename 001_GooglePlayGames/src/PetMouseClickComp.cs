/*
 * Scores a click on the pet. A press and release over its collider reduce the effect's existence
 * and add score, but only while PetHideComp reports Move, EnterRotate, RotateAround, Scare or
 * Daze.
 */
using UnityEngine;
using Cyterix;

public class PetMouseClickComp : CyterixComponent
{
	public GameObject _TracePetFX;
	private bool isClicked = false;
	
	// 粒子特效負責對象
	private TracePetFXComp mTracePetFXComp;

	protected override void OnInit()
	{
		if( _TracePetFX == null )
		{
			CyterixDebug.Log(
				CyterixDebug.Type.Combat,
				CyterixDebug.Level.Error,
				"PetMouseClickComp => OnInit : TracePetFX is null" );
			return;
		}
		else
		{
			// Reuses a TracePetFXComp already on the effect object or adds one.
			mTracePetFXComp = _TracePetFX.GetComponent< TracePetFXComp >() ?? _TracePetFX.AddComponent< TracePetFXComp >();
		}
	}

	// 點選泡泡佛
	private void OnMouseDown()
	{
		isClicked = true;
	}

	private void OnMouseUp()
	{
		if( isClicked )
		{
			var petState = PetHideComp.Instance.PetState;
			if( petState == PetHideComp.State.Move || petState == PetHideComp.State.EnterRotate || petState == PetHideComp.State.RotateAround ||
				petState == PetHideComp.State.Scare || petState == PetHideComp.State.Daze )
			{
				mTracePetFXComp.ReduceExistence();
				TracePetManager.Instance.AddScore();
				// The flag is cleared only after a scoring release.
				isClicked = false;
			}
		}
	}
}
