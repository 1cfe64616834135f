/*
 * Drives the on-screen side of one battle pet: it loads the pet model and its cutscenes, listens
 * to the events raised by the sibling BattlePetComp, and plays cutscenes, animations and effects
 * in response. Progress is tracked on two levels: an ActionState for the whole task (attack, heal,
 * move, lazy, defend) and an ActionClip for the segment now running. Nearly every cutscene is
 * started with PlayCutsceneFinish as its callback, and that method dispatches on the state to the
 * next step. Attacks and heals are finished by repeated calls to AttackAction. Seat changes share
 * BattleService lists of free front seats and waiting pets with the other pets, and IsPeriodLock
 * and IsBattleFinishLock are raised while work runs and lowered when it ends.
 */
using UnityEngine;
using System;
using System.Collections;
using Cyterix;
using CyterixSTL;

public class BattlePetEffectComp : AdvanceComponent, ICutsceneActionData
{
    #region Parameter

    /// <summary>
    /// Segment that is playing or last finished. ChangeConnectObjAndPlayCutscene ignores a request
    /// whose clip equals this value, so callers reset it to None before they want the same clip
    /// again.
    /// </summary>
    private ActionClip mNowActionClip = ActionClip.None;
    /// <summary>
    /// Task the pet is carrying out. PlayCutsceneFinish switches on it to decide which step handler
    /// runs after each cutscene.
    /// </summary>
    private ActionState mNowActionState = ActionState.None;
    private ActionState mNextActionState = ActionState.None;
    /// <summary>
    /// Count of load requests still pending. Each request increments it and each load callback
    /// decrements it. When it reaches zero, CheckLoadComplete releases the period lock taken in
    /// OnConstructor.
    /// </summary>
    private int mWaitLoadResouceCount = 0;
    /// <summary>
    /// Seat index the pet held before its current move, or -1 when unset. OnChangeSeat only fills
    /// it while negative. It names the turn-back cutscene and is the seat handed to
    /// AddAndCheckFreeSeat once a move outside finishes.
    /// </summary>
    private int mPreSeatIdx = -1;
    /// <summary>
    /// Set when a move is requested while a cutscene, attack or earlier move is still running.
    /// EndFight, MoveInsideAction and PlayMoveOutsideCutscene read it to run the deferred move
    /// after the current work.
    /// </summary>
    private bool mIsWaitMove = false;
    /// <summary>
    /// Previous seat that OnChangeSeat saw while the pet was already moving. MoveInsideAction
    /// replays the seat change with it once the move in has finished.
    /// </summary>
    private int mSeatIdxWhenWaitting = -1;
    /// <summary>
    /// The self-side pet in seat 2, which PlayFriendUltraChangeSeat pushes out to make room.
    /// </summary>
    private BattlePetComp mFriendUltraChangeSeatPet = null;
    private BattlePetComp mBattlePetComp;
    private AnimationPlayer mAnimPlayer;

    /// <summary>
    /// True from the moment AtkMove moves the pet forward until it has moved back or has been moved
    /// outside. While true, the pet is away from its seat, so the turn-round and move-outside
    /// cutscene roots are offset.
    /// </summary>
    public bool mIsAtkPos = false;
    /// <summary>
    /// Turn-round cutscene roots keyed by front seat 1 to 3, filled in OnLoadCutsceneComplete.
    /// PlayTurnRound indexes it with UISeatIdx, so it expects a front seat that is already in the
    /// dictionary.
    /// </summary>
    private CyterixSTL.Dictionary<int,GameObject> mTurnRoundCutsceneList;
    /// <summary>
    /// Move-outside cutscene roots keyed by front seat 1 to 3. PlayMoveOutsideCutscene repositions
    /// the entry for UISeatIdx before playing it.
    /// </summary>
    private CyterixSTL.Dictionary<int,GameObject> mChangeSeatOutsideCutsceneList;
    /// <summary>
    /// Set by CheckCameraShock when the skill has a positive shock interval. PlayHit stops the
    /// looping shake just before the last hit and clears the flag.
    /// </summary>
    private bool mIsCameraShockLooping = false;
    private bool mIsCoopSkillTarget = false;

    private GameObject mModelObj = null;
    private GameObject mFxDefObj = null;
    private GameObject mFxUseSkillObj = null;
    /// <summary>
    /// Two cached state effects, one for buffs and one for debuffs, indexed by
    /// CyterixConvert.ToInt(isBuff). Created on first show and reused afterwards.
    /// </summary>
    private FxComponent[] mFxBuffStateObjs = null;
    /// <summary>
    /// Cutscene most recently started by this pet. OnCompDestroy clears its action data so the
    /// cutscene keeps no link back to a destroyed component.
    /// </summary>
    private CutsceneService.CutsceneData mCurrentPlayCutsceneData = null;

    /// <summary>
    /// Prefab names of the defend, skill-ready, buff and debuff effects. OnInit preloads them so
    /// the first use does not wait for a download.
    /// </summary>
    string mDefEffectName = "p_e_def001";
    string mUseSkillEffectName = "p_e_oth004";
    string mBuffEffectName = "p_e_bf001";
    string mDeBuffEffectName = "p_e_dbf001";
    string mLifeStolenHitEffectName = "p_e_hit015";

    /// <summary>
    /// Current model scale, set by ChangeScale. Only its x component is passed to FxComponent.Scale
    /// for every effect this pet spawns.
    /// </summary>
    Vector3 mPetScale = new Vector3(1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Both timers are created lazily, reused afterwards, and only advanced in OnUpdate, so they
    /// count in frame time.
    /// </summary>
    private CountDownTimer mPlayCastingTimer = null;
    private CountDownTimer mPlayHurtTimer = null;
    /// <summary>
    /// Seconds between the attack cutscene finishing and the hurt cutscene starting.
    /// </summary>
    private float mPlayHurtDelayTime = 0.3f;

    /// <summary>
    /// True while the pet is being healed by another pet. In the heal branch of AttackAction it
    /// holds back the pet's own fight cutscene and its turn back.
    /// </summary>
    private bool mIsRecovery = false;
    /// <summary>
    /// True after a TurnRound clip finishes and false after a TurnRoundBack or TurnRoundBackHealEnd
    /// clip finishes. Several paths turn the pet back first when it is set.
    /// </summary>
    private bool mIsTurnRound = false;
    private bool mIsSkill = false;
    private bool mIsAtking = false;
    private bool mIsChangingBacking = false;

    /// <summary>
    /// True from the moment a move or cutscene is started until its finish callback. Attack, move
    /// and lazy steps return or defer while it is set.
    /// </summary>
    private bool mIsCutscenePlaying = false;
    private bool mIsAtkPlaying = false;
    /// <summary>
    /// The next two flags, together with the attack animation and the buff trigger, make up
    /// IsFightActionComplete. Each is cleared when a fight cutscene starts and set by its own
    /// completion path.
    /// </summary>
    private bool mIsPlayHitComplect = false;
    private bool mIsPlayEffectComplect = false;

    private Transform mFxCameraFrontDown;
    private Transform mFxCameraFrontBody;
    private Transform mFxCameraFront;
    private Transform mModelHigh;

    /// <summary>
    /// Fixed model scales picked by ChangeScale: own side in and out of a boss period, and opponent
    /// bosses when alone or with others.
    /// </summary>
    private Vector3 mSelfPetBossScale = new Vector3(0.6f, 0.6f, 0.6f);
    private Vector3 mSelfPetScale = new Vector3(0.7f, 0.7f, 0.7f);
    private Vector3 mBossScaleBig = new Vector3(1.8f, 1.8f, 1.8f);
    private Vector3 mBossScaleSmall = new Vector3(1.5f, 1.5f, 1.5f);

    /// <summary>
    /// Targets and per-target hit values of the current fight. PlayHit reads the first target's
    /// row, atkValues[0], for the number of hits and their values.
    /// </summary>
    private BattlePetComp[] mNowFightTargets;
    private AtkData[][] mNowAtkValues;

    /// <summary>
    /// Local positions of the two camera dummies, saved by SwitchFxPosition(true) and restored by
    /// SwitchFxPosition(false). They start at zero.
    /// </summary>
    private Vector3 preFxCameraFrontBody = new Vector3(0,0,0);
    private Vector3 preFxCameraFront = new Vector3(0,0,0);

    private BattlePetComp[] mNeedTurnBackPets;

    /// <summary>
    /// Segment of the current action. The Atk, Hurt, AtkMoveAhead, AtkMoveBack, TurnRound,
    /// TurnRoundBack, TurnRoundBackHealEnd, MoveIn and MoveOut values each tell AttackAction,
    /// MoveInsideAction or MoveOutsideAction which step has just finished.
    /// </summary>
    public enum ActionClip
    {
        None,               // 狀態為無，可以對此寵執行任意操作

        TurnRound,          // 轉身
        TurnRoundBack,      // 轉身回去
        TurnRoundBackHealEnd,      // 轉身回去，Heal End
        MoveOut,            // 移動到外圍
        MoveIn,             // 移動到最前排
        Atk,                // 普攻
        Hurt,               // 受傷
        Ultra_2D,           // 2DUlta演出

        AtkMoveAhead,        // 攻擊位移-往前
        AtkTurnRound,        // 攻擊位移-轉身
        AtkMoveBack,         // 攻擊位移-回歸原位

        Def,                // 防禦
        Idle
    }

    /// <summary>
    /// Overall task. PlayCutsceneFinish maps each value to the handler that advances it, and moves
    /// cannot start while Attack or Heal is active.
    /// </summary>
    public enum ActionState
    {
        None,               // 無狀態
        MoveToOutside,      // 移動到外圍中
        MoveToInside,       // 移動到最前排中
        Lazy,               // 發呆中
        Heal,               // 治療中
        Recovery,           // 復原中
        Attack,             // 攻擊中
        ReadyUltraSkill,    // 發動必殺技中
        UseUltraSKill,       // 攻擊中
        UseFriendUltraSkill,// 攻擊中
        Defend,             // 防禦
    }

    #endregion

    #region Public Property

    /// <summary>
    /// Raised from UIHit with the hit value, for UI listeners that show damage numbers.
    /// </summary>
    public delegate void OnUIHitFunPtr(int value);
    public event OnUIHitFunPtr OnUIHit;

    public ActionClip NowActionClip
    {
        get { return mNowActionClip; }
        set 
        { 
            mNowActionClip = value;
        }
    }

    public ActionState NowActionState
    {
        get { return mNowActionState; }
        set
        {
            mNowActionState = value;
        }
    }

    /// <summary>
    /// Holds the state that was interrupted while the ultra-ready pose is shown, so
    /// ReadyUseSkillAction can put it back.
    /// </summary>
    public ActionState PreActionState { get; set; }

    /// <summary>
    /// Seat index as currently shown on screen. It can lag behind BattlePetComp.SeatIdx until the
    /// move cutscene for the new seat starts.
    /// </summary>
    public int UISeatIdx { get; set; }

    /// <summary>
    /// Front or Back as shown on screen. MoveInsideAction sets Front and MoveOutsideAction sets
    /// Back once their cutscenes finish.
    /// </summary>
    public BattleSeat.Type UISeat { get; set; }

    // 是否要等待移動
    public bool IsWaitMove
    {
        get { return mIsWaitMove; }
        set { mIsWaitMove = value; }
    }

    /// <summary>
    /// World position of the pet on its seat, saved before it moves forward. PlayTurnRound uses it
    /// to offset the turn cutscene while the pet stands forward.
    /// </summary>
    public Vector3 PreLocation { get; set; }

    /// <summary>
    /// True only when the effect and hit sequences have both reported completion, the attack
    /// animation is no longer marked as playing, and BattlePetComp reports that its buff triggers
    /// have finished. EndFight is reached only through this gate.
    /// </summary>
    private bool IsFightActionComplete
    {
        get
        {
            return mIsPlayEffectComplect && mIsPlayHitComplect && !mIsAtkPlaying && mBattlePetComp.IsPureBuffTriggerFinish;
        }
    }

    public bool IsCoopSkillTarget
    {
        get { return mIsCoopSkillTarget; }
        set { mIsCoopSkillTarget = value; }
    }

    public GameObject ModelObj
    {
        get
        {
            return mModelObj;
        }
    }

    public bool IsRecovery
    {
        get { return mIsRecovery; }
        set { mIsRecovery = value; }
    }

    public bool IsSkill
    {
        get { return mIsSkill; }
        set { mIsSkill = value; }
    }

    public bool IsAtking
    {
        get { return mIsAtking; }
        set { mIsAtking = value; }
    }

    /// <summary>
    /// Callback to the GUI, invoked on death, revive and lazy, and through TriggerGuiEvent.
    /// </summary>
    public delegate void OnTriggerGuiEventFunPtr(string eventName, int eventID);
    public OnTriggerGuiEventFunPtr OnTriggerGuiEvent;

    /// <summary>
    /// Stored by PlayCoopSkillResetCutscene and invoked after the last hit of that cutscene.
    /// </summary>
    public delegate void OnPlayCoopSkillResetCompleteFunPtr();
    private OnPlayCoopSkillResetCompleteFunPtr OnPlayCoopSkillResetCompletHandle;

    /// <summary>
    /// Stored by PlayFriendUltraChangeSeat and invoked by EndMoveInsideFriend once this pet has
    /// finished moving in.
    /// </summary>
    public delegate void OnPlayFriendUltraChangeSeatFinishFunPtr();
    public OnPlayFriendUltraChangeSeatFinishFunPtr OnPlayFriendUltraChangeSeatHandle;

    private delegate void OnPlayHitCompleteFunPtr();

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Locks the battle period until OnInit's loads finish and CheckLoadComplete releases it.
    /// </summary>
    protected override void OnConstructor()
    {
        InstanceService<BattleService>.Instance.IsPeriodLock = true;
    }

    /// <summary>
    /// Subscribes to the BattlePetComp events, builds the side-specific model root, and requests
    /// the model and every cutscene. It then preloads the effect prefabs and listens for period
    /// changes. Each load request raises the pending count, so the period stays locked until every
    /// callback has arrived.
    /// </summary>
    protected override void OnInit()
    {
        mBattlePetComp = GetComponent<BattlePetComp>();
        mBattlePetComp.OnFightHandle += new BattlePetComp.OnFightFunPtr(OnFight);
        mBattlePetComp.OnUseSkillHandle += new BattlePetComp.OnUseSkillFunPtr(OnUseSkill);
        mBattlePetComp.OnUseCoopSkillHandle += new BattlePetComp.OnUseCoopSkillFunPtr(OnUseCoopSkill);
        mBattlePetComp.OnHitHandle += new BattlePetComp.OnHitFunPtr(OnHit);
        mBattlePetComp.OnDeadHandle += new BattlePetComp.OnDeadFunPtr(OnDead);
        mBattlePetComp.OnReviveHandle += new BattlePetComp.OnReviveFunPtr(OnRevive);
        mBattlePetComp.OnChangeSeat += new BattlePetComp.OnChangeSeatFunPtr(OnChangeSeat);
        mBattlePetComp.OnStartChangeSeat += new BattlePetComp.OnStartChangeSeatFunPtr(OnStartChangeSeat);
        mBattlePetComp.OnPlayLazy += new BattlePetComp.OnPlayLazyFunPtr(OnPlayLazy);
        mBattlePetComp.OnPlayDefend += new BattlePetComp.OnPlayDefendFunPtr(OnPlayDefend);
        mBattlePetComp.OnReadyUseSkill += new BattlePetComp.OnReadyUseSkillFunPtr(OnReadyUseSkill);
        mBattlePetComp.OnBuffExecuteHandle += new BattlePetComp.OnBuffExecuteFunPtr(OnBuffExecute);
        mBattlePetComp.OnAddBuff += new BattlePetComp.OnAddBuffFunPtr(OnAddBuff);
        mBattlePetComp.OnHasDebuffStateChange += new BattlePetComp.OnHasDebuffStateChangeFunPtr(OnHasDebuffStateChange);
        mBattlePetComp.OnHasBuffStateChange += new BattlePetComp.OnHasBuffStateChangeFunPtr(OnHasBuffStateChange);
        mBattlePetComp.OnCanelUseSkillHandle += new BattlePetComp.OnCanelUseSkillFunPtr(CancelSkill);

        // Starts the on-screen seat equal to the logical seat, so later moves can compare the two.
        UISeatIdx = mBattlePetComp.SeatIdx;
        UISeat = mBattlePetComp.Seat;

        //Create Pet Root Parent
        string fileName = "p_" + mBattlePetComp.Side + "Player";
        // The root prefab name is "p_" followed by the side name and "Player", for example
        // "p_SelfPlayer" for BattleSide.Self. The model is later created under this root, and
        // ChangeModelScale scales this root rather than the model itself.
        UnityEngine.Object modelParent = InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Scene, fileName, null);
        GameObject modelParentObj = (GameObject)GameObject.Instantiate(modelParent);
        modelParentObj.transform.parent = gameObject.transform;
        modelParentObj.transform.localPosition = Vector3.zero;
        modelParentObj.transform.localRotation = Quaternion.identity;
        // Without pet data no model is requested. In that case mModelObj and mAnimPlayer stay
        // null, and ChangeConnectObjAndPlayCutscene skips straight to PlayCutsceneFinish.
        if (mBattlePetComp.PetData != null)
        {
            LoadModelResource(modelParentObj);
        }

        // 載入演出
        // 戰鬥演出
        LoadCutsceneResource(name + "atk", "p_c_atk_01", null);
        // Fight cutscenes are registered under this object's name plus a suffix, so each pet owns
        // its own copy. The state cutscenes below use shared names per seat.
        LoadCutsceneResource(name + "hurt", "p_c_hurt_01", null);

        LoadCutsceneResource(name + "ultra", "p_c_atk_ultra", null);
        LoadCutsceneResource(name + "ultra_hurt", "p_c_atk_ultra_hurt", null);
        LoadCutsceneResource(name + "skill", "p_c_skill_01", null);

        LoadCutsceneResource(name + "p_c_combo_hit", "p_c_combo_hurt", null);
        LoadCutsceneResource(name + "p_c_combo_hit_no_effect", "p_c_combo_hurt_no_effect", null);
        LoadCutsceneResource(name + "p_c_combo_recovery", "p_c_combo_recovery", null);
        LoadCutsceneResource(name + "p_c_combo_recovery_no_effect", "p_c_combo_recovery_no_effect", null);
        LoadCutsceneResource(name + "p_c_combo_buff", "p_c_combo_buff", null);
        LoadCutsceneResource(name + "p_c_combo_buff_no_effect", "p_c_combo_buff_no_effect", null);
        LoadCutsceneResource(name + "p_c_die", "p_c_die", null);
        LoadCutsceneResource(name + "p_c_revive", "p_c_revive", null);

        // state演出
        LoadCutsceneResource("p_c_lazy_Self_1", "p_c_lazy_Self_1", null);
        // The lazy, turn-round, turn-back and seat-change cutscenes are loaded per seat 1 to 3 on
        // the self side. PlayTurnRound and the move methods pick one by seat index.
        LoadCutsceneResource("p_c_lazy_Self_2", "p_c_lazy_Self_2", null);
        LoadCutsceneResource("p_c_lazy_Self_3", "p_c_lazy_Self_3", null);

        // The opponent lazy cutscene is keyed by this object's name, so each opponent pet has its
        // own.
        LoadCutsceneResource("p_c_lazy_Opponent_" + name, "p_c_lazy_Opponent", null);

        LoadCutsceneResource("p_c_turn_round_Self_1", "p_c_turn_round_Self_1", null);
        LoadCutsceneResource("p_c_turn_round_Self_2", "p_c_turn_round_Self_2", null); 
        LoadCutsceneResource("p_c_turn_round_Self_3", "p_c_turn_round_Self_3", null);

        LoadCutsceneResource("p_c_turn_round_back_Self_1", "p_c_turn_round_back_Self_1", null);
        LoadCutsceneResource("p_c_turn_round_back_Self_2", "p_c_turn_round_back_Self_2", null); 
        LoadCutsceneResource("p_c_turn_round_back_Self_3", "p_c_turn_round_back_Self_3", null);

        LoadCutsceneResource("p_c_change_seat_inside_1", "p_c_change_seat_inside_1", null);
        LoadCutsceneResource("p_c_change_seat_inside_2", "p_c_change_seat_inside_2", null); 
        LoadCutsceneResource("p_c_change_seat_inside_3", "p_c_change_seat_inside_3", null);

        LoadCutsceneResource("p_c_change_seat_outside_1", "p_c_change_seat_outside_1", null);
        LoadCutsceneResource("p_c_change_seat_outside_2", "p_c_change_seat_outside_2", null); 
        LoadCutsceneResource("p_c_change_seat_outside_3", "p_c_change_seat_outside_3", null);

        // 直接Preload必殺技相關特效
        AssetBundleType battleType = CyterixConvert.ConvertCustomEnum<AssetBundleType>(CustomAssetBundleType.Battle);
        // Preloads effects that are later spawned by name through FxStackService without a load
        // callback.
        Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(battleType, ResourceGroupService.ResourceGroup.Scene, mDefEffectName);
        Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(battleType, ResourceGroupService.ResourceGroup.Scene, mUseSkillEffectName);
        Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(battleType, ResourceGroupService.ResourceGroup.Scene, mBuffEffectName);
        Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(battleType, ResourceGroupService.ResourceGroup.Scene, mDeBuffEffectName);

        // Preloads the four effects whose names are the "p_e_oth00" prefix followed by 1 to 4.
        // PlayCastingEffect builds names from the same prefix.
        for (int i = 1; i < 5; ++i)
        {
            Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(battleType, ResourceGroupService.ResourceGroup.Scene,  "p_e_oth00" + i);
        }

        // 監聽換時間Period
        if (!InstanceService<BattleService>.IsNull())
        {
            // Battle-end period changes stop this pet's animations and effects.
            InstanceService<BattleService>.Instance.OnChangePeriodHandle += OnPeriodChange;
        }
    }

