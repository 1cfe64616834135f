/// <summary>achievement type
/// </summary>
public enum AchievementType
{
	/// <summary>
	/// Achievement counter kinds; each value keys an achievement type.
	/// </summary>
	none	= 0,
	/// <summary>轉盤次數</summary>
	spin	= 1,
	/// <summary>單次贏取超過N倍Bet</summary>
	bigwin	= 2,
	/// <summary>月支出超過xx金幣時的月數</summary>
	broke	= 3,
	/// <summary>登入天數</summary>
	login	= 4,
}

/// <summary>achievement custom
/// </summary>
public enum AchievementCustom
{
	/// <summary>
	/// Multiplier options for an achievement; the values are ordinals, not the multipliers
	/// themselves.
	/// </summary>
	none = 0,
	None = none,
	x4  = 1,
	x5  = 2,
	x100 = 3,
}

/// <summary>ActiveFuctionType
/// </summary>
public enum ActiveFuctionType
{
	/// <summary>古代魔塔</summary>
	ancient_magic_tower = 1,
	/// <summary>競技場</summary>
	arena = 2,
	/// <summary>主選單</summary>
	mainmenu = 3,
	/// <summary>神秘商人</summary>
	bossabyss = 4,
	/// <summary>商店</summary>
	blackmagicitemshop = 5,
	/// <summary>轉蛋</summary>
	gashapon = 6,
	/// <summary>公會</summary>
	community = 7,
	/// <summary>隊伍</summary>
	team = 8,
	/// <summary>購買金幣</summary>
	buycoin = 9,
    /// <summary>突破寶箱重置</summary>
    exceed_reset_reinforce = 10,
    /// <summary>訓練系統</summary>
    train = 11,
    /// <summary>技能強化系統</summary>
    skillupgrade = 13,
    /// <summary>自動戰鬥功能</summary>
    autofighting = 14,
    /// <summary>加速功能</summary>
    speedup = 15,
    /// <summary> 每日登入</summary>
    dailyreward = 16,
    /// <summary>強化座標</summary>
    reinforce = 17,
    /// <summary>背包界面</summary>
    backpack = 18,
    /// <summary>皇家冒險</summary>
    portal = 19,
    /// <summary>二手商店</summary>
    secondhand_store = 20,
    /// <summary>瑪絲基地區黑市商店</summary>
    bay_black_market = 21,
    /// <summary>寵物擴充</summary>
    pet_expansion = 22,
}

/// <summary>AdRegionalType
/// </summary>
public enum AdRegionalType
{
	none = 0,
	/// <summary>演出場景</summary>
	adv_area = 1,
	/// <summary>競技場</summary>
	arena = 2,
	/// <summary>試煉塔</summary>
	trial_tower = 3,
	/// <summary>神殿</summary>
	abyss_boss = 4,
	/// <summary>轉蛋</summary>
	gashapon = 5,
	/// <summary>商店</summary>
	store = 6,
	/// <summary>充值</summary>
	deposit = 7,
}

/// <summary>
/// Pet level and experience after gaining experience; exp is expected to stay within 0 to maxExp.
/// </summary>
public struct AddExpPetData
{
    public int level;
    public int exp;
    public int maxExp;
}

/// <summary>
/// 劇情過場類型
/// </summary>
public enum AdvTransitionsType
{
    /// <summary>黑屏入場</summary>
    ShowBlack,
    /// <summary>黑屏入場漸變</summary>
    ShowBlackFade,
    /// <summary>白屏入場</summary>
    ShowWhite,
    /// <summary>白屏入場漸變</summary>
    ShowWhiteFade,
    /// <summary>黑屏離場漸變</summary>
    HideBlackFade,
    /// <summary>白屏離場漸變</summary>
    HideWhiteFade,
    /// <summary>白屏離場</summary>
    HideWhite,
    /// <summary>黑屏離場</summary>
    HideBlack,
    /// <summary>演出進入背景漸變</summary>
    ShowBgFade,
    /// <summary>演出離開背景漸變</summary>
    HideBgFade,
    /// <summary>演出進入場景特效</summary>
    ShowChangeSceneEffect,
    /// <summary>演出離開場景特效</summary>
    HideChangeSceneEffect,
};

/// <summary>
/// 強制對話類型
/// </summary>
public enum AdvType
{
    /// <summary>
    /// Zero means no forced dialog.
    /// </summary>
    none    = 0,
    /// <summary>對話</summary>
    teach_dialog = 1,
    /// <summary>下層mask點擊</summary>
    teach_mask = 2,
}

/// <summary>
/// Analytics event kinds; the numeric values may be sent out, so existing numbers should not
/// change.
/// </summary>
public enum AnalyticsEvent
{
    none = 0,
    login = 1,
    transaction = 2,
    transaction_failed = 3,
    FirstTimeUserExperience = 4,
    MissionProgression = 5,
    LevelProgression = 6,
    SpentPoint = 7,
    TutorialSteps = 8,
    IAP = 9,
    SelectDownload = 10,
    SkipAdv = 11,
}

