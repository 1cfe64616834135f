/*
 * Loads and plays effect prefabs for a cutscene action, one FxData entry per effect. On init each
 * named entry's prefab is loaded in turn by a coroutine, then IsLoadComplete becomes true and
 * OnLoadAssetComplete fires. Playing an entry spawns one instance per connect object through
 * FxStackService. When all of an entry's instances are destroyed, the entry reports its name to
 * the cutscene data. Entries marked _IsContentFromData take their name, parents and scales from
 * the cutscene data on each process, reloading the prefab first when the name changed.
 */
using UnityEngine;
using System.Collections;
using Cyterix;

public class Action_PlayFx : ActionReceiveComp 
{
    public delegate void OnLoadAssetCompleteFunPtr( );
    public OnLoadAssetCompleteFunPtr OnLoadAssetComplete;

    /// <summary>
    /// Per-effect settings and play state: what to spawn, where to attach it, how to scale it, and
    /// how many spawned instances are still alive.
    /// </summary>
    [System.Serializable]
    public class FxData
    {
        public delegate void OnFxDestoryFunPtr( string fxName );

        /// <summary>
        /// Live instance count for the current play. Each destroyed or failed instance decrements it, and the
        /// finish callback fires at zero.
        /// </summary>
        int                         mFxPlayingCount         = 0;
        /// <summary>
        /// The owning component sets this before each process, and it is cleared after its first
        /// call, so it fires at most once per setup.
        /// </summary>
        public OnFxDestoryFunPtr    OnFxDestoryHandle;
        public GameObject[]         _ConnectObjs;
        // string Data
        public string       _FxName             = string.Empty;
        public string       _AttachDummyName    = string.Empty;
        public int          _Number             = 0;

        // Property 的赋值来自代码, 这样方便其他的action做特殊处理, 扩展
        public Transform[]  _ParentTrans        { get; set; }
        /// <summary>
        /// Optional per-connect-object scales, matched by index like _ParentTrans.
        /// </summary>
        public float[]      _ParentScale        { get; set; }

        /// <summary>
        /// When true and cutscene data is present, the owning component overwrites the name,
        /// parents, scales and connect objects from that data before each process.
        /// </summary>
        public bool         _IsContentFromData  = false;


        public void Play()
        {
            CreateFx();
        }

        void CreateFx()
        {
            if ( null != _ConnectObjs && !string.IsNullOrEmpty(_FxName) )
            {
                // The count is set to the number of connect objects before any spawn, and each
                // failure below decrements it at once. With three objects and one failed spawn,
                // two destroy callbacks remain before the finish fires. With no connect objects
                // nothing spawns and the finish never fires.
                mFxPlayingCount = _ConnectObjs.Length;
                for ( int i = 0; i < _ConnectObjs.Length; ++ i )
                {
                    Transform   parentTrans = GetParentTrans( i );
                    // The first argument joins name, dummy and number. For example, "Hit", "Hand"
                    // and 2 give "Hit_Hand_2".
                    GameObject  fxObj       = InstanceService<FxStackService>.Instance.CreateFx
                        (
                            _FxName + "_" + _AttachDummyName + "_" + _Number, 
                            _FxName, 
                            parentTrans
                        );
                    if ( null == fxObj )
                    {
                        CyterixDebug.Log( CyterixDebug.Type.Animation, CyterixDebug.Level.Error, "Action_PlayFx : CreateFx => fxObj is Null, _FxName = " + _FxName + " _AttachDummyName = " + _AttachDummyName + " _Number  = " + _Number + " parentTrans = " + parentTrans );
                        OnFXDestory( null );
                    }
                    else
                    {
                        FxComponent fxComponent = fxObj.GetComponentInChildren<FxComponent>();
                        if( null != fxComponent )
                        {
                            fxComponent.OnDestoryHandle = OnFXDestory;
                            float scale = GetParentScale( i );
                            fxComponent.Scale( scale );
                        }
                        else
                        {
                            // Without an FxComponent no destroy callback can arrive, so the
                            // instance counts as finished at once.
                            OnFXDestory( null );
                        }
                    }
                }
            }
        }

