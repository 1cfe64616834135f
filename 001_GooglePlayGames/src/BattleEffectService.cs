/*
 * Drives battle visuals: effects that travel along preloaded curves between two pets' seats, short
 * lunges of a pet's object along a shared curve, looping or one-shot camera shake, and the staging
 * of a coop-skill close-up on a separate target camera. OnInit requests the curve resources and
 * cutscenes and builds the close-up stage, and InitSceneData must run once the battle scene exists
 * to find the main camera and seat transforms. Each frame OnUpdate advances travelling effects and
 * lunges. Finished items never remove themselves: their destroy handlers queue them into remove
 * lists that OnUpdate drains, so no dictionary changes while it is being enumerated.
 */
using UnityEngine;
using Cyterix;
using System.Collections.Generic;

public class BattleEffectService : Cyterix.InstanceService<BattleEffectService>
{
	/// <summary>
	/// Completion callback of a travelling effect; it receives the param that was passed to PlayFx.
	/// </summary>
	public delegate void OnBattleEffectPlayFinishFunPtr(object custom);
	public delegate void OnBattleAtkMoveFinishFunPtr();
	public delegate void OnCoopSkillLookResetFinishFunPtr();

	/// <summary>
	/// GetFxName maps each value to the effect resource name that PlayFx creates.
	/// </summary>
	public enum BattleEffectFxType
	{
		LifeStolen,
	}

    /// <summary>
    /// Value stored per live effect in mBattleEffectList; PlayFx always stores one, even with no
    /// callback, so the lookup in OnUpdate finds an entry.
    /// </summary>
    public class BattleEffectDataCallback
    {
        public OnBattleEffectPlayFinishFunPtr callback = null;
        public object param = null;
    }

    /// <summary>
    /// One effect object moved along a FollowCurve from curve parameter start_position to
    /// end_position over duration_time seconds, driven by the service's OnUpdate.
    /// </summary>
    public class BattleEffectData
	{
		public delegate void OnBattleEffectDestroyFunPtr(BattleEffectData effectData);

        public string fx_name;
        public float duration_time;
        public float start_position;
        public float end_position;
		
		public OnBattleEffectDestroyFunPtr OnBattleEffectDestroyHandle = null;

		private FollowCurve followCurve = null;		
        private GameObject fxObj = null;
		private Vector3 mPosition = Vector3.zero;
		/// <summary>
		/// Counts down from duration_time; the first update after it goes below zero ends the
		/// effect.
		/// </summary>
		private float remain_time;
		/// <summary>
		/// When true the curve is walked from end_position back to start_position.
		/// </summary>
		private bool is_reverse = false;

		/// <summary>
		/// Creates the effect object immediately, so it must run before OnUpdate. Curves are stored
		/// only as Self to Opponent, or from a lower to a higher seat on one side, so direction is
		/// flipped here to match the real source and target.
		/// </summary>
		public void SetData(string fxName, float duration, float startPos, float endPos, BattlePetComp from, BattlePetComp to, FollowCurve follow)
		{
			this.fx_name = fxName;
			this.duration_time = duration;
			this.remain_time = this.duration_time;
			this.start_position = startPos;
			this.end_position = endPos;
			this.followCurve = follow;

			// Across sides, the effect runs backwards whenever the source is not on the Self side,
			// e.g. Opponent attacking Self gives true.
			if (from.Side != to.Side)
			{
				this.is_reverse = from.Side != BattleSide.Self;
			}
			else
			{
				// Seats above 3 fold onto 1..3, e.g. seat 5 becomes 2, so the same-side comparison
				// uses the same indices as GetFollowCurve.
				int fromIdx = from.SeatIdx> 3 ?from.SeatIdx-3:from.SeatIdx;
				int toIdx = to.SeatIdx> 3 ?to.SeatIdx-3:to.SeatIdx;
				this.is_reverse = fromIdx>toIdx;
			}
			CreateFX();
		}

		/// <summary>
		/// After OnDestory the service removes this effect later in the same OnUpdate, so the
		/// destroy path runs once.
		/// </summary>
		public void OnUpdate(float dt)
		{
			if (remain_time >= 0)
			{
				remain_time -= dt;
				UpdateTransform();
			}
			else
			{
				OnDestory();
			}
		}

		private void OnDestory()
		{
			Cyterix.InstanceService<FxService>.Instance.DestroyFx(fxObj);
			if (OnBattleEffectDestroyHandle != null)
			{
				OnBattleEffectDestroyHandle(this);
			}
		}

		private void CreateFX()
		{
			fxObj = Cyterix.InstanceService<FxStackService>.Instance.CreateFx(fx_name, fx_name);
			UpdateTransform();
		}

		/// <summary>
		/// Linear interpolation between the two curve parameters by elapsed fraction. Example:
		/// start 0, end 1, duration 2, remain 0.5 gives 0.75 forward and 0.25 when reversed.
		/// </summary>
		private float GetNowPos()
		{
			return start_position + (end_position - start_position) * (is_reverse ? (remain_time / duration_time) : (1 - remain_time / duration_time));
		}

		private void UpdateTransform()
		{
			fxObj.transform.position = followCurve.GetPosition(GetNowPos());
		}
	}

