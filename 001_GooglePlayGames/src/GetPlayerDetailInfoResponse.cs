using System;
using Cyterix;

///取得此玩家的資料 =》含有「玩家選擇的布陣卡牌」、「持有道具」 Get the player's information =》Contains "Player's Selected Deployment Card" and "Holding Props"
public class GetPlayerDetailInfoResponse : CyterixMessageObject
{
    /// <summary>
    /// Profile of another player, including cards, teams and items.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_INFO);
    }
    /// <summary>
    /// The service and event both mirror GetPlayerDetailInfoRequest.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }

    /// <summary>
    /// The player whose profile this is.
    /// </summary>
    public int player_account_id;
    /// <summary>
    /// That player's level.
    /// </summary>
    public int player_level;
    public int vip_level; //玩家的「VIP等級」vip level
    public string invite_code; //玩家的「玩家邀請碼」 player's invite code
    /// <summary>
    /// The int result code for the lookup.
    /// </summary>
    public int error_code;
    public int ultra_skill_level; //玩家選擇的「夢幻必殺技」等級 The "Dream Special Skill" level selected by the player
    public int invite_battle_time; //邀請對戰次數：玩家 -> 朋友 Invitation Number: Player -> Friends
    public player_pet.row[] playerPetRows; //玩家的所有卡牌 Player's all cards
    public player_pet_team.row[] playerPetTeamRows; //玩家的所有隊伍 Player's all teams
    public player_item.row[] player_items; //玩家的所有道具 Player's all props
    public DateTime latest_login; //最近登入的時辰 Time to log in recently
    /// <summary>
    /// Indicates whether the full content was returned, the counterpart of need_more in the
    /// request.
    /// </summary>
    public bool is_more; 
    public bool can_send_gift;//是否可送出 「贈送」 到此玩家的好友 身上 Whether can send "gift" to the friends of this player
    public int main_pet_id; //要設為頭貼的 player_pet.main_pet_id value
    public bool is_invited_or_be_invited_or_friend; //是否已成為 邀請者 邀請 或是 被邀請的關係 Whether it has become the relationship of inviter invitation or invited
}
