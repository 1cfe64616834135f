/*
 * Shared data holder for a root object: action components fetch it through transform.root to read
 * the ICutsceneActionData stored here, and PlayingCount is a plain counter that callers read and
 * write.
 */
using UnityEngine;

/// <summary>
/// 演出元件透過這個資料進行一些數值傳遞
/// 取得Layer相關資訊或儲存判斷用的旗標等等
/// </summary>
public class ActionData : Cyterix.CyterixComponent
{
    #region member
    /// <summary>
    /// 此物件參考的物件個數
    /// </summary>
    public int PlayingCount { get; set; }

    /// <summary>
    /// 此物件參考的演出資料
    /// </summary>
    private ICutsceneActionData mCutsceneActionData;
    #endregion

    #region property
    public ICutsceneActionData CutsceneActionData
    {
        get { return mCutsceneActionData; }
    }
    #endregion

    #region 公開函式
    public void SetCutscentActionData(ICutsceneActionData cutsceneActionData)
    {
        mCutsceneActionData = cutsceneActionData;
    }

    public void ClearCutsceneActionData()
    {
        // Afterwards CutsceneActionData returns null.
        mCutsceneActionData = null;
    }
    #endregion
}
