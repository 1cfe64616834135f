/*
 * Binds this object to a list of other scene objects (ObjectData) and makes them follow it on
 * every update. In obj mode each target copies this object's world position and rotation. In
 * connect_obj mode each target receives this object's movement since the previous update, mirrored
 * on x and z when _IsReverse is set. Targets are given directly or found by name, optionally with
 * a Self or Enemy prefix. ObjectSetting must run after the list changes, to restore each entry's
 * owner reference and baseline pose and to raise ChangeConnectObject for listeners such as
 * ActionReceiveComp.
 */
using UnityEngine;
using System;

public class Action_ConnectObject : Cyterix.AdvanceComponent
{
    #region public enum
    public delegate void ChangeConnectObjectFuncPtr();
    public enum Player
    {
        Self,
        Enemy,
        Else,
    }

    public enum PositionBase
    {
        obj,
        connect_obj,
    }
    #endregion

    #region member
    public bool _IsAutoUpdateTransToConnectObj;
    public bool _IsAutoUpdatePositionToConnectObj;
    public bool _IsAutoUpdateRotationToConnectObj;
    /// <summary>
    /// Selects the follow mode used in ObjectData.Update and ObjectData.ObjectSetting.
    /// </summary>
    public PositionBase _BaseSetting;
    public Player _ConnectPlayer;
    /// <summary>
    /// 是否需要互相連結
    /// ex: 這邊變化 另一端也會變
    /// </summary>
    public bool _IsReverse;

    public ObjectData[] _ObjectDatas;

    /// <summary>
    /// Raised from ObjectSetting, and only when _ObjectDatas is not null.
    /// </summary>
    public event ChangeConnectObjectFuncPtr ChangeConnectObject;
    #endregion

    #region function
    /// <summary>
    /// Else searches for the bare name, while Self or Enemy prepends the enum name, so Enemy with
    /// "Boss" searches for "EnemyBoss". GameObject.Find returns null when no active object matches.
    /// </summary>
    private static GameObject GetConnectObject(Player type, string objectName)
    {
        if (type == Player.Else)
            return GameObject.Find(objectName);
        // 因為雙方都能看到link obj 所以加入自己與對方的判斷
        else
            return GameObject.Find(type + objectName);
    }
    #endregion

    #region functiom
    protected override void OnInit()
    {
        ObjectSetting();
    }

    protected override void OnCompDestroy()
    {
    }

    protected override void OnUpdate(float dt)
    {
        ObjectDataUpdate(dt);
    }

    /// <summary>
    /// Called from OnUpdate with the frame time; each ObjectData is updated in array order.
    /// </summary>
    public void ObjectDataUpdate(float dt)
    {
        if (_ObjectDatas == null) return;
        
        // 更新方向資料
        foreach(var objData in _ObjectDatas)
        {
            objData.Update(dt);
        }
    }

    /// <summary>
    /// 設定欄位物件
    /// </summary>
    /// <param name="objName"></param>
    public void SetConnectObject(string[] objName)
    {
        _ObjectDatas = new ObjectData[objName.Length];
        for (int i = 0; i < _ObjectDatas.Length; i++)
        {
            _ObjectDatas[i] = new ObjectData();
            _ObjectDatas[i].SetActionConnectObject(this);
            _ObjectDatas[i]._ConnectObjectName = objName[i];
        }

        // 設定轉向資訊
        ObjectSetting();
    }

    /// <summary>
    /// Every element must be non-null because its name is read; the given references are used as
    /// they are.
    /// </summary>
    public void SetConnectObject(GameObject[] obj)
    {
        _ObjectDatas = new ObjectData[obj.Length];
        for (int i = 0; i < _ObjectDatas.Length; i++)
        {
            _ObjectDatas[i] = new ObjectData();
            _ObjectDatas[i].SetActionConnectObject(this);
            _ObjectDatas[i]._ConnectObjectName = obj[i].name;
            _ObjectDatas[i].ConnectObj = obj[i];
        }

        // 設定轉向資訊
        ObjectSetting();
    }

    /// <summary>
    /// Each target is searched for by bare name right away; the getter's prefixed lookup runs only
    /// while that result is null.
    /// </summary>
    public void SetConnectObject(Player playerType, string[] objName)
    {
        _ObjectDatas = new ObjectData[objName.Length];
        for (int i = 0; i < _ObjectDatas.Length; i++)
        {
            _ObjectDatas[i] = new ObjectData();
            _ObjectDatas[i].SetActionConnectObject(this);
            _ObjectDatas[i]._ConnectObjectName = objName[i];
            _ObjectDatas[i].ConnectObj = GameObject.Find(objName[i]);
        }

        // 設定轉向資訊
        ObjectSetting();
    }

    /// <summary>
    /// The owner reference is set again on every entry because it is a private field that Unity
    /// does not serialize, so entries filled in through the Inspector lack it until this runs.
    /// </summary>
    public void ObjectSetting()
    {
        if (_ObjectDatas != null)
        {
            foreach (var objData in _ObjectDatas)
            {
                objData.SetActionConnectObject(this);
                objData.ObjectSetting();
            }

            if (ChangeConnectObject != null)
                ChangeConnectObject();
        }
    }
    
    /// <summary>
    /// ChangeConnectObject is not raised here, so receivers keep their previous connected arrays.
    /// </summary>
    public void ClearConnectObject()
    {
        _ObjectDatas = null;
    }
    #endregion