/// <summary>
/// Stat an arena buff raises; zero is max HP.
/// </summary>
public enum ArenaBuffType
{
    MaxHp = 0,
    Atk   = 1,
    MAtk  = 2,
    Def   = 3,
    Spd   = 4,
}

/// <summary>
/// Result of one attack: crit, hit flag, damage value and extra effects.
/// </summary>
public struct AtkData
{
    public bool isCRT;
    public bool isHit;
    public int value;
    public AtkDataExtraValue extraValue;
    public bool isImmunity;
    public bool isBreakSkill;
}

/// <summary>
/// Attack flags that skip parts of the damage and hit check.
/// </summary>
public enum AttackJudgmentType
{
    /// <summary>
    /// 完全傷害攻擊
    /// </summary>
    IgnoringDefense = 0,
    /// <summary>
    /// 不考慮屬性差
    /// </summary>
    IgnoringElement = 1,
    /// <summary>
    /// 必定命中攻擊
    /// </summary>
    CertainHit = 2,
    /// <summary>
    /// debuff必定命中攻擊
    /// </summary>
    DebuffCertainHit = 3,
}

/// <summary>
/// Sound effect ids; values are indexes and should keep their numbers.
/// </summary>
public enum AudioEffectType
{
    Ok = 0,
    SlotRun = 1,
    SlotOK = 2,
    GoodGashapon = 3,
    Exp = 4,
}

/// <summary>
/// Music track ids; values are indexes and should keep their numbers.
/// </summary>
public enum AudioMusicType
{
    Title = 0,
    Battle = 1,
    Menu = 2,
    Arena = 3,
    Win = 4,
    Lose = 5,
    Boss = 6,
    Gashapon = 7,
    TrainPet = 8,
    TamePet = 9,
    BattleEnd = 10,
    ArenaBattleEndWin = 11,
    ArenaBattleEndLose = 12,
    CreatePlayer = 13,
    TracePet = 14,
}

/// <summary>
/// 背包頁籤類型
/// </summary>
public enum BackPackPageType
{
    None = 0,
    /// <summary>
    /// 裝備
    /// </summary>
    Equip = 1,
    /// <summary>
    /// 訓練道具
    /// </summary>
    Train = 2,
    /// <summary>
    /// 馴服道具
    /// </summary>
    TamePet = 3,
    /// <summary>
    /// 主角3寶
    /// </summary>
    CoinResource = 4,
}

/// <summary>
/// Kinds of action bans applied to a battle unit.
/// </summary>
public enum BanType
{
    ActiveTime = 0,
    Lazy       = 1,
    Confused   = 2,
    UseSkill   = 3,
    Action     = 4,
}

public enum BattleEffectType
{
    /// <summary>
    /// First member, so a default BattleEffectType is none; the others are numbered by position, so
    /// new members go at the end.
    /// </summary>
    none,
    /// <summary>
    /// 攻擊+%
    /// </summary>
    atk_plus,
    /// <summary>
    /// 攻擊-%
    /// </summary>
    atk_minus,
    /// <summary>
    /// 防禦+%
    /// </summary>
    def_plus,
    /// <summary>
    /// 防禦-%
    /// </summary>
    def_minus,
    /// <summary>
    /// 爆率+%
    /// </summary>
    cri_plus,
    /// <summary>
    /// 爆率-%
    /// </summary>
    cri_minus,
    /// <summary>
    /// 爆率
    /// </summary>
    cri,
    /// <summary>
    /// 攻擊受到-%害
    /// </summary>
    damage_minus,
    /// <summary>
    /// 恢復hp
    /// </summary>
    recovery,
    /// <summary>
    /// 造成傷害
    /// </summary>
    damage,
    /// <summary>
    /// buff
    /// </summary>
    buff,
    /// <summary>
    /// 抽卡
    /// </summary>
    draw,
    /// <summary>
    /// 捨牌
    /// </summary>
    discard,
    /// <summary>
    /// 回復hp
    /// </summary>
    damage_to_recover,
    /// <summary>
    /// 自身難以受到傷害
    /// </summary>
    unhurt,
    /// <summary>
    /// 無效化防禦
    /// </summary>
    ignore_def,
    /// <summary>
    /// 消除hp
    /// </summary>
    hp_minus,
    /// <summary>
    /// 召喚
    /// </summary>
    summon,
}

/// <summary>
/// Battle phases in the order they are numbered; adding members in the middle shifts every later
/// value.
/// </summary>
public enum BattlePeriodType
{
    PrepareBattle = 0,
    CreatePet = 1,
    EnterBattle = 2,
    Battle = 3,
    Attack = 4,
    UseSkill = 5,
    Lazy = 6,
    BattleEnd = 7,
    BattleClosing = 8,
    UseCoopSkill = 9,
    Dialog = 10,
    TeachDialog = 11,
}

/// <summary>
/// Side a battle unit belongs to.
/// </summary>
public enum BattleSide
{
    Self = 0,
    Opponent = 1,
    Friend = 2,
}