        void OnFXDestory( Cyterix.FxComponent fxcomponent )
        {
            -- mFxPlayingCount;
            // The handler fires only while it is still set and is then cleared, so later callbacks
            // from the same play do nothing.
            if ( mFxPlayingCount <= 0 && !string.IsNullOrEmpty(_FxName) && null != OnFxDestoryHandle )
            {
                OnFxDestoryHandle( _FxName );
                OnFxDestoryHandle = null;
            }
        }

        /// <summary>
        /// Picks the parent in this order: an explicit _ParentTrans entry; then a child of the
        /// connect object named _AttachDummyName, with a warning when it is missing; then the
        /// connect object itself; otherwise null.
        /// </summary>
        Transform GetParentTrans( int idx  )
        {
            if ( null != _ParentTrans && _ParentTrans.Length > idx )
            {
                return _ParentTrans[ idx ];
            }
            Transform parentTrans = null;
            if ( _AttachDummyName != string.Empty && null != _ConnectObjs && null != _ConnectObjs[idx] )
            {
                parentTrans = CyterixComponent.FindChild( _ConnectObjs[idx].transform, _AttachDummyName );
                
                if ( null == parentTrans )
                {
                    CyterixDebug.Log( CyterixDebug.Type.Animation, CyterixDebug.Level.Warring, "Fx Not found attach dummy FxName = " + _FxName + " ConnectObj name = " + _ConnectObjs[idx].name + "  _AttachDummyName = " + _AttachDummyName );
                }
            }
            if ( null == parentTrans && null != _ConnectObjs && null != _ConnectObjs[idx] )
            {
                parentTrans = _ConnectObjs[idx].transform;
            }
            return parentTrans;
        }

        float GetParentScale( int idx )
        {
            if ( null != _ParentScale && _ParentScale.Length > idx )
            {
                return _ParentScale[ idx ];
            }
            // Missing entries scale by 1.
            return 1.0f;
        }

    };


    enum FxProcessType
    {
        play,
        stop,
        quickStop,
        destoryFx
    };

    public FxData[]     _FxData;


    /// <summary>
    /// Stays false while LoadAllFx runs. LoadFx resets it on every reload.
    /// </summary>
    protected bool      mIsLoadComplete = false;
    public bool         IsLoadComplete { get { return mIsLoadComplete; } }


    override protected void OnInit()
    {
        LoadFx();
        UpdateConnectObj();
    }

    override protected void ChangeConnectObject()
    {
        base.ChangeConnectObject();
        UpdateConnectObj();
    }

    public void Play()
    {
        FxBatchProcess( FxProcessType.play );
    }

    public void Play( int num )
    {
        // A num at or past the entry count logs a warning and does nothing, as in Stop and
        // QuickStop.
        if ( _FxData.Length <= num )
        {
            CyterixDebug.Log( CyterixDebug.Type.Animation, CyterixDebug.Level.Warring, "Action_PlayFx : Play => Play fx fail !!  num = " + num + "  Length = " + _FxData.Length + "   name = " + name );
            return;
        }
        FxProcess( _FxData[num], FxProcessType.play );
    }

    public void Stop()
    {
        FxBatchProcess( FxProcessType.stop );
    }

    public void Stop( int num )
    {
        if ( _FxData.Length <= num )
        {
            CyterixDebug.Log( CyterixDebug.Type.Animation, CyterixDebug.Level.Warring, "Action_PlayFx : Stop => Stop fx fail !!  num = " + num + "  Length = " + _FxData.Length + "   name = " + name );
            return;
        }
        FxProcess( _FxData[num], FxProcessType.stop );
    }

    public void QuickStop()
    {
        FxBatchProcess( FxProcessType.quickStop );
    }

    public void QuickStop( int num )
    {
        if ( _FxData.Length <= num )
        {
            CyterixDebug.Log( CyterixDebug.Type.Animation, CyterixDebug.Level.Warring, "Action_PlayFx : QuickStop => Stop fx fail !!  num = " + num + "  Length = " + _FxData.Length + "   name = " + name );
            return;
        }
        FxProcess( _FxData[num], FxProcessType.quickStop );
    }

    public void DestoryFx()
    {
        FxBatchProcess( FxProcessType.destoryFx );
        GameObject.Destroy( gameObject );
    }

    public void LoadFx()
    {
        mIsLoadComplete = false;
        StartCoroutine( LoadAllFx() );
    }

