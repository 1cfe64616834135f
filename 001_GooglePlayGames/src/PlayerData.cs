/*
 * Keeps the player's records together: three table rows (base data, capacity bonuses, and misc
 * data with currencies and experience), the owned pets, the bag items, the equipped pets by battle
 * position, and the bought purchase ids. Properties read these rows, many falling back to a
 * default when a row is null, and clamp writes to experience, gems, coins and VIP level into their
 * ranges. Limits such as max experience, AP, bag and friend counts are fetched from
 * PlayerDataService for the current level on every read, so they follow PlayerLevel at once.
 * Level, experience and VIP changes are announced through the three delegate fields.
 */
using Cyterix;
using CyterixSTL;

/// <summary>
/// 包含玩家的所有信息(包括背包里面的装备,道具,同伴信息,好友信息)
/// </summary>
public class PlayerData
{

    public delegate void PlayerLevelChangeFunPtr(int level);
    public delegate void PlayerExpChangeFunPtr(int exp);
    public delegate void PlayerVipChangeFunPtr(int VipLevel);
    /// <summary>
    /// Called from the PlayerLevel setter only when the level rises, with the new level.
    /// </summary>
    public PlayerLevelChangeFunPtr OnPlayerLevelChange;
    /// <summary>
    /// Called on every PlayerExp assignment with the requested value, which may differ from the
    /// clamped value actually stored.
    /// </summary>
    public PlayerExpChangeFunPtr OnPlayerExpChange;
    /// <summary>
    /// Called on every PlayerVipLevel assignment with the stored, non-negative level.
    /// </summary>
    public PlayerVipChangeFunPtr OnPlayerVipChange;
    #region Data Record
    /// <summary>
    /// 玩家基本数据
    /// </summary>
    private player_data.row mPlayerData;
    /// <summary>
    /// 玩家各项信息上限数据
    /// </summary>
    private player_content.row mPlayerContent;
    /// <summary>
    /// 玩家附加数据
    /// </summary>
    private player_misc.row mPlayerMisc;
    /// <summary>
    /// 今天是否该领奖
    /// </summary>
    private int mCanGetDailyReward;
    /// <summary>
    /// 玩家携带的宠物,包含位置0的宠物存放的是对应的id
    /// </summary>
    private List<PetData> mPetList = new List<PetData>();
    /// <summary>
    /// 玩家背包道具列表
    /// </summary>
    private Dictionary<int, ItemData> mItemList = new Dictionary<int, ItemData>();
    /// <summary>
    /// 当前装备的宠物列表 【比如当前装备的角色宠物列表1-6位分别是 {1,2,3,0,0,0},表示的是1-3位分别是playerpet id 是1，2，3，而4 5 6位都是没有 装备宠物的】
    /// </summary>
    private Dictionary<int, PetData> mEquipPetList = new Dictionary<int, PetData>();
    /// <summary>
    /// 上次玩家的等级
    /// </summary>
    private int mLastLevel;
    /// <summary>
    /// 已购买过的礼包id
    /// </summary>
    private List<int> mIap_ids;

    #endregion
    public PlayerData() { }

