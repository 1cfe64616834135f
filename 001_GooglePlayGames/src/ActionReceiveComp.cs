/*
 * Base class for cutscene action receivers. In Awake it reads the sibling Action_ConnectObject,
 * copies its connected objects into mConnectObjects, subscribes to its change event and then calls
 * OnConstructor; Start calls OnInit. Subclasses use FirstConnectObj and the ActionData found on
 * the root object.
 */
using UnityEngine;

public class ActionReceiveComp : CutsceneAction
{
    protected GameObject[] mConnectObjects;
    Action_ConnectObject mActionConnectObj;

    private ActionData mActionData;

    #region function
    protected void Awake()
    {
        mActionConnectObj = this.GetComponent<Action_ConnectObject>();
        if (mActionConnectObj)
        {
            // The list is filled before OnConstructor runs, so subclasses can read FirstConnectObj
            // there.
            RefreshConnectObject();
            mActionConnectObj.ChangeConnectObject += ChangeConnectObject;
        }

        OnConstructor();
    }

    /// <summary>
    /// 建構子
    /// </summary>
    protected virtual void OnConstructor()
    {
    }

    protected void Start()
    {
        OnInit();
    }

    /// <summary>
    /// 初始化完成執行
    /// </summary>
    protected virtual void OnInit()
    {
    }

    /// <summary>
    /// The change event is unsubscribed only here, on application quit.
    /// </summary>
    protected void OnApplicationQuit()
    {
        if (mActionConnectObj)
        {
            mActionConnectObj.ChangeConnectObject -= ChangeConnectObject;
        }
    }

    /// <summary>
    /// 替換目標
    /// </summary>
    protected virtual void ChangeConnectObject()
    {
        RefreshConnectObject();
    }

    protected void RefreshConnectObject()
    {
        // If the list is null, the previous mConnectObjects array is kept.
        if (mActionConnectObj._ObjectDatas != null)
        {
            mConnectObjects = new GameObject[mActionConnectObj._ObjectDatas.Length];
            for (int i = 0; i < mConnectObjects.Length; i++)
            {
                // Reading ConnectObj may run a GameObject.Find lookup inside ObjectData.
                mConnectObjects[i] = mActionConnectObj._ObjectDatas[i].ConnectObj;
            }
        }
    }
    #endregion

    #region property
    protected GameObject FirstConnectObj
    {
        get
        {
            if (mConnectObjects != null && mConnectObjects.Length > 0)
                return mConnectObjects[0];
            
            return null;
        }
    }

    protected ActionData CurActionData
    {
        get
        {
            // 取得物件
            if (this.transform != null && mActionData == null && this.transform.root.GetComponents<ActionData>() != null)
            {
                mActionData = this.transform.root.GetComponent<ActionData>();
            }

            return mActionData;
        }
    }

    protected ICutsceneActionData CutsceneActionData
    {
        get
        {
            if (CurActionData != null)
            {
                // 取得管理元件
                return CurActionData.CutsceneActionData;
            }

            return null;
        }
    }
    #endregion
}