/// <summary>
/// Body size classes, with boss as the largest.
/// </summary>
public enum BodySize
{
    small = 0,
    middle = 1,
    large = 2,
    boss = 3,
    none = -1,
}

// 工寶屬性
public enum BuffEffectType
{
    /// <summary>
    /// Zero is a positive buff; 1 is a negative effect.
    /// </summary>
    buff = 0,
    defuff = 1,
}

public struct BuyCoinInformation
{
    /// <summary>
    /// 需要的寶石數量
    /// </summary>
    public int UseGemCount;
    /// <summary>
    /// 可購買的金幣數量
    /// </summary>
    public int GetCoinCount;
    /// <summary>
    /// 價格倍數
    /// </summary>
    public int DoubleRate;
}

/// <summary>
/// Collision test shapes.
/// </summary>
public enum COLLITION_TYPE
{
    /// <summary>
    /// Unnumbered, so values follow declaration order from zero.
    /// </summary>
    Sphere,
    CollisionLayer,
};

/// <summary>
/// How a color gradient behaves past its last key.
/// </summary>
public enum COLOR_GRADUAL_TYPE
{
    CLAMP,//最終值、重複最後值
    LOOP,//頭尾相接循環
    REVERSE,//往返由尾再頭
}

/// <summary>
/// Holds the attitude row that applied before a change.
/// </summary>
public struct ChangeAttitudeData
{
    public attitude.row beforeAttitudeRow;
}

/// <summary>
/// Target group a skill or effect picks from.
/// </summary>
public enum ClanType
{
    /// <summary>
    /// Zero means no target group.
    /// </summary>
    None = 0,
    Enemy = 1,

    /// <summary>
    /// 全部敵人
    /// </summary>
    EnemyAll = 2,
    /// <summary>
    /// 跟自己主人一樣
    /// </summary>
    Owner = 3,
    /// <summary>
    /// 全部類型
    /// </summary>
    All = 4,
    /// <summary>
    /// 在蔟內
    /// </summary>
    Team = 5,
    /// <summary>
    /// 自己
    /// </summary>
    Self = 6,
}

/// <summary>
/// Unnumbered, so values follow declaration order; reordering changes every stored or sent value.
/// </summary>
public enum Consumption
{
    /// <summary>
    /// 轉蛋
    /// </summary>
    Gashapon,
    /// <summary>
    /// 強化
    /// </summary>
    Strengthen,
    /// <summary>
    /// 超進化
    /// </summary>
    Exceed,
    /// <summary>
    /// 技能強化
    /// </summary>
    SkillUp,
    /// <summary>
    /// 掃蕩
    /// </summary>
    Raids,
    /// <summary>
    /// 購買體力
    /// </summary>
    BuyAP,
    /// <summary>
    /// 重置商城
    /// </summary>
    ResetStore,
    /// <summary>
    /// 重置超進化寶箱
    /// </summary>
    ResetExceed,
}

/// <summary>
/// Type of cooperative skill; -1 marks a skill that is not cooperative.
/// </summary>
public enum CoopSkillType
{
    Physical = 0,
    Magic = 1,
    Cure = 2,
    NotCoopSkill = -1,
    Same = 3,
    NormalCoopSkill = Physical,
    MagicAtkCoopSkill = Magic,
    MagicPowerUpSkill = Cure,
}

/// <summary>
/// Player creation steps, numbered in the order they happen, for progress tracking.
/// </summary>
public enum CreatePlayerSteps
{
    load_player_data_complete = 0,
    loading_asset_bundle = 1,
    go_into_create_player = 2,
    select_character = 3,
    start_create_player = 4,
    create_player_success = 5,
}

/// <summary>
/// Bundle kinds; stage bundles run from Stage_0 at 3 to Stage_20 at 23, so a stage n maps to value
/// n + 3.
/// </summary>
public enum CustomAssetBundleType
{
    CreatePlayer = 0,
    Battle = 1,
    TracePet = 2,

    Stage_0 = 3,
    Stage_1 = 4,
    Stage_2 = 5,
    Stage_3 = 6,
    Stage_4 = 7,
    Stage_5 = 8,
    Stage_6 = 9,
    Stage_7 = 10,
    Stage_8 = 11,
    Stage_9 = 12,
    Stage_10 = 13,
    Stage_11 = 14,
    Stage_12 = 15,
    Stage_13 = 16,
    Stage_14 = 17,
    Stage_15 = 18,
    Stage_16 = 19,
    Stage_17 = 20,
    Stage_18 = 21,
    Stage_19 = 22,
    Stage_20 = 23,
}

/// <summary>
/// 連線訊息類型
/// </summary>
public enum CustomMessageType
{
    // player
    EVENT_BUY_RECEIVE,

    LoadPlayerData,
    CreatePlayerData,

    EVENT_DELETE_PLAYER_DATA,

    RankingList,
    ContestList,
    ContestJoin,
    EVENT_SYNC_PLAYER_RESOURCE,

