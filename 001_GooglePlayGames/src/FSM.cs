/*
 * Keeps a set of behaviours keyed by id with at most one active. OnUpdate enters the default
 * behaviour when nothing is active and no change is pending, then raises OnFsmUpdate.
 * ChangeBehaviour notifies the current behaviour, then ToChangeBehaviour exits it, records its id
 * as the previous one and enters the next behaviour. If the next behaviour is not initialised yet,
 * the WaitChangeBehaviour coroutine enters it later. mWaitChangeBehaviourId marks such a pending
 * change, and IsDie blocks all changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cyterix;

public class FSM : AdvanceComponent
{
    public delegate void OnFsmUpdateFunPtr(float dt);
    public event OnFsmUpdateFunPtr OnFsmUpdate;

    private CyterixSTL.Dictionary<int, BaseBehaviour> mBehaviours;

    /// <summary>
    /// -1 means there is no default behaviour, because OnUpdate only auto-enters ids of 0 or above.
    /// </summary>
    public int _DefaultBehaviourId = -1;

    public bool _IsNeglect;
    public bool IsNeglect
    {
        // True only when the flag is set and the object sits on the configured Enemy layer.
        get { return _IsNeglect && 
            gameObject.layer == (int)CyterixConvert.ConvertCustomEnum<UnityLayerConfig>(CustomUnityLayerConfig.Enemy) ;
        }
    }

    private BaseBehaviour mActiveBehaviour;

    public BaseBehaviour ActiveBehaviour
    {
        get { return mActiveBehaviour; }
    }

    public int ActiveBehaviorId
    {
        // Returns -1 both when no behaviour is active and while a change is still waiting for
        // initialisation.
        get { return null == mActiveBehaviour ? -1 : mActiveBehaviour._Id; }
    }

    private GameObject mTargerObject;
    public GameObject TargetObject
    {
        get { return mTargerObject; }
        set { mTargerObject = value; }
    }

    private SkillComponent mSkillComp;

    public delegate GameObject OnRadarJudgeFunPtr(Collider[] hitObjects);
    public OnRadarJudgeFunPtr OnRadarJudge = null;

    private bool mIsDie = false;

    //下个目标行为 如果是-1，代表下个行为未定
    private int mWaitChangeBehaviourId = -1;

    private int mPreBehaviorId = -1;

    protected override void OnConstructor()
    {
        if (null == mBehaviours)
        {
            mBehaviours = new CyterixSTL.Dictionary<int, BaseBehaviour>();
        }
        // Until the first real change, the previous id reports the default behaviour.
        mPreBehaviorId = _DefaultBehaviourId;
    }

    protected override void OnUpdate(float dt)
    {
        // While a coroutine is waiting, the fallback is skipped. Otherwise a null active behaviour
        // makes the FSM try the default again every frame, and it logs each time that id is not
        // registered.
        if(mWaitChangeBehaviourId == -1) //当前没有正在开启的行为
        {
            if(mActiveBehaviour == null && _DefaultBehaviourId >= 0)
            {
                //没有当前行为，调用默认行为
                ChangeBehaviour(_DefaultBehaviourId);
            }            
        }

        if(OnFsmUpdate != null)
        {
            OnFsmUpdate(dt);
        }
    }

    protected override void OnInit()
    {
        mSkillComp = GetComponent<SkillComponent>();
        if(mSkillComp ==  null)
        {
            CyterixDebug.Log(CyterixDebug.Type.TAB_TEST_USE_ITEM, CyterixDebug.Level.Info, gameObject.name + " can not find SkillComponent");
            return;
        }
    }

    protected override void OnCompDestroy()
    {

    }

    //注册行为
    public void AddBehaviour(BaseBehaviour behaviour)
    {
        // Null behaviours, negative ids and duplicate ids are all rejected, so the first behaviour
        // registered under an id keeps it.
        if (behaviour == null) return;

        if (null == mBehaviours)
        {
            mBehaviours = new CyterixSTL.Dictionary<int, BaseBehaviour>();
        }
        if(behaviour._Id < 0)
        {
            CyterixDebug.Log(CyterixDebug.Type.TAB_TEST_USE_ITEM, CyterixDebug.Level.Warning, "FSM::AddBehaviour behaviour not set id");
            return;
        }
        if (mBehaviours.ContainsKey(behaviour._Id))
        {
            CyterixDebug.Log(CyterixDebug.Type.TAB_TEST_USE_ITEM, CyterixDebug.Level.Warning, "FSM::AddBehaviour behaviour " + behaviour._Id + " is exist.");
            return;
        }

        mBehaviours.Add(behaviour._Id, behaviour);

    }

    //改变行为
    public void ChangeBehaviour(int behaviourId)
    {
        // A dead FSM ignores changes completely, and not even BeforeChangeBehaviour is called.
        if(mIsDie)
        {
            return;
        }

        if(mActiveBehaviour != null)
        {
            mActiveBehaviour.BeforeChangeBehaviour();
        }

        ToChangeBehaviour(behaviourId);
    }

    public void CancelChangeBehaviour()
    {
        // Stopping by the string name only works because the coroutine is started by the same
        // string.
        StopCoroutine("WaitChangeBehaviour");
        mWaitChangeBehaviourId = -1;
    }
   
    public int PreBehaviorId
    {
        //通过这个接口得到的mPreBehaviorId一定与当前状态不同
        get
        {
            return mPreBehaviorId;
        }
    }


    //具体变换行为过程
    private void ToChangeBehaviour(int behaviourId)
    {

        // Cancelling first keeps an older pending coroutine from activating its behaviour after
        // this change.
        CancelChangeBehaviour();

        BaseBehaviour preBehaviour = mActiveBehaviour;
        // Active is cleared before the exit, so if the next id is missing the FSM is left with
        // none, and OnUpdate's default fallback takes over.
        mActiveBehaviour = null;

        //得到上一状态. 行为一定与当前行为不同，所以上一状态就是当前状态
        if (preBehaviour != null && behaviourId != preBehaviour._Id)
        {
            mPreBehaviorId = preBehaviour._Id;
        }

        //执行当前的离开行为
        if(preBehaviour != null)
        {
            // Exit runs even when the same behaviour is about to be entered again.
            preBehaviour.BehaviourExit();
        }

        //设置下一当前行为 
        BaseBehaviour nextBehaviour = GetBehaviour(behaviourId);
        if(nextBehaviour == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.TAB_TEST_USE_ITEM, CyterixDebug.Level.Info, name + " can not find next behavior: " + behaviourId + 
                (preBehaviour != null ? " form behavior " + preBehaviour._Id : string.Empty));
            return;
        }
        if(!nextBehaviour.IsInited) //还没有初始化
        {
            //等待初始化成功
            StartCoroutine("WaitChangeBehaviour", nextBehaviour);
        }
        else
        {
            mActiveBehaviour = nextBehaviour;
            //执行下一行为
            mActiveBehaviour.BehaviourEnter();
        }





    }

    public int WaitChangeBehaviourId
    {
        get{ return mWaitChangeBehaviourId;}
    }

    //等待将要改变的当前行为初始化成功
    private IEnumerator WaitChangeBehaviour(BaseBehaviour nextBehaviour)
    {
        // mWaitChangeBehaviourId is reset to -1 once the behaviour is activated, so OnUpdate can
        // apply the default fallback again afterwards.
        mWaitChangeBehaviourId = nextBehaviour._Id;

        //等待组件初始化成功
        while(!nextBehaviour.IsInited)
        {
            // Yielding a plain value resumes on the next frame, so initialisation is polled once
            // per frame.
            yield return false;
        }
        // If the pending id changed while waiting, this stale coroutine stops without activating
        // anything.
        if(nextBehaviour._Id != mWaitChangeBehaviourId)
        {
            yield break;
        }
        //说明中途没有变更，那就换啦~
        mActiveBehaviour = nextBehaviour;
        mWaitChangeBehaviourId = -1;

        //激活行为
        mActiveBehaviour.BehaviourEnter();

    }

    /// <summary>
    /// mBehaviours is created in OnConstructor or AddBehaviour, so it is assumed to exist when this
    /// runs.
    /// </summary>
    public BaseBehaviour GetBehaviour(int behaviourId)//找行为，有了返回，没有返回null
    {
        BaseBehaviour behaviour;
        mBehaviours.TryGetValue(behaviourId, out behaviour);
        return behaviour;
    }

    //返回状态个数
    public int BehaviorCount
    {
        get { return mBehaviours == null? 0 : mBehaviours.Count; }
    }

    //获取所有的行为
    public IEnumerable<BaseBehaviour> GetAllBehaviors()
    {
        // Yields nothing when no behaviour was ever registered, so callers need no null check.
        if (null == mBehaviours)
        {
            yield break;
        }

        foreach (BaseBehaviour dkBehavior in mBehaviours.Values)
        {
            yield return dkBehavior;
        }
    }

    //当停止寻路的时候执行 自己不一定会调用这个函数
    protected void OnMoveCompleted()//在move包里的updateIdle（）调用 执行当前行为的ArrivalDestination
    {
        // Arrival is forwarded only to the active behaviour, so it is dropped while a change is
        // pending.
        if(mActiveBehaviour != null)
        {
            mActiveBehaviour.ArriveDestination();
        }   
    }

    
     public void SetRadarJudge(OnRadarJudgeFunPtr funPtr)
    {
        this.OnRadarJudge = funPtr;
    }

    private void OnPathError()
    {
        // Path errors are forwarded the same way, and nothing happens when no behaviour is active.
        if(mActiveBehaviour != null)
        {
            mActiveBehaviour.OnAiPathError();
        }
    }

    public bool IsDie
    {
        get { return mIsDie; }
        // Setting this to true blocks later changes but does not exit the behaviour that is
        // already active.
        set { mIsDie = value; }
    }

    //检查障碍物半径
    private float mSensorCheckObstacleRadius = 0.0f;
    /// <summary>
    /// The radius is only stored here and is not read anywhere in this class.
    /// </summary>
    public float SensorCheckObstacleRadius
    {
        get { return mSensorCheckObstacleRadius; }
        set { mSensorCheckObstacleRadius = value; }
    }

}
