/*
 * Sets the object's z depth once at init from its layer index, at 70 units per layer above a base
 * of 1000, and draws a red editor sphere.
 */
using UnityEngine;
using Cyterix;

public class LayerSettingComp : CyterixComponent
{
	private const int mSpace = 70;
	public int _Layer = 0;

    protected override void OnInit()
	{
		UpdateLayer();
	}

	private void UpdateLayer()
	{
        var position = transform.position;
        // For example, layer 2 gives z = 2*70+1000 = 1140.
        position.z = _Layer * mSpace + 1000;
        transform.position = position;
	}

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, 10);
    }
}
