/*
 * Turns a shelter into a clickable object and registers its parent with the trace manager.
 * Releasing the mouse on an idle shelter shakes it back and forth for a fixed time and then
 * restores its position. A strong enough horizontal drag hands it to physics to fly off and
 * unregisters it. Leaving the flight-range trigger hides it. Manager events set idle, stop, pause
 * and resume.
 */
using UnityEngine;
using Cyterix;

public class ShelterDragComp : AdvanceComponent
{
	// 器官狀態
	public enum StateEnum
	{
		ReadyCountDown,		// 與倒數計時一起移動
		Idle,				// 待機
		FlyOut,				// 飛出
		ShakeLeft,			// 震動
		ShakeRight,			// 震動
		Stop,				// 靜止
		Pause,				// 暫停
	}

	private StateEnum mState;
	private StateEnum mStateBeforePause;

	// mouse move and shake param
	public float _MaxDragStrength = 5.0f;		// 拖曳最大距離
	public float _MinDragStrength = 0.1f;		// 拖曳最小距離
	private float mFlyOutSpeed = 20000;
	/// <summary>
	/// The applied force is this vector times 20000, for example (40000, 20000, 0).
	/// </summary>
	private Vector3 mFlyAngle = new Vector3( 2, 1, 0 );
	public float _ShakeTime = 2f;				// 震動時間
	public float _ShakeSpeed = 1;				// 震動速度
	public float _ShakeDistance = 10;			// 震動移動向量
	private float mCurrentShakeTime = 0;		// 當前震動時間
	private float mNowShakeDistance = 0;		// 當前震動距離
	private bool mOnDrag = false;				// 是否在Drag
	/// <summary>
	/// Captured on the release that starts a shake and restored when the shake ends.
	/// </summary>
	private Vector3 mOriginalPos = Vector3.zero; // 紀錄震動前器官在場景上的位置

	public StateEnum State { get { return mState; } }

	protected override void OnInit()
	{
		TracePetManager.Instance.OnStartGame += OnStartGame;
		TracePetManager.Instance.OnGameTimesUp += OnGameTimesUp;
		TracePetManager.Instance.OnGamePause += OnGamePause;
		TracePetManager.Instance.OnResumeGame += OnResumeGame;

		//抓取器官scene obj
		TracePetManager.Instance.AddShelter( transform.parent.gameObject );
	}

	protected override void OnCompDestroy()
	{
		TracePetManager.Instance.OnStartGame -= OnStartGame;
		TracePetManager.Instance.OnGameTimesUp -= OnGameTimesUp;
		TracePetManager.Instance.OnGamePause -= OnGamePause;
		TracePetManager.Instance.OnResumeGame -= OnResumeGame;
	}

	protected override void OnUpdate( float dt )
	{
		// Drag is polled every frame while the button is held, whatever the state.
		if( mOnDrag )
		{
			OnMyMouseDrag( dt );
		}

		if( mState == StateEnum.ShakeLeft || mState == StateEnum.ShakeRight )
		{
			// The shake ends after _ShakeTime seconds in total and snaps the parent back. With the
			// defaults of 2 s at 1 unit/s and 10-unit legs, it drifts only 2 units left before the
			// reset.
			if( mCurrentShakeTime >= _ShakeTime )
			{
				ChangeState( StateEnum.Idle );
				transform.parent.transform.position = mOriginalPos;
				return;
			}

			mCurrentShakeTime += dt;
			var moveShelter = transform.parent.gameObject;
			var moveVector = moveShelter.transform.position;
			// Each leg runs _ShakeDistance units, then ChangeState flips the direction and resets
			// the leg distance.
			if( mState == StateEnum.ShakeLeft )
			{
				moveVector.x -= _ShakeSpeed * dt;
				mNowShakeDistance += _ShakeSpeed * dt;
				if( mNowShakeDistance >= _ShakeDistance )
				{
					ChangeState( StateEnum.ShakeRight );
				}
			}
			else if( mState == StateEnum.ShakeRight )
			{
				moveVector.x += _ShakeSpeed * dt;
				mNowShakeDistance += _ShakeSpeed * dt;
				if( mNowShakeDistance >= _ShakeDistance )
				{
					ChangeState( StateEnum.ShakeLeft );
				}
			}
			
			moveShelter.transform.position = moveVector;
		}
	}

