/*
 * Component that samples points along a Curve: the inspector-assigned curve goes through SetCurve
 * on construction, and GetPosition clamps its fraction to 0..1 before asking the curve.
 */
using UnityEngine;
using Cyterix;

public class FollowCurve : CyterixComponent
{
	public Curve _Curve;

	protected override void OnConstructor()
	{
		SetCurve (_Curve);
	}

	/// <summary>
	/// 設置追蹤的Curve
	/// </summary>
	/// <param name="curve">Curve.</param>
	public void SetCurve(Curve curve = null)
	{
		// A null argument keeps the current curve rather than clearing it.
		if (curve != null)
		{
			_Curve = curve;
		}
	}

	/// <summary>
	/// 當Curve內的物件有被更動過地方要調用此API
	/// </summary>
	public void UpdateCurvePosition()
	{
		if (_Curve != null)
		{
			_Curve.UpdatePoints ();
		}
	}

	public Vector3 GetPosition(float perscent)
	{
		if (perscent < 0)
		{
			perscent = 0;
		}
		else if (perscent > 1)
		{
			perscent = 1;
		}
		if (_Curve != null)
		{
			return _Curve.GetPosition (perscent);
		}
		// Without a curve the origin is returned.
		return new Vector3(0,0);
	}
}
