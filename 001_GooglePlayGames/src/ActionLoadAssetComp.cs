/*
 * Tracks whether the not-yet-loaded Action_PlayFx components under this object have finished. It
 * counts them, hooks each one's completion callback to LoadAssetComplete, and decrements the count
 * per callback. When the count reaches zero, UpdateState marks the component complete and raises
 * OnLoadAssetComplete with this object's name. The mIsLoadComplete guard lets that happen at most
 * once after each OnInit.
 */
using UnityEngine;

/// <summary>
/// 確認Action需要的資源是否已經完成載入
/// </summary>
public class ActionLoadAssetComp : Cyterix.CyterixComponent
{
    public delegate void OnActionLoadAssetCompleteFunPtr();
    public delegate void OnLoadAssetCompleteFunPtr(string name);

    /// <summary>
    /// 載入完畢觸發
    /// 參數 key值
    /// </summary>
    public OnLoadAssetCompleteFunPtr OnLoadAssetComplete;

    /// <summary>
    /// 尚未完成此行為的個數
    /// </summary>
    private int mWaittingCount;
    /// <summary>
    /// 是否已經完成載入
    /// </summary>
    private bool mIsLoadComplete;

    #region property
    public bool IsLoadComplete
    {
        get { return mIsLoadComplete; }
    }
    #endregion

    #region function
    protected override void OnInit()
    {
        mIsLoadComplete = false;

        // 先抓取有沒有需要初始化的東西
        FindNeedWaitComp();

        UpdateState();
    }

    /// <summary>
    /// 抓取需要等待初始化的物件
    /// </summary>
    public void FindNeedWaitComp()
    {
        mWaittingCount = 0;

        // 執行 Fx 相關的行為
        Action_PlayFx[] actionPlayFxs = this.gameObject.GetComponentsInChildren<Action_PlayFx>();
        if (actionPlayFxs != null)
        {
            foreach (Action_PlayFx actionPlayFx in actionPlayFxs)
            {
                if (actionPlayFx.IsLoadComplete) continue;

                // Assignment replaces any callback already set on that Action_PlayFx, so only one
                // waiter is notified.
                actionPlayFx.OnLoadAssetComplete = new Action_PlayFx.OnLoadAssetCompleteFunPtr(LoadAssetComplete);
                mWaittingCount++;
            }

            // With nothing to wait for, completion fires here, and the later UpdateState call in
            // OnInit then does nothing.
            if (mWaittingCount == 0) UpdateState();
        }
    }
    
    private void LoadAssetComplete()
    {
        mWaittingCount--;
        // A count below zero, such as -1 after one extra callback, only logs a warning;
        // UpdateState then stays incomplete because it needs exactly zero.
        if (mWaittingCount < 0) CyterixDebug.Log(CyterixDebug.Type.Cutscne_Action, CyterixDebug.Level.Warning, "Load Cutscene asset Waittin count fail  count = " + mWaittingCount);
        UpdateState();
    }

    private void UpdateState()
    {
        if (mWaittingCount == 0 && mIsLoadComplete == false)
        {
            mIsLoadComplete = true;
            if (OnLoadAssetComplete != null) OnLoadAssetComplete(this.name);
        }
    }
    #endregion
}
