/*
 * Scrolls a set of GameObjects vertically by touch: dragging moves them with the finger, and
 * releasing starts a glide that slows to a stop. TouchService events track the drag anchor and the
 * last move delta. HoldRun moves the objects while dragging, StartRun turns the last delta into a
 * clamped speed and duration, and Update advances the glide each frame. The first object is held
 * at MaxPos and the last at MinPos, and the GUIText fields show live values.
 */
using UnityEngine;
using System;

public class ListBoxComp : MonoBehaviour
{
    public float V1 = 0.0f;
    public float S = 0.0f;
    public float T = 0.0f;
    public GameObject[] objects;
    public Vector3[] positions;
    public int MaxPos = 0;
    public int MinPos = 0;
    public MoveState State = MoveState.Stop;
    public float MaxV = 20f;
    public float gForce = 9.8f;
    /// <summary>
    /// Set when finger index 0 begins a touch; moves are ignored until then, and it clears when
    /// finger 0 ends.
    /// </summary>
    private bool mIsFirstFinger = false;
    private Vector2 mMousePosition = Vector2.zero;
    private Vector2 mPreMousePosition = Vector2.zero;
    private Vector2 mMouseDelta = Vector2.zero;
    private Vector2 tempPos = Vector2.zero;
    public enum MoveState
    {
        //手指這一輪滑動
        Hold,
        //向上惰性滑動
        MoveTop,
        //向下惰性滑動
        MoveDown,
        //停止
        Stop
    }

    public GUIText mPositionText;
    public GUIText mFunctionText;
    public GUIText mDistanceText;
    public GUIText mIsFirstFingerText;
    public GUIText mVText;
    public GUIText mTText;
    public GUIText mSText;

    /// <summary>
    /// Handlers are removed in Destory, which OnDestroy calls only while the touch service still
    /// exists.
    /// </summary>
    private void Start()
    {
        Cyterix.InstanceService<Cyterix.TouchService>.Instance.OnTouchBegan += OnTouchBegan;
        Cyterix.InstanceService<Cyterix.TouchService>.Instance.OnTouchStationary += OnTouchStationary;
        Cyterix.InstanceService<Cyterix.TouchService>.Instance.OnTouchMoved += OnTouchMoved;
        Cyterix.InstanceService<Cyterix.TouchService>.Instance.OnTouchEnded += OnTouchEnded;
    }

	private void OnDestroy()
	{
		if (!Cyterix.InstanceService<Cyterix.TouchService>.IsNull())
			Destory();
	}

	private void Destory()
	{
		Cyterix.InstanceService<Cyterix.TouchService>.Instance.OnTouchBegan -= OnTouchBegan;
        Cyterix.InstanceService<Cyterix.TouchService>.Instance.OnTouchStationary -= OnTouchStationary;
        Cyterix.InstanceService<Cyterix.TouchService>.Instance.OnTouchMoved -= OnTouchMoved;
        Cyterix.InstanceService<Cyterix.TouchService>.Instance.OnTouchEnded -= OnTouchEnded;
	}

    private void OnTouchBegan(int index, Vector2 vec)
    {
        if (index == 0 && mIsFirstFinger == false)
        {
            mIsFirstFinger = true;
        }
        
        // Clearing the delta means a tap with no move ends in StartRun(0), which stops any glide.
        mMouseDelta = Vector2.zero;
        mMousePosition = vec;
        mPreMousePosition = vec;
        mPositionText.text = "Position：\t\t" + vec.ToString();
        V1 = 0;
        mFunctionText.text = "Function：\t\t" + string.Format("OnTouchBegan({0})", vec.ToString());
    }

    private void OnTouchStationary(int index, Vector2 vec)
    {
        mFunctionText.text = "Function：\t\t" + string.Format("OnTouchStationary({0})", vec.ToString());
    }

    private void OnTouchMoved(int index, Vector2 vec)
    {
        if (mIsFirstFinger == false)
            return;

        mMousePosition = vec;
        // Only the latest move's delta is kept; its y becomes the release speed in OnTouchEnded.
        mMouseDelta = mMousePosition - mPreMousePosition;
        mPreMousePosition = mMousePosition;
        HoldRun(vec);
        mPositionText.text = "Position：\t\t" + vec.ToString();
        mFunctionText.text = "Function：\t\t" + string.Format("OnTouchMoved({0})", vec.ToString());
    }

