/*
 * Builds a widget GameObject through the base factory, then attaches a ComboBox component to it.
 */
using UnityEngine;

namespace Cyterix
{
    class ComboBoxFactory : WidgetFactory
    {
        public override GameObject Create()
        {
            var obj = base.Create();
            obj.AddComponent(typeof(ComboBox));
            return obj;
        }
    }
}
