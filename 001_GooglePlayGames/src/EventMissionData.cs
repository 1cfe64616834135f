/*------------------------------------------------------
 * @file     ：EventMission.cs
 * @brief    ：イベントミッションデータクラス
 * --------------------------------------
 */


using UnityEngine;
using CyterixSTL;
using Cyterix;

/// <summary>
/// Plain data holder that pairs an area ID with the array of spot IDs the mission belongs to.
/// </summary>
public class EventMissionData
{
	public  int 	area_id;				// エリアID
    public  int[]	place_ids;				// ミッションIDが属するスポット一覧
};
