/*
 * Builds widget GameObjects through the base factory, attaching a BillboardText and then an
 * EditText component.
 */
using UnityEngine;

namespace Cyterix
{
    public class EditTextFactory : WidgetFactory
    {
        public override GameObject Create()
        {
            var obj = base.Create();
            obj.AddComponent(typeof(BillboardText));
            obj.AddComponent(typeof(EditText));
            return obj;
        }
    }
}