    private void OnTouchEnded(int index, Vector2 vec)
    {
        if (index == 0 && mIsFirstFinger == true)
        {
            mIsFirstFinger = false;
        }
        // Runs for any finger index, using the delta from the last move.
        StartRun(mMouseDelta.y);
        mFunctionText.text = "Function：\t\t" + string.Format("OnTouchEnded({0})", vec.ToString());
    }

    /// <summary>
    /// Example: v1 = -30 with MaxV 20 clamps to V1 = -20 in MoveTop, and T = 20 / 9.8 ≈ 2.04
    /// seconds of glide; v1 = 0 stops at once.
    /// </summary>
    public void StartRun(float v1)
    {
        tempPos = Vector2.zero;
        if (v1 < 0)
        {
            State = MoveState.MoveTop;
            V1 = v1 < (MaxV * -1) ? (MaxV * -1) : v1;
        }
        else if (v1 > 0)
        {
            State = MoveState.MoveDown;
            V1 = v1 > MaxV ? MaxV : v1;
        }
        else
        {
            State = MoveState.Stop;
            V1 = 0;
        }
        T = Math.Abs(V1 / gForce);
    }

    /// <summary>
    /// The first call after a reset only sets the anchor, since distance is then zero and no object
    /// moves.
    /// </summary>
    public void HoldRun(Vector2 nowPos)
    {
        if (tempPos == Vector2.zero)
        {
            tempPos = nowPos;
        }
        float distance = (nowPos - tempPos).y;
        mDistanceText.text = "Distance：\t\t" + distance.ToString();
        // A move that would push the last object below MinPos or the first above MaxPos is dropped
        // without updating the anchor, so the next call measures from the older point.
        if ((objects[objects.Length - 1].transform.position.y + distance < MinPos || objects[0].transform.position.y + distance > MaxPos))
            return;
        if (State != MoveState.Hold)
        {
            // Hold cancels any glide, since Update glides only in MoveTop or MoveDown.
            State = MoveState.Hold;
        }
        if (tempPos != nowPos)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                Vector3 temp = objects[i].transform.position;
                temp.y += distance;
                objects[i].transform.position = temp;

            }
        }
        tempPos = nowPos;
    }

    /// <summary>
    /// Every GUIText field is written each frame, so all must be assigned.
    /// </summary>
    public void Update()
    {
        mIsFirstFingerText.text = "IsFirstFinger：\t\t" + (mIsFirstFinger ? "True" : "False");
        mTText.text = "T：\t\t" + T.ToString();
        mVText.text = "V：\t\t" + V1.ToString();
        mSText.text = "S：\t\t" + S.ToString();
        if (State == MoveState.MoveTop || State == MoveState.MoveDown)
        {
            if (V1 != 0)
            {
                T -= Time.deltaTime;
                // S is recomputed from the remaining time and applied as this frame's step; for
                // example V1 = -20 and T = 1 give S = -20 + 4.9 = -15.1, moving objects up 15.1,
                // and S shrinks to 0 as T reaches 0.
                S = (float)(V1 * T + 0.5f * gForce * Math.Pow(T, 2));
                // Holds the last object's position, checked against MinPos on downward glides.
                Vector2 firstpos = objects[objects.Length - 1].transform.position;
                if (State == MoveState.MoveDown)
                {
                    if (firstpos.y - S < MinPos)
                    {
                        // Shortens the step so the last object lands on MinPos, and zeroing T ends
                        // the glide this frame.
                        S = firstpos.y - MinPos;
                        T = 0;
                    }
                }
                
                for (int i = 0; i < objects.Length; i++)
                {
                    Vector3 temp = objects[i].transform.position;
                    // The clamp is taken from the first object before any object moves, so all
                    // objects share the reduced step and keep their spacing.
                    if (State == MoveState.MoveTop && i == 0)
                    {
                        if (temp.y - S >= MaxPos)
                            S = temp.y - MaxPos;
                    }
                      
                    temp.y -= S;
                    objects[i].transform.position = temp;
                }

                if (T <= 0)
                {
                    State = MoveState.Stop;
                }
            }
        }
        else if (State == MoveState.Stop)
        {
            // Resets the glide values and the anchor so the next drag starts fresh.
            V1 = 0;
            T = 0;
            S = 0;
            tempPos = Vector2.zero;
        }
    }
}
