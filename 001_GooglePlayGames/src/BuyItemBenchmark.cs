/*
 * Benchmarks buying one store item. The inherited GameBenchmark flow logs in and announces the
 * BuyItem benchmark type. OnStartBenchmark then sends a purchase request for the configured store
 * and item ids and waits until OnBuyStoreItem records the result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Cyterix;

class BuyItemBenchmark : GameBenchmark {
	public int SHOP_STORE_ID = 1;
	public int SHOP_ITEM_ID = 1;

	
	public static bool OnBenchmarkButtonClick(BenchmarkService benchmarkService, Type benchmarkType)
	{
		// A current benchmark of this same type is reused; any other type is cleared and replaced
		// before starting.
		if (benchmarkType != typeof(BuyItemBenchmark)) {
			benchmarkService.CleanBenchmark();
			benchmarkService.CreateBenchmark<BuyItemBenchmark>();
		} 
		benchmarkService.StartBenchmark();
		
		return true;
	}
	
	protected override void OnInit()
	{
		base.OnInit ();
		mStartBenchmarkType = BenchmarkRequest.Type.BuyItem;

		mSBSmartfoxService.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_STORE_ITEM), OnBuyStoreItem);
		mSBSmartfoxService.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_STORE_ITEM), OnBuyStoreItem);
	}
	
	protected override IEnumerator OnStartBenchmark()
	{
		// Skipped when not logged in, or when the login or the benchmark announcement failed.
		if (!mSBSmartfoxService.IsLogin || mIsSucceed == Result.Failed)
			yield break;

		mIsSucceed = Result.None;
		
		BuyStoreItemRequest buyItemRequest = new BuyStoreItemRequest ();
		buyItemRequest.shop_store_id = SHOP_STORE_ID;
		buyItemRequest.shop_item_id = SHOP_ITEM_ID;
		mSBSmartfoxService.SendServerMessage (buyItemRequest);

		while (mIsSucceed == Result.None) {
			yield return false;
		}

		if (mIsSucceed == Result.Failed) {
			yield break;
		}
	}

	private void OnBuyStoreItem (CyterixMessageObject mo)
	{
		BuyStoreItemResponse response = (BuyStoreItemResponse)mo;
		// error_code is compared with the string "0". Anything else is a failure and is copied to
		// the service's Error.
		if (!response.error_code.Equals ("0")) {
			mIsSucceed = Result.Failed;
			mSBSmartfoxService.Error = response.error_code.ToString();
		} else {
			mIsSucceed = Result.Succeed;
		}
	}
}
