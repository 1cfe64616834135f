/*
 * Builds the base widget GameObject and then attaches a Mosaics component to it.
 */
namespace Cyterix
{
	using UnityEngine;

	public class MosaicsFactory : WidgetFactory
	{
		public override GameObject Create()
		{
			var go = base.Create();
			go.AddComponent(typeof(Mosaics));
			return go;
		}
	}
}