	/// <summary>
	/// Moves a pet's object along mFollowCurve for a countdown, as an offset added to the local
	/// position the object had when SetData ran.
	/// </summary>
	public class BattleAtkMovePathData
	{
		public delegate void OnBattleAtkMovePathDataDestroyFunPtr(BattlePetEffectComp movePet);

		public OnBattleAtkMovePathDataDestroyFunPtr OnAtkPathDataDestroyHandle = null;
		public OnBattleAtkMoveFinishFunPtr mFinishCallback = null;

		private FollowCurve mFollowCurve = null;
		private GameObject mMoveObj = null;
		private BattlePetEffectComp mMovePet = null;
		private Vector3 mOriginalLocalPosition = Vector3.zero;
		private CountDownTimer mDurationTime = null;
		/// <summary>
		/// Curve point at parameter 1 when reversed, else 0; subtracting it measures the offset
		/// from that point instead of from the curve's origin.
		/// </summary>
		private Vector3 mReverseDiff = Vector3.zero;
		private bool mIsReverse = true;

		/// <summary>
		/// Captures the object's current local position as the base of the move, so calling it
		/// mid-move would take the displaced position as the new base.
		/// </summary>
		public void SetData(BattlePetEffectComp movePet, FollowCurve follow, float duration, bool isReverse, OnBattleAtkMoveFinishFunPtr callback = null)
		{
			this.mFinishCallback = callback;
			this.mMovePet = movePet;
			this.mMoveObj = mMovePet.gameObject;
			this.mFollowCurve = follow;
			this.mDurationTime = new CountDownTimer();
			this.mDurationTime.mTime = duration;
			this.mDurationTime.mTimer = duration;
			this.mIsReverse = isReverse;
			this.mReverseDiff = mFollowCurve.GetPosition(mIsReverse ? 1 : 0);
			this.mOriginalLocalPosition = mMoveObj.transform.localPosition;
		}

		/// <summary>
		/// The finish callback fires on the update where the timer runs out; the next update calls
		/// OnDestory, which queues the pet for removal, and the service drops it at the start of
		/// the update after that.
		/// </summary>
		public void OnUpdate(float dt)
		{
			if (!mDurationTime.IsTimeUp())
			{
				mDurationTime.mTimer -= dt;
				UpdateTransform();
				if (mDurationTime.IsTimeUp() && mFinishCallback != null)
				{
					mFinishCallback();
				}
			}
			else
			{
				OnDestory();
			}
		}

		private void OnDestory()
		{
			if (OnAtkPathDataDestroyHandle != null)
			{
				OnAtkPathDataDestroyHandle(mMovePet);
			}
		}

		private void UpdateTransform()
		{
			// Base position plus the curve point at the timer's percent, minus the start point
			// mReverseDiff.
			mMoveObj.transform.localPosition = mOriginalLocalPosition + mFollowCurve.GetPosition(mDurationTime.GetPercent(mIsReverse)) - mReverseDiff;
		}
	}

	// For Synchronize Camera Shock
	private bool mIsCameraShockLoop = false;
	/// <summary>
	/// mTime holds the loop interval; while mIsCameraShockLoop is set, OnUpdate counts mTimer down
	/// and replays one shake each time it runs out.
	/// </summary>
	private CountDownTimer mCameraShockTimer = null;

	/// <summary>
	/// The key set is the set of live travelling effects; each value holds the callback to run when
	/// the effect is removed.
	/// </summary>
	private CyterixSTL.Dictionary<BattleEffectData, BattleEffectDataCallback> mBattleEffectList = null;
	/// <summary>
	/// Filled by DestroyFx during effect updates and drained after all effects have updated.
	/// </summary>
	private CyterixSTL.List<BattleEffectData> mBattleEffectRemoveList = null;
	/// <summary>
	/// At most one lunge per pet; SetAtkMove replaces any earlier one. Created only in
	/// OnLoadAtkMovePathFinish, so it is null until that load completes, which is why OnUpdate
	/// checks it.
	/// </summary>
	private CyterixSTL.Dictionary<BattlePetEffectComp, BattleAtkMovePathData> mBattleAtkMovePathDataList = null;
	private CyterixSTL.List<BattlePetEffectComp> mBattleAtkMovePathDataRemoveList = null;

	/// <summary>
	/// Close-up camera and its anchor object, both placed at height 1000, used by the coop-skill
	/// staging.
	/// </summary>
	private TargetCameraService.TargetCamera mPetCamera = null;
	private GameObject mPetObj = null;

	// For Camera Shock
	private GameObject mCamera = null;
	private GameObject mOpponentTeamFxObj = null;
	private GameObject mSelfTeamFxObj = null;
	private AnimationPlayer mCameraAnimPlayer = null;
	private FollowCurve mFollowCurve = null;

    /// <summary>
    /// Index i holds the Camera_Front_fx transform of seat i + 1; filled by InitSceneData.
    /// </summary>
    private Transform[] mOpponentCameraFrontTransList = null;
    private Transform[] mSelfCameraFrontTransList = null;

