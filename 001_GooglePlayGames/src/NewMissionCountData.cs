/*------------------------------------------------------
 * @file     ：NewMission.cs
 * @brief    ：新ミッションアイコンクラス
 * --------------------------------------
 */


using UnityEngine;
using CyterixSTL;
using Cyterix;

/// <summary>
/// Plain data holder for one area: its spot IDs, its new-mission counts and the IDs of newly
/// appeared event missions. Nothing in the type ties the three array lengths together.
/// </summary>
public class NewMissionCountData
{
	public  int 	area_id;				// エリアID
    public  int[]	place_ids;				// ミッションIDが属するスポット一覧
	public  int[]	new_mission_count;      // 新ミッション数
	public	int[]	new_event_mission_ids;	// 新しく出現したイベントのミッションのID
};
