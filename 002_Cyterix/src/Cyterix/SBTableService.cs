/*
 * Table service whose SmartFox connection comes from SetSmartFoxService and which always reports
 * that data must be reloaded.
 */
using UnityEngine;
using Cyterix;

namespace Cyterix
{
    /// <summary>
    /// 試算表管理中心
    /// </summary>
    public class SBTableService : TableService
    {
        #region Important variable
        private SmartFoxService mSmartFoxService;
        #endregion

        #region Virtual functions
        protected void Awake()
        {
            base.Awake();

            // Runs after the base Awake setup.
            CleanInstance();
        }
        #endregion Virtual functions

        #region Important functions
        #region Set function
        public void SetSmartFoxService(SmartFoxService sfs)
        {
            mSmartFoxService = sfs;
        }
        #endregion

        #region Get function
        protected override SmartFoxService SFS_Instance
        {
            // Null until SetSmartFoxService has been called.
            get { return mSmartFoxService; }
        }

        /// <summary>
        /// 需重讀資料
        /// </summary>
        protected override bool ForceReLoad
        {
            // Constant true, so every load is treated as needing a reload.
            get { return true; }
        }
        #endregion

        #endregion Importatn functions
    }
}