	public OnBattleEffectPlayFinishFunPtr OnBattleEffectPlayFinishHandle = null;
	/// <summary>
	/// Curves keyed by the names GetCurveName builds; filled by OnLoadLifeStolenPosFinish.
	/// </summary>
	private CyterixSTL.Dictionary<string, FollowCurve> mLifeStolenCurves = null;

	private Panel mCoopBackPanel = null;
	private Panel mCoopFrontPanel = null;
	private GameObject mPreParent = null;
	private Vector3 mPrePos;
	private Quaternion mPreRota;
	/// <summary>
	/// Model parent's x scale saved by CoopSkillPrepareTarget and reapplied to all axes by
	/// CoopSkillResetTarget.
	/// </summary>
	private float mPreSize;
	/// <summary>
	/// Pet staged by CoopSkillPrepareTarget; CoopSkillResetTarget dereferences it, so prepare must
	/// come first.
	/// </summary>
	private BattlePetComp mPetComp = null;
	public OnCoopSkillLookResetFinishFunPtr OnCoopSkillLookResetFinishHandle = null;

    /// <summary>
    /// Pets hidden by UltraLookOtherPetVisible: slots 0-2 opponent seats 1-3, slots 3-8 self seats
    /// 1-6, slot 9 the friend pet.
    /// </summary>
    private BattlePetComp[] mUltraLookOtherPetList = new BattlePetComp[10];
	/// <summary>
	/// Saved by InitSceneData and SaveCameraPos, restored by ResetCameraPos, including after a
	/// coop-skill reset.
	/// </summary>
	public  Vector3 CameraDefaultPos = Vector3.zero;
	public  Quaternion CameraDefaultRot = Quaternion.identity;
    
	public void ResetCameraPos()
	{
		CameraObj.transform.position = CameraDefaultPos;
		CameraObj.transform.rotation = CameraDefaultRot;
	}
	public void SaveCameraPos()
	{
		CameraDefaultPos = CameraObj.transform.position;
		CameraDefaultRot = CameraObj.transform.rotation;
	}

	/// <summary>
	/// Hides both the main battle camera and the close-up camera, skipping whichever is not set.
	/// </summary>
	public void CloseCamera()
	{
		if (CameraObj != null)
			CameraObj.SetActive(false);

		if (mPetCamera != null)
			mPetCamera.gameObject.SetActive(false);
	}

	public bool IsCameraShockLoop
	{
		get { return mIsCameraShockLoop; }
	}

	/// <summary>
	/// Returns an empty name for any type without a case.
	/// </summary>
	private string GetFxName(BattleEffectFxType fxType)
	{
		switch (fxType)
		{
			case BattleEffectFxType.LifeStolen:
				return "p_e_oth005";
		}
		return string.Empty;
	}
    public GameObject CameraObj 
    { 
        get 
        { 
            return mCamera; 		
        } 
        // Also caches the camera's child AnimationPlayer, which PlayCameraShock uses for the
        // one-shot shake.
        set 
        {
            mCamera = value;
            mCameraAnimPlayer = mCamera.GetComponentInChildren<AnimationPlayer>(); 
        } 
    }

	public GameObject OpponentTeamFxObj { get { return mOpponentTeamFxObj; } }
	public GameObject SelfTeamFxObj { get { return mSelfTeamFxObj; } }

	#region implemented abstract members of InstanceService
    /// <summary>
    /// Only the effect lists are built here; the lunge lists are built when their curve resource
    /// loads.
    /// </summary>
    protected override void OnConstructor()
    {
        mBattleEffectList = new CyterixSTL.Dictionary<BattleEffectData, BattleEffectDataCallback>();
        mBattleEffectRemoveList = new CyterixSTL.List<BattleEffectData>();
    }

