/*
 * Builds a button by taking the base widget object and adding audio, a box collider and the Button
 * component.
 */
using UnityEngine;

namespace Cyterix
{
	public class ButtonFactory : WidgetFactory
	{
		public override GameObject Create ()
		{
			GameObject item = base.Create ();
			item.AddComponent(typeof(GuiAudio));
			item.AddComponent(typeof(BoxCollider));
			item.AddComponent(typeof(Button));
			return item;
		}
	}
}