    /// <summary>
    /// Removes the period listener and the BattlePetComp handlers, then detaches the current
    /// cutscene from this component.
    /// </summary>
    protected override void OnCompDestroy()
    {
        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.OnChangePeriodHandle -= OnPeriodChange;
        }

        if (mBattlePetComp != null)
        {
            mBattlePetComp.OnFightHandle -= new BattlePetComp.OnFightFunPtr(OnFight);
            mBattlePetComp.OnUseSkillHandle -= new BattlePetComp.OnUseSkillFunPtr(OnUseSkill);
            mBattlePetComp.OnUseCoopSkillHandle -= new BattlePetComp.OnUseCoopSkillFunPtr(OnUseCoopSkill);
            mBattlePetComp.OnHitHandle -= new BattlePetComp.OnHitFunPtr(OnHit);
            mBattlePetComp.OnDeadHandle -= new BattlePetComp.OnDeadFunPtr(OnDead);
            mBattlePetComp.OnChangeSeat -= new BattlePetComp.OnChangeSeatFunPtr(OnChangeSeat);
            mBattlePetComp.OnStartChangeSeat -= new BattlePetComp.OnStartChangeSeatFunPtr(OnStartChangeSeat);
            mBattlePetComp.OnPlayLazy -= new BattlePetComp.OnPlayLazyFunPtr(OnPlayLazy);
            mBattlePetComp.OnPlayDefend -= new BattlePetComp.OnPlayDefendFunPtr(OnPlayDefend);
            mBattlePetComp.OnReadyUseSkill -= new BattlePetComp.OnReadyUseSkillFunPtr(OnReadyUseSkill);
            mBattlePetComp.OnBuffExecuteHandle -= new BattlePetComp.OnBuffExecuteFunPtr(OnBuffExecute);
            mBattlePetComp.OnAddBuff -= new BattlePetComp.OnAddBuffFunPtr(OnAddBuff);
            mBattlePetComp.OnHasDebuffStateChange -= new BattlePetComp.OnHasDebuffStateChangeFunPtr(OnHasDebuffStateChange);
            mBattlePetComp.OnHasBuffStateChange -= new BattlePetComp.OnHasBuffStateChangeFunPtr(OnHasBuffStateChange);
            mBattlePetComp.OnCanelUseSkillHandle -= new BattlePetComp.OnCanelUseSkillFunPtr(CancelSkill);
        }