    #region Property
    /// <summary>
    /// 玩家基础信息**
    /// </summary>
    public player_data.row CurrentPlayerData
    {
        get { return mPlayerData; }
        set { mPlayerData = value; }
    }
    /// <summary>
    /// 玩家各项信息上限数据**
    /// </summary>
    public player_content.row PlayerContent
    {
        get { return mPlayerContent; }
        set { mPlayerContent = value; }
    }
    /// <summary>
    /// 玩家附加数据**
    /// </summary>
    public player_misc.row PlayerMisc
    {
        get { return mPlayerMisc; }
        set { mPlayerMisc = value; }
    }
    /// <summary>
    /// 今天是否该领取奖励*
    /// </summary>
    public int CanGetDailyReward
    {
        get { return mCanGetDailyReward; }
        set { mCanGetDailyReward = value; }
    }
    /// <summary>
    /// 玩家等级**
    /// </summary>
    public int PlayerLevel
    {
        // Reads 1 while no base row is loaded, but the setter needs the row to be present.
        get { return CurrentPlayerData != null ? CurrentPlayerData.player_level : 1; }
        set
        {
            // The level can only go up: an equal or lower value is ignored and fires no event.
            if (value > CurrentPlayerData.player_level)
            {
                CurrentPlayerData.player_level = value;
                if (OnPlayerLevelChange != null)
                {
                    OnPlayerLevelChange(value);
                }
            }
        }
    }
    /// <summary>
    /// 玩家经验**
    /// </summary>
    public int PlayerExp
    {
        get { return mPlayerMisc != null ? mPlayerMisc.exp : 0; }
        set
        {
            // Clamps into the range 0 to PlayerMaxExp. With a maximum of 100, 150 stores 100 and
            // -5 stores 0. When no level row exists PlayerMaxExp is 0, so every value stores 0.
            if (value < PlayerMaxExp && value > 0)
            {
                mPlayerMisc.exp = value;
            }
            else if (value >= PlayerMaxExp)
            {
                mPlayerMisc.exp = PlayerMaxExp;
            }
            else if (value <= 0)
            {
                mPlayerMisc.exp = 0;
            }

            if (OnPlayerExpChange != null)
            {
                OnPlayerExpChange(value);
            }
        }
    }
    /// <summary>
    /// 玩家升级最大经验（注意此处存的是等级的最大经验，不是玩家对应的经验值）**
    /// </summary>
    public int PlayerMaxExp
    {
        get
        {
            // The maximum comes from the current level's row, so it changes as soon as PlayerLevel
            // changes.
            level.row levelData = PlayerDataService.GetInstance().GetLevelData(PlayerLevel);
            return levelData == null ? 0 : levelData.max_exp;
        }
    }
    /// <summary>
    /// 增加玩家经验*
    /// </summary>
    public void AddPlayeExp(int addExp)
    {
        // Carries overflow experience through the level rows. For example, at level 3 with 80 exp,
        // adding 50 with a level-3 max_exp of 100 and a level-4 max_exp of 200: 130 ≥ 100 gives
        // level 4 with 30, and 30 < 200 ends the loop.
        int currLevel = PlayerLevel;
        int currExp = PlayerExp + addExp;
        int maxlevel = MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Max_Level);

        level.row levelRow = PlayerDataService.GetInstance().GetLevelData(currLevel);

