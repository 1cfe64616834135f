using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// Values are implicit: Main = 0 through Wait = 4.
    /// </summary>
    public enum LoadingType
    {
        #region Static

        [CyterixConvert.Description("Main")]
        Main,

        [CyterixConvert.Description("Scene")]
        Scene,

        /// <summary>
        /// Shares the "Main" description with Main, so a lookup by description cannot tell the two
        /// apart.
        /// </summary>
        [CyterixConvert.Description("Main")]
        Main_Random,

        /// <summary>
        /// Shares the "Scene" description with Scene, so a lookup by description cannot tell the
        /// two apart.
        /// </summary>
        [CyterixConvert.Description("Scene")]
        Scene_Random,

        [CyterixConvert.Description("Wait")]
        Wait,

        #endregion
    }
}
