/*
 * Drives the single chased pet as a state machine. During the countdown it sways left and right.
 * Once the game starts it hops between shelters supplied by the trace manager and waits inside
 * each one for a random time. It turns Scare when its target shelter disappears and circles an
 * ellipse once no shelter is alive. Manager events switch it into start, stop, pause and resume,
 * and re-skin it. Each movement is followed by UpdateLayer, which rewrites z from _Layer to set
 * draw depth.
 */
using UnityEngine;
using Cyterix;

public class PetHideComp : AdvanceComponent
{
	// 泡泡佛狀態
	// move目標等同shelter
	public enum State
	{
		LoadSceneAssetsBundle,	// 讀取s1ce的assets
		ReadyCountDownLeft,		// 與倒數計時一起向左飛行
		ReadyCountDownRight,	// 與倒數計時一起向右飛行
		Move,					// 移動靠近shelter
		EnterRotate,			// 進入器官內的旋轉準備動作，直接移動到開始旋轉的路徑點
		RotateAround,			// 器官內旋轉
		Stop,					// 靜止狀態(遊戲結束時)
		Pause,					// 暫停
		Scare,
		Hide,					// 隱藏
		Daze,					// 被跳過
	}

	public int _Layer = 1;
	[SerializeField] private GameObject _PetBg;
	[SerializeField] private GameObject _Pet;

	// moveByShelter param
	private State mState = State.ReadyCountDownLeft;
	private State mStateBeforePause = State.ReadyCountDownLeft; // 遊戲暫停前一刻的狀態
	/// <summary>
	/// Midpoint between the pet and a newly chosen shelter. Reaching it within the allowance
	/// triggers a random retarget attempt.
	/// </summary>
	private Vector3 mChangeTargetPoint = new Vector3();			// 泡泡佛要換目標的點
	private bool mNeedChackChange = false;						// 移動時是否需要換目標
	private bool mIsChangeTarget = false;						// 是否換目標
	private float mChangeTargetPassTime = 0;					// 換目標到目前經過的時間
	/// <summary>
	/// Compared against squared distances, so 25 means within 5 units.
	/// </summary>
	private float mDisFloatingPointAllowance = 25;				// 誤差距離
	private float mPetStopTime = 2;								// 泡泡佛停頓時間
	public int _MinStopTime = 2;								// 最小停頓時間
	public int _MaxStopTime = 10;								// 最大停頓時間
	public float _Speed = 4.0f;									// 速度
	public float ChangeTargetTime = 2.0f;						// 改變目標相關時間
	public int ChangeTargetChances = 50;						// 改變目標機率
	private float mCurrentStopTime = 0.0f;						// 當前停頓時間

	// enterRotate & rotateAround param
	private Vector2 mRotatePathStartPoint = Vector2.zero;		// 進入器官內轉圈要到位的點
	/// <summary>
	/// The start angle π/2 puts the first path point at the top of the ellipse, which is (0, 50)
	/// with the default centre and scale.
	/// </summary>
	private float mTheta = Mathf.PI / 2;						// 角度
	private float mRotateAngle = 180;							// 每秒轉動角度
	private Vector2 mRotateCenter = new Vector2( 0, -150 );		// 轉動椭圓的中心點
	/// <summary>
	/// Set in OnInit from mRotateAngle. 180 degrees gives π rad/s, so one full loop takes 2
	/// seconds.
	/// </summary>
	private float DeltaAngle;									// 弧度制 每秒旋轉量
	public int _RotateScale = 200;								// 旋轉的比例大小

	// ReadyCountDown 與倒數計時一起飛的param
	private float mReadyCountDownRange = 200;					// 移動範圍
	/// <summary>
	/// Signed offset from the start position. It is not reset on a turn, so after the first
	/// 200-unit leg each leg spans 400 units, which takes 100 s at the default speed of 4.
	/// </summary>
	private float mReadyCountDownCurrentMoveDistance = 0;		// 當前移動量

	// Scare param
	private float mScartTime = 1.5f;							// 驚嚇時間
	private float mCurrentScareTime = 0.0f;						// 驚嚇當前時間

	private GameObject mTargetShelter;							// 泡泡佛的目標器官
	private GameObject mNowShelter;								// 泡泡佛當前的器官

	// 單例類別
	private static PetHideComp mInstance = null;
	public static PetHideComp Instance { get { return mInstance; } }

	public State PetState { get { return mState; } }
	public GameObject TargetShelter
	{
		set { mTargetShelter = value; }
		get { return mTargetShelter; }
	}

