/*
 * Mirrors a target's hierarchy across this object's position at start, and rebinds the
 * Action_ConnectObject components beneath this object to cutscene participants. Start defaults the
 * target to this object and collects the connect components. It mirrors only when mIsMirrorOnPlay
 * is set. Both ChangeConnectObject overloads and ClearConnectObject use the collected list, so
 * Start must run before them.
 */
using UnityEngine;


[AddComponentMenu("Mirror/Position")]
public class MirrorPointComp : MonoBehaviour
{
    public bool mIsMirrorOnPlay = false;
    public GameObject mTarget;
    public bool mMirrorX = false;
    public bool mMirrorY = false;
    public bool mMirrorZ = false;
    private Action_ConnectObject[] mConnectObjList;
    
    protected void Start()
    {
        #region 对镜像的GameObject维护

        if (mTarget == null)
        {
            mTarget = gameObject;
        }
   
        GetTotalConnectComp();

        if (!mIsMirrorOnPlay)
        {
            return;
        }
        #endregion
        // Includes the target itself as well as all its descendants.
        Transform[] pTransArray = mTarget.GetComponentsInChildren<Transform>();
        Vector3[] pOrigPosArray = new Vector3[pTransArray.Length];
        // World positions are captured before any move. Moving a parent also moves its children,
        // so mirroring from the snapshot puts each object at the reflection of its own starting
        // position.
        for (int i = 0; i < pTransArray.Length; i++)
        {
            pOrigPosArray[i] = pTransArray[i].position;
        }
        for (int i = 0; i < pTransArray.Length; i++ )
        {
            Vector3 v = pOrigPosArray[i];
            // Objects with a Camera keep their position.
            if (pTransArray[i].gameObject.GetComponent<Camera>() != null)
            {
                continue;
            }
            if (mMirrorX)
            {
                // v + 2(p - v) = 2p - v reflects across this object's position; for example, p.x 0
                // and v.x 3 give -3.
                v.x += (gameObject.transform.position.x - v.x) * 2;
            }
            if (mMirrorY)
            {
                v.y += (gameObject.transform.position.y - v.y) * 2;
            }
            if (mMirrorZ)
            {
                v.z += (gameObject.transform.position.z - v.z) * 2;
            }
            pTransArray[i].position = v;
        }
    }

    //获得此特效的所有ConnectComp
    private void GetTotalConnectComp()
    {
        mConnectObjList = GetComponentsInChildren<Action_ConnectObject>();
    }

    public void ChangeConnectObject(Action_ConnectObject.Player attackPlayerType, string selfObjectName, string[] enemyObjectNames)
    {
        Action_ConnectObject.Player selfPlayerType = Action_ConnectObject.Player.Self;
        Action_ConnectObject.Player enemyPlayerType = Action_ConnectObject.Player.Enemy;
        //检测此技能是否为敌方释放
        bool isReverse = false;
        // A skill cast by the enemy swaps roles. Self-marked components bind to the enemy side,
        // Enemy-marked ones bind to the self side, and every component is flagged as reversed.
        if (attackPlayerType == Action_ConnectObject.Player.Enemy)
        {
            //此技能是由敌方的model释放，所以敌方拥有源的ConnectObject
            selfPlayerType = Action_ConnectObject.Player.Enemy;
            enemyPlayerType = Action_ConnectObject.Player.Self;
            isReverse = true;
        }

        //遍历所有的ConnectObject
        for (int i = 0; i < mConnectObjList.Length; ++i)
        {
            mConnectObjList[i]._IsReverse = isReverse;
            switch (mConnectObjList[i]._ConnectPlayer)
            {
                case Action_ConnectObject.Player.Self:
                    // Self-marked components get the single self object name. Else-marked
                    // components are left as they are.
                    mConnectObjList[i].SetConnectObject(selfPlayerType, new string[] { selfObjectName});
                    break;
                case Action_ConnectObject.Player.Enemy:
                    mConnectObjList[i].SetConnectObject(enemyPlayerType, enemyObjectNames);
                    break;
                case Action_ConnectObject.Player.Else:
                    break;
            }
        }
    }

    public void ClearConnectObject()
    {
        mConnectObjList.Initialize();
        foreach (Action_ConnectObject pObj in mConnectObjList) 
        {
            pObj.ClearConnectObject();
        }
    }
    public void ChangeConnectObject(string cutsceneObjectName, string[] objectNames)
    {
        for (int i = 0; i < mConnectObjList.Length; i++)
        {
            // Matches by GameObject name, so every component with that name is updated.
            if (mConnectObjList[i].name == cutsceneObjectName)
            {
                mConnectObjList[i].SetConnectObject(objectNames);
            }
        }
    }
}
