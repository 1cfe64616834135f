/*
 * Builds GameObjects carrying a ListBox component and adds a UserComp setting that registers user
 * components on an existing list box.
 */
using UnityEngine;

namespace Cyterix
{
    class ListBoxFactory : WidgetFactory
    {
        public override GameObject Create()
        {
            var obj = base.Create();
            obj.AddComponent(typeof(ListBox));
            return obj;
        }

        public override void Parse(BaseUI ui, string variable, string value, string child, bool useComponent)
        {
            // UserComp is acted on only when useComponent is true and the child resolves to
            // exactly a ListBox; subclasses and other cases are ignored silently. Every other
            // variable goes to WidgetFactory.
            if (variable == "UserComp")
            {
                if (useComponent == true)
                {
                    BaseUI compUI = GetActiveUI(ui, child);
                    if (compUI == null || compUI.GetType() != typeof(ListBox))
                    {
                        return;
                    }
                    ListBox listBox = (ListBox)compUI;
                    listBox.AddUserComp(value);
                }
            }
            else
            {
                base.Parse(ui, variable, value, child, useComponent);
            }
        }
    }
}