	protected override void OnInit()
	{
		// The last initialised instance wins. PetMouseClickComp reads the pet state through it.
		mInstance = this;

		SetPet();

		DeltaAngle = mRotateAngle / 180 * Mathf.PI;

		// OnCompDestroy undoes exactly these five subscriptions.
		TracePetManager.Instance.OnStartGame += OnStartGame;
		TracePetManager.Instance.OnGameTimesUp += OnGameTimesUp;
		TracePetManager.Instance.OnGamePause += OnGamePause;
		TracePetManager.Instance.OnResumeGame += OnResumeGame;
		TracePetManager.Instance.OnPrepareTrace += SetPet;
		
		UpdateLayer();
	}

	protected override void OnCompDestroy()
	{
		TracePetManager.Instance.OnStartGame -= OnStartGame;
		TracePetManager.Instance.OnGameTimesUp -= OnGameTimesUp;
		TracePetManager.Instance.OnGamePause -= OnGamePause;
		TracePetManager.Instance.OnResumeGame -= OnResumeGame;
		TracePetManager.Instance.OnPrepareTrace -= SetPet;
	}

	protected override void OnUpdate( float dt )
	{
		// Pause freezes every branch, including the shelter-loss check below.
		if( mState == State.Pause )
			return;

		// 與倒數計時一起飛的狀態
		if( mState == State.ReadyCountDownLeft || mState == State.ReadyCountDownRight )
		{
			ReadyCountDownMove( dt );
		}
		// 處於器官內停頓狀態
		else if( mState == State.Hide || mState == State.Daze )
		{
			mCurrentStopTime += dt;
			if( mCurrentStopTime >= mPetStopTime )
			{
				ChangeTarget();
				mCurrentStopTime = 0;
			}
		}
		// 處於移動狀態
		else if( mState == State.Move )
		{
			PetMove( dt );
		}
		// 進入器官內旋轉前準備動作
		else if( mState == State.EnterRotate )
		{
			// Recomputed each frame from the current mTheta, so EnterRotate heads for the point
			// where the loop will start.
			mRotatePathStartPoint = GetRotationPoint( mTheta );
			EnterRotate( dt );
		}
		// 器官內旋轉
		else if( mState == State.RotateAround )
		{
			PetRotateAround( dt );
		}
		// 驚嚇後靜止
		else if( mState == State.Scare )
		{
			mCurrentScareTime += dt;
			if( mCurrentScareTime >= mScartTime )
			{
				ChangeTarget();
				mCurrentScareTime = 0;
			}
		}

		// 器官被移除時檢查是否有移動中的泡泡佛
		if( mTargetShelter == null )
		{
			// Only Hide and Move react to a lost target. Daze, Scare and the rotation states keep
			// going. Zeroing the stop timers discards any partial hide wait.
			if( mState == State.Hide || mState == State.Move )
			{
				mPetStopTime = 0;
				mCurrentStopTime = 0;
				ChangeState( State.Scare );
			}
		}
	}

	private void OnGameTimesUp()
	{
		ChangeState( State.Stop );
	}
	
	// 與倒數計時一起向左右飛的移動
	public void ReadyCountDownMove( float dt )
	{
		float moveDistance = _Speed * dt;
		Vector2 nextPos = transform.position;

        if (mState == State.ReadyCountDownLeft)
		{
			nextPos.x -= moveDistance;
			mReadyCountDownCurrentMoveDistance -= moveDistance;
			if( mReadyCountDownCurrentMoveDistance <= -1 * mReadyCountDownRange )
			{
				ChangeState( State.ReadyCountDownRight );
			}
		}
		else if( mState == State.ReadyCountDownRight )
		{
			nextPos.x += moveDistance;
			mReadyCountDownCurrentMoveDistance += moveDistance;
			if( mReadyCountDownCurrentMoveDistance >= mReadyCountDownRange )
			{
				ChangeState( State.ReadyCountDownLeft );
			}
		}
        transform.position = nextPos;
		UpdateLayer();
	}

	public void OnStartGame()
	{
        // ChangeTarget immediately replaces Hide with Move or EnterRotate, depending on how many
        // shelters are alive.
        ChangeState(State.Hide);
		ChangeTarget();
	}

	public void OnTriggerEnter( Collider obj )
	{
		if( obj.name != "ViewAndControl" && mState == State.Move )
		{
			// Puts the pet 69 z units above the collider it entered. A collider at z 1140 gives
			// _Layer 209 and z 1209.
			_Layer = (int) obj.transform.position.z - 1000 + 70 - 1;
			UpdateLayer();
		}
	}

	// 移動中若泡泡佛與器官離開時，代表泡泡佛移動到下半面
	public void OnTriggerExit( Collider obj )
	{
		if( obj.name != "ViewAndControl" && mTargetShelter != null && mTargetShelter.gameObject.activeSelf && mState == State.Move )
		{
			// Leaving with the shelter below the pet drops _Layer by 70. For example, 209 becomes
			// 139, giving z 1139, one unit under that collider.
			if( mTargetShelter.transform.position.y < transform.position.y )
			{
				_Layer -= 70;
				UpdateLayer();
			}
		}
	}

