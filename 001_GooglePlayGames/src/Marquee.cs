/*
 * MonoBehaviour holding marquee settings: speed, total time, a display distance, and a direction
 * enum that starts at LtoR=0 and defaults to RtoL. Its Update calls CalcDelta before RePosition
 * every frame.
 */
using Cyterix;
using UnityEngine;

public class Marquee : MonoBehaviour
{
	public enum MoveDirection{ LtoR=0, DtoT, RtoL, TtoD  }
	public float mMoveSpeed = 5f;
	public float mTotalTime = 10f;
	public MoveDirection mDirection = MoveDirection.RtoL;

	
	private float mPrePosPercent = 0;
	private float mNowPosPercent = 0;
	public float mDisplayDistance;
	
	// Use this for initialization
	private void Start ()
	{
		
	}
	
	// Update is called once per frame
	private void Update ()
	{
		CalcDelta();
		RePosition();
	}

	void RePosition()
	{
		
	}
	
	void CalcDelta()
	{

		
	}
}