	/// <summary>
	/// The two curve resources are requested with completion callbacks that build the curve tables;
	/// the coop-skill cutscenes and the effect resource are preloaded; then the close-up stage is
	/// built far above the battlefield.
	/// </summary>
	protected override void OnInit ()
	{
		Cyterix.Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(ResourceGroupService.ResourceGroup.GameCommon, "p_c_life_stolen", OnLoadLifeStolenPosFinish);
		Cyterix.Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(ResourceGroupService.ResourceGroup.GameCommon, "p_c_atk_move_path", OnLoadAtkMovePathFinish);

		// Pre Load Skill CutScene
		InstanceService<CutsceneService>.Instance.LoadCutscene("p_c_coop_skill_look_Opponent_1", null, "p_c_coop_skill_look_Opponent_1");
		InstanceService<CutsceneService>.Instance.LoadCutscene("p_c_coop_skill_look_Opponent_2", null, "p_c_coop_skill_look_Opponent_2");
		InstanceService<CutsceneService>.Instance.LoadCutscene("p_c_coop_skill_look_Opponent_3", null, "p_c_coop_skill_look_Opponent_3");
		InstanceService<CutsceneService>.Instance.LoadCutscene("p_c_coop_skill_look_reset_Opponent_1", null, "p_c_coop_skill_look_reset_Opponent_1");
		InstanceService<CutsceneService>.Instance.LoadCutscene("p_c_coop_skill_look_reset_Opponent_2", null, "p_c_coop_skill_look_reset_Opponent_2");
		InstanceService<CutsceneService>.Instance.LoadCutscene("p_c_coop_skill_look_reset_Opponent_3", null, "p_c_coop_skill_look_reset_Opponent_3");
	
		Cyterix.Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(CyterixConvert.ConvertCustomEnum<AssetBundleType>(CustomAssetBundleType.Battle), ResourceGroupService.ResourceGroup.GameCommon, "p_e_oth005");
		
		//創建底層大招舞台
		mPetCamera = InstanceService<TargetCameraService>.Instance.CreateTargetCamera("CoopSkillTarget_camera");
		mCoopBackPanel = (Panel)InstanceService<LayoutService>.Instance.LoadLayout("CoopSkill_Back");
		
		// Configured here, then left inactive until CoopSkillPrepareTarget shows it.
		mPetCamera.Camera.renderingPath = RenderingPath.Forward;
		mPetCamera.SetUILayer(TargetCameraService.UILayer.Middle);
		mPetCamera.AddLayerMask(new UnityLayerConfig[]{UnityLayerConfig.FirstBattleMesh});
		mPetCamera.transform.position = new Vector3(0,1000,0);
		mPetObj = new GameObject("CoopSkillTarget_obj");
		mPetObj.layer = 11;
		mPetObj.transform.position = new Vector3(0,1000,0);
		//宠物中心点

		mPetCamera.SetTarget(mPetObj.gameObject, new Vector3(0, 10f, 70f), new Vector3(0,0,0));
		mPetCamera.Camera.fieldOfView = 30;
		mPetCamera.Camera.nearClipPlane = 1;
		mPetCamera.gameObject.SetActive(false);

        mCameraShockTimer = new CountDownTimer();
	}

	/// <summary>
	/// The passed dt is replaced by CyterixTime's value. Order: advance effects, drop queued
	/// lunges, advance lunges, drop queued effects with callbacks, then tick the shake loop.
	/// </summary>
	protected override void OnUpdate (float dt)
	{
		dt = CyterixTime.getUnityDt(true);
		// OnUpdate BattleEffect	
		if (mBattleEffectList.Count > 0)
		{
			// An effect that ends here only queues itself via DestroyFx, so the dictionary is not
			// modified during this loop.
			foreach (BattleEffectData data in mBattleEffectList.Keys)
			{
				data.OnUpdate(dt);
			}
		}

		// Removal happens before lunges advance, so a pet stopped through StopAtkMove is not moved
		// again; the handler is detached first.
		if (this.mBattleAtkMovePathDataRemoveList != null && mBattleAtkMovePathDataRemoveList.Count > 0)
		{
			for (int i = 0; i < mBattleAtkMovePathDataRemoveList.Count; i++)
			{
				if (mBattleAtkMovePathDataList.ContainsKey(mBattleAtkMovePathDataRemoveList[i]))
				{
					mBattleAtkMovePathDataList[mBattleAtkMovePathDataRemoveList[i]].OnAtkPathDataDestroyHandle -= OnAtkPathDestory;
					mBattleAtkMovePathDataList.Remove(mBattleAtkMovePathDataRemoveList[i]);
				}
			}
			mBattleAtkMovePathDataRemoveList.Clear();
		}

		// OnUpdate BattleAtkMove	
		if (this.mBattleAtkMovePathDataList != null && mBattleAtkMovePathDataList.Count > 0)
		{
			// Values are copied out first so a finish callback that calls SetAtkMove does not
			// change the dictionary while it is being enumerated.
			BattleAtkMovePathData[] values = new BattleAtkMovePathData[mBattleAtkMovePathDataList.Keys.Count];
			int n = 0;
			foreach (BattlePetEffectComp key in mBattleAtkMovePathDataList.Keys)
			{
				mBattleAtkMovePathDataList.TryGetValue(key, out values[n]);
				n++;
			}
			for (int k = 0; k < values.Length; k++)
			{
				values[k].OnUpdate(dt);
			}
		}

		if (mBattleEffectRemoveList.Count > 0)
		{
			foreach (BattleEffectData data in mBattleEffectRemoveList)
			{
				// The callback runs with its param before the entry is removed; entries stored
				// without a callback are just removed.
				if (mBattleEffectList[data] != null && mBattleEffectList[data].callback != null)
				{
					mBattleEffectList[data].callback(mBattleEffectList[data].param);
				}
				mBattleEffectList.Remove(data);
			}
			mBattleEffectRemoveList.Clear();
		}

        // Example: with an interval of 0.5, PlayCameraShock() is called roughly every 0.5 seconds
        // until StopCameraShock.
        if (!mCameraShockTimer.IsTimeUp() && mIsCameraShockLoop)
        {
            mCameraShockTimer.mTimer -= dt;
            if (mCameraShockTimer.IsTimeUp())
            {
                mCameraShockTimer.mTimer = mCameraShockTimer.mTime;
                PlayCameraShock();
            }
        }
	}
	#endregion

