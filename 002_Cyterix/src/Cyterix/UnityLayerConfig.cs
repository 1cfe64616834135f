/*
 * Names each layer index in order, so a member's value is its index: GuiLayer 8, Loading 23,
 * FirstBattleMesh 25.
 */
using UnityEngine;

namespace Cyterix
{
    public enum UnityLayerConfig
    {
        Default,
        TransparentFX,
        IgnoreRaycast,
        /// <summary>
        /// The BuiltinLayer names hold slots 3, 5, 6 and 7 so that later names keep their indices.
        /// </summary>
        BuiltinLayer3,
        Water,
        BuiltinLayer5,
        BuiltinLayer6,
        BuiltinLayer7,
        GuiLayer,
        GuiTopLayer, //9
        Hide,
        UiView,
        ViewPort,
        MiniMap,
        SceneRenderer,
        NonPickLayer,
        PickObject,
        CyterixCharacterController,
        Character,
        Enemy,
        Wall,
        Door,
        Interactive,
        Loading,
        // Layers the game adds after Loading.
        PetUIDisplay,
        FirstBattleMesh,
    }
}
