/*
 * Turns off debug printing and points SmartFoxService type lookup at the game's SmartFoxService.
 * It then maps five benchmark button names to static handlers that create and start each
 * benchmark, before the base init runs.
 */
using UnityEngine;
using Cyterix;

public class BenchmarkMain : Cyterix.BenchmarkMain {
	protected override void OnInit()
	{
		CyterixDebug._IsPrint = false;		
		Cyterix.SmartFoxService.GetOutsideType = SmartFoxService.GetType;

		AddOnBenchmarkButtonClick("Start_Login", LoginBenchmark.OnBenchmarkButtonClick);
		AddOnBenchmarkButtonClick("CreatePlayerData", CreatePlayerDataBenchmark.OnBenchmarkButtonClick);
		AddOnBenchmarkButtonClick("Start_Mission", StartMissionBenchmark.OnBenchmarkButtonClick);
		AddOnBenchmarkButtonClick("Mission_End", MissionEndBenchmark.OnBenchmarkButtonClick);
		AddOnBenchmarkButtonClick("Buy_Item", BuyItemBenchmark.OnBenchmarkButtonClick);

		base.OnInit();
	}
}
