/*
 * Runs one pet-chasing round as a singleton state machine and broadcasts its progress through
 * public delegate fields that the UI and the shelters subscribe to. OnInit asks StageService to
 * start the trace, and the OnStartTrace reply stores the pet and base tame chance, then raises
 * OnPrepareTrace. From there the UI drives the flow: ReadyCountDown, then ReadyCountDownFinish for
 * the start and later for the end, while OnUpdate counts the game time down to TimesUp. Score,
 * evaluation milestones and the shelter lists are kept here for other components to query.
 */
using UnityEngine;

public class TracePetManager : Cyterix.AdvanceComponent
{
    #region Delegate

    public delegate void PrepareTraceFunPtr();
    public delegate void ReadyCountDownFunPtr();
    public delegate void SetReadyCountDownTimeFunPtr();
    public delegate void StartGameFunPtr();
    public delegate void OnShowGameStartFunPtr();
    public delegate void TimesUpFunPtr();
    public delegate void GamePauseFunPtr();
    public delegate void ResumeGameFunPtr();
    public delegate void SeGameTimeFunPtr(int time);
    public delegate void OnScoreChangeFunPtr(int score);
    public delegate void SetEvaluationFunPtr(int text);
    public delegate void GamgOverFadeOutFunPtr();

    /// <summary>
    /// Each event is invoked only after a null check, so any of them may be left without
    /// subscribers.
    /// </summary>
    public PrepareTraceFunPtr OnPrepareTrace;
    public ReadyCountDownFunPtr OnReadyCountDown;
    public StartGameFunPtr OnStartGame;
    public OnShowGameStartFunPtr OnShowGameStart;
    public TimesUpFunPtr OnGameTimesUp;
    public GamePauseFunPtr OnGamePause;
    public ResumeGameFunPtr OnResumeGame;
    public SetReadyCountDownTimeFunPtr OnSetReadyCountDownTime;
    public SeGameTimeFunPtr OnSetGameTime;
    public OnScoreChangeFunPtr OnScoreChange;
    public SetEvaluationFunPtr OnSetEvaluation;
    public GamgOverFadeOutFunPtr OnGameEnd;

    #endregion

    #region Structure

    /// <summary>
    /// One milestone from the trace_pet_evaluation table: the hit count to reach, the text id to
    /// show, and whether it has already been shown.
    /// </summary>
    struct EvaluationData
    {
        public int hitCount;
        public int text;
        public bool isUsed;
    }

    #endregion

    #region Instance

    private static TracePetManager mInstance = null;
    /// <summary>
    /// Set in OnConstructor by the most recently constructed instance; it is null until then, which
    /// IsNull reports.
    /// </summary>
    public static TracePetManager Instance
    {
        get
        {
            return mInstance;
        }
    }

    public static bool IsNull()
    {
        return mInstance == null;
    }

    #endregion

    #region Field

    TraceGameState mState;
    TraceGameState mStateBeforePause;
    public TraceGameState State { get { return mState; } }

    float mGameTime;
    /// <summary>
    /// Last whole second sent through OnSetGameTime. The starting -1 makes sure the first StartGame
    /// frame always sends one.
    /// </summary>
    int mLastSetGameTime = -1;
    int mScore;
    EvaluationData[] mEvaluationData;

    pet.row mTracePet;
    float mTameProbability;
    public pet.row TracePet { get { return mTracePet; } }
    public float TameProbability { get { return mTameProbability; } }

    public float ReadyCountDownTime { get { return mReadyCountDownTime; } }
    float mReadyCountDownTime = 5.0f;

    public float GameTime { get { return mGameTime; } }
    public int Score { get { return mScore; } }

    GameObject mCamera;
    public GameObject CameraObj
    {
        get
        {
            if (mCamera == null)
            {
                // Looked up by name on first access and cached; the lookup repeats while the
                // result is still null.
                mCamera = GameObject.Find("Main Camera");
            }
            return mCamera;
        }
    }

    CyterixSTL.List<GameObject> mShelterObjectList = new CyterixSTL.List<GameObject>();
    /// <summary>
    /// Broken shelters stay in mShelterObjectList and are also added here.
    /// </summary>
    CyterixSTL.List<GameObject> mSkipShelterObjectList = new CyterixSTL.List<GameObject>();
    /// <summary>
    /// Counts ReadyCountDown calls; the countdown starts on the second call.
    /// </summary>
    int mReadyCountDownCounter = 0;
    #endregion

    #region Method

    #region MonoBehaviour

    protected override void OnConstructor()
    {
        mInstance = this;
    }

    protected override void OnInit()
    {
        // Gravity stays at this value until GameEnd sets it back to -9.8.
        Physics.gravity = new Vector3(0, -981, 0);
        
        InitEvaluationData();

        Cyterix.InstanceService<StageService>.Instance.OnStartTrace += OnStartTrace;
        Cyterix.InstanceService<AdvSystemService>.Instance.OnAdvOver += OnAdvOver;

        mission_event.row missionEvent = Cyterix.Singleton<MissionEventService>.Instance.CurrentMissionEvent;
        // Walks forward from the current mission event to the first one of type Chase. Its id
        // becomes the trace level, or 0 when none is found.
        while(missionEvent != null && missionEvent.type != MissionEventType.Chase)
        {
            missionEvent = Cyterix.Singleton<MissionEventService>.Instance.GetNextMissionEvent(missionEvent);
        }
        int traceLevel = missionEvent != null ? missionEvent.id : 0;
        Cyterix.InstanceService<StageService>.Instance.StartTrace(traceLevel);
    }

