/*
 * On each update the camera is placed on a sphere around the target at _Distance, angled by _Pitch
 * and _Yaw in degrees, and then turned to face the target plus _LookOffset; without a target
 * nothing moves.
 */
using UnityEngine;
using System;
using Cyterix;


[AddComponentMenu("Camera/GameCamera")]
public class GameCamera : AdvanceComponent
{
	public Transform _TrgObject;
	public float _Pitch;
	public float _Yaw;
	public float _Distance = 10.0f;
	public Vector3 _LookOffset = Vector3.zero;

	protected override void OnUpdate(float dt)
	{
		UpdateLookAtCamera ();
	}

	private void UpdateLookAtCamera()
	{
		if (_TrgObject == null)
			return;
		var trgPosition = _TrgObject.position + TranslateSphericalCoordinate (_Distance, _Pitch, _Yaw);
		transform.position = trgPosition;
		var trgFocus = _TrgObject.position + _LookOffset;
		transform.LookAt (trgFocus);
	}

	//radius - 半徑軸 Pitch - 垂直方向角度 Yaw - 水平方向角度
	private Vector3 TranslateSphericalCoordinate(float radius, float pitch, float yaw)
	{
		Vector3 trg = Vector3.zero;

		// Converts degrees to radians using 3.14 rather than exact pi, so pitch 90 becomes 1.57.
		pitch = pitch / 180.0f * 3.14f;
		yaw = yaw / 180.0f * 3.14f;

		// For radius 10 with pitch 0 and yaw 0 the offset is (0, 0, 10), along +z of the target; a
		// positive pitch raises the camera.
		trg.x = (float)(radius * Math.Cos (pitch) * Math.Sin (yaw));
		trg.y = (float)(radius * Math.Sin (pitch));
		trg.z = (float)(radius * Math.Cos (pitch) * Math.Cos (yaw));
		return trg;
	}
}
