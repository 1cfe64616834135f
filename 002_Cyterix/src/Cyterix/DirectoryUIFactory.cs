/*
 * Builds a widget from the base factory and adds GuiAudio and DirectoryUI components to it.
 */
using UnityEngine;

namespace Cyterix {
	public class DirectoryUIFactory : WidgetFactory
	{
		public override GameObject Create ()
		{
            GameObject widget = base.Create();

            widget.AddComponent(typeof(GuiAudio));
            widget.AddComponent(typeof(DirectoryUI));

			return widget;
		}
	}
}