	/// <summary>
	/// 初始化戰鬥中有特效的場景物件(底層用做策劃配置的物件)
	/// </summary>
	public void InitSceneData()
	{
		// Must run after the battle scene is loaded; the camera found here becomes the default
		// pose that ResetCameraPos restores.
		CameraObj = GameObject.Find("Camera_01");
		CameraDefaultPos = CameraObj.transform.position;
		CameraDefaultRot = CameraObj.transform.rotation;
		
        // Three front transforms per side, for seats 1 to 3.
        this.mOpponentCameraFrontTransList = new Transform[3];
        this.mSelfCameraFrontTransList = new Transform[3];
		
		mOpponentTeamFxObj = GameObject.Find("Opponent_TeamFx");
		mSelfTeamFxObj = GameObject.Find("Self_TeamFx");

        for (int i = 0; i < this.mOpponentCameraFrontTransList.Length; i++)
        {
            GameObject opponentTransformObj = GameObject.Find("Opponent_Pos_" + (i + 1).ToString());
            Transform opponentCameraFrontObj = opponentTransformObj.transform.FindChild("Camera_Front_fx");
            this.mOpponentCameraFrontTransList[i] = opponentCameraFrontObj;
        }
        for (int i = 0; i < this.mSelfCameraFrontTransList.Length; i++)
        {
            GameObject selfTransformObj = GameObject.Find("Self_Pos_" + (i + 1).ToString());
            Transform selfCameraFrontObj = selfTransformObj.transform.FindChild("Camera_Front_fx");
            this.mSelfCameraFrontTransList[i] = selfCameraFrontObj;
        }
	}

