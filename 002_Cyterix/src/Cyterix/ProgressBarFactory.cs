/*
 * Builds a widget GameObject through the base factory, then attaches a ProgressBar component to
 * it.
 */
using UnityEngine;

namespace Cyterix
{
    class ProgressBarFactory : WidgetFactory
    {
        public override GameObject Create()
        {
            var obj = base.Create();
            obj.AddComponent(typeof(ProgressBar));
            return obj;
        }
    }
}
