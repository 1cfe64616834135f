/*
 * Benchmarks starting a mission. Once the inherited login and StartMission benchmark announcement
 * succeed, it requests mission 7001 with team 1 and waits until OnStartMissionResponse records the
 * outcome.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Cyterix;

class StartMissionBenchmark : GameBenchmark {
	/// <summary>
	/// Fixed mission and team ids, sent with every request.
	/// </summary>
	public const int TEST_MISSION_ID = 7001;
	public const int TEST_PLAYER_PET_TEAM_ID = 1;
	
	public static bool OnBenchmarkButtonClick(BenchmarkService benchmarkService, Type benchmarkType)
	{
		if (benchmarkType != typeof(StartMissionBenchmark)) {
			benchmarkService.CleanBenchmark();
			benchmarkService.CreateBenchmark<StartMissionBenchmark>();
		} 
		benchmarkService.StartBenchmark();
		
		return true;
	}
	
	protected override void OnInit()
	{
		base.OnInit ();
		mStartBenchmarkType = BenchmarkRequest.Type.StartMission;

		mSBSmartfoxService.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_START_MISSION), OnStartMissionResponse);
	}
	
	protected override IEnumerator OnStartBenchmark()
	{
		// 登入成功才開始
		if (!mSBSmartfoxService.IsLogin
            || mIsSucceed == Result.Failed)
			yield break;
		// Reset so the loop below waits for the start-mission reply, not the earlier announcement
		// result.
		mIsSucceed = Result.None;
		
		StartMissionRequest request = new StartMissionRequest ();
		request.team_id = TEST_PLAYER_PET_TEAM_ID;
		request.mission_id = TEST_MISSION_ID;
		request.IsWaitForResponse = true;
		mSBSmartfoxService.SendServerMessage (request);
		
		while (mIsSucceed == Result.None) {
			yield return false;
		}
	}

	private void OnStartMissionResponse(CyterixMessageObject mo)
	{
		StartMissionResponse response = (StartMissionResponse)mo;
		// An error_message above 0 is a failure and is copied to Error; 0 is success.
		if (response.error_message > 0)
		{
			mIsSucceed = Result.Failed;
			mSBSmartfoxService.Error = response.error_message.ToString();
		}
		else
		{
			mIsSucceed = Result.Succeed;
		}
	}
}