    /// <summary>
    /// Loads prefabs one after another, each awaited before the next. Each entry gets the current
    /// connect objects only after its prefab loads. With no connect objects nothing loads, yet
    /// loading still counts as complete and the callback fires.
    /// </summary>
    IEnumerator LoadAllFx()
    {
        if ( null != mConnectObjects )
        {
            foreach ( FxData data in _FxData )
            {
                if ( !string.IsNullOrEmpty( data._FxName ) )
                {
                    yield return StartCoroutine( LoadFx(data._FxName) );
                    data._ConnectObjs = mConnectObjects;
                }
            }
        }
        mIsLoadComplete = true;
        if ( null != OnLoadAssetComplete )
        {
            OnLoadAssetComplete();
        }
    }

    IEnumerator LoadFx( string fileName )
    {
        yield return StartCoroutine( InstanceService<ResourceGroupService>.Instance.LoadResourceFromUrl( CustomAssetBundleType.Battle.ToString(), ResourceGroupService.ResourceGroup.RE_Prefab, fileName, null, null, null ) );
    }

    void FxBatchProcess( FxProcessType type )
    {
        for ( int i = 0; i < _FxData.Length; ++i )
        {
            FxProcess( _FxData[i], type );
        }
    }

    /// <summary>
    /// Returns true when processing can go on now. For data-driven entries with cutscene data, it
    /// copies the name, parents, scales and connect objects from the data, looked up by this
    /// object's name. If the name changed and is not empty, it starts a reload and returns false.
    /// That reload calls FxProcess again, which now finds the same name and returns true, so the
    /// process runs once, after loading.
    /// </summary>
    bool RefreshFxData( FxData data, FxProcessType type )
    {
        if ( null == CutsceneActionData || !data._IsContentFromData )
        {
            return true;
        }
        string fxName;
        Transform[] parentTrans;
        float[] parentScale;
        CutsceneActionData.GetFxName( 
            name, 
            out fxName, 
            out parentTrans, out parentScale );
        // Compared before the overwrite, so an unchanged name skips the reload.
        bool isRefreshFx    = data._FxName != fxName;
        data._FxName        = fxName;
        data._ParentTrans   = parentTrans;
        data._ParentScale   = parentScale;
        data._ConnectObjs    = mConnectObjects;
        if ( isRefreshFx && !string.IsNullOrEmpty( data._FxName ) )
        {
            StartCoroutine(ReLoadFxAndProcess( data, type ));
            return false;
        }
        return true;
    }

    /// <summary>
    /// PlayingCount is raised before the load and lowered after FxProcess returns, so CurActionData
    /// counts this entry for the whole wait.
    /// </summary>
    IEnumerator ReLoadFxAndProcess( FxData data, FxProcessType type )
    {
        if ( null != CurActionData )
        {
            CurActionData.PlayingCount++;
        }

        // 加载特效
        yield return StartCoroutine( LoadFx( data._FxName ) );
        FxProcess( data, type );

        if ( null != CurActionData )
        {
            CurActionData.PlayingCount--;
        }
    }


    void FxProcess( FxData data, FxProcessType type )
    {
        if ( null == data )
        {
            CyterixDebug.Log( CyterixDebug.Type.Animation, CyterixDebug.Level.Warring, "Action_PlayFx : FxProcess =>Fx Process fail !!  data is Null,  type = " + type );
            return;
        }
        if ( !RefreshFxData( data, type ) )
        {
            return;
        }
        // Re-arming the handler on each process restores the finish callback that FxData clears
        // after it fires.
        data.OnFxDestoryHandle   = OnFxDestory;
        switch ( type )
        {
            case FxProcessType.play:
                {
                    data.Play();
                }
                break;
        };
    }

    /// <summary>
    /// Points every entry at the current connect object array, so later plays spawn on the new
    /// objects.
    /// </summary>
    void UpdateConnectObj()
    {
        foreach ( FxData param in _FxData )
        {
            if ( null == param._ConnectObjs || param._ConnectObjs != mConnectObjects )
            {
                param._ConnectObjs = mConnectObjects;
            }
        }
    }

    void OnFxDestory( string fxName )
    {
        if ( null != CutsceneActionData )
        {
            CutsceneActionData.OnPlayFxFinish( fxName );
        }
    }
};