	private void OnStartGame()
	{
		ChangeState( StateEnum.Idle );
	}

	private void OnGameTimesUp()
	{
		ChangeState( StateEnum.Stop );
	}

	// 滑鼠按住器官
	private void OnMouseDown()
	{
		mOnDrag = true;
	}

	// 滑鼠放開器官
	private void OnMouseUp()
	{
		mOnDrag = false;
		
		// 啟動搖動特效
		if( mState == StateEnum.Idle )
		{
			ChangeState( StateEnum.ShakeLeft );
			mOriginalPos = transform.parent.transform.position;
		}

		string soundEffect = NameConvention.GetShelterHitSoundEffect();
		InstanceService< GameAudioService >.Instance.PlayEffectAudio( soundEffect, false );
	}

	// 器官往旁拖曳的效果
	private void OnMyMouseDrag( float dt )
	{
		float mouseDragDelta = InstanceService< MouseService >.Instance.MouseDragDelta.x;
		// Horizontal deltas within ±0.1 are ignored. Only beyond ±5 does the shelter fly off, and
		// only from Idle or a shake.
		if( Mathf.Abs( mouseDragDelta ) <= _MinDragStrength )
		{
			return;
		}
		
		CyterixDebug.Log(
			CyterixDebug.Type.Combat,
			CyterixDebug.Level.Information,
			"ShelterDragComp => OnMyMouseDrag : else, Mathf.Abs(mouseDragDelta) = " + Mathf.Abs( mouseDragDelta ) + "  _MaxDragStrength = " + _MaxDragStrength );
		
		if( Mathf.Abs( mouseDragDelta ) > _MaxDragStrength )
		{
			if( mState == StateEnum.Idle || mState == StateEnum.ShakeLeft || mState == StateEnum.ShakeRight )
			{
				ChangeState( StateEnum.FlyOut );
				var rigidBody = transform.GetComponent< Rigidbody >();
				rigidBody.useGravity = true;
				rigidBody.isKinematic = false;
				rigidBody.mass = 1;
				// A negative delta negates mFlyAngle.x in place, so a drag of -7 applies (-40000,
				// 20000, 0).
				if( mouseDragDelta < 0 )
					mFlyAngle.x *= -1;
				rigidBody.AddForce( mFlyAngle * mFlyOutSpeed );
			}
		}
	}

	private void OnGamePause()
	{
		mStateBeforePause = mState;
		// Sets the state directly, so no reset or sound runs. Shaking and fly-out stop because
		// neither check matches Pause.
		mState = StateEnum.Pause;
	}

	private void OnResumeGame()
	{
		mState = mStateBeforePause;
	}

	// 距離超過遊戲範圍shelter飛行狀態停止
	private void OnTriggerExit( Collider col )
	{
		if( col.name == "FlyRangeCollider" )
		{
			var rigidBody = transform.GetComponent< Rigidbody >();
			rigidBody.useGravity = false;
			// Set without ChangeState, so the shake timer is not reset here.
			mState = StateEnum.Idle;
			// 讓shelter隱藏
			transform.parent.gameObject.SetActive( false );
		}
	}

	private void ChangeState( StateEnum state )
	{
		// FlyOut plays the fly-out sound and unregisters the parent object that OnInit registered.
		switch( state )
		{
			case StateEnum.Idle:
				mCurrentShakeTime = 0;
				break;
			case StateEnum.ShakeLeft:
			case StateEnum.ShakeRight:
				mNowShakeDistance = 0;
				break;
			case StateEnum.FlyOut:
				string soundEffect = NameConvention.GetShelterFlyOutSoundEffect();
				InstanceService< GameAudioService >.Instance.PlayEffectAudio( soundEffect, false );
				TracePetManager.Instance.RemoveShelter( transform.parent.gameObject );
				break;
		}
		
		mState = state;
	}
}
