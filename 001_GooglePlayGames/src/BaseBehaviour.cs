/*
 * One state of an FSM-driven unit. It registers with the FSM when constructed and stays disabled
 * until BehaviourEnter. While active, it turns timer ticks, radar hits and finished skills into
 * FSM.ChangeBehaviour calls, using the configured next-behaviour id arrays. Each update advances a
 * tick timer and, while radar is on, a sensor timer. The sensor pass scans each in-range radius
 * for interactive colliders, then checks whether the FSM's TargetObject has left the first
 * out-range radius. TargetObject lives on the FSM and is shared by every behaviour registered
 * there. Subclasses override the virtual hooks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Cyterix;

/// <summary>
/// Base behaviour.
/// </summary>
public class BaseBehaviour : AdvanceComponent 
{
	public int _Id = -1;					// 行為ID
	public BehaviorConfig.SensorType[] _SensorType = new BehaviorConfig.SensorType[]{ 
		BehaviorConfig.SensorType.Obstacle,
		BehaviorConfig.SensorType.Path };				// 搜尋個體類型	
	public string _Name = string.Empty;					// 行為名稱
	public float _SensorInterval = 0f;					// 雷達偵測間隔秒數
	public float[] _SensorInRange;						// 雷達入敵判斷半徑
	public int[] _SensorInNextBehaviourId;
	public float[] _SensorOutRange;						// 雷達出敵判斷半徑
	public int[] _SensorOutNextBehaviourId;
	public ClanType _RadarMask = ClanType.Enemy;		// 目標塞敵陣營
	public float _Speed = 1f;							// 移動速度
	public float _TickInterval = 0;						// 觸發間隔秒數
	/// <summary>
	/// Extra delay from a buff, added to _TickInterval by TickInterval: 2 plus 0.5 gives a tick
	/// every 2.5 seconds.
	/// </summary>
	private float mBuffTickInterval = 0f;				// 觸發間隔秒數（Buff修飾）
	private float TickInterval								
	{
		get { return _TickInterval + mBuffTickInterval; }
	}
	public float BuffTickInterval {
		get { return mBuffTickInterval; }
		set { mBuffTickInterval = value; }
	}
	public int[] _TickedNextBehaviourId;				// 觸發間隔秒數到換其他行為
	public int[] _ArriveNextBehaviourId;				// 完成移動路程換其他行為
	public int[] _UseSkillNextBehaviourId;				// 使用技能結束後換其他行為
	public int[] _SkillId;								// 技能結算列表

	protected FSM mFSM;
	protected AiTransform mAiTransform;
	protected SkillComponent mSkillComp;

	private float mTickIntervalTimer = 0;				// 觸發時間計時器
	private float mSensorIntervalTimer = 0;				// 雷達時間計時器

	/// <summary>
	/// Records that a target was present at the last out-range check. A target that later becomes
	/// null then still triggers one OnRadarExit.
	/// </summary>
	private bool mIsHasTargerObject = false;
	protected bool mIsEnableRadar = true;				// 是否啟動雷達偵測
	private bool mIsCanChangeBehaviour = true;

	/// <summary>
	/// 觸發間隔到時觸發
	/// </summary>
	protected virtual void OnBehaviourTick()
	{
		
		// Without ticked ids the tick does nothing; otherwise only the first id is used.
		if (_TickedNextBehaviourId == null || _TickedNextBehaviourId.Length == 0) {
			return;
		}
		
		mFSM.ChangeBehaviour (_TickedNextBehaviourId [0]);
	}
 
	/// <summary>
	/// Ons the behaviour enter.
	/// </summary>
	protected virtual void OnBehaviourEnter()
	{
		
	}
	
	/// <summary>
	/// Ons the behaviour exit.
	/// </summary>
	protected virtual void OnBehaviourExit()
	{
		
	}

	
	/// <summary>
	/// Ons the arrive destination.
	/// </summary>
	protected virtual void OnArriveDestination()
	{
		
	}

	/// <summary>
	/// Ons the skill finished.
	/// </summary>
	protected virtual void OnSkillFinished ()
	{
		// As with the other id lists, only the first entry is used.
		if (_UseSkillNextBehaviourId != null && _UseSkillNextBehaviourId.Length > 0) {
			mFSM.ChangeBehaviour (_UseSkillNextBehaviourId [0]);
		}
	}
	
	/// <summary>
	/// Sorts colliders by layer number, then by squared distance from the object given to
	/// SetSensorObject, nearest first; that object must be set before comparing.
	/// </summary>
	private class HitComparer : IComparer {
		private GameObject mSensorObject;
		public static readonly HitComparer Instance = new HitComparer();
		
		public void SetSensorObject(GameObject obj)
		{
			mSensorObject = obj;
		}
		
		public int Compare (object x, object y)
		{		
			Collider hit1 = x as Collider;
			Collider hit2 = y as Collider;
			
			if (hit1.gameObject.layer == hit2.gameObject.layer)
			{
				var d1 = mSensorObject.transform.position - hit1.transform.position;
				var d2 = mSensorObject.transform.position - hit2.transform.position;
				return d1.sqrMagnitude.CompareTo(d2.sqrMagnitude);
			}
			else
			{
				return hit1.gameObject.layer.CompareTo(hit2.gameObject.layer);
			}
		}
	}
	
	/// <summary>
	/// Path and Obstacle both return the first collider, so hitObjects needs at least one element.
	/// Path_Obstacle tries Path, then returns the Obstacle result, which is the same collider.
	/// </summary>
	private GameObject GetTargetObject(BehaviorConfig.SensorType sensorType, ref Collider[] hitObjects)
	{
		switch (sensorType)
		{
			case BehaviorConfig.SensorType.Obstacle:
			{
				break;
			}
			case BehaviorConfig.SensorType.Path:
			{
				break;
			}
			case BehaviorConfig.SensorType.Path_Obstacle:
			{
				if (GetTargetObject(BehaviorConfig.SensorType.Path, ref hitObjects) != null)
				{
					return GetTargetObject(BehaviorConfig.SensorType.Obstacle, ref hitObjects);
				}
				return null;
			}
		}
				
		return hitObjects[0].gameObject;
	}
	
	/// <summary>
	/// Ons the radar enter.
	/// </summary>
	/// <param name="sensorIndex">Sensor index.</param>
	/// <param name="hitObjects">Hit objects.</param>
	protected virtual void OnRadarEnter(int sensorIndex, Collider[] hitObjects)
	{
		if (_SensorInNextBehaviourId == null || _SensorInNextBehaviourId.Length == 0) {
			return;
		}

		if (_SensorType.Length <= sensorIndex) {
			return;
		}
			
		GameObject hitObject = null;
		
		// Objects on the Character layer always use the combined Path_Obstacle lookup; all others
		// use the sensor type at sensorIndex.
		if (gameObject.layer == (int) CyterixConvert.ConvertCustomEnum<UnityLayerConfig>(CustomUnityLayerConfig.Character))
		{
			hitObject = GetTargetObject(BehaviorConfig.SensorType.Path_Obstacle, ref hitObjects);	
		}
		else
		{
			BehaviorConfig.SensorType type = _SensorType[sensorIndex];
			hitObject = GetTargetObject(type, ref hitObjects);
		}
				
		if (hitObject == null) {
			return;
		}
			
		if ( mFSM.TargetObject == hitObject ) {// 同一目標
			return;
		}

		// A judge set on the FSM picks the target from the hit array instead of the single
		// collider found.
		if ( mFSM.OnRadarJudge != null ) {
			mFSM.TargetObject = mFSM.OnRadarJudge( hitObjects );
		}else{
			mFSM.TargetObject = hitObject;
		}

		// When there is no id for this sensor, the first id is used: with ids {5} and sensorIndex
		// 2, behaviour 5 is entered.
		if (_SensorInNextBehaviourId.Length <= sensorIndex) {
			mFSM.ChangeBehaviour(_SensorInNextBehaviourId[0]);
		} else {
			mFSM.ChangeBehaviour(_SensorInNextBehaviourId[sensorIndex]);
		}
	}
	
	/// <summary>
	/// Ons the radar exit.
	/// </summary>
	/// <param name="sensorIndex">Sensor index.</param>
	/// <param name="hitObject">Hit object.</param>
	protected virtual void OnRadarExit(int sensorIndex, GameObject hitObject)
	{
		if (_SensorOutNextBehaviourId == null || _SensorOutNextBehaviourId.Length == 0) {
			return;
		}	
		
		mFSM.ChangeBehaviour(_SensorOutNextBehaviourId[0]);
	}
	
		
	protected override void OnConstructor()
	{
		// Registers this behaviour with the FSM on the same GameObject. If there is none, only a
		// warning is logged.
		mFSM = (FSM)GetComponent (typeof(FSM));
		if (mFSM == null) {
			CyterixDebug.Log (CyterixDebug.Type.Comp, CyterixDebug.Level.Warning, "Behavior can not find FSM");
		} else {
			mFSM.AddBehaviour (this);
			
		}
	}
	
	protected override void OnInit()
	{
		mSkillComp = GetComponent<SkillComponent>();
		if ( mSkillComp == null ) {
			CyterixDebug.Log(CyterixDebug.Type.Comp, CyterixDebug.Level.Warning, "Behavior can not find Skill Component");
		}
	
		// Starts disabled; BehaviourEnter enables it.
		enabled = false;
		mAiTransform = (AiTransform) GetComponent(typeof(AiTransform));

		if ( mSkillComp != null ) {
			// Matches the unsubscribe in OnCompDestroy.
			mSkillComp.OnSkillFinish += OnSkillFinished;
		}
	}
	
	protected override void OnCompDestroy ()
	{
		if ( mSkillComp != null ) {
			mSkillComp.OnSkillFinish -= OnSkillFinished;
		}
	}

	protected override void OnUpdate(float dt)
	{
		mTickIntervalTimer += dt;
		// When TickInterval is 0 this check passes on every update, so OnBehaviourTick runs each
		// frame.
		if (mTickIntervalTimer >= TickInterval) {
			mTickIntervalTimer = 0;
			OnBehaviourTick();					
		}
		
		if ( mIsEnableRadar ) {
			mSensorIntervalTimer += dt;
			if (mSensorIntervalTimer >= _SensorInterval) {
				mSensorIntervalTimer = 0;
				// Entry scanning runs only while the FSM's IsNeglect flag is set. Each collider
				// found is reported on its own, as a one-element array, with the index of the
				// radius that found it.
				if( mFSM.IsNeglect ) // 不受打擾
				{ 
					for (int i = 0; i < _SensorInRange.Length; i ++) {
						var hitObjects = Physics.OverlapSphere( transform.position, _SensorInRange[i], 
                                                               1 << (int) CyterixConvert.ConvertCustomEnum
								<UnityLayerConfig>(CustomUnityLayerConfig.Interactive));
						foreach (var item in hitObjects) {
							OnRadarEnter(i, new Collider[]{item});	
						}
					}
				}
            
				// Exit detection uses only the first out-range radius. A target on layer 0 or 10
				// is cleared first, so it counts as lost.
				if (_SensorOutRange != null && _SensorOutRange.Length > 0) {				
                    if (mFSM.TargetObject != null)
                    {						        
                        if (mFSM.TargetObject.layer == 0 || 
                            mFSM.TargetObject.layer == 10) { // UI
                            mFSM.TargetObject = null;
                        }
                    }
					if (mFSM != null
					&& mFSM.TargetObject != null  ) {
						mIsHasTargerObject = true;

						// Passes -1 as the sensor index; the base OnRadarExit ignores it and uses
						// the first out id.
						if (!CyterixPhysics.Intersect( gameObject.transform.position,_SensorOutRange[0],
					                          mFSM.TargetObject.GetComponent<Collider>().bounds)) {
                            mIsHasTargerObject = false;
							OnRadarExit(-1, mFSM.TargetObject);
						}
					} else if (mFSM != null
					        && mFSM.TargetObject == null
					        && mIsHasTargerObject ) {
                        mIsHasTargerObject = false;
						OnRadarExit(-1, mFSM.TargetObject);
					}
				}
			} 
		}
	}

	public void BehaviourEnter()
	{
		enabled = true;
		
		// Timers restart and radar is switched back on at every entry, so intervals count from the
		// moment the behaviour becomes active.
		Reset();
		
		OnBehaviourEnter();
	}
	
	private void Reset()
	{
		mTickIntervalTimer = 0;
		mSensorIntervalTimer = 0;		
		mIsCanChangeBehaviour = true;
		mIsEnableRadar = true;
	}
	
	public void BehaviourExit()
	{
		enabled = false;
		OnBehaviourExit();
		// Leaving the behaviour also stops any movement started through AiTransform.
		if (mAiTransform != null) {
			mAiTransform.Stop();
		} 
	}
	
	public void Stop()
	{
		enabled = false;
	}
	
	//--移動並抵達
	public bool IsCanChangeBehaviour {
		get {
			return mIsCanChangeBehaviour;
		}
	}
	
	public void BeforeChangeBehaviour()
	{
		mIsCanChangeBehaviour = true;
	}
	
	public void ArriveDestination()
	{
		OnArriveDestination();
	}
	
	/// <summary>
	/// Adapts the skill component's event to the parameterless hook; the finished skill is not
	/// used.
	/// </summary>
	private void OnSkillFinished (skill.row skill)
	{
		OnSkillFinished ();
	}

	/// <summary>
	/// Draws in-ranges in white and out-ranges in black, only while the behaviour is enabled.
	/// </summary>
	protected virtual void OnDrawGizmosSelected()
	{	
		if (!enabled) {
			return;
		}
		
		if (_SensorInRange != null){
			for (int i = 0; i < _SensorInRange.Length; i ++) {
				Gizmos.color = Color.white;
				Gizmos.DrawWireSphere(transform.position, _SensorInRange[i]);	
			}
		}
		
		if (_SensorOutRange != null){		
			for (int i = 0; i < _SensorOutRange.Length; i ++) {
				Gizmos.color = Color.black;
				Gizmos.DrawWireSphere(transform.position, _SensorOutRange[i]);				
			}
		}
	}
	
	public virtual void OnAiPathError()
	{
		
	}
}