    #region sub class
    /// <summary>
    /// Only _ConnectObjectName is serialized; the target, owner and previous pose exist only at
    /// runtime and are rebuilt through SetActionConnectObject, the getter and ObjectSetting.
    /// </summary>
    [Serializable]
    public class ObjectData
    {
        public string _ConnectObjectName = string.Empty;
        GameObject mConnectObj;

        Action_ConnectObject mActionConnectObject;
        Vector3 mBeforePos = Vector3.zero;
        Vector3 mBeforeEulerAngles = Vector3.zero;

        #region property
        public GameObject ConnectObj
        {
            get
            {
                // A missing or destroyed target (Unity null) triggers a new name lookup on each
                // read until one is found.
                if (mConnectObj == null && mActionConnectObject != null)
                {
                    mConnectObj = GetConnectObject(mActionConnectObject._ConnectPlayer, _ConnectObjectName);
                }

                return mConnectObj;
            }

            set { mConnectObj = value; }
        }
        #endregion

        #region function
        public void SetActionConnectObject(Action_ConnectObject actionConnectObject)
        {
            mActionConnectObject = actionConnectObject;
        }

        public void ClearActionConnectObject()
        {
            mActionConnectObject = null;
        }

        public void Update(float dt)
        {
            // Nothing happens until both a target and an owner exist.
            if (ConnectObj == null || mActionConnectObject == null) return;

            switch (mActionConnectObject._BaseSetting)
            {
                // Delta mode: if the owner moves from (0,0,0) to (1,2,3) and the target is at
                // (10,0,10), the target moves to (11,2,13). When reversed it moves to (9,2,7),
                // because x and z are mirrored while y still follows.
                case PositionBase.connect_obj:
                    if (mActionConnectObject._IsReverse)
                    {
                        if (mActionConnectObject._IsAutoUpdatePositionToConnectObj)
                        {
                            Vector3 endpos = Vector3.zero;
                            endpos.x = ConnectObj.transform.position.x - (mActionConnectObject.gameObject.transform.position.x - mBeforePos.x);
                            endpos.y = ConnectObj.transform.position.y + (mActionConnectObject.gameObject.transform.position.y - mBeforePos.y);
                            endpos.z = ConnectObj.transform.position.z - (mActionConnectObject.gameObject.transform.position.z - mBeforePos.z);
                            ConnectObj.transform.position = endpos;
                        }

                        if (mActionConnectObject._IsAutoUpdateRotationToConnectObj)
                        {
                            // Reversed rotation subtracts the owner's Euler-angle change on all
                            // three axes.
                            ConnectObj.transform.eulerAngles -= mActionConnectObject.gameObject.transform.eulerAngles - mBeforeEulerAngles;
                        }
                    }
                    else
                    {
                        if (mActionConnectObject._IsAutoUpdatePositionToConnectObj)
                        {
                            ConnectObj.transform.position += mActionConnectObject.gameObject.transform.position - mBeforePos;
                        }

                        if (mActionConnectObject._IsAutoUpdateRotationToConnectObj)
                        {
                            ConnectObj.transform.eulerAngles += mActionConnectObject.gameObject.transform.eulerAngles - mBeforeEulerAngles;
                        }
                    }
 
                    // The baseline moves on every update, even with both flags off, so each frame
                    // applies only the movement since the last one.
                    mBeforePos = mActionConnectObject.gameObject.transform.position;
                    mBeforeEulerAngles = mActionConnectObject.gameObject.transform.eulerAngles;
                    break;
                // Absolute mode: the target snaps to the owner's world position and rotation.
                case PositionBase.obj:
                    if (mActionConnectObject._IsAutoUpdatePositionToConnectObj)
                    {
                        ConnectObj.transform.position = mActionConnectObject.gameObject.transform.position;
                    }

                    if (mActionConnectObject._IsAutoUpdateRotationToConnectObj)
                    {
                        ConnectObj.transform.rotation = mActionConnectObject.gameObject.transform.rotation;
                    }

                    break;
            }
        }

        public void ObjectSetting()
        {
            // mActionConnectObject must already be set when a target exists, because it is read
            // below without a check; the outer ObjectSetting sets it first.
            if (ConnectObj == null) return;

            switch (mActionConnectObject._BaseSetting)
            {
                // Only records the owner's current pose as the baseline, so the first Update
                // applies no jump.
                case PositionBase.connect_obj:
                    if (mActionConnectObject._IsAutoUpdatePositionToConnectObj)
                    {
                        mBeforePos = mActionConnectObject.gameObject.transform.position;
                    }

                    if (mActionConnectObject._IsAutoUpdateRotationToConnectObj)
                    {
                        mBeforeEulerAngles = mActionConnectObject.gameObject.transform.eulerAngles;
                    }
                    break;
                case PositionBase.obj:
                    if (mActionConnectObject._IsAutoUpdatePositionToConnectObj)
                    {
                        ConnectObj.transform.position = mActionConnectObject.gameObject.transform.position;
                    }

                    if (mActionConnectObject._IsAutoUpdateRotationToConnectObj)
                    {
                        ConnectObj.transform.rotation = mActionConnectObject.gameObject.transform.rotation;
                    }

                    break;
            }
        }
        #endregion
    }
    #endregion
}
