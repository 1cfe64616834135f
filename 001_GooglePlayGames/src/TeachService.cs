/// <summary>
/// Runs a table-driven tutorial: each teach row is triggered in turn and then handed to its
/// successor through after_teach_id. StartTeach looks up the first row, hooks UI events and may
/// first move the UI to the needed page. TriggerTeach makes the row current and, by its teach_type,
/// plays a story, waits for a battle wave or a timer (polled in OnUpdate), runs a custom step, or
/// advances at once. UI and battle events reach TriggerMaskAction, which advances only when the
/// event's action and value match the current row. GoToNextTeach runs the finished row's action,
/// then follows after_teach_id; a missing successor ends the chain, and the skip, break and
/// main-effect flags shared across these methods change how that end and the next trigger behave.
/// </summary>
public class TeachService : Cyterix.InstanceService<TeachService>
{
    /// <summary>
    /// Compared with StageService.CurrentPlayerMission.mission_id in OnChangePeriodHandle to decide
    /// whether the opponents also get the aegis buff.
    /// </summary>
    public static readonly int TeachFirstBattleMissionId = 10111;
    public static readonly int TeachSelectTeamPetFinalMissionStep = 10605;
    public static readonly int TeachSelectBattleFriendMissionId = 108;
    public static readonly int TeachPetRaisingMissionId = 111;
    /// <summary>
    /// Written to StageService.SelectedAreaId before an adventure request in StartTeach and before
    /// leaving the page in AfterSaveTeamData.
    /// </summary>
    public static readonly int TeachMissionTamePlace = 2;
    public static readonly int TeachMissionPlace = 100;
    public static readonly int TeachMissionTeam = -100;
    public static readonly int TeachGashaponSubstanceId = 90000;
    /// <summary>
    /// Seat that the "attack_poison" action attacks, and the only seat index OnAddBuff reacts to.
    /// </summary>
    private const int mTargetSeatIndex = 2;

    /// <summary>
    /// A wait step applies the skill ban buff from this many seconds before its end. For example,
    /// with a wait of 3, AddBanSkillBuff runs on every frame from 2.5 to 3 seconds.
    /// </summary>
    private const float mAddBanSkillOffsetTime = 0.5f;
    /// <summary>
    /// Static, so once one instance has waited for the teach table, OnLoadData returns at once for
    /// later instances.
    /// </summary>
    private static bool mIsLoaded = false;

    public bool IsStartMissionAfterMissionsComplete
    {
        get { return mIsStartMissionAfterMissionsComplete; }
    }

    private MonsterTrainUIComp PetTrainUIComp
    {
        // The lookup is cached only when the panel widget exists. While the panel is absent this
        // returns null and searches again on the next access.
        get
        {
            if (mMonsterTrainUIComp == null)
            {
                var baseUI = Cyterix.InstanceService<Cyterix.GuiService>.Instance.GetWidget("MonsterTrainUI_Panel");
                if (baseUI == null)
                    return null;

                mMonsterTrainUIComp = baseUI.GetComponent<MonsterTrainUIComp>();
            }

            return mMonsterTrainUIComp;
        }
    }

    public delegate void OnTeachFinishFunPtr();
    /// <summary>
    /// Invoked when a chain ends and GoToNextTeach does not move the mission event on instead.
    /// </summary>
    public OnTeachFinishFunPtr OnTeachFinish;

    /// <summary>
    /// Buff group id returned by AttackToPoison.AttackPet; OnAddBuff advances only when a buff with
    /// this group lands on mTargetSeatIndex.
    /// </summary>
    private int mTriggerBuffGroupId = 0;
    private Cyterix.TableService.Table mTeachTable = null;
    private teach.row mCurrentTeach = null;
    /// <summary>
    /// Wave number a wait_battle row is waiting for; 0 means no wave wait is pending.
    /// </summary>
    private int mWaitBattleWave = 0;
    private float mTimer;
    /// <summary>
    /// Seconds a wait row lasts, taken from ref_value; -1 means idle. mTimer counts toward it and
    /// is reset to 0 when the wait ends.
    /// </summary>
    private int mWaitTime = -1;
    private AttackToPoison mAttackToPoison = null;
    private buff.row mBanSkillBuff = null;
    private buff.row mAegisBuff = null;

    /// <summary>
    /// Set by actions that hand control elsewhere. At the end of a chain it keeps event handlers
    /// attached and stops the mission event from advancing; GoToNextTeach then clears it.
    /// </summary>
    private bool mIsSkipToNext = false;

    private Cyterix.ListBox mGashaponStoreListBox = null;
    private Cyterix.ListBox mTrainPetListBox = null;
    /// <summary>
    /// While true, TriggerTeach parks the row in mWaitTeach instead of running it.
    /// OnMainEffectFinish releases the row once one of three GUI states finishes.
    /// </summary>
    private bool mIsWaitMainEffect = false;
    private teach.row mWaitTeach = null;

    /// <summary>
    /// Set by OnAdventureStart. OnPlayerMissionsComplete then sends a start-mission request with
    /// mAdventureTeamId and clears this flag.
    /// </summary>
    private bool mIsStartMissionAfterMissionsComplete = false;
    private int mAdventureTeamId = 0;

