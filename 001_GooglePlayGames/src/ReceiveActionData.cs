using UnityEngine;

/// <summary>
/// 請求 Action Data 物件
/// 
/// 有需要用到需求 Action Data 的物件
/// 繼承這個類別
/// </summary>
public class ReceiveActionData : Cyterix.CyterixComponent
{
    private ActionData mActionData = null;

    #region property
    protected ICutsceneActionData CutsceneActionData
    {
        get
        {
            // 取得物件
            if (mActionData == null)
            {
                // Only the root of the hierarchy is searched, so an ActionData on an intermediate
                // parent is never found.
                mActionData = this.transform.root.GetComponent<ActionData>();
            }

            // The lookup is retried on every access until an ActionData is found, then the result
            // is cached.
            if (mActionData != null)
            {
                // 取得管理原件
                return mActionData.CutsceneActionData;
            }
            
            return null;
        }
    }
    #endregion
}
