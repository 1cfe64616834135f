using System;
using Cyterix;

/// <summary>
/// Profile snapshot returned on load. It is also nested inside CreatePlayerDataResponse, so adding
/// or renaming fields changes both replies.
/// </summary>
public class LoadPlayerDataResponse : CyterixMessageObject
{
    //true = 只有 player_data.table_info true = only player_data.table_info
    public bool is_only_table = true;
    //error_message = 0 成功，-1 = 資料庫操作有誤, -2 = session資訊有誤, -3 = 沒有邀請資料, -4 = 沒有玩家資料, -5 = 沒有玩家隊伍資料 error_message = 0 Succeed，-1 = Database operation error, -2 = session information error, -3 = No invitation data, -4 = No player data, -5 = No player team data
    public int error;
    //日常登入資訊 daily login information
    public TableService.TableInfo[] table_info;
    //可領取每日登入獎勵 Available Daily Login Rewards
    public int can_get_daily_reward;
    //MissionId Array List no1.~no.n
    public int[] mission_id;
    //玩家目前主線任務 MissionId mission_id[0] Player current main task MissionId mission_id[0]
    public int main_mission_id;
    //更新限時廣告的剩餘時間 Update the remaining time of the limited time ad
    public long update_active_ads_countdown;
    //今天限時廣告的更新時間（格式：xxxx/xx/xx）Today's time-limited ads update time (format: xxxx/xx/xx)
    public long today_active_ads_update_time;
    //最新一次限時廣告的剩餘時間 Latest Limited Ad Remaining Time
    public long newest_ads_active_countdown;
    //郵件總數量 Total number of mails
    public int total_letter_count;
    //花費轉蛋幣消除轉蛋次數的重置時間（ex:交換1000轉蛋幣 => 再8小時後刷新一次普通轉蛋次數）Reset time for conversion of conversion coins (ex: exchange 1000 conversion coins => refresh the number of ordinary conversion times after 8 hours)
    public float next_normal_free_reset_time;
    //花費金幣消除普通轉蛋次數的重置時間（ex:交換1000元寶 => 再過 8 小時後刷新一次普通轉蛋次數）Reset time to eliminate the number of conversions by spending gold (ex: exchange 1,000 ingots => 8 hours after refreshing the number of normal conversions)
    public float next_normal_free_restore_time;
    //花費金幣消除進階轉蛋次數的重置時間（ex:交換1000元寶 => 再過 8 小时鐘後刷新一次進階轉蛋次數）Reset time to spend gold to eliminate the number of advanced conversions (ex: exchange 1,000 ingots => refresh the number of advanced conversions after 8 hours)
    public float next_advance_free_restore_time;

    /// <summary>
    /// Must stay identical to LoadPlayerDataRequest's event so the reply is matched.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.LoadPlayerData);
    }
    /// <summary>
    /// Only error 0 means the other fields hold data. Negative codes run from -1 to -5 as listed on
    /// the field. is_only_table defaults to true before any value arrives.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
    }
}
