/*
 * Lists loading-screen kinds, each tagged with a CyterixConvert.Description string. Members take 0
 * to 24 in declaration order, and the regions only group them without changing any number.
 */
using UnityEngine;

namespace Cyterix
{
    public enum LoadingType
    {
        #region Static

        [CyterixConvert.Description("Main")]
        Main,

        [CyterixConvert.Description("Scene")]
        Scene,

        /// <summary>
        /// Main_Random has the same Main description as Main, so the description text alone does
        /// not separate value 2 from value 0.
        /// </summary>
        [CyterixConvert.Description("Main")]
        Main_Random,

        /// <summary>
        /// Scene_Random likewise shares Scene's text, with value 3 against Scene's 1.
        /// </summary>
        [CyterixConvert.Description("Scene")]
        Scene_Random,

        /// <summary>
        /// Wait is 4, the last static kind; TopProgress takes 5.
        /// </summary>
        [CyterixConvert.Description("Wait")]
        Wait,

        #endregion

        #region Game

        // The loading screens the game shows, each described by its own name.

        [CyterixConvert.Description("TopProgress")]
        TopProgress,

        [CyterixConvert.Description("Progress")]
        Progress,

        [CyterixConvert.Description("Loading")]
        Loading,

        [CyterixConvert.Description("Circle")]
        Circle,

        [CyterixConvert.Description("Self")]
        Self,

        [CyterixConvert.Description("MsgBox")]
        MsgBox,

        [CyterixConvert.Description("Screen")]
        Screen,

        [CyterixConvert.Description("InOrOutAnimation")]
        InOrOutAnimation,

        [CyterixConvert.Description("level_scene")]
        level_scene,

        [CyterixConvert.Description("PUBLIC")]
        PUBLIC,

        [CyterixConvert.Description("Image")]
        Image,

        [CyterixConvert.Description("BlackLoading")]
        BlackLoading,

        [CyterixConvert.Description("Normal")]
        Normal,

        [CyterixConvert.Description("Long")]
        Long,

        [CyterixConvert.Description("Short")]
        Short,

        [CyterixConvert.Description("BackgroundAndCircle")]
        BackgroundAndCircle,

        [CyterixConvert.Description("FullScreen")]
        FullScreen,

        [CyterixConvert.Description("Mini")]
        Mini,

        [CyterixConvert.Description("Dot")]
        Dot,

        /// <summary>
        /// Battle is 24, the largest value.
        /// </summary>
        [CyterixConvert.Description("Battle")]
        Battle,

        #endregion
    }
}
