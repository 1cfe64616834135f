/*
 * Benchmarks a bare login and logout, with the login itself run inside OnStartBenchmark.
 * OnLoginResponse sets mResult, and the run succeeds only when the service reports being logged in
 * and the reply was non-null. It borrows GameBenchmark's Result enum but not its flow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Cyterix;

internal class LoginBenchmark : BenchmarkClient {
	private bool mIsSucceed;
	/// <summary>
	/// Three-state reply status; mIsSucceed is the final outcome worked out from it.
	/// </summary>
	private GameBenchmark.Result mResult;
	
	
	public static bool OnBenchmarkButtonClick(BenchmarkService benchmarkService, Type benchmarkType)
	{
		if (benchmarkType != typeof(LoginBenchmark)) {
			benchmarkService.CleanBenchmark();
			benchmarkService.CreateBenchmark<LoginBenchmark>();
		} 
		benchmarkService.StartBenchmark();
		
		return true;
	}
	
	protected override void OnInit()
	{
		mSBSmartfoxService.UseRandomKey = false;
		mSBSmartfoxService.RegisterMessageHandler (MessageType.LOGIN, OnLoginResponse);
		// mResult is set here. BeforeStartBenchmark resets both mIsSucceed and mResult.
		mResult = GameBenchmark.Result.None;
	}
	
	protected override IEnumerator BeforeStartBenchmark ()
	{
		mIsSucceed = false;
		mResult = GameBenchmark.Result.None;
		
		yield break;
	}
	
	protected override IEnumerator OnStartBenchmark ()
	{
		string passwd = NameConvention.GetLoginPasswordParameters("login", AccontName,LoginType.machine.ToString(),QuickLoginType.normal.ToString());	
		yield return StartCoroutine (mSBSmartfoxService.Login ("dvsp", AccontName, passwd));
		
		// Yields a frame at a time until the LOGIN reply handler sets a result.
		while (mResult == GameBenchmark.Result.None) {
			yield return false;
		}
		
		// Both conditions must hold: a non-null reply while IsLogin is false still fails.
		mIsSucceed = mSBSmartfoxService.IsLogin && mResult == GameBenchmark.Result.Succeed;
	}

	private void OnLoginResponse(CyterixMessageObject mo)
	{
		LoginResponse response = (LoginResponse)mo;
		if (response != null) {
			mResult = GameBenchmark.Result.Succeed;
		} else {
			mResult = GameBenchmark.Result.Failed;
		}
	}
	
	protected override IEnumerator AfterStartBenchmark ()
	{
		yield return StartCoroutine (mSBSmartfoxService.Logout ());
	}
	
	public override bool IsSucceed()
	{
		return mIsSucceed;
	}
}
