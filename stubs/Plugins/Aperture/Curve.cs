// Stands in for the Aperture plug-in's Curve component (global namespace, as FollowCurve.cs uses it without "using Aperture;"): a path through its child transforms in order, sampled by fraction of its length.
using UnityEngine;

public class Curve : MonoBehaviour
{
	private Vector3[] mPoints;
	private float[] mLengths;
	private float mTotalLength;

	/// <summary>
	/// While enabled the points follow the children every frame; callers disable it and call UpdatePoints themselves.
	/// </summary>
	void Update()
	{
		UpdatePoints();
	}

	/// <summary>
	/// Takes the children's current world positions as the points of the path.
	/// </summary>
	public void UpdatePoints()
	{
		int count = transform.childCount;
		mPoints = new Vector3[count];
		mLengths = new float[count];
		mTotalLength = 0;
		for (int i = 0; i < count; i++)
		{
			mPoints[i] = transform.GetChild(i).position;
			if (i > 0)
				mTotalLength += Vector3.Distance(mPoints[i - 1], mPoints[i]);
			mLengths[i] = mTotalLength;
		}
	}

	/// <summary>
	/// 0 is the first point and 1 the last; a path without children is its own position.
	/// </summary>
	public Vector3 GetPosition(float percent)
	{
		if (mPoints == null)
			UpdatePoints();
		if (mPoints.Length == 0)
			return transform.position;
		if (mPoints.Length == 1 || mTotalLength <= 0)
			return mPoints[0];

		float distance = Mathf.Clamp01(percent) * mTotalLength;
		for (int i = 1; i < mPoints.Length; i++)
		{
			if (distance <= mLengths[i])
			{
				float segment = mLengths[i] - mLengths[i - 1];
				float t = segment > 0 ? (distance - mLengths[i - 1]) / segment : 0;
				return Vector3.Lerp(mPoints[i - 1], mPoints[i], t);
			}
		}
		return mPoints[mPoints.Length - 1];
	}
}