    EVENT_BIND_ACCOUNT,
    EVENT_USER_JOIN_ROOM,
    EVENT_UPDATE_RESOURCE,
    EVENT_USE_RESOURCE,
    EVENT_PLAYER_PET_UPDATE,
    EVENT_PET_EQUIP_UPDATE,
    EVENT_PET_STRENGTHEN,
    EVENT_ADD_PLAYER_CONTENT,
    EVENT_UPDATE_EQUIP_CARD,
    EVENT_USER_LEAVE_ROOM,
    EVENT_REFRESH_STORE_ITEM,
    EVENT_BUY_STORE_ITEM,
    EVENT_SELL_PLAYER_ITEM,
    EVENT_USE_ITEM,
    EVENT_LOAD_PLAYER_ITEM,
    EVENT_TRANSACTION_ESTABLISH,
    EVENT_TRANSACTION_VERIFY,
    EVENT_LOAD_GASHAPON_STORE,
    EVENT_BUY_GASHAPON,

    EVENT_RESET_FREE_GASHAPON,

    EVENT_LOAD_BATTLE_RESULT_REWARD,
    EVENT_LOAD_RANKING_REWARD,

    EVENT_MIXER,
    EVENT_CHEAT_ADDRESOURCE,
    EVENT_CHEAT_ADDPET,
    EVENT_LOAD_SYS_COMPANION,

    EVENT_BATTLE_CONTINUE,

    EVENT_ARENA,
    EVENT_ARENA_RANK,
    EVENT_ARENA_BATTLE_MSG,
    EVENT_ARENA_BATTLE,
    EVENT_ARENA_BATTLE_FINISH,

    EVENT_GET_DAILY_REWARD,
    EVENT_GET_START_ACTION_POINT_DATA,
    EVENT_DECREASE_ACTION_POINT,
    EVENT_ADD_EXP,
    EVENT_BUY_ACTION_POINT,
    EVENT_BUY_ARENA_TICKET,
    EVENT_PET_EXPANSION,
    EVENT_CHANGE_PLAYER_INFO,
    EVENT_GET_PLAYER_PET_TEAM_DATA,
    EVENT_GET_ARENA_TEAM,
    EVENT_SAVE_PLAYER_PET_ITEM_DATA,
    EVENT_ADD_PLAYER_PET_SKILL_LEVEL,
    EVENT_BENCHMARK,
    EVENT_BUY_ELITE_TRIAL_CHALLENGE_NUMBER,

    EVENT_START_ADVENTURE,
    EVENT_GET_PLAYER_MISSION_LIST,
    EVENT_GET_PLAYER_EVENT_MISSION_LIST,
    EVENT_START_MISSION,
    EVENT_COMPLETE_MISSION,
    EVENT_RAIDS,

    EVENT_LOAD_PLAYER_FRIEND_DATA,
    EVENT_SEND_GIFT_TO_FRIEND,
    EVENT_DELETE_FRIEND,
    EVENT_LOAD_INVITER_DATA,
    EVENT_ACCEPT_INVITE,
    EVENT_REJECT_INVITE,
    EVENT_SEARCH_PLAYER_BY_INVITE_CODE,
    EVENT_INVITE_TO_BECOME_FRIEND,
    EVENT_SEND_INVITE_CODE,
    EVENT_GET_INVITE_REWARD,
    EVENT_GET_PLAYER_INFO,

    EVENT_BATTLE_ASK_LUCKY_SOUL,
    EVENT_BATTLE_FAILED,
    EVENT_BATTLE_VICTORY_REPORT,
    EVENT_TAME_PET,
    EVENT_BATTLE_START,
    EVENT_MISSION_END,
    EVENT_START_TRACE,
    EVENT_REINFORCE_PLAYER_PET,
    EVENT_EXCEED_PLAYER_PET,
    EVENT_RESET_EXCEED_PLAYER_PET,
    EVENT_LOCK_PLAYER_PET,

    EVENT_LOAD_PLAYER_LETTER_FIRST_TIME,
    EVENT_LOAD_PLAYER_LETTER,
    EVENT_READ_PLAYER_LETTER,
    EVENT_GET_PLAYER_LETTER_REWARD,
    EVENT_GET_ALL_PLAYER_LETTER_REWARD,

    EVENT_ACTIVE_ADS_UPDATE,

}

/// <summary>
/// Server extension ids, numbered from zero as the trailing comments show; the order must match
/// what the server expects.
/// </summary>
public enum CustomSFSXtType
{
    LoginService,           // 0
    PlayerDataService,      // 1
    PetDataService,         // 2
    RewardService,          // 3
    MixerService,           // 4
    RankingService,         // 5
    ContestService,         // 6
    TransactionService,     // 7
    PlayerGashaponService,  // 8
    PlayerItemService,      // 9
    GameLoginService,       // 10
    CheatService,           // 11
    FriendService,          // 12
    StageService,           // 13
    BattleService,          // 14
    ArenaService,           // 15
    DailyRewardService,     // 16
    TamePetService,         // 17
    VipService,             // 18
    PlayerFriendService,    // 19
    InviteCodeService,      // 20
    PlayerPetService,       // 21
    PlayerLetterService,    // 22
    BattleContentService,   // 23
    ActiveAdService,        // 24
    GameBenchmarkService,   // 25
    TestService,            // 26
}

