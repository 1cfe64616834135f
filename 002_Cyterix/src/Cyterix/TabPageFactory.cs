/*
 * Creates TabPage widgets and extends base parsing with two keys that register user components on
 * a TabPage's tab list box or item list box. Every other key is handed to WidgetFactory.Parse.
 */
using UnityEngine;

namespace Cyterix
{
	internal class TabPageFactory : WidgetFactory
	{
		public override GameObject Create ()
		{
			GameObject item = base.Create ();
			
			item.AddComponent(typeof(TabPage));

			return item;
		}
		public override void Parse (BaseUI ui, string variable, string value, string child, bool useComponent)
		{
			// Both keys act only when useComponent is true and the child resolves to exactly
			// TabPage, not a subclass. Otherwise the key is dropped without reaching base.Parse.
			if (variable == "TabUserComp")
            {
                if (useComponent)
                {
                    BaseUI childUI = GetActiveUI(ui, child);
                    if (childUI == null || childUI.GetType() != typeof(TabPage))
                        return;
                    TabPage tabPage = (TabPage)childUI;
                    tabPage.AddTabListBoxUserComp(value);
                    return;
                }
            }
            else if (variable == "ItemUserComp")
            {
                if (useComponent)
                {
                    BaseUI childUI = GetActiveUI(ui, child);
                    if (childUI == null || childUI.GetType() != typeof(TabPage))
                        return;
                    TabPage tabPage = (TabPage)childUI;
                    tabPage.AddItemListBoxUserComp(value);
                    return;
                }
            }   
            else
			{
				base.Parse (ui, variable, value, child, useComponent);
			}
		}
	}
}
