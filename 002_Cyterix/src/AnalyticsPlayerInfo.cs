/*
 * Holds an immutable analytics record of a player's user id, birth year and gender; the values are
 * set once by the constructor and read only through getters.
 */
using UnityEngine;

/// <summary>
/// Some player analytics
/// 玩家信息, 是为了配合新的发呆统计
/// </summary>
public class AnalyticsPlayerInfo
{
	string mUserId;
	int mBirthYear;
	AnalyticsGender mGender;
	/// <summary>
	/// 玩家ID
	/// </summary>
	public string UserId { get { return mUserId; } }
	/// <summary>
	/// 玩家出生年月
	/// </summary>
	public int BirthYear { get { return mBirthYear; } }
	/// <summary>
	/// 玩家性别
	/// </summary>
	public AnalyticsGender Gender { get { return mGender; } }

	public AnalyticsPlayerInfo(string userId, int birthYear, AnalyticsGender gender)
	{
		mUserId = userId;
		mBirthYear = birthYear;
		mGender = gender;
	}
}