    /// <summary>
    /// Local position of the seat's front transform; seats outside 1..3 or sides other than Self
    /// and Opponent give the zero vector.
    /// </summary>
    public Vector3 GetCameraFrontPos(BattleSide side, int seatIdx)
    {
        if (seatIdx < 1 || seatIdx > 3)
        {
            return new Vector3(0, 0, 0);
        }
        switch (side)
        {
            case BattleSide.Self:
                return (this.mSelfCameraFrontTransList[seatIdx - 1].localPosition);
            case BattleSide.Opponent:
                return (this.mOpponentCameraFrontTransList[seatIdx - 1].localPosition);
            default:
                return new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Local rotation counterpart of GetCameraFrontPos, with identity as the fallback.
    /// </summary>
    public Quaternion GetCameraFrontRota(BattleSide side, int seatIdx)
    {
        if (side == BattleSide.Self && seatIdx >= 1 && seatIdx <= 3)
        {
            return (this.mSelfCameraFrontTransList[seatIdx - 1].localRotation);
        }
        else if (side == BattleSide.Opponent && seatIdx >= 1 && seatIdx <= 3)
        {
            return (this.mOpponentCameraFrontTransList[seatIdx - 1].localRotation);
        }
        else
        {
            return Quaternion.identity;
        }
    }

	/// <summary>
	/// intervalTime is the travel time over the whole curve from 0 to 1. Returns without creating
	/// anything when no curve applies (same side, same folded seat). The callback gets param once
	/// the effect has been destroyed and removed.
	/// </summary>
	public void PlayFx(BattleEffectFxType fxType, float intervalTime, BattlePetComp fromComp, BattlePetComp toComp, OnBattleEffectPlayFinishFunPtr callback, System.Object param)
	{
		string fx_name = GetFxName(fxType);
		FollowCurve follow = GetFollowCurve(fromComp, toComp);
		if (follow == null) return;

		BattleEffectData vData = new BattleEffectData();
		vData.SetData(fx_name, intervalTime, 0 , 1, fromComp, toComp, follow);
		vData.OnBattleEffectDestroyHandle = new BattleEffectData.OnBattleEffectDestroyFunPtr(DestroyFx);
		BattleEffectDataCallback vCallback = new BattleEffectDataCallback();
		if (callback != null)
		{
			vCallback.callback = callback;
			vCallback.param = param;
		}
		mBattleEffectList.Add(vData, vCallback);
	}

	/// <summary>
	/// Only queues the effect; OnUpdate runs its callback and removes it.
	/// </summary>
	public void DestroyFx(BattleEffectData effectData)
	{
		mBattleEffectRemoveList.Add(effectData);
	}

	/// <summary>
	/// With isLoop and a positive interval this only arms the loop, so the first shake comes after
	/// one interval; any other call plays the crit animation once, immediately.
	/// </summary>
	public void PlayCameraShock(bool isLoop = false, float shockInterval = 0)
	{
		if (CameraObj == null)
		{
			CameraObj= GameObject.Find("Camera_01");
		}

		if (isLoop && shockInterval > 0)
		{
			mIsCameraShockLoop = true;
			mCameraShockTimer.mTime = shockInterval;
			mCameraShockTimer.mTimer = shockInterval;
		}
		else
		{
			if (mCameraAnimPlayer != null)
			{
				mCameraAnimPlayer.PlayAnimation("crit", 1, WrapMode.Once);
			}
		}
	}

	/// <summary>
	/// Stops further loop shakes; the timer keeps its value until the loop is armed again.
	/// </summary>
	public void StopCameraShock()
	{
		mIsCameraShockLoop = false;
	}

	/// <summary>
	/// Builds the lunge lists here, so SetAtkMove and StopAtkMove rely on this load having
	/// completed. The curve object is instantiated, and its atk_move_curve child's Curve is
	/// disabled and handed to the shared FollowCurve.
	/// </summary>
	private void OnLoadAtkMovePathFinish (Object res, ResourceGroupService.ResourceGroup group, string file)
	{
		mBattleAtkMovePathDataList = new CyterixSTL.Dictionary<BattlePetEffectComp, BattleAtkMovePathData>();
		mBattleAtkMovePathDataRemoveList = new CyterixSTL.List<BattlePetEffectComp>();

		Object lifeStolenPosPrefab = InstanceService<ResourceGroupService>.Instance.LoadResource(group, file);
		if (lifeStolenPosPrefab != null)
		{
			GameObject lifeStolenPosObj = (GameObject)Object.Instantiate(lifeStolenPosPrefab);
			mFollowCurve = lifeStolenPosObj.AddComponent<FollowCurve>();
			Transform atkMoveCurveTrans = lifeStolenPosObj.transform.FindChild("atk_move_curve");
			if (atkMoveCurveTrans != null)
			{
				Curve lifeStolenCurve = atkMoveCurveTrans.GetComponent<Curve>();
				lifeStolenCurve.enabled = false;
				mFollowCurve.SetCurve(lifeStolenCurve);
			}
			else
			{
				CyterixDebug.Log(CyterixDebug.Type.Battle, CyterixDebug.Level.Info, "OnLoadAtkMovePathFinish  atkMoveCurveTrans = null");
			}
		}
	}

	/// <summary>
	/// Every lunge lasts 0.2 seconds along the shared curve. A second call for the same pet
	/// replaces its entry, and the replaced data is no longer updated.
	/// </summary>
	public void SetAtkMove(BattlePetEffectComp move, bool isReverse, OnBattleAtkMoveFinishFunPtr callback = null)
	{
		BattleAtkMovePathData data = new BattleAtkMovePathData();
		data.SetData(move, mFollowCurve, 0.2f, isReverse, callback);
		data.OnAtkPathDataDestroyHandle += OnAtkPathDestory;

		if (!mBattleAtkMovePathDataList.ContainsKey(move))
		{
			mBattleAtkMovePathDataList.Add(move, data);
		}
		else 
		{
			mBattleAtkMovePathDataList[move] = data;
		}
	}

	/// <summary>
	/// Queues the pet at most once; its lunge is dropped at the start of the next OnUpdate.
	/// </summary>
	public void StopAtkMove(BattlePetEffectComp move)
	{
		if (!mBattleAtkMovePathDataRemoveList.Contains(move))
		{
			mBattleAtkMovePathDataRemoveList.Add(move);
		}
	}

	/// <summary>
	/// Unlike StopAtkMove this does not check for duplicates; OnUpdate's ContainsKey check
	/// tolerates a pet queued twice.
	/// </summary>
	private void OnAtkPathDestory(BattlePetEffectComp movePet)
	{
		mBattleAtkMovePathDataRemoveList.Add(movePet);
	}

	/// <summary>
	/// Builds the curve table: for seats i and j in 1..3, every Self to Opponent pair (9 curves),
	/// plus, when j &gt; i, Self to Self and Opponent to Opponent (3 each), 15 in all. Example: i =
	/// 1, j = 2 adds S1O2, S1S2 and O1O2.
	/// </summary>
	private void OnLoadLifeStolenPosFinish (Object res, ResourceGroupService.ResourceGroup group, string file)
	{
		mLifeStolenCurves = new CyterixSTL.Dictionary<string, FollowCurve>();

		Object lifeStolenPosPrefab = InstanceService<ResourceGroupService>.Instance.LoadResource(group, file);
		if (lifeStolenPosPrefab != null)
		{
			GameObject lifeStolenPosObj = (GameObject)Object.Instantiate(lifeStolenPosPrefab);
			for (int i = 1; i <= 3; i++)
			{ 
				for ( int j = 1; j <= 3; j++)
				{
					string name = GetCurveName(BattleSide.Self, i, BattleSide.Opponent, j);
					GameObject curveObj = lifeStolenPosObj.transform.FindChild(name).gameObject;
					if (curveObj != null)
					{
						FollowCurve curve = curveObj.AddComponent<FollowCurve>();
						Curve lifeStolenCurve = curveObj.GetComponent<Curve>();
						lifeStolenCurve.enabled = false;
						curve.SetCurve(lifeStolenCurve);
						mLifeStolenCurves.Add(name, curve);
					}
					if (i != j && j > i)
					{
						name = GetCurveName(BattleSide.Self, i, BattleSide.Self, j);
						curveObj = lifeStolenPosObj.transform.FindChild(name).gameObject;
						if (curveObj != null)
						{
							FollowCurve curve = curveObj.AddComponent<FollowCurve>();
							Curve lifeStolenCurve = curveObj.GetComponent<Curve>();
							lifeStolenCurve.enabled = false;
							curve.SetCurve(lifeStolenCurve);
							mLifeStolenCurves.Add(name, curve);
						}
						name = GetCurveName(BattleSide.Opponent, i, BattleSide.Opponent, j);
						curveObj = lifeStolenPosObj.transform.FindChild(name).gameObject;
						if (curveObj != null)
						{
							FollowCurve curve = curveObj.AddComponent<FollowCurve>();
							Curve lifeStolenCurve = curveObj.GetComponent<Curve>();
							lifeStolenCurve.enabled = false;
							curve.SetCurve(lifeStolenCurve);
							mLifeStolenCurves.Add(name, curve);
						}
					}
				}
			}
		}
	}

	private string GetCurveName(BattleSide fromSide, int formIndex, BattleSide toSide, int toIndex)
	{
		// Uses the first letter of each side's name, e.g. Self 1 to Opponent 3 gives
		// "LS_Curve_S1O3".
		return "LS_Curve_" + fromSide.ToString()[0].ToString() + formIndex.ToString() + toSide.ToString()[0].ToString() + toIndex.ToString();
	}

	/// <summary>
	/// Maps a source and target to one of the stored curves. When the source is not on the Self
	/// side the seats are swapped, so the key is always in stored orientation. Example: Opponent
	/// seat 2 hitting Self seat 4 gives fromIdx 1, toIdx 2, key S1O2, and BattleEffectData then
	/// runs it reversed.
	/// </summary>
	private FollowCurve GetFollowCurve(BattlePetComp fromComp, BattlePetComp toComp)
	{
		int fromIdx = 0;
		int toIdx = 0;
		string root = string.Empty;

		if (fromComp.Side == BattleSide.Self)
		{
			fromIdx = fromComp.SeatIdx> 3 ?fromComp.SeatIdx-3:fromComp.SeatIdx;
			toIdx = toComp.SeatIdx> 3 ?toComp.SeatIdx-3:toComp.SeatIdx;
		}
		else
		{
			fromIdx = toComp.SeatIdx> 3 ?toComp.SeatIdx-3:toComp.SeatIdx;
			toIdx = fromComp.SeatIdx> 3 ?fromComp.SeatIdx-3:fromComp.SeatIdx;
		}

		if (fromComp.Side != toComp.Side)
		{
			root = GetCurveName(BattleSide.Self, fromIdx, BattleSide.Opponent, toIdx);
		}
		else
		{
			// Same side and same folded seat has no curve, so the caller skips the effect.
			if (fromIdx == toIdx)
			{
				CyterixDebug.Log(CyterixDebug.Type.Battle, CyterixDebug.Level.Info, "BattleEffectService  GetRoot fail !!   fromIdx == toIdx");
				return null;
			}
			else if (fromIdx > toIdx)
			{
				// Same-side curves exist only from the lower seat, e.g. Self 3 to Self 1 looks up
				// S1S3.
				int temp = fromIdx;
				fromIdx = toIdx;
				toIdx = temp;
			}
			root = GetCurveName(fromComp.Side, fromIdx, fromComp.Side, toIdx);
		}
		return mLifeStolenCurves[root];
	}

    /// <summary>
    /// Swaps to the close-up view: shows the target camera and hides the main camera, shows the
    /// back panel with an animation state offset by the skill's CoopSkillType, moves the pet to the
    /// anchor, saves its scale and sets it to 1 (1.5 for a boss), then marks it as the coop target
    /// and stops its animation and effects.
    /// </summary>
    public void CoopSkillPrepareTarget(BattlePetComp petComp,skill.row skill)
    {
		InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_SetUIVisible",(int)BattleMainUIComp.ControlType.HeadBlood,true);
		mPetCamera.gameObject.SetActive(true);
		
		mCamera.SetActive(false);
		mCoopBackPanel.IsVisible = true;
	
		mCoopBackPanel.PlayEffectAnimation(GuiState.CoopSkillLookBack+(int)skill.CoopSkillType);

		mPetComp = petComp;
		mPetComp.gameObject.transform.localPosition = mPetObj.transform.localPosition;
		mPetComp.gameObject.transform.rotation = Quaternion.identity;


		mPreSize = mPetComp.GetBattlePetEffectComp().ModelObj.transform.parent.localScale.x;
		mPetComp.GetBattlePetEffectComp().ChangeModelScale(Vector3.one*(mPetComp.IsBoss?1.5f:1));	
		
		BattlePetEffectComp vBattlePetEffectComp = mPetComp.GetComponent<BattlePetEffectComp>();
		vBattlePetEffectComp.IsCoopSkillTarget = true;
		vBattlePetEffectComp.StopAnimAndEffect(true,true);
    }

    /// <summary>
    /// Undoes CoopSkillPrepareTarget and hands control on. With a type-0 coop skill it plays a
    /// reset cutscene named after the staged pet if it is the attacker, otherwise after the first
    /// target, and passes CoopSkillResetBattleUI to it. Other types play the attack cutscene and
    /// finish at once. With a null atkFrom the stored callback is not invoked here.
    /// </summary>
    public void CoopSkillResetTarget(BattlePetComp atkFrom, BattlePetComp[] targets, OnCoopSkillLookResetFinishFunPtr callback,AtkData[][] atlDatas)
    {
        this.OnCoopSkillLookResetFinishHandle = callback;

		// Only the saved x scale is kept, so the model is restored to a uniform scale.
		mPetComp.GetBattlePetEffectComp().ChangeModelScale(Vector3.one*mPreSize);
        mPetCamera.gameObject.SetActive(false);
        mCamera.SetActive(true);
        mCoopBackPanel.IsVisible = false;
        BattleMainUIComp.Instance.CloseCoopSkill();

		BattlePetEffectComp vBattlePetEffectComp = mPetComp.GetBattlePetEffectComp();
		vBattlePetEffectComp.IsCoopSkillTarget = false;
		vBattlePetEffectComp.ResetAnimAndEffect();

		
        if (atkFrom != null)
        {
            BattlePetEffectComp vBattlePetEffectComp2 = atkFrom.GetComponent<BattlePetEffectComp>();
            BattlePetComp vTargetPet = (mPetComp == atkFrom)?atkFrom:targets[0];
            if (atkFrom.AttackSkill.skill_row.CoopSkillType == 0)
            {
                string look_name = "p_c_coop_skill_look_reset_" + vTargetPet.name;
                vBattlePetEffectComp2.PlayCoopSkillResetCutscene(look_name, atkFrom, targets, 
                    CoopSkillResetBattleUI);
            }
            else
            {
				InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_SetUIVisible",(int)BattleMainUIComp.ControlType.All,true);
                vBattlePetEffectComp2.PlayAttackCutscene(targets, atlDatas, true);
                CoopSkillResetBattleUI();
            }
        }
    }

    /// <summary>
    /// Restores the saved camera pose, then notifies the caller of CoopSkillResetTarget.
    /// </summary>
    private void CoopSkillResetBattleUI()
    {
        this.ResetCameraPos();
        if (this.OnCoopSkillLookResetFinishHandle != null)
        {
            this.OnCoopSkillLookResetFinishHandle();
        }
    }

	/// <summary>
	/// With false and a comp, hides every other pet and both team effect objects, recording each
	/// pet looked up so a later call with true shows them again and clears the slots. With false
	/// and no comp nothing happens.
	/// </summary>
	public void UltraLookOtherPetVisible(bool isVisible, BattlePetComp comp = null)
    {
        if (isVisible == true)
        {
            for (int i = 0; i < this.mUltraLookOtherPetList.Length; i++)
            {
                if (this.mUltraLookOtherPetList[i] != null)
                {
                    this.mUltraLookOtherPetList[i].GetBattlePetEffectComp().SetVisible(true);
                    this.mUltraLookOtherPetList[i] = null;
                }
            }
			SelfTeamFxObj.SetActive(true);
			OpponentTeamFxObj.SetActive(true);
        }
        else
        {
            // Unity's bool conversion, false for null or a destroyed object.
            if (comp)
            {
                // Opponent focus: other opponent seats and all six self seats are hidden; the
                // focused pet is recorded as well, so restoring re-shows it too.
                if (comp.Side == BattleSide.Opponent)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        this.mUltraLookOtherPetList[i] = InstanceService<BattleService>.Instance.GetBattlePet(BattleSide.Opponent, i + 1);
                        if (this.mUltraLookOtherPetList[i] != null)
                        {
							if (comp.SeatIdx != this.mUltraLookOtherPetList[i].SeatIdx)
        					{
                            	this.mUltraLookOtherPetList[i].GetBattlePetEffectComp().SetVisible(false);
        					}
                        }
                    }
					for (int i = 0; i < 6; i++)
					{
						this.mUltraLookOtherPetList[i+3] = InstanceService<BattleService>.Instance.GetBattlePet(BattleSide.Self, i + 1);
						if (this.mUltraLookOtherPetList[i+3] != null)
						{
							this.mUltraLookOtherPetList[i+3].GetBattlePetEffectComp().SetVisible(false);
						}
					}
                }
                else
                {
                    for (int i = 0; i < 3; i++)
                    {
                        this.mUltraLookOtherPetList[i] = InstanceService<BattleService>.Instance.GetBattlePet(BattleSide.Opponent, i + 1);
                        if (this.mUltraLookOtherPetList[i] != null)
                        {
                            this.mUltraLookOtherPetList[i].GetBattlePetEffectComp().SetVisible(false);
                        }
                    }
					for (int i = 0; i < 6; i++)
					{
						this.mUltraLookOtherPetList[i+3] = InstanceService<BattleService>.Instance.GetBattlePet(BattleSide.Self, i + 1);
						if (this.mUltraLookOtherPetList[i+3] != null)
						{
							// A Friend focus hides every self seat; a Self focus keeps the pet in
							// the same seat visible.
							if (comp.Side == BattleSide.Friend || comp.SeatIdx != this.mUltraLookOtherPetList[i+3].SeatIdx)
							{
								this.mUltraLookOtherPetList[i+3].GetBattlePetEffectComp().SetVisible(false);
							}
						}
					}

                    // The friend pet is hidden and recorded in slot 9 unless it is the focused
                    // pet.
                    if (InstanceService<BattleService>.Instance.FriendBattlePet != null)
                    {
                        if (comp.Side != BattleSide.Friend)
                        {
                            this.mUltraLookOtherPetList[9] = InstanceService<BattleService>.Instance.FriendBattlePet;
                            InstanceService<BattleService>.Instance.FriendBattlePet.GetBattlePetEffectComp().SetVisible(false);
                        }
                    }
                }
				SelfTeamFxObj.SetActive(false);
				OpponentTeamFxObj.SetActive(false);
            }
        }
    }

}