		// Only the most recently started cutscene is cleared. Earlier ones have already been
		// replaced in mCurrentPlayCutsceneData.
		if (mCurrentPlayCutsceneData != null) 
		{
			mCurrentPlayCutsceneData.ClearActionData();
		}
    }

    /// <summary>
    /// The casting and hurt delays only advance here, so they pause whenever this component stops
    /// updating.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        // 施放魔法演出計時器
        if (mPlayCastingTimer != null)
        {
            mPlayCastingTimer.Update(dt);
        }

        // 受傷演出
        if (mPlayHurtTimer != null)
        {
            mPlayHurtTimer.Update(dt);
        }
    }

    /// <summary>
    /// Set as the AnimationPlayer stop callback once the model loads. When PROVOKE ends, the pet
    /// returns to idle. For a live pet, the end of an attack animation clears mIsAtkPlaying and
    /// retries completion, and the end of HEALED turns a healed pet back. Any other end goes to
    /// idle during attacks and heals, or to the state-based reset. For a dead pet it only clears
    /// mIsAtkPlaying.
    /// </summary>
    private void OnAnimationStop(string animName)
    {
        if (animName == "PROVOKE")
        {
            IdleAction();
        }
        else
        {
            if (!mBattlePetComp.IsDead)
            {
                if (animName == "HURT")
                {
					if (mIsAtkPlaying) 
					{
						mIsAtkPlaying = false;
						
					}
                }
                // The attack animations are chosen in PlayAtkAnim by skill type. The completion
                // check only fires while the flag is still set, so a second stop event does not
                // repeat it.
                if (animName.Equals("ATK") || animName.Equals("MATK") || animName.Equals("BUFF") || animName.Equals("ULTRA"))
                {
                    if (mIsAtkPlaying)
                    {
                        mIsAtkPlaying = false;
                        AttackActionComplect();
                    }
                }
                // A healed pet finishes its HEALED reaction and turns back, unless it is itself in
                // the middle of an attack clip. The early return keeps the idle or reset below
                // from overriding the turn-back.
                if (animName.Equals("HEALED"))
                {
                    if (mNowActionClip != ActionClip.Atk)
                    {
                        mIsAtkPlaying = false;
                        PlayRecoveryTurnRoundBack();
                    }
                    return;
                }
                // Targets of a coop skill and pets busy attacking or healing fall back to idle.
                // The state-based reset could otherwise restart lazy or defend poses in the middle
                // of the action.
                if (IsCoopSkillTarget || mNowActionState == ActionState.Attack || mNowActionState == ActionState.Heal)
                {
                    IdleAction();
                }
                else
                {
                    if (mNowActionState != ActionState.MoveToInside || mNowActionState != BattlePetEffectComp.ActionState.MoveToInside)
                    {
                        ResetAnimAndEffect();
                    }
                }
            }
            else
            {
                mIsAtkPlaying = false;
            }
        }
    }

    #endregion

    #region Model Load

    /// <summary>
    /// The count is raised before the request is made, so a callback that arrives at once still
    /// sees its own load counted.
    /// </summary>
    private void LoadCutsceneResource(string playName, string fileName, string[] fxList)
    {
        mWaitLoadResouceCount++;
        InstanceService<CutsceneService>.Instance.LoadCutscene(playName, OnLoadCutsceneComplete, fileName, fxList);
    }

    /// <summary>
    /// Only one model request is made per pet. The returned object becomes mModelObj in
    /// OnLoadModelComplete.
    /// </summary>
    private void LoadModelResource(GameObject parentObj)
    {
        mWaitLoadResouceCount++;
        InstanceService<PetService>.Instance.CreatePetModel(mBattlePetComp.PetData, parentObj, OnLoadModelComplete);
    }

    /// <summary>
    /// Runs once for each cutscene loaded. It rebuilds both seat dictionaries from whatever
    /// turn-round and move-outside cutscenes are loaded so far, so the result from the last
    /// callback holds every available seat.
    /// </summary>
    private void OnLoadCutsceneComplete()
    {
        mTurnRoundCutsceneList = new CyterixSTL.Dictionary<int, GameObject>();
        mChangeSeatOutsideCutsceneList = new CyterixSTL.Dictionary<int, GameObject>();
        for (int i = 1; i <= 3; i++)
        {
            CutsceneService.CutsceneData data = InstanceService<CutsceneService>.Instance.GetCutsceneData("p_c_turn_round_Self_" + i);
            if (data != null)
            {
                if (!mTurnRoundCutsceneList.ContainsKey(i))
                {
                    mTurnRoundCutsceneList.Add(i, data.GameObj);
                }
            }
            data = InstanceService<CutsceneService>.Instance.GetCutsceneData("p_c_change_seat_outside_" + i);
            if (data != null)
            {
                if (!mChangeSeatOutsideCutsceneList.ContainsKey(i))
                {
                    mChangeSeatOutsideCutsceneList.Add(i, data.GameObj);
                }
            }
        }
        mWaitLoadResouceCount--;
        CheckLoadComplete();
    }

    /// <summary>
    /// Names the model after the player pet id, which is the name bound to turn-round cutscenes. It
    /// then hooks the animation stop callback and finds the effect dummies by their child names.
    /// Until this runs, mAnimPlayer and the dummies are null, and the methods that use them either
    /// check for null or expect this to have run.
    /// </summary>
    private void OnLoadModelComplete(GameObject petObj)
    {
        petObj.name = "model_" + mBattlePetComp.PetData.PlayerPetID;

        mModelObj = petObj;

        // The AnimationPlayer is searched among this object's children, so only the first one
        // found under this pet is used.
        mAnimPlayer = GetComponentInChildren<AnimationPlayer>();
        mAnimPlayer.OnAnimationStop = OnAnimationStop;

        // 獲得各演出Dummy位置
        mFxCameraFrontDown = CyterixComponent.FindChild(transform, "fx_camera_f_down"); 
        mFxCameraFront = CyterixComponent.FindChild(transform, "fx_camera_f"); 
        mFxCameraFrontBody = CyterixComponent.FindChild(transform, "fx_camera_f_body"); 
        mModelHigh = CyterixComponent.FindChild(transform, "fx_s_m");

        mWaitLoadResouceCount--;
        CheckLoadComplete();
    }

    /// <summary>
    /// Releases the period lock only when no load is pending. A negative count also passes.
    /// </summary>
    private void CheckLoadComplete()
    {
        if (mWaitLoadResouceCount > 0)
            return;
        InstanceService<BattleService>.Instance.IsPeriodLock = false;
    }
    #endregion

    #region BattlePetComp Event

    /// <summary>
    /// Marks every target as being hit, stores the fight data, and starts the attack sequence. Each
    /// target stays marked until CloseOnHitState clears it after the skill's damage delay.
    /// </summary>
    private void OnFight(BattlePetComp[] targets, AtkData[][] atkValues)
    {
        mNowFightTargets = targets;

        // Throws if targets is null. The caller is expected to pass the target array even when it
        // has one element.
        for (int i = 0; i < mNowFightTargets.Length; i++)
        {            
            mNowFightTargets[i].IsOnHit = true;
        }

        mNowAtkValues = atkValues;
        PlayFight();
    }

    private void OnUseSkill(BattlePetComp[] targets, AtkData[][] atkValues)
    {
        mNowFightTargets = targets;

        for (int i = 0; i < mNowFightTargets.Length; i++)
        {
            mNowFightTargets[i].IsOnHit = true;
        }

        mNowAtkValues = atkValues;

		PlayFight();
	}
	
	/// <summary>
	/// Only records the targets and values. The coop cutscene itself is started later through
	/// PlayCoopSkillResetCutscene, which reads mNowFightTargets.
	/// </summary>
	private void OnUseCoopSkill(BattlePetComp[] targets, AtkData[][] atkValues)
	{
		mNowFightTargets = targets;

		for (int i = 0; i < mNowFightTargets.Length; i++)
		{
			mNowFightTargets[i].IsOnHit = true;
		}

		mNowAtkValues = atkValues;
	}
	
	/// <summary>
	/// Plays this pet's hurt cutscene bound to the targets, then runs the PlayHit sequence with
	/// OnPlayHitComplete as its callback. Before the cutscene it presets the state and clip that
	/// AttackAction needs to finish the fight. With a null target array it only cancels the skill
	/// effect and returns.
	/// </summary>
	public void PlayAttackCutscene(BattlePetComp[] targets, AtkData[][] atkValues, bool isLockPeriod)
	{
		CancelSkill();
		mNowFightTargets = targets;
		if (targets == null) 
		{
			return;
		}
		
		// 演出位置力度設定
		string[] trgObjects = null;
		// For team-wide hit dummies, only the first target's object is bound, because the effect
		// covers the whole team. Otherwise each target is bound, except that a target already
		// playing its own cutscene leaves a null slot so its cutscene is not taken over.
		if (mBattlePetComp.AttackSkill.skill_row.dummy_hit == DummyLocation.Self_team || mBattlePetComp.AttackSkill.skill_row.dummy_hit == DummyLocation.Enemy_team)
		{
			trgObjects = new string[]{gameObject.name};
			trgObjects = new string[]{mNowFightTargets[0].gameObject.name};
		} 
		else 
		{
			trgObjects = new string[mNowFightTargets.Length];
			for (int i = 0; i < trgObjects.Length; i++)
			{
				if (!mNowFightTargets[i].GetBattlePetEffectComp().IsCutscenePlaying)
					trgObjects[i] = mNowFightTargets[i].gameObject.name;
			}
		}
		
		// Callers that pass false leave the period lock as it is. The battle-finish lock is raised
		// in every case until OnPlayHitComplete lowers it.
		if (isLockPeriod)
		{
			InstanceService<BattleService>.Instance.IsPeriodLock = true;
		}
		mBattlePetComp.IsIdle = false;
		InstanceService<BattleService>.Instance.IsBattleFinishLock = true;
		string cutsceneName = name + "hurt";
		// Skills that wait for their effect keep the effect flag false until OnPlayFxFinish. Other
		// skills leave it as it was, and OnPlayHitComplete sets it true.
		if (mBattlePetComp.AttackSkill.skill_row.NeedWaitEffect) 
		{
			mIsPlayEffectComplect = false;
		}
		
		mIsPlayHitComplect = false;
		
		// Presets the finishing clip. When the flags settle, AttackAction's Heal +
		// TurnRoundBackHealEnd case goes to idle and EndFight, and its Attack + AtkMoveBack case
		// unlocks the period and calls EndFight.
		if (mBattlePetComp.AttackSkill.skill_row.IsRecoverySKill)
		{
			NowActionState = ActionState.Heal;
			NowActionClip = ActionClip.TurnRoundBackHealEnd;
		}
		else
		{
			NowActionState = ActionState.Attack;
			NowActionClip = ActionClip.AtkMoveBack;
		}
		
		InstanceService<CutsceneService>.Instance.ChangeConnectObject(cutsceneName, BattleConvert.GetPlayerSide(mBattlePetComp.Side), gameObject.name, trgObjects);
		// The hit sequence starts only in the callback given to PlayCutscene, so the combo hits
		// begin after this cutscene has played.
		mCurrentPlayCutsceneData = InstanceService<CutsceneService>.Instance.PlayCutscene(cutsceneName, this, delegate() 
		                                                                                  {
			StartCoroutine(PlayHit(mBattlePetComp.AttackSkill.skill_row, targets, atkValues, OnPlayHitComplete));
		});
	}
	
	/// <summary>
	/// Plays the cutscene that turns the pet to face its team (isBack false) or back to the enemy
	/// (isBack true). Pets on back seats return after being marked busy. For example, a self pet on
	/// seat 1 turning back uses "p_c_turn_round_back_Self_1". Friend pets always use the seat-2
	/// self turn.
	/// </summary>
	private void PlayTurnRound(bool isBack, bool isHeal = false)
	{
		// A heal turn keeps the current effects and animation. Any other turn drops skill, defend
		// and state effects without forcing idle.
		if (!isHeal) {
			StopAnimAndEffect(false, true);
		}

		mBattlePetComp.IsIdle = false;
		
		string turnRoundName = "p_c_turn_round_" + (isBack ? "back_" : string.Empty) + mBattlePetComp.Side + "_" + UISeatIdx;
		// Seats above 3 are back seats. No turn cutscene is played for them and the clip is left
		// unchanged.
		if (IsBackSeat(UISeatIdx)) 
			return;
		if (mBattlePetComp.Side == BattleSide.Friend) 
			turnRoundName = "p_c_turn_round_Self_2";
		
		//位置需要調整之後，再進行
		//被攻擊的時候去轉身會出現悲劇掉Model ex:lv.1-2
		if (mIsAtkPos) 
		{
			// While the pet stands forward in attack position, the cutscene root is moved by the
			// distance from its seat (current position minus PreLocation), so the turn plays where
			// the pet actually is.
			mTurnRoundCutsceneList[UISeatIdx].transform.position = transform.position - PreLocation;
		}
		else
		{
			mTurnRoundCutsceneList[UISeatIdx].transform.position = Vector3.zero;
		}
		// The clip tells PlayCutsceneFinish what just ended: TurnRound for a forward turn,
		// TurnRoundBackHealEnd for a turn back that ends a heal, and TurnRoundBack otherwise. The
		// cutscene is bound to the model object rather than the pet root.
		ChangeConnectObjAndPlayCutscene(turnRoundName, isBack ? (isHeal ? ActionClip.TurnRoundBackHealEnd : ActionClip.TurnRoundBack) : ActionClip.TurnRound, true);
	}
	
	/// <summary>
	/// Turns a pet that is being healed toward the healer. It keeps Heal if the pet was already
	/// healing and otherwise uses Recovery, so PlayCutsceneFinish routes the finish to
	/// RecoveryAction. Opponent pets do not turn.
	/// </summary>
	public void PlayRecoveryTurnRound()
	{
		// Nothing happens before the model exists or while a seat move is in progress.
		if (mModelObj == null || NowActionState == ActionState.MoveToOutside || NowActionState == ActionState.MoveToInside)
			return;
		
		IsRecovery = true;
		NowActionState = (NowActionState == ActionState.Heal) ? ActionState.Heal : ActionState.Recovery;
		
		// Skips the turn if the pet is already turned or a turn is under way.
		if (!mIsTurnRound && NowActionClip != ActionClip.TurnRound)
		{
			// 敵方不轉身
			if (mBattlePetComp.Side != BattleSide.Opponent)
			{
				PlayTurnRound(false, true);
			}
		}
	}
	
	/// <summary>
	/// Clears the recovery flag and turns a healed pet back. Lazy pets, opponents and back-seat
	/// pets do not turn: a healer among them finishes its heal through AttackActionComplect, and
	/// the others reset to their idle pose. All other pets play the turn-back cutscene for their
	/// seat.
	/// </summary>
	public void PlayRecoveryTurnRoundBack()
	{
		IsRecovery = false;
		
		if (IsRecovery == true || NowActionState == ActionState.MoveToOutside || NowActionState == ActionState.MoveToInside)
			return;
		
		// For these pets no turn cutscene is played, so the ending is applied here directly.
		if (mBattlePetComp.IsLazy || mBattlePetComp.Side == BattleSide.Opponent || UISeat == BattleSeat.Type.Back)
		{
			if (NowActionState == ActionState.Heal)
			{
				NowActionClip = ActionClip.TurnRoundBackHealEnd;
				AttackActionComplect();
			}
			else
			{
				ResetAnimAndEffect();
				mBattlePetComp.IsIdle = true;
			}
		}
		else
		{
			// Uses the stored previous seat when it is positive, otherwise the current seat. For
			// example, a self pet with mPreSeatIdx 2 plays "p_c_turn_round_back_Self_2".
			string turnRoundName = "p_c_turn_round_back_" + mBattlePetComp.Side + "_" + ((mPreSeatIdx > 0) ? mPreSeatIdx : mBattlePetComp.SeatIdx);
			ChangeConnectObjAndPlayCutscene(turnRoundName, ActionClip.TurnRoundBackHealEnd, true);
		}
	}

    #endregion

    #region Cutscene

    /// <summary>
    /// Completion callback of nearly every cutscene this pet starts. It first updates the turned
    /// flag from the clip that ended, then chains the attack cutscene to the hurt timer and the
    /// hurt cutscene to the hit sequence. Next it clears the playing and moving flags, and finally
    /// hands control to the handler for the current state.
    /// </summary>
    private void PlayCutsceneFinish()
    {
        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => PlayCutsceneFinish : " + name + "  NowActionState = " + NowActionState + "  NowActionClip = " + NowActionClip + "  mIsTurnRound = " + mIsTurnRound + "  IsRecovery = " + IsRecovery);
        //檢查是否是轉身演出
        if (NowActionClip == ActionClip.TurnRound)
        {
            // The turned flag follows only the clip that just ended. A TurnRound that was skipped
            // or interrupted leaves it unchanged.
            mIsTurnRound = true;
        }
        else if (NowActionClip == ActionClip.TurnRoundBack || NowActionClip == ActionClip.TurnRoundBackHealEnd)
        {
            mIsTurnRound = false;
        }
        
        //當完成演出檢查，是否需要轉換為下一個演出clip
        if (NowActionClip == ActionClip.Atk)
        {
            // PlayHurtCutscene sets the clip to Hurt and starts the 0.3-second timer. When the
            // hurt cutscene later finishes, the Hurt branch below starts PlayHit.
            PlayHurtCutscene();
        }
        else if (NowActionClip == ActionClip.Hurt)
        {
            StartCoroutine(PlayHit(mBattlePetComp.AttackSkill.skill_row, mNowFightTargets, mNowAtkValues, OnPlayHitComplete));
        }
        
        // Cleared after the chaining and before the state dispatch, so the handler below sees no
        // cutscene running and can start the next one.
        mIsCutscenePlaying = false;
        mBattlePetComp.IsOnMoving = false;
        // The state decides the next step. For example, in Attack state with clip Hurt,
        // AttackAction waits while the attack animation is still marked playing; once
        // OnAnimationStop clears the flag, a normal attack moves back.
        switch (NowActionState)
        {
        case ActionState.MoveToInside:
            MoveInsideAction();
            break;
        case ActionState.MoveToOutside:
            MoveOutsideAction();
            break;
        case ActionState.Lazy:
            PlayLazy();
            break;
        case ActionState.Heal:
        case ActionState.Attack:
            AttackAction();
            break;
        case ActionState.Defend:
            DefendAction();
            break;
        case ActionState.ReadyUltraSkill:
            ReadyUseSkillAction();
            break;
        case ActionState.Recovery:
            RecoveryAction();
            break;
        // A finish with no task leaves the pet idle in its state-based pose.
        case ActionState.None:
            CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.WARNING, "BattlePetEffectComp => PlayCutsceneFinish : " + name + " Have No State, And Clip = " + NowActionClip);
            ResetAnimAndEffect();
            mBattlePetComp.IsIdle = true;
            break;
        default:
            CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.ERROR, "BattlePetEffectComp => PlayCutsceneFinish : " + name + " Have no Match State NowActionState = " + NowActionState);
            mBattlePetComp.IsIdle = true;
            break;
        }
    }
    #endregion

    #region Coop Skill

    /// <summary>
    /// Plays a given coop cutscene for this pet and runs the hit sequence after it, calling the
    /// supplied callback after the last hit. The target binding uses mNowFightTargets, which is
    /// stored by OnUseCoopSkill, while the hits use the passed targets. The callback is stored
    /// before the null check, so it is replaced even when nothing plays.
    /// </summary>
    public void PlayCoopSkillResetCutscene(string cutsceneName, BattlePetComp atkComp, BattlePetComp[] targets, OnPlayCoopSkillResetCompleteFunPtr callback)
    {
        OnPlayCoopSkillResetCompletHandle = callback;
        if (targets == null)
        {
            return;
        }
        
        // 演出位置力度設定
        string[] trgObjects = null;
        // Same binding rule as in PlayAttackCutscene: the first target only for team-wide dummies,
        // otherwise every target that is not already in a cutscene.
        if (mBattlePetComp.AttackSkill.skill_row.dummy_hit == DummyLocation.Self_team || mBattlePetComp.AttackSkill.skill_row.dummy_hit == DummyLocation.Enemy_team)
        {
            trgObjects = new string[]{gameObject.name};
            trgObjects = new string[]{mNowFightTargets[0].gameObject.name};
        } 
        else 
        {
            trgObjects = new string[mNowFightTargets.Length];
            for (int i = 0; i < trgObjects.Length; i++)
            {
                if (!mNowFightTargets[i].GetBattlePetEffectComp().IsCutscenePlaying)
                    trgObjects[i] = mNowFightTargets[i].gameObject.name;
            }
        }
        
        // Unlike PlayAttackCutscene, the period lock is not touched here.
        mBattlePetComp.IsIdle = false;
        InstanceService<BattleService>.Instance.IsBattleFinishLock = true;
        if (mBattlePetComp.AttackSkill.skill_row.NeedWaitEffect) 
        {
            mIsPlayEffectComplect = false;
        }
        
        mIsPlayHitComplect = false;
        
        if (mBattlePetComp.AttackSkill.skill_row.IsRecoverySKill)
        {
            NowActionState = ActionState.Heal;
            NowActionClip = ActionClip.TurnRoundBackHealEnd;
        }
        else
        {
            NowActionState = ActionState.Attack;
            NowActionClip = ActionClip.AtkMoveBack;
        }
        
        // The hit sequence starts only in this cutscene's callback.
        mCurrentPlayCutsceneData = InstanceService<CutsceneService>.Instance.PlayCutscene(cutsceneName, this, delegate() 
        {
            // This ending marks the hits complete, retries completion, schedules the on-hit reset
            // for each target, and then calls the stored coop callback. Unlike OnPlayHitComplete,
            // it leaves the effect flag and the battle-finish lock as they are.
            BattlePetEffectComp.OnPlayHitCompleteFunPtr callbackHit = delegate() 
            {
                mIsPlayHitComplect = true;
                AttackActionComplect();
                // 關閉目標的OnHit狀態
                for (int i = 0; i < mNowFightTargets.Length; i++)
                {
                    StartCoroutine(CloseOnHitState(mNowFightTargets[i], mBattlePetComp.AttackSkill.skill_row.damage_delay));
                }
                if (OnPlayCoopSkillResetCompletHandle != null)
                {
                    OnPlayCoopSkillResetCompletHandle();
                }  
            };
            
            
            // Shows the battle UI again before the hits play.
            InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("Event_SetUIVisible", 1, true);
            StartCoroutine(PlayHit(mBattlePetComp.AttackSkill.skill_row, targets, mNowAtkValues, callbackHit));        
        });
    }
    #endregion

    #region Set Battle Action

    /// <summary>
    /// Coroutine that plays one combo cutscene per hit. The cutscene family is chosen by skill kind
    /// (recovery, buff, or hit), and the attacker and all targets are bound to both its full and
    /// "_no_effect" variants. The number of hits is atkValues[0].Length, and each hit waits the
    /// skill interval before it plays. The completion callback is attached only to the last hit's
    /// cutscene, so it is not reached when there are no hits.
    /// </summary>
    private IEnumerator PlayHit(skill.row attackSkill, BattlePetComp[] targets, AtkData[][] atkValues, OnPlayHitCompleteFunPtr onPlayHitComplete)
    {
        // Unlike the cutscene binding elsewhere, every target is bound here, including those
        // already in a cutscene.
        string[] trgObjects = new string[targets.Length];

		for (int i = 0; i < trgObjects.Length; i++)
		{
			trgObjects[i] = targets[i].gameObject.name;
		}
		// 最後播放的CutsceneName
		string playCutsceneName = name;
		
		// 最後播放的xml的檔名
		// 如果是恢復類型的
		if (attackSkill.IsRecoverySKill)
		{
			// The family names are appended to this object's name, matching the per-pet cutscenes
			// loaded in OnInit.
			playCutsceneName += "p_c_combo_recovery";
		}
		// 如果是buff或是debuff
		else if (attackSkill.IsBuffSkill)
		{
			playCutsceneName += "p_c_combo_buff";
		}
		// 如果是攻擊類型
		else
		{
			playCutsceneName += "p_c_combo_hit";
		}
		
		// 更換對應演出物件
		InstanceService<CutsceneService>.Instance.ChangeConnectObject(playCutsceneName, BattleConvert.GetPlayerSide(mBattlePetComp.Side), gameObject.name, trgObjects);
		// Both variants are bound up front, because each hit may pick either one.
		InstanceService<CutsceneService>.Instance.ChangeConnectObject(playCutsceneName + "_no_effect", BattleConvert.GetPlayerSide(mBattlePetComp.Side), gameObject.name, trgObjects);
		
		// 以Atk Times開始播放演出
		for (int i = 0; i < atkValues[0].Length; i++)
		{
			// 延遲播放演出
			yield return new WaitForSeconds(attackSkill.interval);
			
			// Cut 最後一個演出是否播放特效
			if (mIsCameraShockLooping && i == atkValues[0].Length - 1)
			{
				// The looping shake started by CheckCameraShock is stopped just before the final
				// hit.
				InstanceService<BattleEffectService>.Instance.StopCameraShock();
				mIsCameraShockLooping = false;
			}
			
			string cutsceneName = playCutsceneName;
			// A hit uses the "_no_effect" variant when it deals 0 from a skill with a nonzero
			// base, or when the skill does not replay its effect and this is not the last hit. For
			// example, with three hits and is_skillfx_play_again false, hits 0 and 1 play without
			// effect and hit 2 plays in full.
			if ((atkValues[0][i].value == 0 && attackSkill.atk_base != 0) || (!attackSkill.is_skillfx_play_again && i != atkValues[0].Length - 1))
			{
				cutsceneName += "_no_effect";
			}
			
			// The turn toward the healer is triggered only on the first hit, so targets turn once
			// per heal.
			if (i == 0)
			{
				// 播放回復攻擊時，是否回轉身
				if (mBattlePetComp.AttackSkill.skill_row.IsRecoverySKill)
				{
					for (int j = 0; j < targets.Length; ++j)
					{
                        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => PlayHit : Self = "+ name + "  Target => name= " + targets[j].name + "  IsDef = " + targets[j].IsDef + "  IsWantUseSkill = " + targets[j].IsWantUseSkill + "  Seat = " + targets[j].Seat);
						// Targets that are defending, about to use a skill, or on a back seat keep
						// facing forward.
						if (!targets[j].IsDef && !targets[j].IsWantUseSkill && targets[j].GetBattlePetEffectComp().UISeat != BattleSeat.Type.Back)
						{
							targets[j].GetBattlePetEffectComp().PlayRecoveryTurnRound();
						}
					}
				}
			}
			
			// Only the last hit's cutscene carries the completion callback. The earlier ones are
			// fired and the loop moves on after the next interval.
			if (i == atkValues[0].Length - 1)
			{
				mCurrentPlayCutsceneData = InstanceService<CutsceneService>.Instance.PlayCutscene(cutsceneName, this, delegate() 
				                            {
					if (onPlayHitComplete != null)
					{
						onPlayHitComplete();
					}
				});
			}
			else
			{
				mCurrentPlayCutsceneData = InstanceService<CutsceneService>.Instance.PlayCutscene(cutsceneName, this);
			}
		}
    }

    // 播放攻擊行為
    private void OnHit(skill.row attackSkill, AtkData[] atkValues)
    {
    }
    #endregion

    #region Battle Pet Event

    /// <summary>
    /// Clears the skill and attack flags and plays this pet's death cutscene bound only to itself.
    /// OnPetDie runs after it.
    /// </summary>
    private void OnDead()
    {
        mIsSkill = false;
        mIsAtking = false;

		string deadCutsceneName = name + "p_c_die";
		InstanceService<CutsceneService>.Instance.ChangeConnectObject(deadCutsceneName, BattleConvert.GetPlayerSide(mBattlePetComp.Side), gameObject.name, null);
		mCurrentPlayCutsceneData = InstanceService<CutsceneService>.Instance.PlayCutscene(deadCutsceneName, this, OnPetDie);

        // Runs straight after the cutscene starts. It hides state effects and does not switch to
        // idle.
        StopAnimAndEffect(true, false);
    }

	/// <summary>
	/// After the death cutscene, an auto-play self pet on the front row may be replaced by a
	/// backing pet. The GUI is then told of the death.
	/// </summary>
	private void OnPetDie()
	{
		ChangeBacking();

		if (OnTriggerGuiEvent != null)
        {
			OnTriggerGuiEvent("Event_OnDie", 0);
        }
	}

    /// <summary>
    /// Plays the revive cutscene, then notifies the GUI and resets to idle with state effects
    /// hidden.
    /// </summary>
    private void OnRevive()
    {
		string reviveCutsceneName = name + "p_c_revive";
		InstanceService<CutsceneService>.Instance.ChangeConnectObject(reviveCutsceneName, BattleConvert.GetPlayerSide(mBattlePetComp.Side), gameObject.name, null);
		mCurrentPlayCutsceneData = InstanceService<CutsceneService>.Instance.PlayCutscene(reviveCutsceneName, this, 
            delegate() 
            {
                if (OnTriggerGuiEvent != null)
                {
					OnTriggerGuiEvent("Event_OnRevive", 0);
                }

                StopAnimAndEffect();
            });
    }

    /// <summary>
    /// Only a pet shown on the front row has a visible move outside. A back-row pet is handled when
    /// its new seat arrives in OnChangeSeat.
    /// </summary>
    private void OnStartChangeSeat()
    {
        if (UISeat == BattleSeat.Type.Front)
        {
            // 前2後1中,要先移到側身邊才朝上
            OnPlayMoveOutside();
        }
    }

    /// <summary>
    /// Reacts to the logical seat changing. A move between two back seats only records the new
    /// seat. Otherwise the old seat is kept as mPreSeatIdx if none is stored yet. A front pet
    /// records where it stands, and a non-front pet joins or leaves the shared list of pets waiting
    /// to move in. For example, a pet moving from seat 5 to seat 2 while idle is added to
    /// WaitMoveInsidePets.
    /// </summary>
    private void OnChangeSeat(bool isFrom, int preSeatIdx)
    {
        // Seats above 3 are back seats, so for example a move from 5 to 6 needs no cutscene.
        if (IsBackSeat(preSeatIdx) && IsBackSeat(mBattlePetComp.SeatIdx))
        {
            mPreSeatIdx = mBattlePetComp.SeatIdx;
            return;
        }

        if (mPreSeatIdx < 0)
        {
            mPreSeatIdx = preSeatIdx;
        }

        // A front pet in the middle of an attack may stand forward, so its position is only taken
        // as the seat position when it is not attacking.
        if (UISeat == BattleSeat.Type.Front)
        {
            if (NowActionState != ActionState.Attack)
            {
                PreLocation = transform.position;
            }
        }
        else
        {
            // A pet already moving defers the new change. MoveInsideAction later replays it with
            // the saved seat.
            if (mNowActionState == ActionState.MoveToInside || mNowActionState == ActionState.MoveToOutside)
            {
                mIsWaitMove = true;
                mSeatIdxWhenWaitting = preSeatIdx;
            }
            else
            {
                // A new front seat queues the pet to move in once that seat is freed. A pet queued
                // earlier whose seat has since become a back seat is removed from the queue.
                if (!IsBackSeat(mBattlePetComp.SeatIdx) &&
                    !InstanceService<BattleService>.Instance.WaitMoveInsidePets.Contains(mBattlePetComp))
                {
                    InstanceService<BattleService>.Instance.WaitMoveInsidePets.Add(mBattlePetComp);
                }
                else if (IsBackSeat(mBattlePetComp.SeatIdx) &&
                         InstanceService<BattleService>.Instance.WaitMoveInsidePets.Contains(mBattlePetComp))
                {
                    // 狀況 => Seat原先為2，先等檢查FreeSeat
                    // 但是卻因為等待檢查FreeSeat K到繻
                    // 判斷在移動到最前方時，發現你的2已經變成back Seat了，就把你移除
                    InstanceService<BattleService>.Instance.WaitMoveInsidePets.Remove(mBattlePetComp);
                }
            }
        }
    }

    /// <summary>
    /// Opens or closes the friend-ultra seat swap around self seat 2. Opening queues this friend
    /// pet to move in and pushes the seat-2 pet outside. Closing moves this friend pet outside from
    /// seat 2. The callback is called by EndMoveInsideFriend once this pet has finished moving in.
    /// </summary>
    public void PlayFriendUltraChangeSeat(bool isOpen, OnPlayFriendUltraChangeSeatFinishFunPtr callback)
    {
        OnPlayFriendUltraChangeSeatHandle = callback;
        
        // Expects a self pet on seat 2. The flag value 1 marks it as pushed aside, which keeps it
        // out of the move-in matching in AddAndCheckFreeSeat and out of ResetAnimAndEffect.
        BattlePetComp moveOusideFriend = InstanceService<BattleService>.Instance.GetBattlePet(BattleSide.Self, 2);
        mFriendUltraChangeSeatPet = moveOusideFriend;
        mFriendUltraChangeSeatPet.IsFriendUltraSkillChangeSeat = 1;
        BattlePetEffectComp moveOusideFriendEffect = mFriendUltraChangeSeatPet.GetBattlePetEffectComp();

        if (isOpen)
        {
            // open => 把前方隊友推出去
            InstanceService<BattleService>.Instance.WaitMoveInsidePets.Add(mBattlePetComp);
            moveOusideFriendEffect.OnPlayMoveOutside();
        }
        else
        {
            // Clears the clip so that a turn or move-out request is not dropped as a duplicate by
            // ChangeConnectObjAndPlayCutscene.
            NowActionClip = ActionClip.None;
            mPreSeatIdx = 2;
            OnPlayMoveOutside();
        }
    }

    /// <summary>
    /// Passed to PlayFriendUltraChangeSeat by EndFight. When this pet finishes moving in after the
    /// swap, it clears the state and releases both battle locks.
    /// </summary>
    private void OnFriendUltraFinish()
    {
        NowActionClip = ActionClip.None;
        mNowActionState = ActionState.None;

        InstanceService<BattleService>.Instance.IsPeriodLock = false;
        mBattlePetComp.IsIdle = true;
        InstanceService<BattleService>.Instance.IsBattleFinishLock = false;
    }


    #endregion

    #region Ultra Skill

    /// <summary>
    /// Entry point from BattlePetComp's ready-skill event.
    /// </summary>
    public void OnReadyUseSkill()
    {
        ReadyUseSkill();
    }

    /// <summary>
    /// Shows the ultra-ready pose on a front-row pet. It does nothing while an attack animation
    /// plays, while a heal turn-back is ending, or while the pet is moving in or out. The current
    /// state is saved in PreActionState so it can be put back after the pose.
    /// </summary>
    private void ReadyUseSkill()
    {
        if (mIsAtkPlaying ||
            NowActionClip == ActionClip.TurnRoundBackHealEnd)
        {
            return;
        }

        if (mBattlePetComp.Seat != BattleSeat.Type.Front)
        {
            return;
        }

        //寵物伸縮MoveToInside,MoveToOutside不能使用必殺技,否則會造成禁招
        if (NowActionState != ActionState.MoveToInside && NowActionState != ActionState.MoveToOutside)
        {
            // ReadyUseSkillAction restores this saved state once the pose is shown.
            PreActionState = NowActionState;
            NowActionState = ActionState.ReadyUltraSkill;

            ReadyUseSkillAction();
        }
    }

    /// <summary>
    /// A turned pet turns back first. Its turn-back finish returns here through the ReadyUltraSkill
    /// case of PlayCutsceneFinish. An unturned pet shows the focus animation and effect at once, is
    /// marked idle, and gets its previous state back.
    /// </summary>
    private void ReadyUseSkillAction()
    {
        CancelDef();
        // Hides the defend effect so it does not overlap the skill-ready effect.
        if (NowActionClip == ActionClip.TurnRound || mIsTurnRound)
        {
            PlayTurnRound(true);
        }
        else
        {
            StopAnimAndEffect(false, false);
            SkillAction();
            mBattlePetComp.IsIdle = true;

            // 執行到這裡僅是hold住治療動作，需要再還原為Heal動作。
            NowActionState = PreActionState;
            PreActionState = ActionState.None;
        }
    }

    /// <summary>
    /// Loops the FOCUS animation and shows the skill-ready effect. The effect object is created
    /// once and only re-enabled afterwards.
    /// </summary>
    private void SkillAction()
    {
        if (mAnimPlayer != null && mAnimPlayer.CurPlayAnimName != "FOCUS")
        {
            mAnimPlayer.PlayAnimation("FOCUS", 1.0f, WrapMode.Loop, 0.2f);
        }

        if (mFxUseSkillObj == null)
        {
            mFxUseSkillObj = PlayFxOnce(mUseSkillEffectName, DummyLocation.Self_body);
        }
        else
        {
            mFxUseSkillObj.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the skill-ready effect without destroying it. SkillAction re-enables the same object.
    /// </summary>
    private void CancelSkill()
    {
        if (mFxUseSkillObj != null)
        {
            mFxUseSkillObj.SetActive(false);
        }
    }

    #endregion

    #region Attck

    /// <summary>
    /// Starts a fight with the skill already set on BattlePetComp: Heal for recovery skills, Attack
    /// otherwise. It then runs the first AttackAction step.
    /// </summary>
    public void PlayFight()
    {
        // Opponents and pets left on the Atk clip start from None, so AttackAction takes its
        // opening branch.
        if (mBattlePetComp.Side == BattleSide.Opponent || NowActionClip == ActionClip.Atk)
        {
            NowActionClip = ActionClip.None;
        }
        
        if (mBattlePetComp.AttackSkill.skill_row.IsRecoverySKill)
        {
            mNowActionState = ActionState.Heal;
        }
        else
        {
            mNowActionState = ActionState.Attack;
        }
        
        // A healer cleared of IsRecovery may play its own cutscene in the heal TurnRound step.
        IsRecovery = false;
        
        AttackAction();
    }
    
    /// <summary>
    /// Step function for attacks and heals, called again after each segment ends. A normal attack
    /// runs None to AtkMoveAhead (move forward), then Atk (fight cutscene), then Hurt (hurt
    /// cutscene and hits), then AtkMoveBack, and then EndFight. A magic skill plays a 0.3-second
    /// casting effect before its fight cutscene. A heal turns toward the team, plays its cutscene,
    /// turns back, and ends. States other than Attack, Heal and None only log.
    /// </summary>
    public void AttackAction()
    {
        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => AttackAction : " + name + " State = " + NowActionState + " Clip = " + NowActionClip + "  mIsCutscenePlaying = " + mIsCutscenePlaying);
        // 攻擊一般類型
        if (mNowActionState == ActionState.Attack)
        {
            switch (NowActionClip)
            {
            case ActionClip.None:
            case ActionClip.TurnRoundBack:
            case ActionClip.TurnRoundBackHealEnd:
            case ActionClip.Def:
                // A running cutscene makes this call wait. Its finish callback reaches
                // AttackAction again through the Attack case in PlayCutsceneFinish.
                if (mIsCutscenePlaying) 
                {
                    CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => AttackAction : " + name + " Cutscene is Playing!");
                    return;
                }
                // A turned pet must face the enemy first. The TurnRoundBack finish returns here
                // and passes this check.
                if (mIsTurnRound) 
                {
                    PlayTurnRound(true);
                    return;
                }
                // The period is held from the first step until the pet has moved back or EndFight
                // releases it.
                InstanceService<BattleService>.Instance.IsPeriodLock = true;
                mBattlePetComp.IsIdle = false;
                // PreLocation 用於存放 AtkMoveAhead => TrunRoundBack
                
                PreLocation = transform.position;
                
                // Normal skills move forward before the cutscene. Magic skills play the casting
                // effect first. Any other skill plays its fight cutscene at once.
                if (mBattlePetComp.AttackSkill.skill_row.type == skill.SkillType.normal)
                {
                    AtkMove(false);
                }
                else
                {
                    if (mBattlePetComp.AttackSkill.skill_row.atk_type == skill.SkillATKType.magic)
                    {
                        PlayCastingEffect();
                    }
                    else
                    {
                        PlayFightCutscene();
                    }
                }
                break;
            // Reached after moving forward or after casting. A cutscene still playing makes this
            // call wait for its own finish.
            case ActionClip.AtkMoveAhead:
                if (mIsCutscenePlaying)
                {
                    return;
                }
                PlayFightCutscene();
                break;
            case ActionClip.TurnRound:
                PlayTurnRound(true);
                break;
                // 攻擊到受影響單位，被攻擊目標會顯示受傷演出
            case ActionClip.Hurt:
                CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => AttackAction : " + name + "  mIsAtkPlaying = " + mIsAtkPlaying + " mIsCutscenePlaying =  " + mIsCutscenePlaying + " mIsWaitMove = " + mIsWaitMove);
                // The hit sequence may still be running, and the attack animation or a cutscene
                // blocks the next step until OnAnimationStop, OnPlayHitComplete or
                // PlayCutsceneFinish calls back.
                if (mIsAtkPlaying || mIsCutscenePlaying)
                {
                    return;
                }
                
				// Ultra skills put back the camera dummy positions moved in PlayCastingEffect.
				if (mBattlePetComp.AttackSkill.skill_row.type == skill.SkillType.ultra)
				{
					SwitchFxPosition(false);
				}
				
                // A normal attack moves back once its animation has ended, without waiting for the
                // hits. Other skills, or a pet with a pending move, end as soon as every
                // completion flag is set.
                if (!mIsWaitMove && mBattlePetComp.AttackSkill.skill_row.type == skill.SkillType.normal)
                {
                    AtkMove(true);
                }
                else if (IsFightActionComplete)
                {
                    EndFight();
                }
                break;
            // The pet is back on its seat, so the period can advance even if the hit sequence is
            // still finishing.
            case ActionClip.AtkMoveBack:
                //寵物位移歸位完成
                InstanceService<BattleService>.Instance.IsPeriodLock = false;
                if (IsFightActionComplete)
                {
                    EndFight();
                }
                break;
            }
        }
        // 治療或恢復類型
        else if (mNowActionState == ActionState.Heal)
        {
            // Heal steps. Own-side pets first turn to face their team. Opponents and ultra heals
            // play their cutscene without turning.
            switch (NowActionClip)
            {
            case ActionClip.None:
            case ActionClip.TurnRoundBack:
            case ActionClip.Def:
                // Marks the pet busy for the whole heal, including the turn.
                mBattlePetComp.IsIdle = false;
                //敵方NPC寵物不扭頭，直接播演出，
                if (mBattlePetComp.Side == BattleSide.Opponent || 
                    mBattlePetComp.AttackSkill.skill_row.type == skill.SkillType.ultra)
                {
                    InstanceService<BattleService>.Instance.IsPeriodLock = true;
                    PlayFightCutscene();
                }
                else
                {
                    PreLocation = transform.position;
                    PlayTurnRound(false);
                }
                break;
            // Reached when the turn toward the team ends. A pet that is itself being healed waits
            // instead of casting.
            case ActionClip.TurnRound:
                if (!IsRecovery)
                {
                    InstanceService<BattleService>.Instance.IsPeriodLock = true;
                    PlayFightCutscene();
                }
                break;
            // Every completion flag must be set and the pet must not be under recovery. Opponent
            // and friend pets end at once. A self pet with a pending move ends and moves. Any
            // other self pet turns back with the heal flag, which later arrives as
            // TurnRoundBackHealEnd.
            case ActionClip.Hurt:
				if (mBattlePetComp.AttackSkill.skill_row.type == skill.SkillType.ultra)
				{
					SwitchFxPosition(false);
				}
				
                // Logs when any completion flag is still missing. The completion paths call
                // AttackAction again once they finish.
                if (!IsRecovery && IsFightActionComplete)
                {
                    if (mBattlePetComp.Side == BattleSide.Opponent || mBattlePetComp.Side == BattleSide.Friend)
                    {
                        EndFight();
                    }
                    else
                    {
                        if (mIsWaitMove)
                        {
                            EndFight();
                        }
                        else
                        {
                            PlayTurnRound(true, true);
                        }
                    }
                }
                else
                {
                    CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => AttackAction : " + name + "  IsFightActionComplete = " + IsFightActionComplete + "  IsRecovery = " + IsRecovery);
                }
                break;
            // Final step of a heal: back to idle, then the shared ending.
            case ActionClip.TurnRoundBackHealEnd:
                IdleAction();
                EndFight();
                break;
            default:
                CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.WARNING, "BattlePetEffectComp => AttackAction : " + name +
                    "  AttackAction fail ActionClip !!  Name = " + name + "  NowActionClip = " + NowActionClip); 
                mBattlePetComp.IsIdle = true;
                break;
            }
        }
        else if (mNowActionState == ActionState.None)
        {
            // With no task, the step falls through to the cutscene-finish dispatch, which resets
            // the pet to idle.
            PlayCutsceneFinish();
        }
        //有可能是麻痺或是其他狀態
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.ERROR, "BattlePetEffectComp => AttackAction : " + name +
                " NowActionState = " + NowActionState + "  Have Error Action In Attack Action  NowActionState = " + mNowActionState +
                " NowActionClip = " + mNowActionClip);
        }
    }

    /// <summary>
    /// 施放法術時，要準備施法時間與特效
    /// </summary>
    private void PlayCastingEffect()
    {
        // Plays the casting effect on the camera-front body dummy and starts a 0.3-second timer.
        // When the timer ends, OnPlayCastingFinish continues with the fight cutscene.
        CancelSkill();
        // 創造施放法術計時器
        if (mPlayCastingTimer == null)
        {
            mPlayCastingTimer = new CountDownTimer();
        }
        
        // p_e_oth003 => 魔法攻擊的Casting特效

        string fxName = "p_e_oth003";
        // The effect name is "p_e_oth003" by default. Buff skills use "p_e_oth001" when the buff
        // is positive and "p_e_oth002" otherwise.
        if (mBattlePetComp.AttackSkill.skill_row.type == skill.SkillType.buff)
        {
            fxName = "p_e_oth00" + (mBattlePetComp.AttackSkill.skill_row.IsPositiveBuff ? "1" : "2");
        }
        PlayFxOnce(fxName, DummyLocation.Camera_front_body);
        
        // Ultra skills move the camera dummies here. The Hurt step in AttackAction moves them
        // back.
        if (mBattlePetComp.AttackSkill.skill_row.type == skill.SkillType.ultra)
            SwitchFxPosition(true);
        
        mPlayCastingTimer.SetTime(0.3f, true, OnPlayCastingFinish);
    }

	/// <summary>
	/// Moves both camera-front dummies for an ultra skill and puts them back afterwards. true saves
	/// the current local positions first, so the two calls must come in that order. A false call
	/// with nothing saved restores the zero vectors the fields start with.
	/// </summary>
	private void SwitchFxPosition(bool isPlayUltra)
	{
		if (isPlayUltra)
		{
			preFxCameraFrontBody = FxCameraFrontBody.localPosition;
			preFxCameraFront = FxCameraFront.localPosition;

			Vector3 v = FxCameraFrontBody.localPosition;
			v.z = 10;
			
			// The body dummy is pushed to z 10 and offset sideways by seat. For example, a self
			// pet on seat 3 gets x = (3 − 1) × 2 = 4, an opponent on seat 3 gets −4, and seat 1
			// gets 0 on both sides.
			if (mBattlePetComp.Side == BattleSide.Opponent)
				v.x = (mBattlePetComp.SeatIdx - 1) * -2;
			else
				v.x = (mBattlePetComp.SeatIdx - 1) * 2;
			
			FxCameraFrontBody.localPosition = v;
			
			v = FxCameraFront.localPosition;
			v.z = 10;
			v.x = 0f;
			
			FxCameraFront.localPosition = v;
		}
		else
		{
			// Restores the positions saved by the last true call.
			FxCameraFrontBody.localPosition = preFxCameraFrontBody;
			FxCameraFront.localPosition = preFxCameraFront;
		}
	}
    
    /// <summary>
    /// Timer callback. Setting AtkMoveAhead routes the next AttackAction step to the fight
    /// cutscene.
    /// </summary>
    private void OnPlayCastingFinish()
    {
        NowActionClip = ActionClip.AtkMoveAhead;
        AttackAction();
    }
    
    #endregion

    #region Recovery

    /// <summary>
    /// Finishes the recovery state once the turn-back ends: the clip is cleared and the pet returns
    /// to its state-based pose. Any other clip only logs.
    /// </summary>
    public void RecoveryAction()
    {
        switch (NowActionClip)
        {
        case ActionClip.TurnRoundBackHealEnd:
            NowActionClip = ActionClip.None;
            ResetAnimAndEffect();
            mBattlePetComp.IsIdle = true;
            break;
        default:
            CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.WARNING, "BattlePetEffectComp => RecoveryAction : " + name + " Have No Match Clip  NowActionClip = " + NowActionClip);
            break;
        }
    }
    #endregion

    #region Attack Chip10
    /// <summary>
    /// 普攻會執行前衝跟演出
    /// </summary>
    /// <param name="isReverse"></param>
    private void AtkMove(bool isReverse)
    {
        // Moves the pet forward to attack (isReverse false) or back to its seat (isReverse true).
        // While moving, the pet counts as playing a cutscene, so other requests wait for
        // OnAtkMoveFinish.
        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => AtkMove : " + name + " isReverse = " + isReverse + " isAtkPos = " + mIsAtkPos + " PreLocation" + PreLocation);
        // Only the forward move sets attack position. OnAtkMoveFinish clears it after the move
        // back.
        if (!isReverse) 
        {
			mIsAtkPos = true;
        }
        mIsCutscenePlaying = true;
        
        // The clip records the direction so that OnAtkMoveFinish and AttackAction know which move
        // has ended.
        NowActionClip = isReverse ? ActionClip.AtkMoveBack : ActionClip.AtkMoveAhead;
        
        //往前的時候:Player1的Opponent不加速  往後的時候:Player1的Opponent加速
        //往前的時候:Player2的Self不加速      往後的時候:Player2的Self就是加速    

        // Opponent的時候反向
        InstanceService<BattleEffectService>.Instance.SetAtkMove(this, (mBattlePetComp.Side == BattleSide.Opponent) ? !isReverse : isReverse, OnAtkMoveFinish);
    }
    
    /// <summary>
    /// Ends the move and takes the next AttackAction step. That step is PlayFightCutscene after
    /// moving forward, or EndFight after moving back.
    /// </summary>
    private void OnAtkMoveFinish()
    {
        mIsCutscenePlaying = false;
        // Only the move back returns the pet to its seat position.
        if (NowActionClip == ActionClip.AtkMoveBack)
        {
			mIsAtkPos = false;
        }
        AttackAction();
    }

    // 普攻會執行攻擊動畫與受傷方演出
    private void PlayFightCutscene()
    {
        // Hides the skill-ready effect and plays the skill's fight cutscene with its targets.
        // Afterwards the attack animation and the effect and hit flags must settle before the
        // fight can end.
        CancelSkill();
        // Without targets nothing plays and the clip stays unchanged.
        if (mNowFightTargets == null) 
        {
            return;
        }
        
        // 演出Player位置設定
        string[] trgObjects = new string[mNowFightTargets.Length];
        // Targets already in a cutscene leave a null slot in the binding, but are still marked as
        // being hit.
        for (int i = 0; i < trgObjects.Length; i++)
        {
            if (!mNowFightTargets[i].GetComponent<BattlePetEffectComp>().IsCutscenePlaying)
                trgObjects[i] = mNowFightTargets[i].gameObject.name;
            mNowFightTargets[i].IsOnHit = true;
        }

        // The cutscene name is this object's name followed by the name SkillService returns for
        // the skill.
        string atkCutsceneName = name + InstanceService<SkillService>.Instance.GetSkillCutscene(mBattlePetComp.AttackSkill.skill_row);
        if (mBattlePetComp.AttackSkill.skill_row.NeedWaitEffect)
        {
            mIsPlayEffectComplect = false;
        }
        
        mIsPlayHitComplect = false;
        // Cleared by OnAnimationStop when the attack animation ends, or by OnPlayHitComplete.
        mIsAtkPlaying = true;
        
        // The Atk clip makes PlayCutsceneFinish start the hurt timer when this cutscene ends.
        ChangeConnectObjAndPlayCutscene(atkCutsceneName, ActionClip.Atk, trgObjects);
    }
    #endregion

    #region End Attack
    /// <summary>
    /// Ends an attack or heal and releases its locks. A pet with a pending move stops any forward
    /// or back movement, releases the period and moves outside. An opponent or self pet whose
    /// completion flags are all set returns to idle. A friend pet whose flags are set reverses the
    /// friend-ultra seat swap.
    /// </summary>
    private void EndFight()
    {
        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => EndFight : " + name + " NowActionState = " + NowActionState + " mIsWaitMove = " + mIsWaitMove + " mIsPlayHitComplect = " + mIsPlayHitComplect +
            "  CurPlayAnimName = " + mAnimPlayer.CurPlayAnimName);
        
        // Calls outside an attack or heal are ignored. This guards against late completion
        // callbacks after the task has changed.
        if (NowActionState != ActionState.Heal && NowActionState != ActionState.Attack)
            return;

        IsSkill = false;
        IsAtking = false;

        // A move requested during the fight runs now. The state is cleared first so
        // OnPlayMoveOutside accepts it.
        if (mIsWaitMove)
        {
            if (NowActionClip == ActionClip.AtkMoveBack || NowActionClip == ActionClip.AtkMoveAhead)
            {
                // 停止位移
                InstanceService<BattleEffectService>.Instance.StopAtkMove(this);
            }
            // 敵方攻擊
            mIsWaitMove = false;
            InstanceService<BattleService>.Instance.IsPeriodLock = false;
            NowActionState = ActionState.None;
            OnPlayMoveOutside();
        }
        else
        {
            // Only this branch lowers the battle-finish lock. Friend pets lower it in
            // OnFriendUltraFinish.
            if (mBattlePetComp.Side != BattleSide.Friend && IsFightActionComplete)
            {
				NowActionClip = ActionClip.None;
				NowActionState = ActionState.None;
				mBattlePetComp.IsIdle = true;
				ResetAnimAndEffect();
				
				InstanceService<BattleService>.Instance.IsPeriodLock = false;
				InstanceService<BattleService>.Instance.IsBattleFinishLock = false;
            }
            else
            {
                // The friend's fight ends by moving it back out of seat 2. OnFriendUltraFinish
                // then releases the locks.
                if (mBattlePetComp.Side == BattleSide.Friend && IsFightActionComplete)
                {
                    NowActionState = ActionState.None;
                    
                    // 回覆隊友必殺技回覆
                    
                    PlayFriendUltraChangeSeat(false, OnFriendUltraFinish);
                }
            }
        }
    }
    #endregion

    #region Chip9 Attack

    /// <summary>
    /// Called from AddAndCheckFreeSeat when this pet's seat has been freed. During a cutscene the
    /// move is deferred. Otherwise it starts, and the seat and pet are queued for removal from the
    /// shared lists.
    /// </summary>
    public void WantPlayMoveInside()
    {
        if (mIsCutscenePlaying)
        {
            mIsWaitMove = true;
        }
        else
        {
            OnPlayMoveInside();
            // Removal is queued rather than done at once, because AddAndCheckFreeSeat is still
            // iterating those lists. It applies the removals after its loops.
            InstanceService<BattleService>.Instance.WaitRemoveFreeFrontSeats.Add(mBattlePetComp.SeatIdx);
            InstanceService<BattleService>.Instance.WaitRemoveMoveInsidePets.Add(mBattlePetComp);
        }
    }

    /// <summary>
    /// Starts the move in from idle-like states. Moves, attacks and heals already running are
    /// refused with a log. While a cutscene plays, the move is only flagged to wait.
    /// </summary>
    public void OnPlayMoveInside()
    {
        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => OnPlayMoveInside : " + name + " NowActionState = " + NowActionState + "  NowActionClip = " + NowActionClip + "  IsSkill = " + IsSkill + "  isCutscenePlaying = " + mIsCutscenePlaying);
        // Camera dummies are placed for the new seat before any effect is attached.
        ResetDummyPosWhenChangeSeat();
        
        if (mNowActionState != ActionState.MoveToInside &&
            mNowActionState != ActionState.MoveToOutside &&
            mNowActionState != ActionState.Attack &&
            mNowActionState != ActionState.Heal)
        {
            if (!mIsCutscenePlaying)
            {
                mNowActionState = ActionState.MoveToInside;
                NowActionClip = ActionClip.None;
                mBattlePetComp.IsOnMoving = true;
                MoveInsideAction();
            }
            else
            {
                mIsWaitMove = true;
            }
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.ERROR, "BattlePetEffectComp => OnPlayMoveInside : " + name + " Can't Move Inside NowState = " + NowActionState +"  Clip = " + NowActionClip);
        }
    }

    /// <summary>
    /// Starts the move to a back seat. An idle pet that is not using a skill begins at once, or
    /// waits for a running cutscene. A pet busy attacking, healing or using a skill records its
    /// seat and flags the move, so it runs after the action.
    /// </summary>
    public void OnPlayMoveOutside()
    {
        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => OnPlayMoveOutside : " + name + " NowActionState = " + NowActionState + " NowActionClip = " + NowActionClip + "  IsSkill = " + mBattlePetComp.IsSkill);
        if (NowActionState != ActionState.MoveToInside &&
            NowActionState != ActionState.MoveToOutside &&
            NowActionState != ActionState.Attack &&
            NowActionState != ActionState.Heal &&
            IsSkill == false)
        {
            NowActionState = ActionState.MoveToOutside;
            // A pet already turned keeps TurnRound, so MoveOutsideAction skips straight to the
            // move-outside cutscene.
            NowActionClip = (NowActionClip == ActionClip.TurnRound) ? ActionClip.TurnRound : ActionClip.None;
            
            // 演出中的話，等待演出播放結束
            if (mIsCutscenePlaying)
            {
                mIsWaitMove = true;
            }
            else
            {
                mBattlePetComp.IsOnMoving = true;
                MoveOutsideAction();
            }
        }
        else if (NowActionState == ActionState.Attack || NowActionState == ActionState.Heal ||
                 IsSkill == true || IsAtking == true)
        {
            // The seat is captured now because UISeatIdx can change before the deferred move runs.
            mIsWaitMove = true;
            mPreSeatIdx = UISeatIdx;

            // 執行移動偵測
            mBattlePetComp.CheckMoveFinish(true);
        }
    }

    /// <summary>
    /// Advances a move in. A None clip plays the move-in cutscene. A finished MoveIn clip puts the
    /// pet on the front row and then takes one of four paths, checked in order: push back out for
    /// the friend-ultra swap, replay a seat change that arrived during the move, end a normal move,
    /// or end the friend's move.
    /// </summary>
    private void MoveInsideAction()
    {
        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => MoveInsideAction : " + name + " NowActionState = " + NowActionState + " NowActionClip = " + NowActionClip + "  mIsWaitMove = " + mIsWaitMove + "  isCutscenePlaying = " + mIsCutscenePlaying);

        if (NowActionState == ActionState.MoveToInside)
        {
            if (NowActionClip == ActionClip.None)
            {
                PlayMoveInsideCutscene();
            }
            else if (NowActionClip == ActionClip.MoveIn)
            {
                // The pet is now on the front row at its new seat. Its position there becomes the
                // base position for later attacks.
                InstanceService<BattleService>.Instance.IsPeriodLock = false;
                mNowActionState = ActionState.None;
                NowActionClip = ActionClip.None;
                mPreSeatIdx = UISeatIdx;
                UISeat = BattleSeat.Type.Front;
                PreLocation = transform.position;

                // 好友必殺技推寵進場，跳過執行EndMoveInside()
                if (mBattlePetComp.IsFriendUltraSkillChangeSeat == 1)
                {
                    // The pushed-aside seat-2 pet goes straight back out, skipping the normal end
                    // of the move.
                    mPreSeatIdx = 2;
                    OnPlayMoveOutside();
                }
                else if (mIsWaitMove == true)
                {
                    // 嘗試換位
                    mPreSeatIdx = mSeatIdxWhenWaitting;
                    // The saved seat change is replayed as if it had just arrived, which may start
                    // another move outside.
                    mIsWaitMove = false;
                    // 從外排移到內場撞牆移到外排時，如果準備移到指定的牆壁發生桿格(發生在寵物在動作中的時候)，最後跳第二個寵位置
                    // 牆格移動就強制停止會導致位置又被佔空位，之後你會看到兩支寵跑向同一個地方，並且卡點
                    OnChangeSeat(false, mPreSeatIdx);
                    OnStartChangeSeat();
                }
                else if (mBattlePetComp.Side != BattleSide.Friend)
                {
                    EndMoveInside();
                }
                else
                {
                    EndMoveInsideFriend();
                }
                // Tells BattlePetComp whether movement is still under way after the path chosen
                // above.
                mBattlePetComp.CheckMoveFinish(mBattlePetComp.IsOnMoving);
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.ERROR, "BattlePetEffectComp => MoveInsideAction : " + name + " Have No Match Clip  NowActionClip = " + NowActionClip); 
            }
        }
    }

    /// <summary>
    /// Advances a move to a back seat in three cutscene steps. A None or TurnRoundBack clip means
    /// the pet turns first. TurnRound means it plays the move-outside cutscene. A finished MoveOut
    /// means it settles on the back row, frees its old front seat, and resets the model's local
    /// transform.
    /// </summary>
    private void MoveOutsideAction()
    {
        mBattlePetComp.IsOnMoving = true;
        if (NowActionClip == ActionClip.None || NowActionClip == ActionClip.TurnRoundBack)
        {
            PlayTurnRound(false);
        }
        else if (NowActionClip == ActionClip.TurnRound)
        {
            PlayMoveOutsideCutscene();
        }
        else if (NowActionClip == ActionClip.MoveOut)
        {
            // The model is reset below, so the turned and attack-position flags must be cleared
            // with it.
            InstanceService<BattleService>.Instance.IsPeriodLock = false;
            UISeat = BattleSeat.Type.Back;
            mIsAtkPos = false;
            mNowActionState = ActionState.None;
            // Frees the seat held before the move, which may let a waiting pet move in.
            AddAndCheckFreeSeat(mPreSeatIdx);
            mPreSeatIdx = mBattlePetComp.SeatIdx;
            if (mModelObj != null)
            {
                mModelObj.transform.localPosition = new Vector3();
                mModelObj.transform.localEulerAngles = new Vector3();
                mIsTurnRound = false;
            }

			// Re-enables the camera-front dummy hidden by ChangeBacking.
			if (mIsChangingBacking)
			{
				mIsChangingBacking = false;
				FxCameraFront.gameObject.SetActive(true);
			}

            mBattlePetComp.CheckMoveFinish(mBattlePetComp.IsOnMoving);
        }
    }

    /// <summary>
    /// Normal end of a move in. The pet is idle on its seat. If it was part of the friend-ultra
    /// swap (flag −1), the period is released, the flag is reset to 0, and BattleService is told
    /// the swap is over.
    /// </summary>
    private void EndMoveInside()
    {
        mBattlePetComp.IsOnMoving = false;
        mBattlePetComp.IsIdle = true;
        mPreSeatIdx = mBattlePetComp.SeatIdx;
        
        //結束好友必殺技角力
        if (mBattlePetComp.IsFriendUltraSkillChangeSeat == -1)
        {
            // −1 is set by AddAndCheckFreeSeat on the seat-2 pet when the friend leaves.
            InstanceService<BattleService>.Instance.IsPeriodLock = false;
            // 好友2演出結束
            mBattlePetComp.IsFriendUltraSkillChangeSeat = 0;
            //AutoService還在想下一次要對誰使用必殺技
            InstanceService<BattleService>.Instance.UseFriendUltraFinish();
        }
        
        ResetAnimAndEffect();
    }


    /// <summary>
    /// End of the friend pet's move in. Control goes back to the callback given to
    /// PlayFriendUltraChangeSeat.
    /// </summary>
    private void EndMoveInsideFriend()
    {
        mBattlePetComp.IsOnMoving = false;

        if (OnPlayFriendUltraChangeSeatHandle != null)
        {
            OnPlayFriendUltraChangeSeatHandle();
        }
    }

    /// <summary>
    /// Plays the move-in cutscene for the pet's new logical seat and updates the shown seat to
    /// match. For example, moving into seat 2 plays "p_c_change_seat_inside_2".
    /// </summary>
    private void PlayMoveInsideCutscene()
    {
        string moveInName = "p_c_change_seat_inside_" + mBattlePetComp.SeatIdx;
        UISeatIdx = mBattlePetComp.SeatIdx;
        InstanceService<BattleService>.Instance.IsPeriodLock = true;
        ChangeConnectObjAndPlayCutscene(moveInName, ActionClip.MoveIn);
    }
    
    /// <summary>
    /// 寵物移动到【背排】的演出
    /// </summary>
    private void PlayMoveOutsideCutscene()
    {
        // A running cutscene defers the move. Its finish returns through MoveOutsideAction.
        if (mIsCutscenePlaying)
        {
            mIsWaitMove = true;
            return;
        }
        
        //好友只會有移動到2這個選項，使用要推寵物進去時，統一執行，會造成當進場且放下2時，播非第二隻寵動畫
        if (mBattlePetComp.IsFriendUltraSkillChangeSeat != 0 && mPreSeatIdx < 0)
        {
            // Pets in the friend-ultra swap only ever use seat 2, so an unset previous seat
            // defaults to 2.
            mPreSeatIdx = 2;
        }
        
        // The cutscene and its root are picked by the seat shown now, which is the seat the pet is
        // leaving.
        string moveOutName = "p_c_change_seat_outside_" + UISeatIdx;

		if (mIsAtkPos) 
		{
			// A pet standing forward in attack position starts the move from a root placed 6.5
			// units back on z. Otherwise the root sits at the origin.
			Vector3 position = new Vector3(0,0,-6.5f);
			mChangeSeatOutsideCutsceneList[UISeatIdx].transform.position = position;
		} 
		else 
		{
			mChangeSeatOutsideCutsceneList[UISeatIdx].transform.position = Vector3.zero;
		}

        // A MoveOut clip already set means the cutscene has been started, so it is not played
        // twice.
        if (NowActionClip != ActionClip.MoveOut)
        {
            InstanceService<BattleService>.Instance.IsPeriodLock = true;
            ChangeConnectObjAndPlayCutscene(moveOutName, ActionClip.MoveOut);
        }
    }
    
    /// <summary>
    /// Called when a pet reaches a back seat. It adds the seat it left to FreeFrontSeats and
    /// updates the waiting list for its own new seat. It then starts every waiting pet whose
    /// logical seat is now free and applies the queued removals. For example, if seat 2 is freed
    /// and a waiting pet has SeatIdx 2, that pet's WantPlayMoveInside queues seat 2 and the pet for
    /// removal, and both are removed at the end.
    /// </summary>
    private void AddAndCheckFreeSeat(int freeSeatIdx)
    {
        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => AddAndCheckFreeSeat : " + name + " FreeFrontSeats Add " + mPreSeatIdx + "   TargetSeat = " + 
                    mBattlePetComp.SeatIdx + " FreeSeatIdx = " + freeSeatIdx + " UISeatIDX = " + UISeatIdx);

        // The seat shown on screen is the one freed, and it is added at most once.
        if (!InstanceService<BattleService>.Instance.FreeFrontSeats.Contains(UISeatIdx))
        {
            CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => AddAndCheckFreeSeat : " + name + " Add Free Seat Idx = " + UISeatIdx);
            InstanceService<BattleService>.Instance.FreeFrontSeats.Add(UISeatIdx);
        }

        // A pet whose logical seat is on the front row still has to come back in, so it joins the
        // waiting list.
        if (!IsBackSeat(mBattlePetComp.SeatIdx))
        {
            if (!InstanceService<BattleService>.Instance.WaitMoveInsidePets.Contains(mBattlePetComp) &&
                mBattlePetComp.Side != BattleSide.Friend)
            {
                InstanceService<BattleService>.Instance.WaitMoveInsidePets.Add(mBattlePetComp);
            }
            else
            {
                // 好友不執行蒐尋機制，在結束結動後才從好友的1開始找空位
                if (mBattlePetComp.Side == BattleSide.Friend)
                {
                    // A friend that is leaving does not search for seats itself. Marking the
                    // seat-2 pet with −1 makes that pet's EndMoveInside finish the swap.
                    mBattlePetComp.IsIdle = true;
                    // OnPlayMoveOutside 後通知Update搜尋先後
                    BattlePetComp freindUltraSkillPet = InstanceService<BattleService>.Instance.GetBattlePet(BattleSide.Self, 2);
                    freindUltraSkillPet.IsFriendUltraSkillChangeSeat = -1;
                }
                else 
                {
                    CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => AddAndCheckFreeSeat : " + name + " Allready in The MoveIn List!!");
                }
            }
        }
        else
        {
            // The pet's logical seat is a back seat, so the move ends here.
            CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => AddAndCheckFreeSeat : " + name + " Target Seat is Back, Finish Move!!");
            NowActionState = ActionState.None;
            mBattlePetComp.IsOnMoving = false;
            mBattlePetComp.IsIdle = true;
        }
        
        
        CyterixSTL.List<BattlePetComp> waitMoveInsidePets = InstanceService<BattleService>.Instance.WaitMoveInsidePets;
        
        // 如果有空位則繼續加排
        for (int i = 0; i < InstanceService<BattleService>.Instance.FreeFrontSeats.Count; i++)
        {
            // Every free seat is matched against every waiting pet. Pets pushed aside by a friend
            // ultra (flag 1) and pets already queued for removal are skipped.
            freeSeatIdx = InstanceService<BattleService>.Instance.FreeFrontSeats[i];
            for (int j = 0; j < waitMoveInsidePets.Count; j++)
            {
                if (waitMoveInsidePets[j].SeatIdx == freeSeatIdx && waitMoveInsidePets[j].IsFriendUltraSkillChangeSeat != 1 && 
                    !InstanceService<BattleService>.Instance.WaitRemoveMoveInsidePets.Contains(waitMoveInsidePets[j]))
                {
                    BattlePetEffectComp battleEffect = waitMoveInsidePets[j].GetComponent<BattlePetEffectComp>();
                    battleEffect.WantPlayMoveInside();
                }

                // 要移出的牆壁單位仍然會佔空位
                if (waitMoveInsidePets[j].SeatIdx > 3)
                {
                    // Waiting pets whose logical seat is now a back seat are queued for removal,
                    // so they stop waiting.
                    InstanceService<BattleService>.Instance.WaitRemoveMoveInsidePets.Add(waitMoveInsidePets[j]);
                }
            }
        }
        
        // The queued removals are applied only after both loops, because the loops iterate the
        // same lists.
        for (int i = 0; i < InstanceService<BattleService>.Instance.WaitRemoveFreeFrontSeats.Count; i++)
        {
            InstanceService<BattleService>.Instance.FreeFrontSeats.Remove(InstanceService<BattleService>.Instance.WaitRemoveFreeFrontSeats[i]);
        }
        InstanceService<BattleService>.Instance.WaitRemoveFreeFrontSeats.Clear();
        
        for (int i = 0; i < InstanceService<BattleService>.Instance.WaitRemoveMoveInsidePets.Count; i++)
        {
            InstanceService<BattleService>.Instance.WaitMoveInsidePets.Remove(InstanceService<BattleService>.Instance.WaitRemoveMoveInsidePets[i]);
        }
        InstanceService<BattleService>.Instance.WaitRemoveMoveInsidePets.Clear();
    }
    #endregion

    #region Play Change Extend / Full Seat
    /// <summary>
    /// Read by other pets, which leave this pet out of their cutscene bindings while it is true.
    /// </summary>
    public bool IsCutscenePlaying
    {
        get{ return mIsCutscenePlaying; }
    }

    /// <summary>
    /// Plays a cutscene bound only to this pet and records the clip it represents, with
    /// PlayCutsceneFinish as the callback. A request whose clip equals the current one is ignored,
    /// so no callback follows. For example, a second TurnRound request while turning does nothing.
    /// </summary>
    private void ChangeConnectObjAndPlayCutscene(string cutsceneName, ActionClip actionClip, bool isConnectModel = false)
    {
        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => ChangeConnectObjAndPlayCutscene : " + name + " mIsCutscenePlaying = " + mIsCutscenePlaying + "   cutsceneName = " + cutsceneName + " mpreseatIdx = " + mPreSeatIdx + "    NowActionState = " + NowActionState + "  NowActionClip = " + NowActionClip
                + " actionClip = " + actionClip + "   mNowSeat = " + UISeatIdx);
        if (NowActionClip == actionClip)
            return;
        mIsCutscenePlaying = true;
        NowActionClip = actionClip;
        
        // Without pet data there is nothing to animate, so the finish step runs at once and the
        // state machine keeps going.
        if (mBattlePetComp.PetData != null)
        {
            // 執行演出
            string modelObjName = mBattlePetComp.name;
            // Turn cutscenes bind the model object, while other cutscenes bind the BattlePetComp's
            // object name. The model path expects the model to have loaded.
            if (isConnectModel)
                modelObjName = mModelObj.name;
            InstanceService<CutsceneService>.Instance.ChangeConnectObject(cutsceneName, BattleConvert.GetPlayerSide(mBattlePetComp.Side), modelObjName, null);
            mCurrentPlayCutsceneData = InstanceService<CutsceneService>.Instance.PlayCutscene(cutsceneName, this, PlayCutsceneFinish);
        }
        else
        {
            PlayCutsceneFinish();
        }
    }

    /// <summary>
    /// Variant used for fight cutscenes that also bind targets. It does not check for a repeated
    /// clip and always plays.
    /// </summary>
    private void ChangeConnectObjAndPlayCutscene(string cutsceneName, ActionClip actionClip, string[] targetObjs)
    {
        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => ChangeConnectObjAndPlayCutscene : " + name + " mIsCutscenePlaying = " + mIsCutscenePlaying + " cutsceneName = " + cutsceneName);
        mIsCutscenePlaying = true;
        NowActionClip = actionClip;
        
        // 執行演出
        InstanceService<CutsceneService>.Instance.ChangeConnectObject(cutsceneName, BattleConvert.GetPlayerSide(mBattlePetComp.Side), gameObject.name, targetObjs);
        mCurrentPlayCutsceneData = InstanceService<CutsceneService>.Instance.PlayCutscene(cutsceneName, this, PlayCutsceneFinish);
    }
    #endregion

    #region Hurt
    // 受傷演出
    private void PlayHurtCutscene()
    {
        // Sets the Hurt clip at once, so AttackAction waits until the timer has fired and the hurt
        // cutscene has finished.
        NowActionClip = ActionClip.Hurt;
        // The timer is built once with the fixed 0.3-second delay and its callback. Later calls
        // only restart it.
        if (mPlayHurtTimer == null)
        {
            mPlayHurtTimer = new CountDownTimer();
            mPlayHurtTimer.OnCountDownFinish = OnPlayHurtCountDownFinish;
            mPlayHurtTimer.SetTime(mPlayHurtDelayTime);
        }
        mPlayHurtTimer.Restart();
    }
    
    /// <summary>
    /// Builds the target binding when the hurt delay ends, using the same rule as the attack
    /// cutscene, and plays the hurt cutscene.
    /// </summary>
    private void OnPlayHurtCountDownFinish()
    {
        // 演出Player位置設定
        string[] trgObjects = null;
        if (mBattlePetComp.AttackSkill.skill_row.dummy_hit == DummyLocation.Self_team || mBattlePetComp.AttackSkill.skill_row.dummy_hit == DummyLocation.Enemy_team)
        {
            trgObjects = new string[] { gameObject.name };
            trgObjects = new string[] { mNowFightTargets[0].gameObject.name };
        }
        else
        {
            trgObjects = new string[mNowFightTargets.Length];
            for (int i = 0; i < trgObjects.Length; i++)
            {
                if (!mNowFightTargets[i].GetBattlePetEffectComp().IsCutscenePlaying)
                    trgObjects[i] = mNowFightTargets[i].gameObject.name;
            }
        }
        PlayHurtCutscene(trgObjects);
    }

    /// <summary>
    /// Hides the ultra large effect and restores the other pets' visibility, the camera and the UI
    /// before the hit. It then plays this pet's hurt cutscene bound to the targets, with
    /// PlayCutsceneFinish as the callback.
    /// </summary>
    private void PlayHurtCutscene(string[] targetObjs)
    {
        //發動必殺技也有Hurt演出，但必殺技演出名字結尾都叫做_hurt
        //而普通攻擊的演出，名字都是寫死叫做breaksshield
        BattleMainUIComp.Instance.HideLargeEffect(LargeEffectType.MaxSkill, mBattlePetComp);
        // Passing true with null shows the other pets again after the ultra view.
        InstanceService<BattleEffectService>.Instance.UltraLookOtherPetVisible(true, null);
        InstanceService<BattleEffectService>.Instance.ResetCameraPos();
        InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("Event_SetUIVisible", 1, true);

        // Ultra and normal skills both use the per-pet "hurt" cutscene loaded in OnInit.
        string hurtCutscene = name;
        if (mBattlePetComp.AttackSkill.skill_row.type == skill.SkillType.ultra)
        {
            // 必殺技因為會Cut掉，導致只剩最後一擊，所以用hurt
            hurtCutscene += "hurt";
        }
        else
        {
            hurtCutscene += "hurt";
        }
        
        InstanceService<CutsceneService>.Instance.ChangeConnectObject(hurtCutscene, BattleConvert.GetPlayerSide(mBattlePetComp.Side), gameObject.name, targetObjs);
        mCurrentPlayCutsceneData = InstanceService<CutsceneService>.Instance.PlayCutscene(hurtCutscene, this, PlayCutsceneFinish);   
    }
    #endregion

    #region Stop Lazy
    
    // 呼叫到發呆演出
    private void OnPlayLazy(BattlePetComp petComp)
    {
        // The event is raised for a specific pet, so only this pet's event is acted on.
        if (petComp == mBattlePetComp)
        {   
            OnTriggerGuiEvent("Event_OnLazy", 1);
            
            // Opponents are marked as already turned, so PlayLazy shows the lazy animation without
            // a turn cutscene.
            if (mBattlePetComp.Side == BattleSide.Opponent)
            {
                NowActionClip = ActionClip.TurnRound;
            }
            // Lazy only starts from rest, recovery or lazy states, and never while the pet is
            // moving.
            if (NowActionState == ActionState.None || NowActionState == ActionState.Lazy || NowActionState == ActionState.Recovery)
            {
                if (!mBattlePetComp.IsOnMoving)
                {
                    mNowActionState = ActionState.Lazy;
                    PlayLazy();           
                }
            }
        }
    }
    
    /// <summary>
    /// Shows the lazy pose. A self-side pet that is not turned first turns toward its team. The
    /// Lazy case in PlayCutsceneFinish brings it back here, where the LAZY loop plays and the state
    /// is cleared.
    /// </summary>
    private void PlayLazy()
    {
        if (mNowActionState == ActionState.Lazy)
        {
            // The cutscene's finish will call PlayLazy again through the Lazy state.
            if (IsCutscenePlaying)
                return;
            
            // After a turn-back, or while not turned, own-side pets turn first. Opponents skip
            // this.
            if (NowActionClip == ActionClip.TurnRoundBackHealEnd || NowActionClip == ActionClip.TurnRoundBack || !mIsTurnRound)
            {
                if (mBattlePetComp.Side != BattleSide.Opponent)
                {
                    PreLocation = transform.position;   
                    PlayTurnRound(false);
                    return;
                }                
            }
            // Turned pets, and opponents marked as turned, play the loop. Any other pet simply
            // returns to rest.
            if (NowActionClip == ActionClip.TurnRound || mIsTurnRound)
            {
                LazyAction();
                if (mBattlePetComp.Side == BattleSide.Opponent)
                {
                    NowActionClip = ActionClip.None;
                }
                mNowActionState = ActionState.None;
                mBattlePetComp.IsIdle = true;
            }
            else
            {
                mNowActionState = ActionState.None;
                NowActionClip = ActionClip.None;
                mBattlePetComp.IsIdle = true;
            }
        }
    }
    
    /// <summary>
    /// Starts the looping lazy animation unless it is already playing or the model has not loaded.
    /// </summary>
    private void LazyAction()
    {
        if (mAnimPlayer == null || mAnimPlayer.CurPlayAnimName == "LAZY")
            return;
        mAnimPlayer.PlayAnimation("LAZY", 1.0f, WrapMode.Loop, 0.3f);
    }
    
    #endregion
    
    #region Stop Defend
    /// <summary>
    /// Handler for BattlePetComp's defend event. true starts the defend pose and false ends it.
    /// </summary>
    private void OnPlayDefend(bool isLaunch)
    {
        PlayDefend(isLaunch);
    }
    
    /// <summary>
    /// Ending hides the defend effect. Only a pet still in Defend state is also reset to its
    /// state-based pose.
    /// </summary>
    private void PlayDefend(bool isLaunch)
    {
        if (isLaunch)
        {
            mNowActionState = ActionState.Defend;
            PlayDefend();
        }
        else if (!isLaunch)
        {
            CancelDef();
            if (NowActionState == ActionState.Defend)
            {
                NowActionState = ActionState.None;
                NowActionClip = ActionClip.None;
                ResetAnimAndEffect();
            }
        }
    }
    
    /// <summary>
    /// A turned pet turns back first. The Defend case in PlayCutsceneFinish then calls
    /// DefendAction.
    /// </summary>
    private void PlayDefend()
    {
        if (NowActionClip == ActionClip.TurnRound)
        {
            PlayTurnRound(true);
        }
        else
        {
            DefendAction();
        }
    }
    
    /// <summary>
    /// Loops the DEF animation and shows the defend effect under the pet, scaled to the model. The
    /// effect is created on first use and re-enabled afterwards. The Def clip later lets
    /// AttackAction start a fight straight from defending.
    /// </summary>
    private void DefendAction()
    {
        if (mAnimPlayer != null && mAnimPlayer.CurPlayAnimName != "DEF")
        {
            mAnimPlayer.PlayAnimation("DEF", 1.0f, WrapMode.Loop, 0.2f);
        }
        
        if (mFxDefObj == null)
        {
            mFxDefObj = PlayFxOnce(mDefEffectName, DummyLocation.Self_bottom);

            if (mFxDefObj != null)
            {
                mFxDefObj.GetComponent<FxComponent>().Scale(mPetScale.x);
                mFxDefObj.SetActive (false);
                mFxDefObj.SetActive (true);
            }
        }
        else
        {
            if (mFxDefObj != null)
            {
                mFxDefObj.SetActive(true);
            }
        }
        // A pet in the defend pose counts as idle.
        NowActionClip = ActionClip.Def;
        mBattlePetComp.IsIdle = true;
    }
    
    /// <summary>
    /// Hides the defend effect. DefendAction re-enables the same object.
    /// </summary>
    public void CancelDef()
    {
        if (mFxDefObj != null)
        {
            mFxDefObj.SetActive(false);
        }
    }
    
    #endregion

    #region Effect / Anim
    /// <summary>
    /// Public entry that spawns a named effect under the pet's feet.
    /// </summary>
    public void PlayFx(string fxName)
    {
        PlayFxOnce (fxName, DummyLocation.Self_bottom);
    }
    
    /// <summary>
    /// Spawns an effect by prefab name under the dummy for the given location, resolved for this
    /// pet, and scales it to the model. Returns null with a warning when FxStackService creates
    /// nothing.
    /// </summary>
    private GameObject PlayFxOnce(string fxName, DummyLocation location)
    {
		GameObject fxObj = InstanceService<FxStackService>.Instance.CreateFx(fxName, fxName, GetDummyTransform(location, mBattlePetComp.Side, NameConvention.GetDummyObjectName(location), mBattlePetComp).transform);
        
        if (fxObj == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.WARNING, "BattlePetEffectComp => PlayFxOnce : " + name + " PlayFx failed !!  CreateFx obj = null  fxName = " + fxName);
            return null;
        }

        // Effects without an FxComponent are returned unscaled.
        FxComponent fxComp = fxObj.GetComponent<FxComponent>();
        if (fxComp != null)
        {
            fxComp.Scale(mPetScale.x);
        }
        
        return fxObj;
    }
    
    /// <summary>
    /// Starts the looping debuff animation, the pose ResetAnimAndEffect picks for a debuffed pet.
    /// </summary>
    private void DebuffingAction()
    {
        if (mAnimPlayer == null || mAnimPlayer.CurPlayAnimName == "DEBUFFING")
            return;
        mAnimPlayer.PlayAnimation("DEBUFFING", 1.0f, WrapMode.Loop, 0.3f);
    }
    
    /// <summary>
    /// Starts the idle loop unless it is already playing or the model has not loaded.
    /// </summary>
    private void IdleAction()
    {
        if (mAnimPlayer == null || mAnimPlayer.CurPlayAnimName == "IDLE")
            return;

        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => IdleAction : " + name);
        mAnimPlayer.PlayAnimation("IDLE", 1.0f, WrapMode.Loop, 0.3f);
    }

    public void PlayHurt()
    {
        HurtActoin();
    }

    // 受傷動作
    private void HurtActoin()
    {
        // Stopping first makes a HURT already playing start over. Its end reaches OnAnimationStop,
        // where a running attack animation flag is cleared.
        mAnimPlayer.StopAnimation("HURT");
        mAnimPlayer.PlayAnimation("HURT", 1.0f, WrapMode.Default, 0.1f);
    }
    #endregion
    
    #region BuffAction
    private void OnBuffExecute(BaseBattleBuff battleBuff)
    {
        if (battleBuff.BuffRow.buff_type == buff.Type.Hp)
        {
            
        }
    }
    #endregion
    
    #region Lazy
    private void OnLazyingToChangPlayer()
    {
        mBattlePetComp.IsIdle = true;
    }
    #endregion
    #region Attack Chip9

    /// <summary>
    /// 获取戰鬥寵物模型的缩放比
    /// </summary>
    /// <returns></returns>
    public float GetFxScale()
    {
        // Effects on this pet are scaled by the model's uniform scale.
        return mPetScale.x;
    }

    /// <summary>
    /// 取得要執行的技能fx名稱
    /// </summary>
    /// <param name="objectName"></param>
    /// <param name="fxPrefabName"></param>
    public void GetFxName(string objectName, out string fxPrefabName, out Transform[] parentTrans, out float[] scales)
    {
        // Gives the effect prefab for a cutscene object and, for each current fight target, the
        // dummy transform and scale to attach it to. "Player_2" maps to the skill's hit effect on
        // the camera-front body dummy. "Player1" maps to the start effect at dummy_start, and any
        // other name maps to the hurt effect at dummy_hit. With no fight targets, the prefab name
        // is null and both arrays stay null.
        parentTrans = null;
        scales = null;
        if (mNowFightTargets == null)
        {
            fxPrefabName = null;
            return;
        }

        bool isAtk = objectName.Equals("Player1") ? true : false;
        skill.row skillRow = mBattlePetComp.AttackSkill.skill_row;
        fxPrefabName = (objectName.Equals("Player_2")) ? skillRow.fx_hit : (isAtk ? skillRow.fx_start : skillRow.fx_hurt);

        DummyLocation dummy = DummyLocation.Camera_front_body;

        if (objectName.Equals("Player_2"))
        {
            fxPrefabName = skillRow.fx_hit;
        }
        else
        {
            fxPrefabName = isAtk ? skillRow.fx_start : skillRow.fx_hurt;
            dummy = (isAtk) ? skillRow.dummy_start : skillRow.dummy_hit;
        }

        // A skill without that effect leaves both arrays null.
        if (!string.IsNullOrEmpty(fxPrefabName))
        {
            string transformName = NameConvention.GetDummyObjectName(dummy);
            BattleSide attackObjType = GetFxEffectTargetSide(isAtk, dummy);
            parentTrans = new Transform[mNowFightTargets.Length];
            scales = new float[mNowFightTargets.Length];

            // One transform and scale per target, in target order.
            for (int i = 0; i < parentTrans.Length; ++i)
            {
                scales[i] = mNowFightTargets[i].GetBattlePetEffectComp().GetFxScale();
                parentTrans[i] = GetDummyTransform(dummy, attackObjType, transformName, mNowFightTargets[i]);
            }
        }
    }

    /// <summary>
    /// 判斷是否要演出受傷演出(防禦、或是切換)
    /// </summary>
    public bool CanPlayAnim(string animName, GameObject obj)
    {
        // HURT and HEALED reactions are suppressed on pets that are defending or about to use a
        // skill. Every other animation is allowed.
        switch (animName)
        {
            // 判斷備受影響的人是否可以顯示
            // 如果現在種類為HURT or HEALED，且在被攻擊選項上，顯示受傷連招
        case "HURT":
        case "HEALED":
            // 判斷是否為防守或是準備切換寵物，如果有防禦，顯示的是防禦動態
            BattlePetComp battlePetComp = obj.GetComponent<BattlePetComp>();
            return !battlePetComp.IsDef && !battlePetComp.IsWantUseSkill;
        }
        return true;
    }

    /// <summary>
    /// 若技能有執行特效隨時間移動時，需要額外執行Loop
    /// </summary>
    public void CheckCameraShock()
    {
        // Skills with a positive shock interval start a looping camera shake, which PlayHit stops
        // before the last hit.
        if (mBattlePetComp.AttackSkill.skill_row != null)
        {
            // 如果有CameraShock逼循環播放
            if (mBattlePetComp.AttackSkill.skill_row.shock_interval > 0.0f)
            {
                mIsCameraShockLooping = true;
                InstanceService<BattleEffectService>.Instance.PlayCameraShock(true, mBattlePetComp.AttackSkill.skill_row.shock_interval);
            }       
        }
    }

    /// <summary>
    /// Picks the attack animation by skill type: normal ATK, magic MATK, buff BUFF, ultra ULTRA.
    /// Any other type plays nothing. OnAnimationStop watches for the end of these four names.
    /// </summary>
    private void PlayAtkAnim()
    {
        if (mBattlePetComp.AttackSkill.skill_row == null || mAnimPlayer == null)
        {
            return;
        }

        string animName = string.Empty;
        float parameter = 1.0f;
        
        switch (mBattlePetComp.AttackSkill.skill_row.type)
        {
        case skill.SkillType.normal:
            animName = "ATK";
            break;
        case skill.SkillType.magic:
            animName = "MATK";
            break;
        case skill.SkillType.buff:
            animName = "BUFF";
            break;
        case skill.SkillType.ultra:
            animName = "ULTRA";
            break;
        }

        if (!string.IsNullOrEmpty(animName))
        {
            mAnimPlayer.PlayAnimation(animName, parameter, WrapMode.Default, 0.3f);
        }
    }

    /// <summary>
    /// Chooses which side's dummies an effect uses. Enemy_* dummies give Opponent, World gives the
    /// pet's own side, and every other dummy gives Self.
    /// </summary>
    private BattleSide GetFxEffectTargetSide(bool isAtk, DummyLocation dummy)
    {
        BattleSide spawnSide;
        // 判斷Dummy是否為對手的，以決定spawnSide
        switch (dummy)
        {
        case DummyLocation.Enemy_top:
        case DummyLocation.Enemy_front:
        case DummyLocation.Enemy_bottom:
        case DummyLocation.Enemy_body:
        case DummyLocation.Enemy_team:
            spawnSide = BattleSide.Opponent;
            break;
        case DummyLocation.World:
            spawnSide = mBattlePetComp.Side;
            break;
        default:
            spawnSide = BattleSide.Self;
            break;
        }
        
        // 如果是目標(攻擊對方)，指為相反位置
        if (!isAtk)
        {
            // For a target's effect the side is mirrored: Self becomes Opponent, and any other
            // side becomes Self. For example, a hurt effect at Enemy_body gives Opponent, which
            // becomes Self.
            spawnSide = spawnSide == BattleSide.Self ? BattleSide.Opponent : BattleSide.Self;
        }
        return spawnSide;
    }

    /// <summary>
    /// 尋找Dummy(dummy_1, dummy_2) 
    /// </summary>
    /// <param name="attachDummyName"></param>
    /// <returns></returns>
    private Transform GetDummyTransform(DummyLocation dummy, BattleSide attackObjType, string attachDummyName, BattlePetComp target)
    {
        // Resolves the transform an effect attaches to. World uses the shared scene object, turned
        // to match the target or this pet. Team dummies use the team effect object of the chosen
        // side. Camera-front and bottom dummies are repositioned for the pet first. Any other
        // dummy is a named child of this pet or the target. Returns null when the object is not
        // found.
        Transform parentTransform = null;
        
        // 特效要掛到Camera上
        if (dummy == DummyLocation.World)
        {
            // The shared world dummy is rotated in place, so each use changes it for every later
            // user.
            GameObject obj = GameObject.Find("fx_w_000");
            if (obj != null)
            {
                // 旋轉對方的旋轉作為Dummy
                if (attackObjType == BattleSide.Opponent)
                {
                    obj.transform.rotation = target.transform.rotation;
                }
                else
                {
                    obj.transform.rotation = transform.rotation;
                }
                
                parentTransform = obj.transform;
            }
        }
        // 打整隻小隊特效
        else if (dummy == DummyLocation.Enemy_team || dummy == DummyLocation.Self_team)
        {
            // For Self_team the side is this pet's. For Enemy_team it is the target's.
            GameObject obj;
            if (dummy == DummyLocation.Self_team)
            {
                if (mBattlePetComp.Side == BattleSide.Opponent)
                {
                    obj = InstanceService<BattleEffectService>.Instance.OpponentTeamFxObj;
                }
                else
                {
                    obj = InstanceService<BattleEffectService>.Instance.SelfTeamFxObj;
                }
            }
            else
            {
                if (target.Side == BattleSide.Opponent)
                {
                    obj = InstanceService<BattleEffectService>.Instance.OpponentTeamFxObj;
                }
                else
                {
                    obj = InstanceService<BattleEffectService>.Instance.SelfTeamFxObj;
                }
            }

            if (obj != null) 
            {
                parentTransform = obj.transform;
            }
        }
        // map 位置為 Camera
        else if (dummy == DummyLocation.Camera_front_body)
        {
            // The three camera dummies are looked up on whichever pet the side selects, and that
            // pet's dummy is placed for its seat.
            parentTransform = ResetDummyPos(dummy, attackObjType == BattleSide.Self ? mBattlePetComp : target);
        }
        else if (dummy == DummyLocation.Camera_front)
        {
            parentTransform = ResetDummyPos(dummy, attackObjType == BattleSide.Self ? mBattlePetComp : target);
        }
        else if (dummy == DummyLocation.Self_bottom)
        {
            parentTransform = ResetDummyPos(dummy, attackObjType == BattleSide.Self ? mBattlePetComp : target);
        }
        // 找Prefab上掛的Dummy
        else
        {
            // Searched by name below this pet's or the target's transform.
            parentTransform = CyterixComponent.FindChild(attackObjType == BattleSide.Self ? transform : target.transform, attachDummyName);
        }
        return parentTransform;
    }

    /// <summary>
    /// Places one of the target's camera dummies at the position BattleEffectService gives for the
    /// target's side and seat, and returns it. It also applies that seat's rotation unless the
    /// rotation is identity. Returns null for other dummy kinds or when the dummy is missing.
    /// </summary>
    private Transform ResetDummyPos(DummyLocation dummy, BattlePetComp target)
    {
        Transform parentTransform = null;
        switch (dummy)
        {
        // The bottom dummy is flattened to y 0, so it sits on the ground below the seat.
        case DummyLocation.Self_bottom:
            parentTransform = target.GetBattlePetEffectComp().FxCameraFrontDown;
            if (parentTransform != null)
            {
                Vector3 v = InstanceService<BattleEffectService>.Instance.GetCameraFrontPos(target.Side, target.SeatIdx);
                v.y = 0;
                parentTransform.localPosition = v;
                Quaternion q = InstanceService<BattleEffectService>.Instance.GetCameraFrontRota(target.Side, target.SeatIdx);
                if (q != Quaternion.identity)
                {
                    parentTransform.localRotation = q;
                }
            }
            break;
        case DummyLocation.Camera_front:
            parentTransform = target.GetBattlePetEffectComp().FxCameraFront;
            if (parentTransform != null)
            {
                Vector3 v = InstanceService<BattleEffectService>.Instance.GetCameraFrontPos(target.Side, target.SeatIdx);
                parentTransform.localPosition = v;
                Quaternion q = InstanceService<BattleEffectService>.Instance.GetCameraFrontRota(target.Side, target.SeatIdx);
                if (q != Quaternion.identity)
                {
                    parentTransform.localRotation = q;
                }
            }
            break;
        // The body dummy is raised by the model height marker's local y, and it moves only when
        // both the dummy and the marker exist.
        case DummyLocation.Camera_front_body:
            parentTransform = target.GetBattlePetEffectComp().FxCameraFrontBody;            
            Transform modelHigh = target.GetBattlePetEffectComp().ModelHigh;
            if (parentTransform != null && modelHigh != null)
            {
                Vector3 v = InstanceService<BattleEffectService>.Instance.GetCameraFrontPos(target.Side, target.SeatIdx);
                v.y += modelHigh.localPosition.y;
                parentTransform.localPosition = v;
                Quaternion q = InstanceService<BattleEffectService>.Instance.GetCameraFrontRota(target.Side, target.SeatIdx);
                if (q != Quaternion.identity)
                {
                    parentTransform.localRotation = q;
                }
            }
            break;
        }

        return parentTransform;
    }

    /// <summary>
    /// Re-places the pet's three camera dummies for its current seat. It is run at the start of
    /// every move in.
    /// </summary>
    private void ResetDummyPosWhenChangeSeat()
    {
        //modelHigh的位置不變動，不需要
        ResetDummyPos(DummyLocation.Self_bottom, mBattlePetComp);
        ResetDummyPos(DummyLocation.Camera_front, mBattlePetComp);
        ResetDummyPos(DummyLocation.Camera_front_body, mBattlePetComp);
    }

    /// <summary>
    /// Dummies found in OnLoadModelComplete, null until the model has loaded.
    /// </summary>
    public Transform FxCameraFrontDown { get { return mFxCameraFrontDown; } }
    public Transform FxCameraFrontBody { get { return mFxCameraFrontBody; } }
    public Transform FxCameraFront { get { return mFxCameraFront; } }

    public Transform ModelHigh { get { return mModelHigh; } }

    #endregion

    #region Chip9 Fick

    /// <summary>
    /// 一次性的Fx播完後會移除
    /// </summary>
    /// <param name="fxName">特效的Prefab名稱</param>
    public void OnPlayFxFinish(string fxName)
    {
        // MID 本來是要用fxName來判斷執行施法完畢的動作，但有技能是連續兩次施法特效，後仍是選用IsPlayEffectComplect
        if (!mIsPlayEffectComplect)
        {
            // Only the first effect finish after the flag was cleared counts, because some skills
            // play their casting effect twice.
            mIsPlayEffectComplect = true;
            AttackActionComplect();
        }
    }
    
    /// <summary>
    /// Takes the next AttackAction step only once every completion flag is set. Otherwise it logs
    /// which flags are still missing and waits for the next completion callback.
    /// </summary>
    public void AttackActionComplect()
     {
        if (IsFightActionComplete)
        {
            AttackAction();
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => AttackActionComplect : " + name + " AttackActionComplect => IsPlayEffectComplect = " + mIsPlayEffectComplect + "  IsPlayHitComplect = " + mIsPlayHitComplect + "" +
                " IsAtkPlaying = " + mIsAtkPlaying);
        }
    }
    

    #endregion


    /// <summary>
    /// Forwards a GUI event when a listener is set.
    /// </summary>
    public void TriggerGuiEvent(string eventName, int eventID)
    {
        if (OnTriggerGuiEvent != null)
        {
            OnTriggerGuiEvent(eventName, eventID);
        }
    }

    /// <summary>
    /// Reports a hit value to UI listeners. A breaking hit on a pet that is casting also breaks its
    /// ultra and plays the hurt reaction.
    /// </summary>
    public void UIHit(int atkValue, bool isBreakSkill = false)
    {
        if (isBreakSkill)
        {
            if (mBattlePetComp.IsSkillCasting)
            {
                mBattlePetComp.UltraSkillBeBreak();
                PlayHurt();
            }
        }
        if (OnUIHit != null)
        {
            OnUIHit(atkValue);
        }
    }
    
    #region PeriodChange
    /// <summary>
    /// At battle end, skill, defend and state effects stop and the animation is left as it is.
    /// </summary>
    private void OnPeriodChange(BattlePeriodType periodType)
    {
        if (periodType == BattlePeriodType.BattleEnd)
        {
            StopAnimAndEffect(true, false);
        }
    }

    /// <summary>
    /// 停止所有動態與特效
    /// </summary>
    /// <param name="isStopStateEffect">是否停止，如發呆狀態特效</param>
    /// <param name="isPlayIdleAnim">執行idle動態</param>
    /// <returns></returns>
    public void StopAnimAndEffect(bool isStopStateEffect = true, bool isPlayIdleAnim = true)
    {
        // Always hides the skill-ready and defend effects. Hiding state effects and switching to
        // idle are each optional.
        CancelSkill();
        CancelDef();
        
        if (isStopStateEffect)
        {
            SetStateEffectVisible(false);
        }
        
        if (isPlayIdleAnim)
        {
            IdleAction();
        }
    }
    
    // 重設動畫與特效
    public void ResetAnimAndEffect()
    {
        // Puts the pet back in the pose that fits its status, checked in order: ultra-ready,
        // defend, lazy, debuffed, then idle. Pets without data or already dead are left alone, and
        // back-row pets or pets pushed aside by a friend ultra only get their state effects back.
        if (mBattlePetComp.PetData == null)
        {
            return;
        }
        
        if (mBattlePetComp.IsDead)
        {
            return;
        }
        
        SetStateEffectVisible(true);
        // The seat check comes after the state effects are restored, so these pets still show
        // their buffs.
        if (mBattlePetComp.Seat == BattleSeat.Type.Back || mBattlePetComp.IsFriendUltraSkillChangeSeat == 1)
        {
            return;
        }
        
        // A pet that wants its skill returns to the ultra-ready pose, which ReadyUseSkill may
        // refuse while the pet is busy.
        if (mBattlePetComp.IsWantUseSkill || IsSkill)
        {
            ReadyUseSkill();
        }
        else if (mBattlePetComp.IsDef && mBattlePetComp.CanPlayDefendAndEffect() && mNowActionState != ActionState.MoveToOutside)
        {
            PlayDefend(true);
        }
        else if (mBattlePetComp.IsLazy)
        {
            NowActionState = ActionState.Lazy;
            if (mBattlePetComp.Side == BattleSide.Opponent)
            {
                NowActionClip = ActionClip.TurnRound;
            }
            PlayLazy();
        }     
        else if (mBattlePetComp.IsHasDebuffState)
        {
            DebuffingAction();
        }
        else
        {
            IdleAction();
        }
    }

    /// <summary>
    /// 在OnHit結束後呼叫
    /// </summary>
    private void OnPlayHitComplete()
    {
        // Callback of the last hit in PlayHit. It marks the hits complete, closes the effect wait
        // for skills that do not need it, and releases a looping attack animation. It then retries
        // completion, schedules each target's on-hit reset, and lowers the battle-finish lock for
        // non-friend pets.
        CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.DEBUG, "BattlePetEffectComp => OnPlayHitComplete : " + name + " NeedWaitEffect = " + mBattlePetComp.AttackSkill.skill_row.NeedWaitEffect + "  IsLOOP = " + mBattlePetComp.AttackSkill.skill_row.IsLoopPlay);
        mIsPlayHitComplect = true;
        // Skills that do not wait for their effect count it as complete here, and their attack
        // animation is no longer awaited.
        if (mBattlePetComp.AttackSkill.skill_row.NeedWaitEffect == false)
        {
            mIsPlayEffectComplect = true;
            mIsAtkPlaying = false;
        } 
        
        // 為無限迴圈動態，反應演出以結束
        if (mAnimPlayer.IsAnimationLoop() && mIsAtkPlaying)
        {
            // A looping animation has no stop event, so its flag is cleared here instead.
            mIsAtkPlaying = false;
        }
        // The flags above are set before this call, so the completion check can pass here.
        AttackActionComplect();
        
        // 關閉目標的OnHit狀態
        for (int i = 0; i < mNowFightTargets.Length; i++)
        {
            StartCoroutine(CloseOnHitState(mNowFightTargets[i], mBattlePetComp.AttackSkill.skill_row.damage_delay));
        }

        // Friend pets keep the lock until OnFriendUltraFinish.
        if (mBattlePetComp.Side != BattleSide.Friend)
        {
            InstanceService<BattleService>.Instance.IsBattleFinishLock = false;
        }
    }
    
    /// <summary>
    /// Clears a target's on-hit mark after the skill's damage delay, in seconds.
    /// </summary>
    private IEnumerator CloseOnHitState(BattlePetComp petComp, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        petComp.IsOnHit = false;
    }
    #endregion

    /// <summary>
    /// Front seats are 1 to 3. For example, seat 4 counts as a back seat.
    /// </summary>
    private bool IsBackSeat(int seatIdx)
    {
		return seatIdx > 3;
    }
    
    /// <summary>
    /// A sleeping buff removes the skill-ready effect, since the pet can no longer act on it.
    /// </summary>
    private void OnAddBuff(BaseBattleBuff battleBuff)
    {
        if (battleBuff.BuffRow.buff_type == buff.Type.Sleeping)
        {
            CancelSkill();
        }
    }
    
    /// <summary>
    /// Shows the debuff effect for a live pet, and refreshes its pose when idle so the debuff
    /// animation plays. Otherwise the effect is hidden.
    /// </summary>
    private void OnHasDebuffStateChange(bool haveDebuff)
    {
        if (haveDebuff & !mBattlePetComp.IsDead)
        {
            SetBuffStateEffectVisible(false, true);
            if (mBattlePetComp.IsIdle)
            {
                ResetAnimAndEffect();
            }
        }
        else
        {
            SetBuffStateEffectVisible(false, false);
        }
    }
    
    /// <summary>
    /// Shows or hides the buff effect to match the pet's buff status.
    /// </summary>
    private void OnHasBuffStateChange(bool haveBuff)
    {
        if (haveBuff)
        {
            SetBuffStateEffectVisible(true, true);
        }
        else
        {
            SetBuffStateEffectVisible(true, false);
        }
    }
    
    /// <summary>
    /// true shows only the effects matching the pet's current buff and debuff status. false hides
    /// both.
    /// </summary>
    public void SetStateEffectVisible(bool isVisible)
    {
        if (isVisible)
        {
            if (mBattlePetComp.IsHasBuffState)
            {
                SetBuffStateEffectVisible(true, true);
            }
            if (mBattlePetComp.IsHasDebuffState)
            {
                SetBuffStateEffectVisible(false, true);
            }
        }
        else
        {
            SetBuffStateEffectVisible(true, false);
            SetBuffStateEffectVisible(false, false);
        }
    }
    
    /// <summary>
    /// Shows or hides the cached buff or debuff effect. The first show creates it under the pet's
    /// feet. Later shows replay it, and hiding stops it quickly without destroying it.
    /// </summary>
    private void SetBuffStateEffectVisible(bool isBuff, bool isVisible)
    {
        int i = CyterixConvert.ToInt(isBuff);
        // 顯示狀態特效
        if (isVisible)
        {
            // The two-slot array is created on the first show. Before that, hiding does nothing.
            if (mFxBuffStateObjs == null)
            {
                mFxBuffStateObjs = new FxComponent[2];
            }
            
            FxComponent fxComp = mFxBuffStateObjs[i];
            if (fxComp == null)
            {
                string stateEffectName = mDeBuffEffectName;
                DummyLocation dummyName = DummyLocation.Self_bottom;
                if (isBuff)
                {
                    stateEffectName = mBuffEffectName;
                    dummyName = DummyLocation.Self_bottom;
                }

                GameObject obj = PlayFxOnce(stateEffectName, dummyName);
                if (obj != null)
                {
                    FxComponent newComp = obj.GetComponent<FxComponent>();
                    mFxBuffStateObjs[i] = newComp;
                }
            }
            else
            {
                fxComp.Play();
            }
        }
        // 關閉狀態特效
        else
        {
            if (mFxBuffStateObjs != null && mFxBuffStateObjs[i])
            {
                mFxBuffStateObjs[i].QuickStop();
            }
        }
    }

    /// <summary>
    /// Loads the life-steal hit effect by name, then plays it on the body dummy once the load
    /// completes.
    /// </summary>
    public void PlayLifeStolenHitFx()
    {
        AssetBundleType battleType = CyterixConvert.ConvertCustomEnum<AssetBundleType>(CustomAssetBundleType.Battle);
        Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(battleType, ResourceGroupService.ResourceGroup.Scene, mLifeStolenHitEffectName, LoadLifeStolenHitFxComplete);
    }

    private void LoadLifeStolenHitFxComplete(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
    {
        PlayFxOnce(mLifeStolenHitEffectName, DummyLocation.Camera_front_body);
    }

    /// <summary>
    /// Shows or hides the model and the three camera dummies, skipping any that are not there. When
    /// shown again, the current animation is restarted.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
		if(mModelObj) {
			mModelObj.SetActive(isVisible);
		}

        if (FxCameraFront) 
		{
			FxCameraFront.gameObject.SetActive(isVisible);
		}

		if (FxCameraFrontBody) 
		{
			FxCameraFrontBody.gameObject.SetActive(isVisible);
		}

		if (FxCameraFrontDown) 
		{
			FxCameraFrontDown.gameObject.SetActive(isVisible);
		}

        if (isVisible && mAnimPlayer)
        {
            mAnimPlayer.PlayAnimation(mAnimPlayer.CurPlayAnimName, 1.0f, WrapMode.Default);
        }
    }

    /// <summary>
    /// Picks the model scale by side and battle situation and applies it to the model root and
    /// every effect already spawned. Own and friend pets use 0.6 in a boss period and 0.7
    /// otherwise. An opponent boss uses 1.8 when it is the only opponent and 1.5 otherwise. Other
    /// opponents use 1.
    /// </summary>
    public void ChangeScale()
    {
        // 自己方的寵物
        if (mBattlePetComp == null)
        {
            return;
        }

		if (mBattlePetComp.Side == BattleSide.Self || mBattlePetComp.Side == BattleSide.Friend)
		{
			mPetScale = InstanceService<BattleService>.Instance.IsBossPeriod ? mSelfPetBossScale : mSelfPetScale;
		}
		else
		{
			mPetScale = mBattlePetComp.IsBoss ? ((InstanceService<BattleService>.Instance.OpponentBattlePetList.Count == 1) ? mBossScaleBig : mBossScaleSmall) : Vector3.one;
		}
               
        // Spawned effects do not follow the model scale, so each cached one is rescaled below.
        ChangeModelScale(mPetScale);
        
        // 需要手動更新的Fx
        // 1.防禦特效
        if (mFxDefObj != null)
        {
            mFxDefObj.GetComponent<FxComponent>().Scale(mPetScale.x);
        }
        
        // 2.使用必殺技
        if (mFxUseSkillObj != null)
        {
            mFxUseSkillObj.GetComponent<FxComponent>().Scale(mPetScale.x);
        }
        
        // 3.Buff/DeBuff
        if (mFxBuffStateObjs != null)
        {
            for (int i = 0; i < mFxBuffStateObjs.Length; ++i)
            {
                if (mFxBuffStateObjs[i] != null)
                {
                    mFxBuffStateObjs[i].Scale(mPetScale.x);
                }
            }
        }
    }

    public void ChangeModelScale(Vector3 scale)
    {
        if (mModelObj != null)
        {
            // Scales the root created in OnInit rather than the model, so the model's own
            // transform stays untouched.
            mModelObj.transform.parent.localScale = scale;
        }
    }

	/// <summary>
	/// When a self pet on the front row dies during auto play, BattleService is asked for a backing
	/// pet and moves it into the dead pet's seat. The camera-front dummy is hidden until this pet's
	/// move outside completes.
	/// </summary>
	private void ChangeBacking()
	{
		if (mBattlePetComp.IsDead && (BattleSeat.Type.Front == mBattlePetComp.Seat) && (BattleSide.Self == mBattlePetComp.Side) &&(InstanceService<BattleService>.IsNull() == false) &&(InstanceService<BattleService>.Instance.AutoPlay == true)) 
		{
			BattlePetComp targetComp = InstanceService<BattleService>.Instance.GetBacking(mBattlePetComp);
			if (null != targetComp)
			{
				mIsChangingBacking = true;
				FxCameraFront.gameObject.SetActive(false);
				InstanceService<BattleService>.Instance.ChangeSeat(targetComp, mBattlePetComp.SeatIdx);
			}
		}
	}
}