	// 泡泡佛移動
	private void PetMove( float dt )
	{
		// With no target the pet stands still, and OnUpdate's shelter-loss check turns Hide or
		// Move into Scare.
		if( mTargetShelter == null )
			return;

		// 移動過程中的中途碰撞換目標
		if( mNeedChackChange )
		{
			Vector2 runDir = mChangeTargetPoint - transform.position;
			if( runDir.sqrMagnitude <= mDisFloatingPointAllowance )
			{
				ChangeTargetOnMove();
			}
		}
		// 移動過程中隨機換目標
		else if( mIsChangeTarget )
		{
			mChangeTargetPassTime += dt;
			if( mChangeTargetPassTime >= ChangeTargetTime )
			{
				mChangeTargetPassTime = 0;
				ChangeTargetOnMove();
			}
		}
		
		var pos = transform.position;
		Vector3 targetPos = mTargetShelter.transform.position;
		var dir = targetPos - pos;
		// Depth is ignored so that layer changes don't affect the arrival test.
		dir.z = 0;
		float dirlength = dir.sqrMagnitude;

		// 目標點誤差一定範圍內停止
		if( dirlength <= mDisFloatingPointAllowance )
		{
			// A skipped shelter yields Daze, which the click handler counts as catchable, unlike
			// Hide.
			if( TracePetManager.Instance.IsSkipShelter( mNowShelter ) )
			{
				ChangeState( State.Daze );
			}
			else
			{
				ChangeState( State.Hide );
			}
			
			// Draws the wait for the following Hide or Daze from _MinStopTime and _MaxStopTime.
			mPetStopTime = RandStopTime();
		}
		else
		{
			var dirNormal = targetPos - pos;
			dirNormal.z = 0;
			dirNormal.Normalize();
			gameObject.transform.position += dirNormal * _Speed * dt;
		}
	}

	private int RandStopTime()
	{
		return CyterixUtils.Random( _MinStopTime, _MaxStopTime );
	}

	// 開始旋轉
	private Vector2 GetRotationPoint( float theta )
	{
		// The x radius is twice the y radius. With scale 200 the path spans ±400 by ±200 around
		// the centre.
		float ax = mRotateCenter.x + _RotateScale * 2 * Mathf.Cos( theta );
		float by = mRotateCenter.y + _RotateScale * Mathf.Sin( theta );

		return new Vector2( ax, by );
	}

	// 進入器官旋轉前的準備動作
	private void EnterRotate( float dt )
	{
		// A zero start point means there is nothing to approach. OnUpdate refills it every frame.
		if( mRotatePathStartPoint != Vector2.zero )
		{
			var pos = transform.position;
			var targetPos = new Vector3( mRotatePathStartPoint.x, mRotatePathStartPoint.y, 0 );
			var dirVec = targetPos - pos;
			dirVec.z = 0;
			var dir = dirVec.sqrMagnitude;
			if( dir <= mDisFloatingPointAllowance )
			{
				mRotatePathStartPoint = Vector2.zero;
				ChangeState( State.RotateAround );
			}
			else
			{
				dirVec.Normalize();
				gameObject.transform.position += dirVec * _Speed * dt;
				// Layer 1 gives z 1001 while entering the loop and while circling.
				_Layer = 1;
				UpdateLayer();
			}
		}
	}

	// 器官內旋轉
	private void PetRotateAround( float dt )
	{
		mTheta -= DeltaAngle * dt;
		// At zero or below the angle jumps to 2π, which is the same point on the ellipse.
		if( mTheta <= 0 )
		{
			mTheta = Mathf.PI * 2;
		}

		var transPoint = GetRotationPoint( mTheta );
		
		var targetPos = new Vector3( transPoint.x, transPoint.y, transform.position.z );
		transform.position = targetPos;
		_Layer = 1;
		UpdateLayer();
	}
	
