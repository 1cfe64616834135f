/*
 * Benchmarks creating and then deleting a player record, with its own result tracking rather than
 * GameBenchmark's. BeforeStartBenchmark logs in without waiting for a login reply.
 * OnStartBenchmark sends a create request with the account name as nickname and waits for
 * OnCreatePlayerResponse. AfterStartBenchmark deletes the record, waits for the delete reply, then
 * logs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Cyterix;

internal class CreatePlayerDataBenchmark : BenchmarkClient {
	public enum Result {
		None = 0,
		Succeed = 1,
		Failed = 2,
	}
	
	protected Result mIsSucceed;
	/// <summary>
	/// Set only by the delete reply handler; AfterStartBenchmark waits on it.
	/// </summary>
	private bool mIsClosed;

	public static bool OnBenchmarkButtonClick(BenchmarkService benchmarkService, Type benchmarkType)
	{
		if (benchmarkType != typeof(CreatePlayerDataBenchmark)) {
			benchmarkService.CleanBenchmark();
			benchmarkService.CreateBenchmark<CreatePlayerDataBenchmark>();
		} 
		benchmarkService.StartBenchmark();
		
		return true;
	}

	protected override void OnInit()
	{
		mSBSmartfoxService.UseRandomKey = false;
		mSBSmartfoxService.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.CreatePlayerData), OnCreatePlayerResponse);
		mSBSmartfoxService.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_DELETE_PLAYER_DATA), OnDeletePlayerDataResponse);
	}

	protected override IEnumerator BeforeStartBenchmark ()
	{
		mIsSucceed = Result.None;
		// Both flags are reset on every run, so results from a previous run cannot end this run's
		// waits early.
		mIsClosed = false;
		string passwd = NameConvention.GetLoginPasswordParameters("login", AccontName,LoginType.machine.ToString(),QuickLoginType.normal.ToString());
		yield return StartCoroutine (mSBSmartfoxService.Login ("dvsp", AccontName, passwd));
	}

	
	protected override IEnumerator OnStartBenchmark ()
	{
		if (!mSBSmartfoxService.IsLogin) {
			// With no login no request is sent, so mIsSucceed stays None and AfterStartBenchmark
			// sends no delete.
			yield break;
		}
		
		CreatePlayerDataRequest request = new CreatePlayerDataRequest ();
		request.IsWaitForResponse = true;
		request.nickname = AccontName;
		request.gender = 1;
		
		mSBSmartfoxService.SendServerMessage (request);
		
		while (mIsSucceed == Result.None) {
			yield return false;
		}
	}
	
	private void OnCreatePlayerResponse(CyterixMessageObject mo)
	{
		CreatePlayerDataResponse response = (CreatePlayerDataResponse)mo;
		// Any nonzero error_message is a failure. Zero counts as success.
		if (response.error_message != 0)
		{
			mIsSucceed = Result.Failed;
			mSBSmartfoxService.Error = response.error_message.ToString();
		}
		else
		{
			mIsSucceed = Result.Succeed;
		}
	}
	
	private void OnDeletePlayerDataResponse(CyterixMessageObject mo)
	{
		mIsClosed = true;
	}
	
	protected override IEnumerator AfterStartBenchmark ()
	{
		// The delete runs whenever a create reply arrived, success or failure. If no reply
		// arrived, the run only logs out.
		if (mIsSucceed != Result.None) {
			
			DeletePlayerDataRequest request = new DeletePlayerDataRequest();
			mSBSmartfoxService.SendServerMessage(request);
			
			while(!mIsClosed){
				yield return false;
			}	
		}
		
		yield return StartCoroutine (mSBSmartfoxService.Logout ());
	}
	
	public override bool IsSucceed()
	{
		return mIsSucceed == Result.Succeed;
	}
}
