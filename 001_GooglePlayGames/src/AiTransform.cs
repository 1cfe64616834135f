/*
 * Moves a NavMesh agent to a point and reports when it arrives. MoveTo turns the agent's position
 * and rotation updates back on, sets the destination, resumes the agent, clears the arrival flag
 * and fires OnMove. OnUpdate then checks the distance to the destination until it is within a
 * threshold. At that point it marks arrival, sends OnMoveCompleted to the GameObject and fires
 * OnStop. Stop halts the agent, freezes its updates and marks arrival, which ends the checks.
 */
using UnityEngine;
using System;

using Cyterix;

/// <summary>
/// Ai transform.
/// 適用於NavMesh 的自走物件類別 e.g IL、英雄
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
[AddComponentMenu("Navigation/AiTransform")]
public class AiTransform : AdvanceComponent 
{
	public delegate void OnMoveFunPtr();
	public delegate void OnStopFunPtr();
	public OnMoveFunPtr OnMove;
	public OnStopFunPtr OnStop;

	private NavMeshAgent mAgent;
	/// <summary>
	/// Starts true, so OnUpdate does no distance check until the first MoveTo.
	/// </summary>
	private bool mIsArrived = true;

	protected override void OnConstructor ()
	{
		mAgent = GetComponent<NavMeshAgent> ();
		if (mAgent == null) {
			CyterixDebug.Log(CyterixDebug.Type.Comp,CyterixDebug.Level.Error,name + " can not find comp: NavMeshAgent");	
		}
	}
	
	/// <summary>
	/// Moves to target position.
	/// </summary>
	/// <param name="trgPos">Trg position.</param>
	public void MoveTo( Vector3 trgPos )
	{
		if (mAgent != null) {

			mAgent.updateRotation = true;
			mAgent.updatePosition = true;

			mAgent.SetDestination( trgPos );
			mAgent.Resume();
			mIsArrived = false;

			if ( OnMove != null ) {
				OnMove();
			}
		}
	}

	/// <summary>
	/// Stop this instance.
	/// </summary>
	public void Stop()
	{
		if (mAgent != null) {
			mAgent.Stop();

			mAgent.updateRotation = false;
			mAgent.updatePosition = false;
		}

		mIsArrived = true;
	}

	protected override void OnUpdate (float dt)
	{
		if ( !mIsArrived &&  mAgent != null ) {
			float fMinDist = Vector3.Distance(transform.position, mAgent.destination);
			// The threshold is the absolute base offset plus 0.1: a base offset of -0.5 gives 0.6
			// units.
			float fMaxDist = Mathf.Abs(mAgent.baseOffset) + 0.1f;
			if (fMinDist <= fMaxDist) {

				mIsArrived = true;
				OnArrived();
				if ( OnStop != null ) {
					OnStop();
				}
			}
		}
	}

	private void OnArrived () {
		SendMessage ("OnMoveCompleted");
	}
}
