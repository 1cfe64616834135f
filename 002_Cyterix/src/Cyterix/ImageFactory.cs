/*
 * Builds a widget from the base factory, then adds GuiAudio, GUIQuadObj and Image components in
 * that order.
 */
using UnityEngine;

namespace Cyterix {
	public class ImageFactory : WidgetFactory
	{
		public override GameObject Create ()
		{
            GameObject widget = base.Create();

            widget.AddComponent(typeof(GuiAudio));
            widget.AddComponent(typeof(GUIQuadObj));
            widget.AddComponent(typeof(Image));

			return widget;
		}
	}
}
