/*
 * Holds integer text ids under readable names. Most members are const, so their values are fixed
 * when the code that reads them is compiled. One run in the middle is declared static int instead,
 * making those ordinary fields that are read at runtime and can be reassigned. Values fall into
 * numeric bands but are declared out of order. Several names share one value, either by repeating
 * the same literal or by aliasing another constant.
 */
#region using


#endregion

/// <summary>
/// Holds only constants and static fields; nothing here is per instance.
/// </summary>
public class TextConfig
{
    /// <summary>
    /// Const values are copied into the code that uses them when it is compiled, so changing one
    /// here reaches callers only after they are rebuilt.
    /// </summary>
    public const int SelectCharacterAppearance = 105;
    public const int SelectPlayerName = 106;
    public const int ArriveBuyLimit = 163;
    public const int LoginReward = 221;
    public const int VipX = 223;
    public const int From = 252;
    public const int SeveralDays = 253;
    public const int LastOneDay = 254;
    public const int GiftRetainTime = 255;
    public const int AdventureAssistanceRewardInfo = 256;
    public const int System = 257;
    public const int RewardInfo = 258;
    public const int BackPackIsFull = 261;
    public const int GiftFromFriendInfo = 262;
    public const int InviteGife = 265;
    public const int MonthlyCard = 266;
    public const int SerialCodeReward = 267;
    public const int FunctionOpen = 312;
    /// <summary>
    /// Number is 2, far below every other id here, and it is declared between 312 and 331, so
    /// declaration order does not follow value order.
    /// </summary>
    public const int Number = 2;
    public const int PetInfoTip = 331;
    public const int ItemInfoTip = 332;
    public const int Count = 363;
    public const int TeamNum = 365;
    public const int ArenaTeam = 366;
    /// <summary>
    /// The Sort ids run from 367 to 377 without gaps, so SortElement + n reaches the nth following
    /// sort name; for example, SortElement + 3 is 370, SortHp.
    /// </summary>
    public const int SortElement = 367;
    public const int SortRace = 368;
    public const int SortLevel = 369;
    public const int SortHp = 370;
    public const int SortAtk = 371;
    public const int SortDef = 372;
    public const int SortSpd = 373;
    public const int SortMatk = 374;
    public const int SortRank = 375;
    public const int SortStar = 376;
    public const int SortTime = 377;
    public const int Today = 404;
    public const int DayBefore = 405;
    public const int ThreeMonth = 406;
    public const int SelectArea = 451;
    public const int EliteArea = 452;
    public const int EventMission = 464;
    public const int NextRefreshTime = 486;
    public const int StoreRefreshTimeToday = 487;
    public const int StoreRefreshTimeTomorrow = 488;
    public const int BusinessmanOutTime = 489;
    public const int StoreNpcDialogue_Normal = 490;
    public const int StoreNpcDialogue_Arena = 491;
    public const int StoreANpcDialogue_LimitA = 492;
    public const int StoreANpcDialogue_LimitB = 493;
    public const int OwnCount = 494;
    public const int StoreANpcDialogue_Tower = 496;
    public const int BuyItemSuccess = 497;
    public const int RefreshSuccess = 498;
    public const int FreeGashaponCountdown = 526;
    public const int FreeGashaponRunOut = 527;
    /// <summary>
    /// Arena ids run from 551 to 582 with gaps, and Monday (573) and NextWeek (579) sit inside that
    /// run.
    /// </summary>
    public const int Arena = 551;
    public const int ArenaEndDay = 552;
    public const int ArenaEndCountdown = 553;
    public const int ArenaRankRewardInfo = 559;
    public const int ArenaKeepWinBuff = 561;
    public const int ArenaRuleTitle = 568;
    public const int ArenaPeriodLong = 569;
    public const int ArenaStartTime = 570;
    public const int ArenaEndTime = 571;
    public const int ArenaRewardSendTip = 572;
    public const int Monday = 573;
    public const int NextWeek = 579;
    public const int ArenaRankRewardFirst = 580;
    public const int ArenaRankRewardSecond = 581;
    public const int ArenaRankRewardOther = 582;
    /// <summary>
    /// Deposit and month-card ids run from 614 to 620 and then 622; 621 has no name here.
    /// </summary>
    public const int DepositMonthCardText = 614;
    public const int HasMonthCard = 615;
    public const int DepositGemFirstBuyText = 616;
    public const int DepositGemText = 617;
    public const int DepositPrice = 618;
    public const int DiscountPrice = 619;
    public const int MonthCardFinishToday = 620;
    public const int MonthCardPackage = 622;
    /// <summary>
    /// ElementName_EXP through ElementName_SPD are 711 to 716, and the next group starts at 741, so
    /// the two runs are not adjacent.
    /// </summary>
    public const int ElementName_EXP = 711;
    public const int ElementName_HP = 712;
    public const int ElementName_ATK = 713;
    public const int ElementName_MATK = 714;
    public const int ElementName_DEF = 715;
    public const int ElementName_SPD = 716;
    public const int ElementName_Dark = 741;
    public const int ElementName_Fire = 742;
    public const int ElementName_Wood = 743;
    public const int ElementName_Earth = 744;
    public const int ElementName_Lightning = 745;
    public const int ElementName_Water = 746;
    public const int RaceName_WalkingDead = 747;
    public const int RaceName_Fairy = 748;
    public const int RaceName_Ghost = 749;
    public const int RaceName_Artifact = 750;
    public const int RaceName_Beast = 751;
    public const int RaceName_Demon = 752;
    public const int ReinforceSelectTitle = 902;
    public const int ExceedSelectTitle = 903;
    public const int PressCanKeepUsing = 917;
    /// <summary>
    /// 14001 to 14011 form one run of resource names with no gaps.
    /// </summary>
    public const int Gem = 14001;
    public const int InGameCoin = 14002;
    public const int ArenaCoin = 14003;
    public const int TrialCoin = 14004;
    public const int FriendPoint = 14005;
    public const int ActionPoint = 14006;
    public const int ArenaTicket = 14007;
    public const int GashaponTicket = 14008;
    public const int TrialReset = 14009;
    public const int ChallengingBossTicket = 14010;
    public const int RaidsTicket = 14011;
    /// <summary>
    /// 30001 to 30009 form another gapless run, ending with TameItem_Element.
    /// </summary>
    public const int EquipItem_ElementName_HpMax = 30001;
    public const int EquipItem_ElementName_Critical = 30002;
    public const int EquipItem_ElementName_Hit = 30003;
    public const int EquipItem_ElementName_ANGER = 30004;
    public const int EquipItem_ElementName_Cure = 30005;
    public const int EquipItem_ElementName_ReduceElementHurt = 30006;
    public const int EquipItem_ElementName_ExtraElementHurt = 30007;
    public const int EquipItem_ElementName_BuffMiss = 30008;
    public const int TameItem_Element = 30009;
    public const int NameWordNumLimt = 50004;
    public const int NameSpecialWordLimt = 50005;
    public const int NameContainBadWord = 50006;
    public const int CreatePlayerSucceed = 50007;
    /// <summary>
    /// 50051 to 50053 are consecutive; CostGemGainAp (50052) is the target of the BuyActionPoint
    /// alias.
    /// </summary>
    public const int ReachedMaximumNumberOfPurchasesAp = 50051;
    public const int CostGemGainAp = 50052;
    public const int NoneVIP_ReachedMaximumNumberOfPurchasesAp = 50053;
    /// <summary>
    /// AccountBindGooglePlusSuccess and AccountBindSuccess are both the literal 50152, so either
    /// name yields the same text.
    /// </summary>
    public const int AccountBindGooglePlusSuccess = 50152;
    public const int AccountLoginFailedCantLoginGooglePlus = 50153;
    public const int AccountBindSuccess = 50152;
    public const int AccountBindFailedDuplicateData = 50154;
    public const int FunctionIsNotOpen = 50101;
    public const int PetBackpackSpaceNotEnough = 50201;
    /// <summary>
    /// GetRewardMessage1 to 5 are consecutive, so GetRewardMessage1 + 2 equals GetRewardMessage3
    /// (50253).
    /// </summary>
    public const int GetRewardMessage1 = 50251;
    public const int GetRewardMessage2 = 50252;
    public const int GetRewardMessage3 = 50253;
    public const int GetRewardMessage4 = 50254;
    public const int GetRewardMessage5 = 50255;
    public const int ChangePlayerNameSucceed = 50301;
    public const int ArenaTeamRemoveMemberError = 50351;
    public const int ReallyWantToDeleteFriendQuestion = 50401;
    public const int SuccessSendGiftToFriend = 50402;
    public const int SuccessAcceptToFriend = 50403;
    public const int SelfFriendCountReachMax = 50404;
    public const int InviterFriendCountReachMax = 50405;
    public const int OtherPlayerInvitersCountReachMax = 50406;
    public const int SuccessSendFriendInvite = 50407;
    public const int InviteCodeHasNoPlayer = 50408;
    public const int InviteCodeIsSelf = 50409;
    public const int SuccessGetInviteReward = 50410;
    public const int SuccessInputInviteCode = 50411;
    public const int ReachDeleteFriendCountToday = 50412;
    /// <summary>
    /// 50451 to 50460 are consecutive, and 50463 to 50465 follow; the missing 50461 and 50462 are
    /// declared near the end.
    /// </summary>
    public const int CostGemBuyElite = 50451;
    public const int ReachedEliteMaximumNumberOfPurchases = 50452;
    public const int RaidsTicketNotEnough = 50453;
    public const int ActionPointNotEnough = 50454;
    public const int ReachedMaximumNumberOfChallenge = 50455;
    public const int OpenFunctionVipLevel = 50456;
    public const int PartyFrontCanNotNull = 50457;
    public const int SendFriendRequestToPlayer = 50458;
    public const int TracePetSkipString = 50459;
    public const int MissionExpired = 50460;
    public const int NoneVIP_ReachedMaximumNumberOfPurchases = 50463;
    public const int NoneMissionInPlace = 50464;
    public const int NoneEventMissionInArea = 50465;
    public const int RefreshItemStoreManuallyQuestion = 50551;
    public const int GemNotEnoughAndGoGemStore = 50552;
    public const int CoinNotEnough = 50553;
    public const int ResourceNotEnough = 50554;
    public const int GetOutOfStoreAndRefreshStoreItem = 50555;
    public const int PurchaseSuccess = 50556;
    public const int OpenLimitShopStoreA = 50557;
    public const int OpenLimitShopStoreB = 50558;
    public const int CloseShopStore = 50559;
    public const int ShopItemSoldOut = 50560;
    /// <summary>
    /// BuyStoreItemQuestion is 90000 although it sits among the 505xx store ids.
    /// </summary>
    public const int BuyStoreItemQuestion = 90000;
    /// <summary>
    /// Gashapon ids skip 50603, going from 50602 to 50604.
    /// </summary>
    public const int ConsumeResourceToBuyGashapon = 50601;
    public const int NormalFreeGashaponReset = 50602;
    public const int FreeGashaponRunOutFormClient = 50604;
    public const int NotEnoughArenaTicket = 50651;
    public const int ArenaIsClosed = 50652;
    public const int TeamMemberAreLess = 50653;
    public const int GiveUpBattle = 50654;
    public const int ArenaHasNoRank = 50655;
    public const int CostGemGainAt = 50656;
    public const int CanNotBuyMonthCard = 50701;
    public const int DepositSuccess = 50702;
    public const int DepositFail = 50703;
    /// <summary>
    /// AskGiveUpBattle (50856) is a separate id from GiveUpBattle (50654).
    /// </summary>
    public const int AskGiveUpBattle = 50856;
    public const int Disconnected_And_Reconnect_1 = 51001;
    public const int Disconnected_And_Reconnect_2 = 51002;
    public const int Account_Not_Correctly = 51003;
    /// <summary>
    /// Err is 60001, in a band of its own; SomeOfPlayerResourceReachMaxCountAndWillSendLetter later
    /// uses 60104.
    /// </summary>
    public const int Err = 60001;
    /// <summary>
    /// From here to the next const, these are static int fields rather than constants. They are
    /// read at runtime, any code can reassign them for every reader, and they cannot appear in case
    /// labels, attribute arguments or const initializers.
    /// </summary>
    public static int GetStarRewardLetterTitle = 263;
    public static int GetStarRewardLetterInfo = 264;
    public static int AreYourSureFeed = 50904;
    public static int SkillPointNotEnoughVipUnlock = 50905;
    public static int SkillPointNotEnoughVip = 50906;
    public static int SkillPointNotEnoughNoVip = 50907;
    public static int ConfirmReinforce = 50908;
    public static int ConfirmReinforceHasTrainPet = 50909;
    public static int ConfirmResetExceed = 50910;
    public static int FeedFoodLevelLimmit = 50914;
    public static int AreaNotUnlockt = 50951;
    public static int StoreNotOpen = 50952;
    public static int MissionCantStart = 50953;
    /// <summary>
    /// MonsterTrainUseItemTip and SelectMonster (90001, 90002) continue after
    /// BuyStoreItemQuestion's 90000.
    /// </summary>
    public static int MonsterTrainUseItemTip = 90001;
    public static int SelectMonster = 90002;
    /// <summary>
    /// ConfirmExceed to ReinforceReachmax (50911 to 50913) fill the gap between ConfirmResetExceed
    /// (50910) and FeedFoodLevelLimmit (50914).
    /// </summary>
    public static int ConfirmExceed = 50911;
    public static int ConfirmExceedHasTrainPet = 50912;
    public static int ReinforceReachmax = 50913;
    /// <summary>
    /// 50202 and 50203 follow PetBackpackSpaceNotEnough (50201), and 50256 and 50257 follow
    /// GetRewardMessage5 (50255).
    /// </summary>
    public static int ReachLimit = 50202;
    public static int OverLimitResourceWillSendToMailBox = 50203;
    public static int GetLetterAndResourceIsOverLimit = 50256;
    public static int GetAllLetterAndResourceIsOverLimit = 50257;
    public static int ReachLimitWarningAndNoBuying = 50561;
    public static int PetExpansionNotActiveYet = 50563;
    public static int PetExpansionCantExpansionAnymore = 50564;
    public static int PetExpansionNotEnought = 50565;
    public static int PetExpansionConfirmMsg = 50566;
    /// <summary>
    /// Constants resume here.
    /// </summary>
    public const int SomeOfPlayerResourceReachMaxCountAndWillSendLetter = 60104;
    /// <summary>
    /// 70001 to 70003 are consecutive.
    /// </summary>
    public const int Acc_Lock = 70001;
    public const int Connection_ReLogining = 70002;
    public const int Connection_Try_ReLogin = 70003;
    // Prompts of VipService, PlayerPetService and the skill upgrade: the same text as the
    // constant named beside it where one exists, else the free id next to its neighbours.
    public const int BuyActionPoint = CostGemGainAp;
    /// <summary>
    /// Aliases are evaluated at compile time, so BuyArenaTicket is 50656 and moves with
    /// CostGemGainAt if that value changes.
    /// </summary>
    public const int BuyArenaTicket = CostGemGainAt;
    public const int GemNotEnough = GemNotEnoughAndGoGemStore;
    /// <summary>
    /// GemNotEnough, Not_enough_Gem_for_Pet_Reinforce and GemNotEnoughAndGoGemStore all resolve to
    /// 50552.
    /// </summary>
    public const int Not_enough_Gem_for_Pet_Reinforce = GemNotEnoughAndGoGemStore;
    /// <summary>
    /// Both aliases here resolve to CoinNotEnough, 50553.
    /// </summary>
    public const int Not_Enough_Gold_For_No_Transform_Stage_3 = CoinNotEnough;
    public const int CanNotUpSkillNoCoin = CoinNotEnough;
    /// <summary>
    /// ReachLimitWarning resolves to ArriveBuyLimit, 163.
    /// </summary>
    public const int ReachLimitWarning = ArriveBuyLimit;
    /// <summary>
    /// These two resolve to 50452 and 50463.
    /// </summary>
    public const int ReachMaxiumPurchasedChallengeTimes = ReachedEliteMaximumNumberOfPurchases;
    public const int ReachMaxiumPurchasedChallengeTimesByNoVip = NoneVIP_ReachedMaximumNumberOfPurchases;
    /// <summary>
    /// The ids from here on are literals. 50102 follows FunctionIsNotOpen (50101), 50461 and 50462
    /// fill the gap before 50463, 50466 and 50467 follow 50465, and 50562 sits between 50561 and
    /// 50563.
    /// </summary>
    public const int CanNotOpenFunctionAndShowLevel = 50102;
    public const int ResetChallengeNumber = 50461;
    public const int BuyEliteTrialChallengeNumber = 50462;
    public const int ReachMaxiumPurchasedChallengeTimesByVip = 50466;
    public const int ContinuityRaidsBuyRight = 50467;
    public const int ReachLimitWarningAndNoVip = 50562;
}