    /// <summary>
    /// Makes AddEvent and RemoveEvent idempotent, so the UI handlers are never subscribed twice or
    /// removed when absent.
    /// </summary>
    private bool mAlreadyAddEvent = false;
    /// <summary>
    /// Static and shared across instances. When non-null, entering battle gives the aegis buff to
    /// the player's own seats.
    /// </summary>
    private static Integer mTeachSelectIndex = null;
    /// <summary>
    /// Set by the "break" action. GoToNextTeach consumes it and stops without following
    /// after_teach_id or running the end-of-chain steps.
    /// </summary>
    private bool mIsBreak = false;
    /// <summary>
    /// Id of the last row TriggerTeach recorded; TriggerTeach checks it while not logged in.
    /// </summary>
    private int mUsedTeachId = 0;
    private MonsterTrainUIComp mMonsterTrainUIComp = null;

    public Integer TeachSelectIndex
    {
        get { return mTeachSelectIndex; }
    }

    public void SetTeachSelectIndex(int index)
    {
        mTeachSelectIndex = index;
    }

    public void ClearTeachSelectIndex()
    {
        mTeachSelectIndex = null;
    }

    /// <summary>
    /// Set by the "buy_gashapon_confirm" action and cleared only by OnUnlockTeach.
    /// </summary>
    public bool IsLock { get; private set; }
    public bool IsTraceTeach { get; set; }

    public teach.row CurrentTeach
    {
        get { return mCurrentTeach; }
    }

    /// <summary>
    ///   主功能入口，背包、好友等
    /// </summary>
    /// <value><c>true</c> if allow main function button; otherwise, <c>false</c>.</value>
    public bool AllowMainFunctionBtn
    {
        // False only while the current player mission is TeachSelectBattleFriendMissionId. When
        // there is no current mission, it is true.
        get {
            //防止黑屏
            if(Cyterix.InstanceService<StageService>.Instance.CurrentPlayerMission != null &&
               Cyterix.InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id == TeachSelectBattleFriendMissionId)
            {
                //阻挡主功能表
                return false;
            }
            return true;
        }
    }
    /// <summary>
    ///   設定隊伍按鈕
    /// </summary>
    /// <value><c>true</c> if allow set party function button; otherwise, <c>false</c>.</value>
    public bool AllowSetPartyFunctionBtn
    {
        get {
            // The mission check runs only when the main buttons are allowed and a teach row is
            // active. During TeachPetRaisingMissionId it returns false; otherwise it falls back to
            // AllowMainFunctionBtn.
            if(AllowMainFunctionBtn && IsTeaching())
            {
                //選隊前需要按
                if(Cyterix.InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id ==
                   TeachPetRaisingMissionId)
                {
                    return false;
                }
            }

            return AllowMainFunctionBtn;
        }
    }

    /// <summary>
    ///   育成按鈕
    /// </summary>
    /// <value><c>true</c> if allow pet raising function button; otherwise, <c>false</c>.</value>
    public bool AllowPetRaisingFunctionBtn
    {
        get {
            // Has no teach-specific rule of its own and mirrors the main button state.
            return AllowMainFunctionBtn;
        }
    }
    /// <summary>
    ///   加好友按鈕
    /// </summary>
    /// <value><c>true</c> if allow social function button; otherwise, <c>false</c>.</value>
    public bool AllowSocialFunctionBtn
    {
        get {
            // Same rule as AllowSetPartyFunctionBtn: disabled while a teach row is active during
            // TeachPetRaisingMissionId.
            if(AllowMainFunctionBtn && IsTeaching())
            {
                if(false || 
                   //禁用好友按鈕
                   Cyterix.InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id ==
                   TeachPetRaisingMissionId)
                {
                    return false;
                }
            }

            return AllowMainFunctionBtn;
        }
    }

    /// <summary>
    ///   抽捉按鈕
    /// </summary>
    /// <value><c>true</c> if allow summon function button; otherwise, <c>false</c>.</value>
    public bool AllowSummonFunctionBtn
    {
        get {
            if(AllowMainFunctionBtn && IsTeaching())
            {
                //禁用按鈕
                if(Cyterix.InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id ==
                   TeachPetRaisingMissionId)
                {
                    return false;
                }
            }

            return AllowMainFunctionBtn;
        }
    }

    /// <summary>
    ///   背包按鈕
    /// </summary>
    /// <value><c>true</c> if allow back pack function button; otherwise, <c>false</c>.</value>
    public bool AllowBackPackFunctionBtn
    {
        get {
            if(AllowMainFunctionBtn && IsTeaching())
            {
                //禁用按鈕
                if(Cyterix.InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id ==
                   TeachPetRaisingMissionId)
                {
                    return false;
                }
            }
            return AllowMainFunctionBtn;
        }
    }