    protected override void OnCompDestroy()
    {
        // StageService may already be gone at teardown, hence the check before unsubscribing.
        if (!Cyterix.InstanceService<StageService>.IsNull())
        {
            Cyterix.InstanceService<StageService>.Instance.OnStartTrace -= OnStartTrace;
        }
    }

    void InitEvaluationData()
    {
        // The configured round length, read as an int, becomes the float countdown.
        mGameTime = Cyterix.Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.TracePetGameTime);

        Cyterix.TableService.Table evaluationTable = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(trace_pet_evaluation));
        // The array is sized to the table count and filled in iteration order, with every
        // milestone starting unused.
        mEvaluationData = new EvaluationData[evaluationTable.Count];
        int evaluation_index = 0;
        foreach (trace_pet_evaluation.row evalutionRow in evaluationTable.GetAllTableRow())
        {
            EvaluationData data;
            data = new EvaluationData();
            data.hitCount = evalutionRow.hit_count;
            data.text = evalutionRow.text;
            data.isUsed = false;

            mEvaluationData[evaluation_index] = data;
            evaluation_index++;
        }
    }

    protected override void OnUpdate(float dt)
    {
        switch (mState)
        {
            case TraceGameState.StartGame:
                // Counts down while time is at or above 0, raising OnSetGameTime once per
                // whole-second change. From 30 it sends 30, 29 ... 0, and the first frame below 0
                // switches to TimesUp.
                if (mGameTime >= 0)
                {
                    int time = (int)mGameTime;
                    if(mLastSetGameTime != time && OnSetGameTime != null)
                    {
                        OnSetGameTime(time);

                        mLastSetGameTime = time;
                    }

                    mGameTime -= dt;           
                }                
                else
                {
                    ChangeState(TraceGameState.TimesUp);
                }
            break;
        }
    }
    #endregion

    /// <summary>
    /// Returns the tame_percent of the last row, reading ids 1 through Count, whose result_count is
    /// strictly below the score. With rows (10, 5) and (20, 10), a score of 15 gives 5, 25 gives
    /// 10, and 10 gives 0.
    /// </summary>
    public int getTraceResultProbability()
    {
        int probability = 0;
        Cyterix.TableService.Table table = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(trace_pet_result));
        for (int i = 1; i <= table.Count; i++)
        {
            trace_pet_result.row row = table.Find(i) as trace_pet_result.row;
            if (mScore > row.result_count)
            {
                probability = row.tame_percent;
            }
        }

        return probability;
    }

    /// <summary>
    /// The state changes before OnGameEnd fires, so subscribers see EndGame; gravity is then put
    /// back to -9.8.
    /// </summary>
    void GameEnd()
    {
        ChangeState(TraceGameState.EndGame);
        if (OnGameEnd != null)
            OnGameEnd();

        Physics.gravity = new Vector3(0, -9.8f, 0);
    }

    /// <summary>
    /// Each call bumps the counter. The second call and any later one raise OnReadyCountDown and
    /// enter ReadyCountDown.
    /// </summary>
    public void ReadyCountDown()
    {
        mReadyCountDownCounter++;
        if (mReadyCountDownCounter >= 2)
        {
            OnReadyCountDownEvent();
        }
    }

    void OnReadyCountDownEvent()
    {
        if (OnReadyCountDown != null)
            OnReadyCountDown();

        ChangeState(TraceGameState.ReadyCountDown);
    }

    #region Shelter

    /// <summary>
    /// Each shelter registers its parent object here from its own OnInit.
    /// </summary>
    public void AddShelter(GameObject obj)
    {
        mShelterObjectList.Add(obj);
    }

    /// <summary>
    /// Removing also clears the pet's target if it pointed at this object, as AddSkipShelter does.
    /// </summary>
    public void RemoveShelter(GameObject obj)
    {
        mShelterObjectList.Remove(obj);
        if (PetHideComp.Instance.TargetShelter != null && PetHideComp.Instance.TargetShelter == obj)
            PetHideComp.Instance.TargetShelter = null;
    }

    public void AddSkipShelter(GameObject obj)
    {
        mSkipShelterObjectList.Add(obj);
        if (PetHideComp.Instance.TargetShelter != null && PetHideComp.Instance.TargetShelter == obj)
            PetHideComp.Instance.TargetShelter = null;
    }

    public bool IsSkipShelter(GameObject obj)
    {
        return mSkipShelterObjectList.Contains(obj);
    }

    public GameObject GetShelter(int num)
    {
        return mShelterObjectList[num];
    }

    public GameObject GetShelterByRandom()
    {
        return CyterixUtils.Random(mShelterObjectList) as GameObject;
    }

    /// <summary>
    /// Counts every registered shelter, including broken ones still in the list.
    /// </summary>
    public int GetShieldAliveCount()
    {
        return mShelterObjectList.Count;
    }

    #endregion

    /// <summary>
    /// Plays the score sound, bumps the score, notifies subscribers, then checks milestones against
    /// the new total.
    /// </summary>
    public void AddScore()
    {
        string scoreSoundID = "ui_act_026";
        Cyterix.InstanceService<GameAudioService>.Instance.PlayEffectAudio(scoreSoundID, false);

        mScore++;
        if(OnScoreChange != null)
            OnScoreChange(mScore);

        CheckEvaluation(mScore);
    }

    /// <summary>
    /// Scans milestones in table order. An unused one is accepted when the score reaches it and its
    /// hit count exceeds the last one accepted in this pass; each accepted entry is marked used,
    /// and the last one's text is reported. With thresholds 10, 30, 50, a score of 30 after 10 was
    /// shown reports the 30 entry. An entry skipped because a larger one came first stays unused
    /// for a later call.
    /// </summary>
    public void CheckEvaluation(int score)
    {
        int currentEvaluationString = -1;
        int currentEvaluationHitCount = 0;

        for (int i = 0; i < mEvaluationData.Length; i++)
        {
            if (mEvaluationData[i].hitCount > currentEvaluationHitCount)
            {
                if (score >= mEvaluationData[i].hitCount && !mEvaluationData[i].isUsed)
                {
                    currentEvaluationString = mEvaluationData[i].text;
                    currentEvaluationHitCount = mEvaluationData[i].hitCount;
                    EvaluationData data = mEvaluationData[i];
                    data.isUsed = true;
                    mEvaluationData[i] = data;
                }
            }
        }

        // The text is reported only when it lies in 1 to the table size, since the UI turns it
        // into an offset from its first evaluation animation.
        if(currentEvaluationString >= 1 && currentEvaluationString <= mEvaluationData.Length)
        {
            if (OnSetEvaluation != null)
                OnSetEvaluation(currentEvaluationString);
        }
    }

    /// <summary>
    /// The pause state is set before the message box opens. The box gets OnSkipGameEvent and
    /// OnResumeGameEvent as its two callbacks, which end or resume the round.
    /// </summary>
    public void PauseGame()
    {
        mStateBeforePause = mState;
        ChangeState(TraceGameState.Pause);

        Cyterix.InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.TracePetSkipString), GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, OnSkipGameEvent, OnResumeGameEvent);

        if (OnGamePause != null)
            OnGamePause();
    }

    /// <summary>
    /// Restores the state saved by PauseGame, then lets the shelters and UI restore theirs.
    /// </summary>
    public void OnResumeGameEvent(object obj)
    {
        ChangeState(mStateBeforePause);       

        if (OnResumeGame != null)
            OnResumeGame();
    }

    public void OnSkipGameEvent(object obj)
    {      
        GameEnd();
    }

    /// <summary>
    /// Only ReadyCountDown and TimesUp have side effects; every other state is just stored.
    /// </summary>
    void ChangeState(TraceGameState state)
    {
        CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Info, "TracePetManager => ChangeState : state = " + state);
        mState = state;

        switch (state)
        {
            case TraceGameState.ReadyCountDown:
                if (OnSetReadyCountDownTime != null)
                    OnSetReadyCountDownTime();

                string musicID = "bgm_007";
                Cyterix.InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(musicID, 0);
                break;
            
            case TraceGameState.TimesUp:
                if (OnGameTimesUp != null)
                    OnGameTimesUp();
                break;
        }
    }

    /// <summary>
    /// Called by StageService with the pet id and the base tame chance. A missing pet is logged,
    /// but mTracePet stays null and OnPrepareTrace still fires.
    /// </summary>
    void OnStartTrace(int petID, float probability)
    {
        mTracePet = Cyterix.InstanceService<PetService>.Instance.GetPetTableRow(petID);
        if(mTracePet == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, "OnStartTrace Can not Find pet_id: " + petID);
        }
        mTameProbability = probability;

        if (OnPrepareTrace != null)
            OnPrepareTrace();
    }

    /// <summary>
    /// The UI reports finished animations here: the countdown-finish state starts the round, and
    /// the game-end state ends it. Other states are ignored.
    /// </summary>
    public void ReadyCountDownFinish(Cyterix.GuiState state)
    {
        switch((TracePetUI)state)
        {
            case TracePetUI.READY_COUNT_DOWN_FINISH:
                ChangeState(TraceGameState.StartGame);
                if (OnStartGame != null)
                    OnStartGame();
                break;

            case TracePetUI.GAME_END_APPEAR:
                GameEnd();
                break;
        }
    }

    void OnAdvOver()
    {
        // Unsubscribes itself, so this music switch happens at most once per subscription.
        Cyterix.InstanceService<AdvSystemService>.Instance.OnAdvOver -= OnAdvOver;
        Cyterix.InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.TracePet, 0);
    }
    #endregion
}
