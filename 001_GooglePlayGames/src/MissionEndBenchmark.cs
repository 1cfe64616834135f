/*
 * Benchmarks ending a mission. Once the inherited login and MissionEnd benchmark announcement
 * succeed, it sends a MissionEndRequest and waits until OnMissionEndResponse records the outcome.
 * The inherited AfterStartBenchmark then logs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Cyterix;

class MissionEndBenchmark : GameBenchmark {
	public static bool OnBenchmarkButtonClick(BenchmarkService benchmarkService, Type benchmarkType)
	{
		if (benchmarkType != typeof(MissionEndBenchmark)) {
			benchmarkService.CleanBenchmark();
			benchmarkService.CreateBenchmark<MissionEndBenchmark>();
		} 
		benchmarkService.StartBenchmark();
		
		return true;
	}
	
	protected override void OnInit()
	{
		base.OnInit ();
		mStartBenchmarkType = BenchmarkRequest.Type.MissionEnd;

		mSBSmartfoxService.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_MISSION_END), OnMissionEndResponse);
	}
	
	protected override IEnumerator OnStartBenchmark ()
	{
		// 登入成功才開始
		if (!mSBSmartfoxService.IsLogin || mIsSucceed == Result.Failed)
			yield break;

		// Cleared so the loop below ends only on the mission-end reply.
		mIsSucceed = Result.None;
		MissionEndRequest request = new MissionEndRequest ();
		request.IsWaitForResponse = true;
		mSBSmartfoxService.SendServerMessage (request);
		
		while (mIsSucceed == Result.None) {
			yield return false;
		}
	}

	private void OnMissionEndResponse(CyterixMessageObject mo)
	{
		MissionEndResponse response = (MissionEndResponse)mo;
		// An error_code above 0 is a failure and is stored as the service's Error.
		if (response.error_code > 0)
		{
			mIsSucceed = Result.Failed;
			mSBSmartfoxService.Error = response.error_code.ToString();
		}
		else
		{
			mIsSucceed = Result.Succeed;
		}
	}
}