    protected override void OnConstructor()
    {
        // Only gets the table handle here; the rows are waited for in OnLoadData, and Find needs
        // them loaded.
        mTeachTable = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(teach));
        IsLock = false;
    }

    protected override System.Collections.IEnumerator OnLoadData()
    {
        if(mIsLoaded)
            yield break;

        // mIsLoaded is set only after the table finishes loading, so a load that never finishes
        // leaves later calls waiting as well.
        yield return StartCoroutine(mTeachTable.WaitForLoad());
        mIsLoaded = true;
    }

    protected override void OnInit()
    {
        // Each subscription is made only if its service exists. OnCompDestroy removes the same
        // handlers under the same checks.
        if(!Cyterix.InstanceService<BattleService>.IsNull())
        {
            Cyterix.InstanceService<BattleService>.Instance.OnChangeSeat += OnChangeSeat;
            Cyterix.InstanceService<BattleService>.Instance.OnChangePeriodHandle += OnChangePeriodHandle;
        }

        if(!Cyterix.InstanceService<StageService>.IsNull())
        {
            Cyterix.InstanceService<StageService>.Instance.OnGetPlaceMission += OnGetPlaceMission;
            Cyterix.InstanceService<StageService>.Instance.OnPlayerMissionsComplete += OnPlayerMissionsComplete;
        }
    }

    protected override void OnCompDestroy()
    {
        if(!Cyterix.InstanceService<BattleService>.IsNull())
        {
            Cyterix.InstanceService<BattleService>.Instance.OnChangeSeat -= OnChangeSeat;
            Cyterix.InstanceService<BattleService>.Instance.OnChangePeriodHandle -= OnChangePeriodHandle;
        }

        if(!Cyterix.InstanceService<StageService>.IsNull())
        {
            Cyterix.InstanceService<StageService>.Instance.OnGetPlaceMission -= OnGetPlaceMission;
            Cyterix.InstanceService<StageService>.Instance.OnPlayerMissionsComplete -= OnPlayerMissionsComplete;
        }

        // Also detaches the UI handlers that StartTeach attached, if they are still attached.
        RemoveEvent();
    }

    protected override void OnUpdate(float dt)
    {
        // Two independent waits share this update: a battle wave wait and a timed wait.
        if(mWaitBattleWave > 0)
        {
            // All three checks must pass in the same frame. For example, with ref_value 2 the row
            // advances on the first frame that is in the Battle period while NowWave is 2.
            if(Cyterix.InstanceService<BattleService>.IsNull())
                return;

            if(Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType != BattlePeriodType.Battle)
                return;

            if(mWaitBattleWave != Cyterix.InstanceService<BattleService>.Instance.NowWave)
                return;

            mWaitBattleWave = 0;
            GoToNextTeach(mCurrentTeach);
        }

        if(mWaitTime >= 0)
        {
            // With a battle service present, the timer pauses outside the Battle period. With no
            // battle service, it runs on every frame.
            if (!Cyterix.InstanceService<BattleService>.IsNull() && Cyterix.InstanceService<BattleService>.Instance.CurrentPeriodType
                != BattlePeriodType.Battle)
                return;

            mTimer += dt;
            // For example, with mWaitTime 3 the ban buff is added on each frame from mTimer 2.5
            // until 3.
            if (!Cyterix.InstanceService<BattleService>.IsNull() && mTimer >= mWaitTime - mAddBanSkillOffsetTime)
            {
                AddBanSkillBuff();
            }

            if(mTimer >= mWaitTime)
            {
                // The ban is removed before advancing, so the next row starts with the player's
                // seats free of it.
                if(!Cyterix.InstanceService<BattleService>.IsNull())
                
                    RemoveBanSkillBuff();
                
                // Resetting to -1 before GoToNextTeach lets the next row set a new wait without
                // this block firing again.
                mWaitTime = -1;
                mTimer = 0;
                GoToNextTeach(mCurrentTeach);
            }
        }
    }

    public bool IsTeaching()
    {
        return mCurrentTeach != null;
    }

    /// <summary>
    /// Reads mCurrentTeach directly, so call it only while IsTeaching() is true.
    /// </summary>
    public teach.Type GetCurrentTeachType()
    {
        return mCurrentTeach.teach_type;
    }

    /// <summary>
    /// With no argument, the check applies to the current row, and it is false when nothing is
    /// active.
    /// </summary>
    public bool IsAdventureTeach(teach.row row = null)
    {
        if(row == null)
            row = mCurrentTeach;
        
        return CheckAction(row, "place_click");
    }

    public bool IsMainMenuClick(teach.row row = null)
    {
        if (row == null)
            row = mCurrentTeach;

        return CheckAction(row, "main_menu_click");
    }

    /// <summary>
    /// Returns false for a null row, so the callers above are false outside a teach.
    /// </summary>
    private bool CheckAction(teach.row row, string action)
    {
        if (row == null)
            return false;

        return row.action == action ? true : false;
    }

    /// <summary>
    /// An unknown id is logged and ignored before any handler is attached or any UI changes.
    /// </summary>
    public void StartTeach(int teach_id)
    {
        var row = mTeachTable.Find(teach_id) as teach.row;
        if(row == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.TeachService, CyterixDebug.Level.Log,
                          "TeachService : StartTeach => Start Teach Failed, teach_id id = " + teach_id, null, true);
            return;
        }

        // Handlers are attached before the row is triggered, so the first mask row can already
        // react to clicks.
        AddEvent();
        if (IsAdventureTeach(row) || IsMainMenuClick(row))
        {
            // Unless the place select page is already shown, it sets the area and sends an
            // adventure request with no callback before the row is triggered.
            if(MenuMainUIComp.Instance.CurrentPage != MenuMainUIComp.PageType.PlaceSelectUIVisible)
            {
                Cyterix.InstanceService<StageService>.Instance.SelectedAreaId = TeachMissionTamePlace;
                Cyterix.InstanceService<StageService>.Instance.SendStartAdventureRequest(null);
            }

            // The map position reset runs only for place_click rows, not for main_menu_click rows.
            if(row.action == "place_click" &&
               GameUIEvent.OnResetPlaceMapPos != null)
            {
                GameUIEvent.OnResetPlaceMapPos();
            }
        }
        else if (row.action == "train_tab_click")
        {
            //育成教學
            MenuMainUIComp.Instance.SelectedPlayerItemRow = null;
            // The train items are loaded asynchronously, and the row is triggered inside the
            // callback. The return after this call keeps TriggerTeach from also running
            // synchronously.
            Cyterix.InstanceService<PlayerItemService>.Instance.GetPlayerItem(ItemType.train, ((list) => {
                // The page changes unless the train info page is already current; then the info UI
                // opens, if the panel exists.
                if (MenuMainUIComp.Instance.CurrentPage != MenuMainUIComp.PageType.MonsterTrainInfoUIVisible)
                {
                    MenuMainUIComp.Instance.SaveAndChangePage(
                        MenuMainUIComp.PageType.MonsterTrainUIVisible
                        , MenuMainUIComp.MainUIEffectState.None
                        , MenuMainUIComp.MainUIEffectState.None
                        , true);
                }

                if ((PetTrainUIComp != null)){
                    PetTrainUIComp.OpenTrainInfoUI();
                }

                TriggerTeach(row);
            }));
            return;
        }

        TriggerTeach(row);
    }

    public void ClearTeach()
    {
        // Drops the active row without running its action or any successor, and detaches the UI
        // handlers.
        mCurrentTeach = null;
        RemoveEvent();
        mIsSkipToNext = false;
    }

    /// <summary>
    /// Builds the tutorial NPC team from a config string. Each entry must parse to at least three
    /// ints: pet id, level and NPC param id. Any extra values are ignored.
    /// </summary>
    public CyterixSTL.Dictionary<int, PetData> GetTeachBattleTeam()
    {
        var result = new CyterixSTL.Dictionary<int, PetData>();
        var data_str = Cyterix.Singleton<MiscellaneousService>.Instance.GetValue<string>(MiscellaneousConfig.TeachMissionNpcPetIds);
        var str_array = CyterixConvert.ToStringArray(data_str);
        for(int i = 0, imax = str_array.Length; i < imax; ++i)
        {
            var param = CyterixConvert.ToIntArray(str_array[i]);
            // A short entry is logged and skipped, and its key is left unused.
            if(param.Length < 3)
            {
                CyterixDebug.Log(CyterixDebug.Type.TeachService, CyterixDebug.Level.Error,
                              string.Format("npc pet data length < 3. data: {0}", str_array[i]), null, true);
                
                continue;
            }

            int pet_id = param[0];
            int level = param[1];
            int param_id = param[2];
            var pet_row = Cyterix.InstanceService<PetService>.Instance.GetPetTableRow(pet_id);
            var param_row = Cyterix.InstanceService<NpcPetService>.Instance.GetNpcPetParam(param_id);
            // Both the pet row and the NPC param row must exist, or the entry is logged and
            // skipped.
            if(pet_row == null || param_row == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.TeachService, CyterixDebug.Level.Error,
                              string.Format("pet row is null? {0} / pet id: {1} / param row is null? {2} / npc pet param id: {3}",
                                            pet_row == null, pet_id, param_row == null, param_id), null, true);
                continue;
            }

            // Keys and positions come from the entry's place in the list. For example, the second
            // entry (i = 1) gets key 2 and position 200, even if the first entry was skipped.
            int pos = (i + 1) * 100;
            result.Add(i + 1, new PetData(pet_row, param_row, level, pos));
        }

        return result;
    }

    /// <summary>
    /// Any handler added here needs a matching removal in RemoveEvent, because both methods share
    /// the one mAlreadyAddEvent flag.
    /// </summary>
    private void AddEvent()
    {
        if(mAlreadyAddEvent)
            return;

        mAlreadyAddEvent = true;

        GameUIEvent.OnPetSelected += OnPetSelected;
        GameUIEvent.OnMainFunctionClick += OnMainFunctionClick;

        GameUIEvent.OnAddBuff += OnAddBuff;
        GameUIEvent.OnMainEffectFinish += OnMainEffectFinish;
        GameUIEvent.OnBuyGashaponClick += OnBuyGashaponClick;
        GameUIEvent.OnBuyGashaponConfirm += OnBuyGashaponConfirm;
        GameUIEvent.OnUnlockTeach += OnUnlockTeach;
        GameUIEvent.OnAddGashaponStore += OnAddGashaponStore;

        GameUIEvent.OnTeamPetClick += OnTeamPetClick;
        GameUIEvent.OnBackpackPetClick += OnBackpackPetClick;
        GameUIEvent.OnAdventureSelect += OnAdventureSelect;
        GameUIEvent.OnAdventureConfirm += OnAdventureConfirm;
        GameUIEvent.OnFriendConfirm += OnFriendConfirm;
        GameUIEvent.OnAdventureStart += OnAdventureStart;

        GameUIEvent.OnTrainItemClick += OnTrainItemClick;
        GameUIEvent.OnTrainTabClick += OnTrainTabClick;
        GameUIEvent.OnReinforceItemClick += OnReinforceItemClick;

        GameUIEvent.OnTrainFoodItemClick += OnTrainFoodItemClick;
        GameUIEvent.OnTrainFoodConfirm += OnTrainFoodConfirm;
        GameUIEvent.OnSkillUp += OnSkillUp;
        GameUIEvent.OnTrainUiSetting += OnTrainUiSetting;
        GameUIEvent.OnDictionaryClick += OnDictionaryClick;
    }

    private void RemoveEvent()
    {
        if (!mAlreadyAddEvent)
            return;

        mAlreadyAddEvent = false;
        GameUIEvent.OnPetSelected -= OnPetSelected;
        GameUIEvent.OnMainFunctionClick -= OnMainFunctionClick;

        GameUIEvent.OnAddBuff -= OnAddBuff;
        GameUIEvent.OnMainEffectFinish -= OnMainEffectFinish;
        GameUIEvent.OnBuyGashaponClick -= OnBuyGashaponClick;
        GameUIEvent.OnBuyGashaponConfirm -= OnBuyGashaponConfirm;
        GameUIEvent.OnUnlockTeach -= OnUnlockTeach;
        GameUIEvent.OnAddGashaponStore -= OnAddGashaponStore;

        GameUIEvent.OnTeamPetClick -= OnTeamPetClick;
        GameUIEvent.OnBackpackPetClick -= OnBackpackPetClick;
        GameUIEvent.OnAdventureSelect -= OnAdventureSelect;
        GameUIEvent.OnAdventureConfirm -= OnAdventureConfirm;
        GameUIEvent.OnFriendConfirm -= OnFriendConfirm;
        GameUIEvent.OnAdventureStart -= OnAdventureStart;

        GameUIEvent.OnTrainItemClick -= OnTrainItemClick;
        GameUIEvent.OnTrainTabClick -= OnTrainTabClick;
        GameUIEvent.OnReinforceItemClick -= OnReinforceItemClick;

        GameUIEvent.OnTrainFoodItemClick -= OnTrainFoodItemClick;
        GameUIEvent.OnTrainFoodConfirm -= OnTrainFoodConfirm;
        GameUIEvent.OnSkillUp -= OnSkillUp;
        GameUIEvent.OnTrainUiSetting -= OnTrainUiSetting;
        GameUIEvent.OnDictionaryClick -= OnDictionaryClick;
    }

    private void TriggerTeach(teach.row teach_row)
    {
        // While not logged in, a row whose id is lower than the last one used is ignored. For
        // example, after row 105, a trigger for row 103 does nothing.
        if (/*テスト用*/!Cyterix.InstanceService<Cyterix.SmartFoxService>.Instance.IsLogin && 
            mUsedTeachId > teach_row.id)
            return;

        // The row is parked here; OnMainEffectFinish triggers it later and clears mWaitTeach.
        if(mIsWaitMainEffect)
        {
            mWaitTeach = teach_row;
            return;
        }

        // Listeners receive the current mission id and the new row id before the row becomes
        // current.
        if(GameUIEvent.OnTriggerTeach != null)
            GameUIEvent.OnTriggerTeach(Cyterix.InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id, teach_row.id);

        // The row becomes current before the switch, because story callbacks and immediate
        // advances read mCurrentTeach.
        mCurrentTeach = teach_row;
        switch(teach_row.teach_type)
        {
            case teach.Type.dialog:
            case teach.Type.mask:
            case teach.Type.u_mask:
            // dialog and mask rows pause battle in the TeachDialog period, while u_mask rows leave
            // battle running. OnTeachDialogFinish uses the same test to restore Battle.
            if(!Cyterix.InstanceService<BattleService>.IsNull() && teach_row.teach_type != teach.Type.u_mask)
            {
                Cyterix.InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.TeachDialog);
            }

            var adv_type = Cyterix.InstanceService<AdvSystemService>.Instance.GetAdvType(teach_row.teach_type);
            // Dialogs finish through this callback, and mask rows can also finish earlier through
            // TriggerMaskAction, which calls the same OnTeachDialogFinish.
            Cyterix.InstanceService<AdvSystemService>.Instance.LoadStory(teach_row.ref_value, true, OnTeachDialogFinish, adv_type);
            break;

            case teach.Type.wait_battle:
            // OnUpdate polls for this wave number.
            mWaitBattleWave = teach_row.ref_value;
            break;

            case teach.Type.wait:
            // A value in whole seconds, which OnUpdate counts down with the frame delta.
            mWaitTime = teach_row.ref_value;
            break;
            
            case teach.Type.custom:
            OnTriggerCustomTeach(teach_row);
            break;
            
            case teach.Type.none:
            // Advances at once, so a run of none rows is walked through recursively within this
            // single call.
            GoToNextTeach(mCurrentTeach);
            break;
        }

        // Recorded for the ordering check at the top of this method.
        mUsedTeachId = teach_row.id;
    }

    private void OnTriggerCustomTeach(teach.row teach_row)
    {
        // Only key 1 does anything (it loads a layout); other keys leave the row current with
        // nothing to advance it.
        int key = teach_row.ref_value;
        switch (key)
        {
            case 1:
                {
                    Cyterix.InstanceService<Cyterix.LayoutService>.Instance.LoadLayout("PetsChooseOne");
                }
                break;
        }
    }

    private void GoToNextTeach(teach.row teach_row)
    {
        // A row that names itself as its successor is logged and left current, and its action is
        // not run.
        if(teach_row.id == teach_row.after_teach_id)
        {
            CyterixDebug.Log(CyterixDebug.Type.TeachService, CyterixDebug.Level.Log,
                          "TeachService : StartTeach => Go To Next Teach Failed, teach_row id = " + teach_row.id, null, true);
            return;
        }

        // The finished row's action runs first, because it can set mIsBreak, mIsSkipToNext or
        // mIsWaitMainEffect, and these change what follows.
        TriggerTeachAction(teach_row.action, teach_row.value);
        
        if(mIsBreak)
        {
            mIsBreak = false;
            return;
        }

        // A missing successor ends the chain. A present one is triggered, and may be parked if the
        // action just set mIsWaitMainEffect.
        var row = mTeachTable.Find(teach_row.after_teach_id) as teach.row;
        if(row != null)
        {
            TriggerTeach(row);
        }
        else
        {
            mCurrentTeach = null;
            if(!mIsSkipToNext)
            {
                RemoveEvent();
            }
            // When the current mission event is a Teach event and no skip is set, the mission
            // event moves on and OnTeachFinish is not invoked.
            if(Cyterix.Singleton<MissionEventService>.Instance.RealCurrentMissionEvent.type ==
               MissionEventType.Teach && !mIsSkipToNext)
            {
                Cyterix.Singleton<MissionEventService>.Instance.ChangeToNextEvent();
            }
            else if(OnTeachFinish != null)
            {
                OnTeachFinish.Invoke();
            }
            mIsSkipToNext = false;

            // Removes the filter that OnTrainUiSetting installed on the train pet list.
            if(mTrainPetListBox != null)
            {
                mTrainPetListBox.ActiveFilter = false;
                mTrainPetListBox.Filter = null;
            }
            
        }
    }

    private void OnTeachDialogFinish()
    {
        // For a "close_event" dialog, the one-shot close handler is invoked and then cleared, and
        // AfterSaveTeamData starts by name.
        if(mCurrentTeach.teach_type == teach.Type.dialog &&
           mCurrentTeach.action == "close_event" && GameUIEvent.OnTeachDialogClose != null)
        {
            GameUIEvent.OnTeachDialogClose();
            GameUIEvent.OnTeachDialogClose = null;
            StartCoroutine("AfterSaveTeamData");
        }

        // Reverses the TeachDialog period set in TriggerTeach; u_mask rows never changed it.
        if(!Cyterix.InstanceService<BattleService>.IsNull() && mCurrentTeach.teach_type != teach.Type.u_mask)
        {
            Cyterix.InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle);
        }
        
        // The story is closed before advancing, so the next row can load its own story.
        var adv_type = Cyterix.InstanceService<AdvSystemService>.Instance.GetAdvType(mCurrentTeach.teach_type);
        Cyterix.InstanceService<AdvSystemService>.Instance.CloseStory(adv_type);
        GoToNextTeach(mCurrentTeach);
    }

    private void TriggerTeachAction(string action, int value)
    {
        // Runs when a row is left, with that row's action and value.
        switch(action)
        {
            case "anger":
            // RemoveAegisBuff clears the aegis only from the opponent seats before
            // SetToAnger(value).
            RemoveAegisBuff();
            if(!Cyterix.InstanceService<BattleService>.IsNull())
            {
                Cyterix.InstanceService<BattleService>.Instance.SetToAnger(value);
            }
            break;

            case "luck_soul_stop":
            if(LuckySoulSystemUIComp.Instance != null)
            {
                LuckySoulSystemUIComp.Instance.StopLuckySoul();
            }
            break;

            case "luck_soul_new":
            if(LuckySoulSystemUIComp.Instance != null)
            {
                LuckySoulSystemUIComp.Instance.GenerateLuckySoulImmediately();
            }
            break;

            case "attack_poison":
            // Created on first use and kept for later rows. The returned group id is what
            // OnAddBuff waits for.
            if(mAttackToPoison == null)
            {
                mAttackToPoison = new AttackToPoison();
            }
            mTriggerBuffGroupId = mAttackToPoison.AttackPet(mTargetSeatIndex);
            break;
            
            case "buff_poison":
            {
                // Closes the story for the current row's teach type without advancing.
                var adv_type = Cyterix.InstanceService<AdvSystemService>.Instance.GetAdvType(mCurrentTeach.teach_type);
                Cyterix.InstanceService<AdvSystemService>.Instance.CloseStory(adv_type);
            }
            break;

            case "ban_skill":
            AddBanSkillBuff();
            break;

            case "battlePet_swap":
            // Removes the aegis from the opponents and the skill ban from the player's own seats.
            RemoveAegisBuff();
            RemoveBanSkillBuff();
            break;

            case "buy_gashapon_confirm":
            // Locks the teach until OnUnlockTeach. The skip flag keeps the handlers attached at
            // the end of the chain, so that unlock event can still arrive.
            IsLock = true;
            mIsSkipToNext = true;
            break;

            case "main_menu_click":
            // For values 2, 3 and 4, the next row is parked until a main page effect finishes;
            // only value 2 also sets the skip flag.
            if(value == 4 || value == 3
               || value == 2)
            {
                mIsWaitMainEffect = true;
                if (value == 2)
                {
                    mIsSkipToNext = true;
                }

            }
            break;

            case "save_train":
            // Unhooks the handlers and marks the skip before saving, but only when a training pet
            // exists.
            var monster_data = PetTrainUIComp.TrainingPet;
            if(monster_data != null)
            {
                RemoveEvent();
                mIsSkipToNext = true;
                monster_data.petData.SaveTrain();
            }
            break;

            case "train_tab_click":
            // Only value 1 detaches the handlers and marks the skip.
            if(value == 1)
            {
                RemoveEvent();
                mIsSkipToNext = true;
            }
            break;

            case "train_item_click":
            // The next row is parked until OnMainEffectFinish reports one of its three states.
            mIsWaitMainEffect = true;
            break;

            case "break":
            mIsBreak = true;
            break;
        }
    }

    private System.Collections.IEnumerator AfterSaveTeamData()
    {
        // Yields every frame until both the mission end response and the team save response have
        // arrived.
        while(Cyterix.InstanceService<StageService>.Instance.IsWaitMissionEndResponse ||
              Cyterix.InstanceService<PlayerPetService>.Instance.IsWaitSavePlayerPetTeamDataResponse)
        {
            yield return false;
        }
        // Set before navigating back, so the next triggered row waits for the page effect to
        // finish.
        mIsWaitMainEffect = true;
        
        //	冒険
        Cyterix.InstanceService<StageService>.Instance.SelectedAreaId = TeachMissionTamePlace;
        // Returns to the main UI, fading in and then reopening the normal and main function UIs.
        MenuMainUIComp.Instance.Back(MenuMainUIComp.MainUIEffectState.FadeIn
                                        , MenuMainUIComp.MainUIEffectState.FadeOutAndOpenNormalityUIAndMainFunctionUI);
    }

    private void OnChangePeriodHandle(BattlePeriodType periodType)
    {
        // Reacts only to entering battle. The first battle mission gives the aegis to both sides;
        // otherwise a set select index gives it to the player's own seats only.
        if(periodType != BattlePeriodType.EnterBattle)
            return;

        if(Cyterix.InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id ==
           TeachFirstBattleMissionId)
        {
            AddAegisBuff(true);
        }
        else if(mTeachSelectIndex != null)
        {
            AddAegisBuff(false);
        }
    }

    private void ChangeBuffOfSeats(bool is_add, bool is_self, buff.row buff_row)
    {
        // A null buff row does nothing; for example, removing the skill ban before it was ever
        // added.
        if(buff_row == null)
            return;

        var seats = is_self ? Cyterix.InstanceService<BattleService>.Instance.SelfBattleSeats :
            Cyterix.InstanceService<BattleService>.Instance.OpponentBattleSeats;

        // Null seats are skipped. Added buffs are applied at once through ImmediatelyAddBuff
        // rather than queued.
        foreach(var seat in seats)
        {
            if(seat == null)
                continue;

            if(is_add)
            {
                seat.AddBuff(null, buff_row, BaseBattleBuff.TriggerType.SpecialSkill);
                seat.BattleBuffList.ImmediatelyAddBuff();
            }
            else
            {
                seat.RemoveBuffImmediate(buff_row, BaseBattleBuff.TriggerType.SpecialSkill);
            }
        }
    }

    private void AddBanSkillBuff()
    {
        // Built once in memory and reused for every add and remove.
        if(mBanSkillBuff == null)
        {
            mBanSkillBuff = new buff.row(); 
            mBanSkillBuff.id = -1;
            mBanSkillBuff.buff_type = buff.Type.BanSkill;
            mBanSkillBuff.duration_count = 1;
        }

        ChangeBuffOfSeats(true, true, mBanSkillBuff);
    }

    private void RemoveBanSkillBuff()
    {
        ChangeBuffOfSeats(false, true, mBanSkillBuff);
    }
    private void AddAegisBuff(bool include_enemy)
    {
        // Like the ban buff, built once and shared by AddAegisBuff and RemoveAegisBuff.
        if(mAegisBuff == null)
        {
            mAegisBuff = new buff.row();
            mAegisBuff.id = -2;
            mAegisBuff.buff_type = buff.Type.Aegis;
            mAegisBuff.buff_value = 100;
            mAegisBuff.trigger_time = 0.5f;
        }

        ChangeBuffOfSeats(true, true, mAegisBuff);
        if(include_enemy)
        {
            ChangeBuffOfSeats(true, false, mAegisBuff);
        }
    }

    /// <summary>
    /// Removes the aegis only from the opponent seats; the player's own seats keep it.
    /// </summary>
    private void RemoveAegisBuff()
    {
        ChangeBuffOfSeats(false, false, mAegisBuff);
    }

    private bool TrainPetListBoxFilter(object userdata)
    {
        // Null entries pass the filter; otherwise only the main pet passes. The cast assumes that
        // the entries are MonsterData.
        if(userdata == null)
            return true;

        var monster_data = (MonsterData)userdata;
        if(monster_data.petData.PetRow.id == PlayerPetService.MainPetId)
            return true;

        return false;
    }

    private void TriggerMaskAction(string action, int value)
    {
        // Advances only when the current row's action equals this event and its value matches.
        // int.MaxValue accepts any value. For example, with a row of team_pet_click and value 3,
        // OnTeamPetClick(3) advances but OnTeamPetClick(2) does not.
        if(mCurrentTeach == null)
            return;

        if(mCurrentTeach.action != action)
            return;

        if(mCurrentTeach.value != value && value != int.MaxValue)
            return;

        OnTeachDialogFinish();
    }

    private void OnPetSelected(BattlePetComp petComp, int index)
    {
        // The index is shifted by one, so the first pet matches a row value of 1.
        TriggerMaskAction("battlePet_click", index + 1);
    }

    private void OnChangeSeat(int sourceIdx, int targetIdx)
    {
        // Both indices are checked; the second check uses whichever row is current after the first
        // has matched and advanced.
        TriggerMaskAction("battlePet_swap", sourceIdx);
        TriggerMaskAction("battlePet_swap", targetIdx);
    }

    private void OnMainFunctionClick(MainFunctionUIComp.FunctionButton functionButton)
    {
        TriggerMaskAction("main_menu_click", (int)functionButton);
    }

    private void OnAddBuff(int seat_index, BaseBattleBuff baseBattleBuff)
    {
        if(mCurrentTeach == null)
            return;

        // The advance is delayed by the current row's value; the lambda reads mCurrentTeach at the
        // time it runs.
        if(seat_index == mTargetSeatIndex && mTriggerBuffGroupId == baseBattleBuff.BuffGroupRow.id)
        {
            DelayMethod(() =>
                {
                    GoToNextTeach(mCurrentTeach);
                }, mCurrentTeach.value);
        }
    }

    private void OnMainEffectFinish(Cyterix.GuiState guiState)
    {
        if(!mIsWaitMainEffect)
            return;

        // Only these three GUI states release the parked row; other effect finishes keep waiting.
        if(guiState == Cyterix.GuiState.MaintancePanel
           || guiState == Cyterix.GuiState.BreedEvolutionUI
           || guiState == Cyterix.GuiState.MonsterPokedexUIVisible)
        {
            mIsWaitMainEffect = false;
            TriggerTeach(mWaitTeach);
            mWaitTeach = null;
        }
    }

    private void OnBuyGashaponClick(int gashapon_store_id)
    {
        TriggerMaskAction("buy_gashapon_click", int.MaxValue);
    }

    private void OnBuyGashaponConfirm(int gashapon_store_id)
    {
        TriggerMaskAction("buy_gashapon_confirm", int.MaxValue);
    }

    private void OnUnlockTeach()
    {
        // Ignored unless "buy_gashapon_confirm" set the lock.
        if(!IsLock)
            return;

        IsLock = false;
        mIsSkipToNext = false;
        // The handlers are detached only when a gashapon list box was captured; the lock and skip
        // are cleared in either case.
        if(mGashaponStoreListBox != null)
        {
            mGashaponStoreListBox = null;
            RemoveEvent();
        }
        MenuMainUIComp.Instance.Back(MenuMainUIComp.MainUIEffectState.FadeIn
                                     , MenuMainUIComp.MainUIEffectState.FadeOutAndOpenNormalityUIAndMainFunctionUI
                                     , true);

        // Returns to the main UI and then starts the teach mission through StageService.
        Cyterix.InstanceService<StageService>.Instance.StartTeachMission();
    }

    private void OnAddGashaponStore(Cyterix.ListBox listBox)
    {
        if(mCurrentTeach == null)
            return;

        // Returns only when both conditions hold, so the list box is kept when the action is
        // main_menu_click or the value is 4.
        if(mCurrentTeach.action != "main_menu_click" && mCurrentTeach.value !=
           4)
            return;

        mGashaponStoreListBox = listBox;
    }

    private void OnTeamPetClick(int index)
    {
        TriggerMaskAction("team_pet_click", index);
    }

    private void OnBackpackPetClick(int index)
    {
        TriggerMaskAction("backpack_pet_click", index);
    }

    private void OnGetPlaceMission()
    {
        // The selected place id is the value compared against the row.
        TriggerMaskAction("place_click", Cyterix.InstanceService<StageService>.Instance.SelectedPlaceId);
    }

    private void OnAdventureSelect(int mission_id)
    {
        // The mission id is not compared; any adventure selection matches.
        TriggerMaskAction("adventure_select", int.MaxValue);
    }

    private void OnAdventureConfirm()
    {
        TriggerMaskAction("adventure_confirm", 0);
    }

    private void OnFriendConfirm()
    {
        TriggerMaskAction("friend_confirm", 0);
    }

    public void OnAdventureStart(int team_id)
    {
        if(mCurrentTeach == null)
            return;

        // The row advances now, and the mission start request waits for OnPlayerMissionsComplete.
        if(mCurrentTeach.action != "adventure_start")
            return;

        mIsStartMissionAfterMissionsComplete = true;
        mAdventureTeamId = team_id;
        OnTeachDialogFinish();
    }

    public void OnTrainItemClick()
    {
        TriggerMaskAction("train_item_click", 0);
    }

    public void OnTrainTabClick(int index)
    {
        TriggerMaskAction("train_tab_click", index);
    }

    public void OnReinforceItemClick(int index)
    {
        TriggerMaskAction("reinforce_click", int.MaxValue);
    }

    public void OnDictionaryClick()
    {
        TriggerMaskAction("dictionary_click", 0);
    }

    private void OnPlayerMissionsComplete(
        player_mission.row row, bool is_show_battle_clearing_ui, bool is_raids)
    {
        // Acts only after OnAdventureStart. It detaches the handlers and starts the current
        // mission with the remembered team.
        if(!mIsStartMissionAfterMissionsComplete)
            return;

        RemoveEvent();
        mIsStartMissionAfterMissionsComplete = false;
        Cyterix.InstanceService<StageService>.Instance.SendStartMissionRequest(mAdventureTeamId,
                                                           Cyterix.InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id, false);
    }

    private void OnTrainFoodItemClick(int index)
    {
        TriggerMaskAction("food_item_click", index);
    }

    private void OnTrainFoodConfirm()
    {
        TriggerMaskAction("train_food_confirm", 0);
    }

    private void OnSkillUp()
    {
        TriggerMaskAction("skill_up", 0);
    }

    private void OnTrainUiSetting(Cyterix.ListBox listBox)
    {
        if(mCurrentTeach == null)
            return;

        // && binds tighter than ||, so the filter is set for a main_menu_click row with value 3 or
        // for any train_tab_click row. GoToNextTeach removes it when the chain ends.
        if(mCurrentTeach.action == "main_menu_click" && mCurrentTeach.value == 3
           || mCurrentTeach.action == "train_tab_click")
        {
            mTrainPetListBox = listBox;
            mTrainPetListBox.Filter = TrainPetListBoxFilter;
            mTrainPetListBox.ActiveFilter = true;
        }
    }
}