        // A missing level row ends the loop, leaving the summed experience to be clamped by the
        // PlayerExp setter.
        while (levelRow != null && currExp >= levelRow.max_exp)
        {
            // Below the configured cap, the level's max_exp is spent and the next row is fetched.
            // At the cap, experience that reaches the level's maximum becomes 0 and the loop
            // stops.
            if (currLevel < maxlevel)
            {
                currExp -= levelRow.max_exp;
                currLevel++;
                levelRow = PlayerDataService.GetInstance().GetLevelData(currLevel);

            }
            else
            {
                //resert exp
                currExp = 0;
                break;
            }
        }
        // The level must be set before the experience, because the PlayerExp setter clamps against
        // PlayerMaxExp, which reads the new level. The other order would clamp 30 against level
        // 3's maximum.
        PlayerLevel = currLevel;
        PlayerExp = currExp;
    }
    /// <summary>
    /// 钻石
    /// </summary>
    public int Gem
    {
        get
        {
            return mPlayerMisc.gem;
        }
        set
        {
            // A negative result, such as spending more than the balance, is stored as 0.
            if (value >= 0)
            {
                mPlayerMisc.gem = value;
            }
            else
            {
                mPlayerMisc.gem = 0;
            }
        }
    }
    /// <summary>
    /// 游戏币
    /// </summary>
    public int Coin
    {
        get
        {
            return mPlayerMisc.coin;
        }
        set
        {
            // Coins are floored at 0 in the same way as gems.
            if (value >= 0)
            {
                mPlayerMisc.coin = value;
            }
            else
            {
                mPlayerMisc.coin = 0;
            }
        }
    }
    /// <summary>
    /// 玩家Vip
    /// </summary>
    public int PlayerVipLevel
    {
        get {
            // The getter also writes 0 back into the row when the stored level is negative.
            if(PlayerMisc.vip_level <= 0)
            {
                PlayerMisc.vip_level = 0;
            }
            return PlayerMisc.vip_level; 
        }
        set
        {
            // Negative levels are stored as 0 before the change event fires.
            PlayerMisc.vip_level = value < 0 ? 0 : value;
            if (OnPlayerVipChange != null)
            {
                OnPlayerVipChange(PlayerMisc.vip_level);
            }
        }
    }
    /// <summary>
    /// 玩家ap
    /// </summary>
    public int PlayerAp
    {
        get { return mPlayerMisc != null ? mPlayerMisc.action_point : 0; }
    }
    /// <summary>
    /// 玩家竞技场积分
    /// </summary>
    public int ArenaPoint
    {
        // Both accessors tolerate a missing base row: the getter reads 0 and the setter does
        // nothing.
        get { return CurrentPlayerData == null ? 0 : CurrentPlayerData.arena_point; }
        set
        {
            if (CurrentPlayerData != null)
            {
                CurrentPlayerData.arena_point = value;
            }
        }
    }
    /// <summary>
    /// 玩家竞技场连续败局场次
    /// </summary>
    public int ArenaLoseCount
    {
        // Incremented on each loss by UpdateArenaBattleResult and never reset there.
        get { return mPlayerMisc == null ? 0 : mPlayerMisc.arena_lose_count; }
    }
    /// <summary>
    /// 玩家竞技场连胜场次
    /// </summary>
    public int ArenaWinCount
    {
        // A running total: UpdateArenaBattleResult increments it on every win and never resets it.
        get { return mPlayerMisc == null ? 0 : mPlayerMisc.arena_win_count; }
    }
    /// <summary>
    /// 玩家竞技场连胜场次
    /// </summary>
    public int ArenaCWinCount
    {
        // The current streak: each win increments it and a loss sets it back to 0.
        get { return mPlayerMisc == null ? 0 : mPlayerMisc.arena_c_win_count; }
    }
    /// <summary>
    /// 玩家ap最大值
    /// </summary>
    public int PlayerMaxAP
    {
        get
        {
            level.row levelData = PlayerDataService.GetInstance().GetLevelData(PlayerLevel);
            return levelData == null ? 0 : levelData.max_ap;
        }
    }
    /// <summary>
    /// 当前玩家能拥有的最大怪兽数量**
    /// </summary>
    public int PlayerMaxPetCount
    {
        // Extra slots from the misc row plus the configured default count, so 5 bought slots and a
        // default of 20 give 25.
        get { return mPlayerMisc.pet_max_count + MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Default_Pet_Count); }
    }
    /// <summary>
    /// 背包中当前装备数量**
    /// </summary>
    public int PlayerItemCount
    {
        // Counts the entries in the item dictionary, one per key.
        get { return ItemList.Count; }
    }
    /// <summary>
    /// 能拥有的最大装备数量**
    /// </summary>
    public int PlayerMaxItemCount
    {
        get
        {
            level.row levelData = PlayerDataService.GetInstance().GetLevelData(PlayerLevel);
            // Requires a level row for the current level and a loaded content row.
            return levelData.max_bag + mPlayerContent.add_bag;
        }
    }
    /// <summary>
    /// 玩家的主角宠物ID*
    /// </summary>
    public int MainPetId
    {
        get { return CurrentPlayerData != null ? CurrentPlayerData.main_pet_id : 0; }
        set { if (CurrentPlayerData != null) CurrentPlayerData.main_pet_id = value; }
    }
    /// <summary>
    /// 能拥有的最大好友**
    /// </summary>
    public int PlayerMaxFriendCount
    {
        get
        {
            level.row levelData = PlayerDataService.GetInstance().GetLevelData(PlayerLevel);
            // Like the bag limit, this needs a level row and a content row, and it adds the
            // purchased friend slots to the level's base.
            return levelData.max_friend + mPlayerContent.add_friend;
        }
    }
    /// <summary>
    /// 得到玩家基础背包道具列表
    /// </summary>
    public Dictionary<int, ItemData> ItemList
    {
        get { return mItemList; }
    }
    /// <summary>
    /// 得到玩家宠物列表*
    /// </summary>
    public List<PetData> PetList
    {
        get { return mPetList; }
    }
    /// <summary>
    /// 玩家当前装备的宠物列表*
    /// </summary>
    public Dictionary<int, PetData> EquipPetList
    {
        get { return mEquipPetList; }
        set { mEquipPetList = value; }
    }
    public int Gender
    {
        get { return PlayerMisc.gender; }
        set { PlayerMisc.gender = value; }
    }
    public PetData Pet2P
    {
        get
        {
            // Looks up the second battle position key and returns null when that slot is empty.
            if (mEquipPetList != null && mEquipPetList.ContainsKey((int)PetBattleService.eBattlePosition.bpPet2p))
            {
                return mEquipPetList[(int)PetBattleService.eBattlePosition.bpPet2p];
            }
            return null;
        }
    }
    public PetData Pet1P
    {
        get
        {
            // Looks up the first battle position, where UpdatePlayerPet places the main pet.
            if (mEquipPetList != null && mEquipPetList.ContainsKey((int)PetBattleService.eBattlePosition.bpPet1p))
            {
                return mEquipPetList[(int)PetBattleService.eBattlePosition.bpPet1p];
            }
            return null;
        }
    }
    /// <summary>
    /// 玩家上次等级
    /// </summary>
    public int LastLevel { get { return mLastLevel; } set { mLastLevel = value; } }
    public List<int> Iap_ids { get { return mIap_ids; } }
    #endregion
    #region Method
    /// <summary>
    /// 初始化玩家数据对应id的资料
    /// </summary>
    /// <param name="account_id"></param>
    public void SetAccoundId(int account_id)
    {
        // The base row must be loaded first, because UpdatePlayerPet reads MainPetId from it.
        mPlayerData = PlayerDataService.GetInstance().GetPlayerData(account_id);
        UpdatePlayerPet();
        UpdatePlayerItem();
    }
    public void SetIapIds()
    {
        if (mPlayerMisc != null && mPlayerMisc.iap_ids != null)
        {
            if (mIap_ids == null)
            {
                mIap_ids = new List<int>();
            }
            // Each call appends the parsed ids without clearing the list, so calling it twice
            // holds every id twice.
            string[] ids = mPlayerMisc.iap_ids.Split(',');
            foreach (string s_id in ids)
            {
                mIap_ids.Add(CyterixConvert.ToInt(s_id));
            }
        }
    }
    public bool IsIap(int id)
    {
        if (mIap_ids == null)
        {
            return false;
        }
        else if (mIap_ids.Contains(id))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Adds an id at most once: when the id is already present, the method returns without adding
    /// it.
    /// </summary>
    public void AddIapId(int id)
    {
        if (mIap_ids == null)
        {
            mIap_ids = new List<int>();
        }
        else if (IsIap(id))
        {
            //消费品不需要保存
            return;
        }
        mIap_ids.Add(id);
    }
    /// <summary>
    /// 更新玩家宠物相关
    /// </summary>
    public void UpdatePlayerPet()
    {
        // The main pet stands in the first battle position.
        PetData mainPet = Cyterix.InstanceService<PlayerPetService>.IsNull() ? null : Cyterix.InstanceService<PlayerPetService>.Instance.GetPetData(MainPetId);
        // Without PlayerPetService or a matching pet nothing changes, and any earlier pet at that
        // position stays.
        if (mainPet != null)
            UpdatePlayerPet(mainPet, (int)PetBattleService.eBattlePosition.bpPet1p);
    }
    /// <summary>
    /// 更新玩家道具相关
    /// </summary>
    public void UpdatePlayerItem()
    {
    }
    /// <summary>
    /// 上阵宠物
    /// </summary>
    /// <param name="petData"></param>
    /// <param name="equip_index"></param>
    public void UpdatePlayerPet(PetData petData, int equip_index)
    {
        
        // Negative positions are ignored. Any other key is added or has its entry replaced, so
        // each position holds one pet.
        if (equip_index < 0)
            return;

        if (mEquipPetList.ContainsKey(equip_index))
            mEquipPetList[equip_index] = petData;
        else
            mEquipPetList.Add(equip_index, petData);
    }
    /// <summary>
    /// 解雇宠物
    /// </summary>
    /// <param name="id"></param>
    public void RemovePlayerPet(int id)
    {
        // Removes only the first pet with that PlayerPetID and stops, and an unknown id changes
        // nothing.
        foreach (PetData pet in mPetList)
        {
            if (pet.PlayerPetID == id)
            {
                mPetList.Remove(pet);
                break;
            }
        }
    }
    /// <summary>
    /// 增加友情点*
    /// </summary>
    /// <param name="count"></param>
    public void AddPlayerFriendshipPoint(int count)
    {
        // Adds count as given, so a negative count lowers the points.
        mPlayerData.friendship_point += count;
    }
    public void AddArenaPoint(int point)
    {
        mPlayerData.arena_point += point;
    }
    /// <summary>
    /// 更新竞技场pvp战斗结果
    /// </summary>
    /// <param name="is_win"></param>
    public void UpdateArenaBattleResult(bool is_win)
    {
        // A win raises both the total and the streak. A loss raises the loss count and ends the
        // streak.
        if (is_win)
        {
            mPlayerMisc.arena_win_count++;
            mPlayerMisc.arena_c_win_count++;
        }
        else
        {
            mPlayerMisc.arena_lose_count++;
            mPlayerMisc.arena_c_win_count = 0;
        }
    }

    #endregion
}
