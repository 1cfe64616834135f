/*
 * Builds a widget through the base factory, then attaches a Repetitive component before returning
 * it.
 */
using UnityEngine;

namespace Cyterix
{
    public class RepetitiveFactory: WidgetFactory
    {
        public override GameObject Create()
        {
            GameObject gameObj = base.Create();
            gameObj.AddComponent(typeof(Repetitive));
            return gameObj;
        }
    }
}