/// <summary>
/// Scene ids by declaration order; reordering changes which scene a stored value means.
/// </summary>
public enum CustomSceneConfig
{
    Login,
    Intro,
    GameFlow,
    CreatePlayerData,
    Menu,
    TeamSelector,
    Store,
    Prototype,
    Contest,
    Adventure,
    Arena,
    TracePet,
    TestLayoutScene,
    test,
    testADV,
    StartPage,
    Battle,
    Admin,
    TableExporter,
    TestListbox,
}

public static class CustomUnityLayer
{
    /// <summary>
    /// Custom layers start at Unity layer 17, so CustomUnityLayerConfig value n maps to layer 17 +
    /// n; Interactive at 5 is layer 22, within Unity's 32 layers.
    /// </summary>
    public const int StartIndex = 17;
}

/// <summary>
/// Indexes added to CustomUnityLayer.StartIndex, not raw layer numbers.
/// </summary>
public enum CustomUnityLayerConfig
{
    CyterixCharacterController,
    Character,
    Enemy,
    Wall,
    Door,
    Interactive,
}

/// <summary>
/// Cutscene kinds, numbered from 1.
/// </summary>
public enum CutsceneType
{
    Atk = 1,
    Skill = 2,
}

/// <summary>
/// Shapes of an effect's direction or spread.
/// </summary>
public enum DIRECTION_TYPE
{
    One,
    Cone,
    Sphere,
    Cylindrical,
};

/// <summary>
/// Deposit purchase kinds.
/// </summary>
public enum DepositType
{
    /// <summary>
    /// seel to get gem
    /// </summary>
    Gem,
    /// <summary>
    /// buy month card
    /// </summary>
    MonthCard,
}

/// <summary>
/// States a draggable list item passes through.
/// </summary>
public enum DragItemState
{
    normal,                 // 一般狀態
    press,                  // 按下
    release,                // 放開
    be_drag,                // 被拖拉中
    wait_drag,              // 等下即觸發拖拉模式
    hang_on,                // 固著狀態
    show_detail_information,// 達到顯現詳細訊息的狀態
    click,                  // 單點事件
}

public enum DummyLocation
{
    /// <summary>
    /// Zero means no anchor; the others follow in order from 1.
    /// </summary>
    None = 0,
    /// <summary>
    /// 前方 - 上
    /// </summary>
    Self_top,
    /// <summary>
    /// 前方 - 中
    /// </summary>
    Self_front,
    /// <summary>
    /// 前方 - 下
    /// </summary>
    Self_bottom,
    /// <summary>
    /// 前方
    /// </summary>
    Self_body,
    /// <summary>
    /// 後方 - 上
    /// </summary>
    Enemy_top,
    /// <summary>
    /// 後方 - 中
    /// </summary>
    Enemy_front,
    /// <summary>
    /// 後方 - 下
    /// </summary>
    Enemy_bottom,
    /// <summary>
    /// 後方 - 全
    /// </summary>
    Enemy_body,
    /// <summary>
    /// 世界的原點
    /// </summary>
    World,
    /// <summary>
    /// 後方陣列
    /// </summary>
    Enemy_team,
    /// <summary>
    /// 前方陣列
    /// </summary>
    Self_team,
    /// <summary>
    /// 鏡頭前方
    /// </summary>
    Camera_front,
    /// <summary>
    /// 鏡頭前方 - 主角身體高度
    /// </summary>
    Camera_front_body,
}

/// <summary>
/// Shapes a particle emitter spawns from.
/// </summary>
public enum EMITTYPE
{
    POINT,
    BOX,
    SPHERE,
    CIRCLE,
    LINE,
    Mesh,
};

/// <summary>
/// Who a battle effect applies to.
/// </summary>
public enum EffectTargetType
{
    self,
    enemy,
}

public enum Element
{
    /// <summary>
    /// -1 means no element, so zero is a real element, not a default of none.
    /// </summary>
    None = -1,
    Dark = 0,
    Fire = 1,
    Wood = 2,
    Earth = 3,
    Lightning = 4,
    Water = 5,
} 

/// <summary>
/// 強化套件    類型
/// </summary>
public enum EquipmentType
{
    /// <summary>
    /// HP上升
    /// </summary>
    Hpmax_up,
    /// <summary>
    /// Atk上升
    /// </summary>
    Atk_up,
    /// <summary>
    /// Def上升
    /// </summary>
    Def_up,
    /// <summary>
    /// Matk上升
    /// </summary>
    Matk_up,
    /// <summary>
    /// Mdef上升
    /// </summary>
    Mdef_up,
    /// <summary>
    /// Spd上升
    /// </summary>
    Spd_up,
};