	// 更換目標
	private void ChangeTarget()
	{
		// With one shelter alive the pet goes to index 0. With none it starts circling. Otherwise
		// it picks a random index whose shelter is not the current one and routes through the
		// midpoint first.
		int aliveShelterCount = TracePetManager.Instance.GetShieldAliveCount();
		if( aliveShelterCount == 1 )
		{
			ChangeState( State.Move );
			mTargetShelter = TracePetManager.Instance.GetShelter( 0 );
			mNowShelter = mTargetShelter;
		}
		else if( aliveShelterCount == 0 )
		{
			ChangeState( State.EnterRotate );
		}
		else
		{
			GameObject tmpShelter = null;
			while( true )
			{
				int index = CyterixUtils.Random( 0, aliveShelterCount - 1 );
				tmpShelter = TracePetManager.Instance.GetShelter( index );
				if( tmpShelter != mNowShelter )
				{
					break;
				}
			}
			
			if( tmpShelter != null )
			{
				mChangeTargetPoint = ( tmpShelter.transform.position + transform.position ) / 2;
				mNeedChackChange = true;
				mIsChangeTarget = false;
				mTargetShelter = tmpShelter;
				mNowShelter = tmpShelter;
				ChangeState( State.Move );
			}
		}
	}

	// 移動中換目標
	private void ChangeTargetOnMove()
	{
		mNeedChackChange = false;
		// A roll from 1 to 100 against ChangeTargetChances. At 50 the roll passes when it is at
		// most 50. If the roll fails, or only one shelter is alive, the target stays.
		bool bRandAllow = CyterixUtils.Random( 1, 100 ) <= ChangeTargetChances;
		while( bRandAllow && TracePetManager.Instance.GetShieldAliveCount() > 1 )
		{
			// Redraws until a shelter other than the current one comes up.
			GameObject tmpShelter = TracePetManager.Instance.GetShelterByRandom();
			if( tmpShelter != mNowShelter )
			{
				mChangeTargetPassTime = 0;
				mIsChangeTarget = true;
				mTargetShelter = tmpShelter;
				mNowShelter = tmpShelter;
				break;
			}
		}
	}

	private void ChangeState( State state )
	{
		CyterixDebug.Log(
			CyterixDebug.Type.Combat,
			CyterixDebug.Level.Information,
			"PetHideComp => ChangeState : state = " + state );

		mState = state;
	}

	public void UpdateLayer()
	{
        var position = transform.position;
        // Unlike LayerSettingComp there is no 70-unit spacing here, so _Layer 1 gives z 1001.
        position.z = _Layer + 1000;
        transform.position = position;
	}

	private void OnGamePause()
	{
		mStateBeforePause = mState;
		ChangeState( State.Pause );
	}

	private void OnResumeGame()
	{
		ChangeState( mStateBeforePause );
	}

	private void SetPet()
	{
		// Does nothing until the manager has trace data. It runs again on OnPrepareTrace to
		// refresh the look.
		var traceData = TracePetManager.Instance.TracePet;
		if( traceData == null )
			return;

		if( _PetBg == null )
		{
			CyterixDebug.Log(
				CyterixDebug.Type.Combat,
				CyterixDebug.Level.Error,
				"PetHideComp => SetPet : trace pet bg object is null" );
		}
		else
		{
			var bgRenderer = _PetBg.GetComponent< Renderer >();
			if( bgRenderer != null && bgRenderer.material != null )
			{
				// Tints the background by element. Any other element keeps the material's current
				// colour.
				switch( traceData.element )
				{
					case Element.Dark:
						bgRenderer.material.SetColor( "_Color", new Color( 0.69f, 0.47f, 0.87f ) );
						break;
					case Element.Fire:
						bgRenderer.material.SetColor( "_Color", new Color( 1.0f, 0.45f, 0.45f ) );
						break;
					case Element.Wood:
						bgRenderer.material.SetColor( "_Color", new Color( 0.58f, 0.78f, 0.49f ) );
						break;
					case Element.Earth:
						bgRenderer.material.SetColor( "_Color", new Color( 1.0f, 0.69f, 0.37f ) );
						break;
					case Element.Lightning:
						bgRenderer.material.SetColor( "_Color", new Color( 1.0f, 1.0f, 0.51f ) );
						break;
					case Element.Water:
						bgRenderer.material.SetColor( "_Color", new Color( 0.43f, 0.63f, 0.87f ) );
						break;
				}
			}
		}

		if( _Pet == null )
		{
			CyterixDebug.Log(
				CyterixDebug.Type.Combat,
				CyterixDebug.Level.Error,
				"PetHideComp => SetPet : trace pet object is null" );
		}
		else
		{
			var petRenderer = _Pet.GetComponent< Renderer >();
			if( petRenderer != null && petRenderer.material != null )
			{
				// The head texture is chosen from the pet's model id. A failed load leaves the old
				// texture in place.
				string petIconStr = NameConvention.GetPetHeadTextureName( traceData.model_id );
				var texture = InstanceService< ResourceGroupService >.Instance.LoadResource( ResourceGroupService.ResourceGroup.UIPet, petIconStr ) as Texture;
				if( texture != null )
				{
					petRenderer.material.SetTexture( "_MainTex", texture );
				}
			}
		}
	}
}
