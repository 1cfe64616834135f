/*
 * Base flow for server benchmarks that need a login. BeforeStartBenchmark logs in and waits for
 * the LOGIN reply. If a subclass set mStartBenchmarkType, it then sends a BenchmarkRequest of that
 * type and waits for the matching EVENT_BENCHMARK reply. mIsSucceed holds each step's outcome;
 * subclasses check it in OnStartBenchmark and then reset it for their own request.
 * AfterStartBenchmark logs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cyterix;

class GameBenchmark : BenchmarkClient {
	public enum Result {
		None = 0,
		Succeed = 1,
		Failed = 2,
	}

	protected Result mIsSucceed;
	protected BenchmarkRequest.Type mStartBenchmarkType;

	protected override void OnInit()
	{
		mSBSmartfoxService.UseRandomKey = false;

		mSBSmartfoxService.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BENCHMARK), OnBenchmarkResponse);
		mSBSmartfoxService.RegisterMessageHandler (MessageType.LOGIN, OnLoginResponse);
	}


	protected override IEnumerator BeforeStartBenchmark ()
	{
		mIsSucceed = Result.None;
		string passwd = NameConvention.GetLoginPasswordParameters("login", AccontName,LoginType.machine.ToString(),QuickLoginType.normal.ToString());	
		yield return StartCoroutine (mSBSmartfoxService.Login ("dvsp", AccontName, passwd));

		while (mIsSucceed == Result.None) {
			yield return false;
		}

		if (!mSBSmartfoxService.IsLogin || mIsSucceed != Result.Succeed) {
			yield break;
		}
		
		if (mIsSucceed == Result.Succeed && mStartBenchmarkType != BenchmarkRequest.Type.none) {
			
			mIsSucceed = Result.None;
			BenchmarkRequest request = new BenchmarkRequest();
			request.benchmark_type = mStartBenchmarkType;
			mSBSmartfoxService.SendServerMessage(request);

			while(mIsSucceed == Result.None){
				yield return false;
			}
		}
	}

	private void OnBenchmarkResponse(CyterixMessageObject mo)
	{
		BenchmarkRequest response = (BenchmarkRequest)mo;
		// A reply for another benchmark type is ignored, so the wait loop keeps running.
		if (response.benchmark_type != mStartBenchmarkType)
			return;

		// An error above 0 is a failure and is copied to the service's Error; 0 or below counts as
		// success.
		if (response.error > 0)
		{
			mIsSucceed = Result.Failed;
			mSBSmartfoxService.Error = response.error.ToString();
		}
		else
		{
			mIsSucceed = Result.Succeed;
		}
	}

	private void OnLoginResponse(CyterixMessageObject mo)
	{
		LoginResponse response = (LoginResponse)mo;
		// Any non-null login reply counts as success.
		if (response != null) {
			mIsSucceed = Result.Succeed;
		} else {
			mIsSucceed = Result.Failed;
		}
	}

	
	protected override IEnumerator OnStartBenchmark ()
	{
		if (!mSBSmartfoxService.IsLogin || mIsSucceed == Result.Failed)
			yield break;
		
		// Clears the result ahead of a subclass's own request.
		mIsSucceed = Result.None;
	}
	
	protected override IEnumerator AfterStartBenchmark ()
	{
		yield return StartCoroutine (mSBSmartfoxService.Logout ());
	}
	
	public override bool IsSucceed()
	{
		return mIsSucceed == Result.Succeed;
	}
}