/// <summary>
/// Server error codes; values come from the server and must not be renumbered. Codes are not in
/// ascending order.
/// </summary>
public enum ErrorType
{
    /// <summary>
    /// Zero means no error.
    /// </summary>
    None = 0,
    /// <summary>
    /// 己方人數已滿(好友數量有50位)
    /// </summary>
    selfFriendCountReachMax = 50404,
    /// <summary>
    /// 對方人數已滿(好友數量有50位)
    /// </summary>
    inviterFriendCountReachMax = 50405,
    /// <summary>
    /// 對方已被邀請超過最大次數
    /// </summary>
    OtherPlayerInvitersCountReachMax = 50406,

    /// <summary>
    /// 資源不足
    /// </summary>
    ResourceNotEnough = 60001,
    /// <summary>
    /// 資源更新失敗
    /// </summary>
    ResourceUpdateFailed = 60002,
    /// <summary>
    /// 玩家不存在
    /// </summary>
    PlayerDoesNotExist = 60005,
    /// <summary>
    /// 寵物不存在
    /// </summary>
    PlayerPetDoesNotExist = 60007,
    /// <summary>
    /// 已達到購買上限
    /// </summary>
    ReachedMaximumNumberOfPurchases = 60008,
    /// <summary>
    /// 玩家找不到
    /// </summary>
    PlayerCannotFound = 60010,
    /// <summary>
    /// 非好友關係
    /// </summary>
    NotFriend = 60012,
    /// <summary>
    /// 已達到解除好友的次數上限
    /// </summary>
    ReachDeleteFriendCountToday = 60013,
    /// <summary>
    /// 已達到送出禮物給好友的次數上限
    /// </summary>
    HasSendGiftToFriendToday = 60016,
    /// <summary>
    /// 已經是好友關係了
    /// </summary>
    IsAlreadyFriend = 60020,
    /// <summary>
    /// 找不到新的 Stranger
    /// </summary>
    NoStrangerFound = 60021,
    /// <summary>
    /// 已經輸入過邀請序號
    /// </summary>
    AlreadyInputtedInviteCode = 60023,
    /// <summary>
    ///  無邀請名額了
    /// </summary>
    InviteSucceessCountNotEnough = 60025,
    /// <summary>
    /// 無法送出邀請碼 - 等級需大於30
    /// </summary>
    PlayerLevelNotEnough = 60027,
    /// <summary>
    /// 找不到邀請獎勵的資料
    /// </summary>
    InviteRewardRowNotFound = 60028,
    /// <summary>
    /// 持有寵物數量達到上限
    /// </summary>
    PlayerPetCountReachMax = 60032,
    /// <summary>
    /// 今天已經邀請挑戰過了
    /// </summary>
    HasInviteBattleAlreadyToday = 60036,
    /// <summary>
    /// 已經領取邀請獎勵過了
    /// </summary>
    HasGetThisInviteReward = 60039,
    /// <summary>
    /// 找不到符合的 InviteRow
    /// </summary>
    CannotFindInviteRow = 60040,
    /// <summary>
    /// 找不到邀請者的資料
    /// </summary>
    CannotFindInviterData = 60041,
    /// <summary>
    /// 信件已逾期
    /// </summary>
    PlayerLetterExpired = 60033,
    /// <summary>
    /// 查無此信件
    /// </summary>
    PlayerLetterCannotFind = 60042,
    /// <summary>
    /// 寶石不足
    /// </summary>
    GemNotEnoughError = 60050,
    /// <summary>
    /// 金幣不足
    /// </summary>
    CoinNotEnoughError = 60051,
    /// <summary>
    /// 找不到此轉蛋商店
    /// </summary>
    NotFindGashaponStore = 60052,
    /// <summary>
    /// 找不到此轉蛋
    /// </summary>
    NotFindGashapon = 60053,
    /// <summary>
    /// 找不到轉蛋物件
    /// </summary>
    NotFindGashaponSubstance = 60054,
    /// <summary>
    /// 找不到轉蛋內容
    /// </summary>
    NotFindGashaponContent = 60055,
    /// <summary>
    /// 找不到轉蛋品項
    /// </summary>
    NotFindGashaponItem = 60056,
    /// <summary>
    /// 轉蛋不在指定時間內
    /// </summary>
    GashaponStoreNotInValidDate = 60057,
    /// <summary>
    /// 物品不存在
    /// </summary>
    ItemIsNotExist = 60063,
    /// <summary>
    /// 已達精英商店上限
    /// </summary>
    ReachedEliteMaximumNumberOfPurchases = 60064,
    /// <summary>
    /// 找不到商店
    /// </summary>
    NotFindShopStore = 60073,
    /// <summary>
    /// 等級不足，不能打開限時商店
    /// </summary>
    LevelNotEnoughToOpenLimitStore = 60074,
    /// <summary>
    /// 商店未開啟
    /// </summary>
    ShopStoreNotActive = 60076,
    /// <summary>
    /// 已到商店更新時間
    /// </summary>
    ReachShopStoreRefreshTime = 60078,
    /// <summary>
    /// 商店物品售罄
    /// </summary>
    ShopItemSoldOut = 60079,
    /// <summary>
    /// 購買金幣已達每日上限
    /// </summary>
    ReachBuyCoinLimitCount = 60080,
    /// <summary>
    /// 購買金幣數量不符合
    /// </summary>
    BuyCoinCountNotCorrect = 60081,
    /// <summary>
    /// 沒有足夠物品可販賣
    /// </summary>
    NotHaveEnoughCountToSell = 60083,
    /// <summary>
    /// 出售物品失敗
    /// </summary>
    SellItemFailed = 60084,
    /// <summary>
    /// 玩家物品數量有變動
    /// </summary>
    PlayerItemCountNotCorrect = 60086,
    /// <summary>
    /// 進階轉蛋次數不足
    /// </summary>
    AdvanceFreeGashaponNotEnough = 60095,
    /// <summary>
    /// 免費轉蛋時間尚未到
    /// </summary>
    FreeGashaponRestoreTimeNotReach = 60096,
    /// <summary>
    /// 不能改變性格
    /// </summary>
    CannotChangePetPersonality = 60090,
    /// <summary>
    /// 技能強化點數不足
    /// </summary>
    SkillPointNotEnough = 60091,
    /// <summary>
    /// 技能強化已達上限
    /// </summary>
    SkillLevelLimitReached = 60092,
    /// <summary>
    /// 寵物等級不足
    /// </summary>
    PetLevelNotEnough = 60093,
    /// <summary>
    /// 任務尚未開始
    /// </summary>
    MissionNotYetStart = 60099,
    /// <summary>
    /// 物品非裝備類型
    /// </summary>
    ItemNotEquipment = 60100,
    /// <summary>
    /// 物品無法裝備
    /// </summary>
    CannotEquipItem = 60101,
    /// <summary>
    /// 超過寵物持有裝備上限
    /// </summary>
    OverPetMaxEquipCount = 60102,
    /// <summary>
    /// 資源數量已達到上限
    /// </summary>
    SomeOfPlayerResourceReachMaxCount = 60103,
    /// <summary>
    /// 超過資源上限了！所以會送到資源箱了，資源過大了！不是送到指定的物品了
    /// </summary>
    SomeOfPlayerResourceReachMaxCountAndWillSendLetter = 60104,
    /// <summary>
    /// 已達到寵物超進化次數上限
    /// </summary>
    ReachPetReinforceExceedMaxCount = 60105,
    /// <summary>
    /// 已達到寵物超進化次數上限
    /// </summary>
    ReachPetReinforceExceedMaxStage = 60106,
    /// <summary>
    /// 不足以至最後一階段
    /// </summary>
    NoPetReinforceExceedBefore = 60107,
    /// <summary>
    /// 種族或屬性不同
    /// </summary>
    NotTheSameRaceOrGrade = 60108,
    /// <summary>
    /// 已到達最高等級不能強化
    /// </summary>
    ReinforceReachMaxLevel = 60109,
    /// <summary>
    /// 此寵物不能强化Type
    /// </summary>
    ReinforceTypeError = 60110,
    /// <summary>
    /// 不可以選同隊的寵物
    /// </summary>
    CanNotUseMemberOfTeam = 60111,
    /// <summary>
    ///  無法使用劇情寵物
    /// </summary>
    CanNotUseMainStoryPet = 60112,
    /// <summary>
    /// 無法使用主要寵物
    /// </summary>
    CanNotUseMainPet = 60113,
    /// <summary>
    /// 競技場尚未開啟
    /// </summary>
    NotYetStartedArena = 60119,
    /// <summary>
    /// 沒有足夠的競技場票數
    /// </summary>
    NotEnoughArenaTicket = 60120,
    /// <summary>
    /// 交發戰場中
    /// </summary>
    AlreadyInArenaBattle = 60121,

