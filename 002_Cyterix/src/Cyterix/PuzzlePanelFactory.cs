/*
 * Builds a standard widget object through the base factory and adds a PuzzlePanel component to it.
 */
using UnityEngine;
using Cyterix;

namespace Cyterix
{
    public class PuzzlePanelFactory : WidgetFactory
    {
        public override GameObject Create()
        {
            GameObject go = base.Create();
            go.AddComponent(typeof(PuzzlePanel));
            return go;
        }
    }
}
