/*
 * Component whose init hook is empty, adding nothing beyond CyterixComponent.
 */
using UnityEngine;
using Cyterix;

public class ScreenProportionComp : CyterixComponent
{
	protected override void OnInit ()
	{
	}
}