    // system
    /// <summary>
    /// 網路異常
    /// </summary>
    NetworkAnomaly = 70004,

    /// <summary>
    /// These codes lie in the 50900 range, apart from the other groups.
    /// </summary>
    PetExpIsFull = 50901,
    ItemIsNotEnought = 50902,
}

/// <summary>
/// Attack tiers and special moves, ending with a no-action value.
/// </summary>
public enum FightMode
{
    Attack_Low,
    Attack_Mid,
    Attack_High,
    Skill,
    Miracle,
    Ultra,
    Nothing
}

/// <summary>
/// Google Play Games service kind.
/// </summary>
public enum GPGSType
{
    leaderboard = 0,
    achievement = 1,
}

/// <summary>
/// Message ids in the 10500 range, looked up as text keys.
/// </summary>
public enum GameMessage : int
{
    None = 0,
    Saving = 10502,
    Loading = 10503,
    Waiting = 10504,
    TeachWaiting = 10505,
    Failed = 10506,

    /// <summary>
    /// 伺服器已斷線
    /// </summary>
    ConnectionLost = 10507,

    /// <summary>
    /// 連線不到伺服器
    /// </summary>
    ConnectionFailed = 10508,

    AccessError = 10509,
}

/// <summary>
/// Static UI hooks; callers should check for null before invoking, as unset hooks are null.
/// </summary>
public static class GameUIEvent
{
    public delegate void OnTriggerTeachFunPtr(int mission_id, int teach_id);
    public static OnTriggerTeachFunPtr OnTriggerTeach;
    public delegate void OnPetSelectedFunPtr(BattlePetComp petComp, int index);
    public static OnPetSelectedFunPtr OnPetSelected;
    public delegate void OnMainFunctionClickFunPtr(MainFunctionUIComp.FunctionButton functionButton);
    public static OnMainFunctionClickFunPtr OnMainFunctionClick;
    public delegate void OnAddBuffFunPtr(int seat_index, BaseBattleBuff baseBattleBuff);
    public static OnAddBuffFunPtr OnAddBuff;
    public delegate void OnMainEffectFinishFunPtr(Cyterix.GuiState guiState);
    public static OnMainEffectFinishFunPtr OnMainEffectFinish;
    public delegate void OnBuyGashaponFunPtr(int gashapon_store_id);
    public static OnBuyGashaponFunPtr OnBuyGashaponClick;
    /// <summary>
    /// Click and confirm share one delegate type but are separate hooks.
    /// </summary>
    public static OnBuyGashaponFunPtr OnBuyGashaponConfirm;
    public delegate void OnUnlockTeachFunPtr();
    public static OnUnlockTeachFunPtr OnUnlockTeach;
    public delegate void OnListBoxSettingFunPtr(Cyterix.ListBox listBox);
    public static OnListBoxSettingFunPtr OnAddGashaponStore;
    public static OnListBoxSettingFunPtr OnTrainUiSetting;
    public delegate void OnTeamPetClickFunPtr(int index);
    public static OnTeamPetClickFunPtr OnTeamPetClick;
    public static OnTeamPetClickFunPtr OnBackpackPetClick;
    public delegate void OnTeachDialogCloseFunPtr();
    public static OnTeachDialogCloseFunPtr OnTeachDialogClose;
    public delegate void OnAdventureSelectFunPtr(int mission_id);
    public static OnAdventureSelectFunPtr OnAdventureSelect;
    public delegate void OnAdventureConfirmFunPtr();
    public static OnAdventureConfirmFunPtr OnAdventureConfirm;
    public delegate void OnFriendConfirmFunPtr();
    public static OnFriendConfirmFunPtr OnFriendConfirm;
    public delegate void OnAdventureStartFunPtr(int team_id);
    public static OnAdventureStartFunPtr OnAdventureStart;
    public delegate void OnResetPlaceMapPosFunPtr();
    public static OnResetPlaceMapPosFunPtr OnResetPlaceMapPos;
    public delegate void OnTrainItemClickFunPtr();
    public static OnTrainItemClickFunPtr OnTrainItemClick;
    public delegate void OnTrainTabClickFunPtr(int index);
    public static OnTrainTabClickFunPtr OnTrainTabClick;
    public delegate void OnReinforceItemClickFunPtr(int index);
    public static OnReinforceItemClickFunPtr OnReinforceItemClick;
    public delegate void OnTrainFoodItemClickFunPtr(int index);
    public static OnTrainFoodItemClickFunPtr OnTrainFoodItemClick;
    public delegate void OnTrainFoodConfirmFunPtr();
    public static OnTrainFoodConfirmFunPtr OnTrainFoodConfirm;
    public delegate void OnSkillUpFunPtr();
    public static OnSkillUpFunPtr OnSkillUp;
    public delegate void OnMonsterDictionaryClickFunPtr();
    public static OnMonsterDictionaryClickFunPtr OnDictionaryClick;
    public delegate void OnSkipAdvStoryFunPtr(int mission_id, int adv_story_id);
    public static OnSkipAdvStoryFunPtr OnSkipAdv;
    public delegate void OnSelectDownloadFunPtr(bool is_download_all);
    public static OnSelectDownloadFunPtr OnSelectDownload;
}

/// <summary>
/// Boy is 0 and the default; Girl is 1.
/// </summary>
public enum GenderType
{
    Girl = 1,
    Boy = 0,
}

/// <summary>
/// Higher grade has a higher value, so grades compare numerically; None is 0.
/// </summary>
public enum GradeType
{
    S = 6,
    A = 5,
    B = 4,
    C = 3,
    D = 2,
    E = 1,
    None = 0,
}

/// <summary>
/// Whether damage hits one target or several.
/// </summary>
public enum HarmType
{
    /// <summary>
    /// 單獨
    /// </summary>
    Single = 0,
    /// <summary>
    /// 複數
    /// </summary>
    Plural = 1,
}

/// <summary>
/// Which icon set an icon comes from.
/// </summary>
public enum IconType
{
    ItemIcon = 0,
    PetIcon = 1,
}
