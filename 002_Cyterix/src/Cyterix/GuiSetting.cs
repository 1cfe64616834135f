/*
 * Declares the GUI layer and GUI state numbers. GuiLayer runs from InGame 0 to LoadingBar 13, with
 * None at -1 and extra names that only reuse those values. GuiState holds twelve built-in states,
 * fifty custom slots and then the named states, whose numbers are built in chains. Every explicit
 * value is an earlier member plus an offset, so inserting a member anywhere moves every member
 * after it, while appending at the end moves none.
 */
using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// Only InGame through LoadingBar take new numbers, in declaration order; every name after
    /// LoadingBar equals one of them, so LoadingBar's 13 stays the highest value.
    /// </summary>
    public enum GuiLayer
    {
        /// <summary>
        /// None is -1 rather than 0, so default(GuiLayer), as in an unassigned field, is InGame and
        /// not None.
        /// </summary>
        None = -1,
        /// <summary>
        /// 游戏内
        /// </summary>
        InGame = 0,
        /// <summary>
        /// 背景
        /// </summary>
        Back,
        /// <summary>
        /// 中层(主背景面板)
        /// </summary>
        Middle,
        /// <summary>
        /// 主面板
        /// </summary>
        Main,
        /// <summary>
        /// 信息面板
        /// </summary>
        Info,
        /// <summary>
        /// 顶层
        /// </summary>
        Top,
        /// <summary>
        /// 永久最高
        /// </summary>
        AlwaysOnTop,
        /// <summary>
        /// 消息类型 第一层
        /// </summary>
        Message,
        /// <summary>
        /// 消息类型 第二层
        /// </summary>
        Message_1,
        /// <summary>
        /// 消息类型 第三层
        /// </summary>
        Message_2,
        /// <summary>
        /// 游戏内消息层
        /// </summary>
        GameMessage,
        /// <summary>
        /// 游戏内消息层
        /// </summary>
        TopGameMessage,
        /// <summary>
        /// 提示层
        /// </summary>
        Tooltip,
        /// <summary>
        /// 加载栏
        /// </summary>
        LoadingBar,

        /// <summary>
        /// Other names the game uses for the layers above. UI_BG and Widget are the first UI
        /// layer: layers below them draw on GUI camera layer 0, the rest on layer 1.
        /// </summary>
        UI_BG = Back,
        Widget = Back,
        /// <summary>
        /// Static is 2, the same value as Middle.
        /// </summary>
        Static = Middle,
        /// <summary>
        /// Normality, GuiLayerOne and UI1 all equal Main, 3. Because several names share one value,
        /// ToString() on 3 may return any of them, so compare layers by value, not by name.
        /// </summary>
        Normality = Main,
        GuiLayerOne = Main,
        UI1 = Main,
        /// <summary>
        /// Event_Info and Dynamic are both 4, Info's value.
        /// </summary>
        Event_Info = Info,
        Dynamic = Info,
        /// <summary>
        /// Front, Effect and top_layer are all 5, so at run time they cannot be told apart from
        /// Top.
        /// </summary>
        Front = Top,
        Effect = Top,
        top_layer = Top,
        /// <summary>
        /// GUI_LAYER_POPUP_TOP is 7, the value of Message.
        /// </summary>
        GUI_LAYER_POPUP_TOP = Message,
    }

    /// <summary>
    /// Values follow position, from enter at 0 to update at 11, so default(GuiState), as in an
    /// unset field, is enter.
    /// </summary>
    public enum GuiState
    {
        /// <summary>
        /// 页面进入
        /// </summary>
        enter,
        /// <summary>
        /// 页面退出
        /// </summary>
        exit,
        /// <summary>
        /// 页面离开
        /// </summary>
        leave,
        /// <summary>
        /// 正常
        /// </summary>
        normal,
        /// <summary>
        /// 悬停
        /// </summary>
        hover,
        /// <summary>
        /// 激活
        /// </summary>
        active,
        /// <summary>
        /// 聚焦
        /// </summary>
        focus,
        /// <summary>
        /// 禁用
        /// </summary>
        disable,
        /// <summary>
        /// 点击
        /// </summary>
        click,
        /// <summary>
        /// 显示
        /// </summary>
        show,
        /// <summary>
        /// 隐藏
        /// </summary>
        hide,
        /// <summary>
        /// 更新
        /// </summary>
        update,
        /// <summary>
        /// custom_n is 11 + n, so custom_01 is 12 and custom_20 is 31.
        /// </summary>
        custom_01,
        custom_02,
        custom_03,
        custom_04,
        custom_05,
        custom_06,
        custom_07,
        custom_08,
        custom_09,
        custom_10,
        custom_11,
        custom_12,
        custom_13,
        custom_14,
        custom_15,
        custom_16,
        custom_17,
        custom_18,
        custom_19,
        custom_20,
        custom_21,
        custom_22,
        custom_23,
        custom_24,
        custom_25,
        custom_26,
        custom_27,
        custom_28,
        custom_29,
        custom_30,
        custom_31,
        custom_32,
        custom_33,
        custom_34,
        custom_35,
        custom_36,
        custom_37,
        custom_38,
        custom_39,
        custom_40,
        custom_41,
        custom_42,
        custom_43,
        custom_44,
        custom_45,
        custom_46,
        custom_47,
        custom_48,
        custom_49,
        /// <summary>
        /// custom_50 is 61; the named states begin at 62 with ACTIVE.
        /// </summary>
        custom_50,

        /// <summary>
        /// The states the game's layouts name, appended after custom_50 so every value above keeps
        /// its number. A state the code uses as a base (GuiState.X + n) owns the 64 values from it,
        /// so the next member starts 64 later; numbered states (STATE_00, Effect_Change_12, G12 ...)
        /// sit at their number's offset from the first one, so X_00 + n is X_0n. Enable is the state
        /// right after Disable (Disable + 1 is the "on" state).
        /// </summary>
        ACTIVE,
        /// <summary>
        /// Names that differ only in case are separate members: active is 5, ACTIVE is 62 and
        /// Active is 63, so a name looked up by string must keep its exact case.
        /// </summary>
        Active,
        active_visible_enter,
        AddItem_EatPrint,
        AdListItemInfoClear,
        /// <summary>
        /// AdListItemNum9 is AdListItemInfoClear (66) + 64 = 130, and AdListItemNum12 is 133.
        /// </summary>
        AdListItemNum9 = AdListItemInfoClear + 64,
        AdListItemNum12 = AdListItemNum9 + 3,
        /// <summary>
        /// 197 is 133 + 64: the 64-value gap counts from the last member of the block,
        /// AdListItemNum12, not from its base AdListItemNum9 at 130.
        /// </summary>
        AdListMissionTypeoption = AdListItemNum12 + 64,
        AdNewPageEffectInTween = AdListMissionTypeoption + 64,
        AdNewPageEffectOutTween,
        AdNewStarCount3,
        /// <summary>
        /// AdventureButtonEnd is AdNewStarCount3 (263) + 64 = 327.
        /// </summary>
        AdventureButtonEnd = AdNewStarCount3 + 64,
        AdvSceneGuiStateUpdate,
        AppearanceToDisappear = AdvSceneGuiStateUpdate + 64,
        AttackWillDefense,
        back,
        Background_Image,
        bar_hexagon_enter,
        BATTLE_MENU_BGM_CLOSE,
        BATTLE_MENU_BGM_OPEN,
        BATTLE_MENU_SOUND_CLOSE,
        BATTLE_MENU_SOUND_OPEN,
        BATTLE_SIGHT_BUTTON_MONSTER_SMALL,
        BoonItemBg_Normal = BATTLE_SIGHT_BUTTON_MONSTER_SMALL + 64,
        BoonItemBg_Promotion,
        BoxDisSelectedToSelected,
        BoxSelectedToDisSelected,
        break_NumberShow,
        BreedEvolutionUI,
        buff,
        ClearTimerFadeOut,
        /// <summary>
        /// CLOSE, Close and close are three distinct values: 473, 474 and 475.
        /// </summary>
        CLOSE,
        Close,
        close,
        Closed,
        CloseEffect,
        coop_skill,
        CoopSkillLookBack,
        Dead = CoopSkillLookBack + 64,
        Default,
        DevilWizard_Big,
        DIALOG = DevilWizard_Big + 64,
        DifferentPlay,
        /// <summary>
        /// Disable is 611 and DisabledFlash is 675, which leaves 612 to 674 for Disable-based
        /// values such as Enable.
        /// </summary>
        Disable,
        DisabledFlash = Disable + 64,
        /// <summary>
        /// DisabledFlashReverse is 675 + 64 = 739; DisappearanceComplete has no explicit value and
        /// follows at 740.
        /// </summary>
        DisabledFlashReverse = DisabledFlash + 64,
        DisappearanceComplete,
        DisappearanceToAppearance = DisappearanceComplete + 64,
        DOWN,
        Down,
        earth,
        /// <summary>
        /// effect_0 is earth (807) + 64 = 871, so effect_1 to effect_3 are 872 to 874.
        /// </summary>
        effect_0 = earth + 64,
        effect_1 = effect_0 + 1,
        effect_2 = effect_0 + 2,
        effect_3 = effect_0 + 3,
        /// <summary>
        /// Effect_Change_12 is 874 + 64 = 938, and Effect_Change_n is 926 + n, so Effect_Change_21
        /// is 947.
        /// </summary>
        Effect_Change_12 = effect_3 + 64,
        Effect_Change_13 = Effect_Change_12 + 1,
        Effect_Change_14 = Effect_Change_12 + 2,
        Effect_Change_15 = Effect_Change_12 + 3,
        Effect_Change_16 = Effect_Change_12 + 4,
        Effect_Change_17 = Effect_Change_12 + 5,
        Effect_Change_18 = Effect_Change_12 + 6,
        /// <summary>
        /// Effect_Change_19 and _20 have no name, yet 945 and 946 remain valid GuiState values;
        /// ToString() on them returns the number.
        /// </summary>
        Effect_Change_21 = Effect_Change_12 + 9,
        Effect_Change_22 = Effect_Change_12 + 10,
        Effect_Change_23 = Effect_Change_12 + 11,
        Effect_Change_24 = Effect_Change_12 + 12,
        Effect_Change_25 = Effect_Change_12 + 13,
        Effect_Change_26 = Effect_Change_12 + 14,
        Effect_Change_27 = Effect_Change_12 + 15,
        Effect_Change_28 = Effect_Change_12 + 16,
        Effect_Change_29 = Effect_Change_12 + 17,
        Effect_Change_30 = Effect_Change_12 + 18,
        Effect_Change_31 = Effect_Change_12 + 19,
        Effect_Change_32 = Effect_Change_12 + 20,
        Effect_Change_33 = Effect_Change_12 + 21,
        /// <summary>
        /// EffectPlay_2_0 is Effect_Change_33 (959) + 64 = 1023.
        /// </summary>
        EffectPlay_2_0 = Effect_Change_33 + 64,
        EffectPlay_2_1 = EffectPlay_2_0 + 1,
        /// <summary>
        /// element_metal and the three members after it each sit 64 above the member before: 1088,
        /// 1152, 1216, and EmptyBack at 1280.
        /// </summary>
        element_metal = EffectPlay_2_1 + 64,
        element_None = element_metal + 64,
        EliteMissionsStar = element_None + 64,
        EmptyBack = EliteMissionsStar + 64,
        EmptyFront,
        /// <summary>
        /// Enable is 612, a value inside Disable's 64-value range, not next to EmptyFront at 1281.
        /// </summary>
        Enable = Disable + 1,
        /// <summary>
        /// The explicit EmptyFront + 1 (1282) is needed: left implicit, this member would follow
        /// Enable and take 613, inside Disable's range.
        /// </summary>
        Enter_Expression_Boss = EmptyFront + 1,
        Enter_Expression_Moster_Max,
        Enter_Expression_Pet_Max = Enter_Expression_Moster_Max + 64,
        Enter_SpeakBubble = Enter_Expression_Pet_Max + 64,
        Enter_SpeakBubble_Monster,
        EquipItem_Common = Enter_SpeakBubble_Monster + 64,
        EquipItem_Rare,
        EquipItem_SRare,
        Event_11,
        /// <summary>
        /// Event_11 is 1479, so Event_12, _13 and _15 are 1480, 1481 and 1483; 1482 has no name.
        /// </summary>
        Event_12 = Event_11 + 1,
        Event_13 = Event_11 + 2,
        Event_15 = Event_11 + 4,
        /// <summary>
        /// Exceed_Idle is Event_15 + 64 = 1547, which is 68 above Event_11.
        /// </summary>
        Exceed_Idle = Event_15 + 64,
        Exceed_Open,
        Exit,
        ExitComplete,
        FantasyWorld,
        FeedItem_level_a,
        FeedItem_level_n,
        FeedItem_level_s,
        Flyback,
        Focus,
        FocusRelease,
        Forbid,
        FromMouseToSkillBarPosition,
        /// <summary>
        /// G12 is 1560; G14, G21 and G23 are 1562, 1569 and 1571.
        /// </summary>
        G12,
        G14 = G12 + 2,
        G21 = G12 + 9,
        G23 = G12 + 11,
        GashaponBgIn = G23 + 64,
        GashaponBgOut,
        GashaponGettingResultImage_0,
        GashaponMainUIIn = GashaponGettingResultImage_0 + 64,
        GashaponPanelClose,
        Gate_unlocked,
        GreenSquareIn = Gate_unlocked + 64,
        GUI_STATE_SHOW01,
        GUI_STATE_SHOW02 = GUI_STATE_SHOW01 + 1,
        GUI_STATE_SHOW03 = GUI_STATE_SHOW01 + 2,
        /// <summary>
        /// GuiState_Preallocate0 is GUI_STATE_SHOW03 (1770) + 64 = 1834, and Preallocate1 to 3 are
        /// 1835 to 1837.
        /// </summary>
        GuiState_Preallocate0 = GUI_STATE_SHOW03 + 64,
        GuiState_Preallocate1 = GuiState_Preallocate0 + 1,
        GuiState_Preallocate2 = GuiState_Preallocate0 + 2,
        GuiState_Preallocate3 = GuiState_Preallocate0 + 3,
        /// <summary>
        /// Hide is 1837 + 64 = 1901, a different member from the built-in hide at 10.
        /// </summary>
        Hide = GuiState_Preallocate3 + 64,
        HideAndCloseMainUIState,
        HideAndCloseNormalityUIAndMainUIState,
        HideAndCloseNormalityUIState,
        HideAndShowMainUIState,
        HideAndShowNormalityUIAndMainUIState,
        HideAndShowNormalityUIState,
        HideNormalityState,
        HideState,
        Hover,
        hover_focus_enter,
        hover_focus_leave,
        Human_world,
        Idle,
        IdleDefault,
        IMAGE_BONUS_DOWN,
        IMAGE_BONUS_STAR,
        IMAGE_BONUS_UP = IMAGE_BONUS_STAR + 64,
        IMAGE_NONE_BONUS,
        IMAGE_PET_NONE_SPECIAL_SKILL,
        IMAGE_PET_ONE_MAX_POINT,
        IMAGE_PET_SPECIAL_SKILL = IMAGE_PET_ONE_MAX_POINT + 64,
        INPUT_CODE_INVITED,
        INPUT_CODE_INVITER,
        INVITE_GIFT_ICON_ITEM_GRAY,
        INVITE_GIFT_ICON_ITEM_HIGH_LIGHT,
        Item,
        ITEM_ICON_GRAY,
        ITEM_ICON_HIGH_LIGHT,
        ItemGridUi_Disable,
        ItemGridUi_Normal,
        /// <summary>
        /// ItemGridUi_Normal2 is ItemGridUi_Normal (2057) + 64 = 2121.
        /// </summary>
        ItemGridUi_Normal2 = ItemGridUi_Normal + 64,
        ItemGridUi_Use,
        JACK_UP,
        LayoutPlay,
        LevelNum1,
        LevelNum2,
        LoadFinish,
        LoadReset,
        LoadReset2,
        LoadReset2Delay,
        Lock,
        magic,
        mainPet,
        MaintancePanel,
        MenuMonsterTrainElementType1,
        MenuMonsterTrainSkillUpgradeEffect1 = MenuMonsterTrainElementType1 + 64,
        MenuMonsterTrainSkillUpgradeEffect2,
        MenuMonsterTrainSkillUpgradeItemEffectTypeUpgradeBtn,
        MenuMonsterTrainSkillUpgradeSealEffect,
        MenuMonsterTrainSkillUpgradeType1,
        MESSAGE_BOX_SKIN_BASE = MenuMonsterTrainSkillUpgradeType1 + 64,
        MESSAGE_BOX_SKIN_HIDE,
        MESSAGE_BOX_SKIN_REFRESH,
        MESSAGE_BOX_SKIN_ROW_1,
        /// <summary>
        /// MESSAGE_BOX_SKIN_SHOW is MESSAGE_BOX_SKIN_ROW_1 (2270) + 64 = 2334, apart from the other
        /// MESSAGE_BOX_SKIN values at 2267 to 2270.
        /// </summary>
        MESSAGE_BOX_SKIN_SHOW = MESSAGE_BOX_SKIN_ROW_1 + 64,
        MissionCount,
        MissionCount_finish,
        MissionPetIcon,
        MissionStar = MissionPetIcon + 64,
        ML = MissionStar + 64,
        MonsterPokedexUIVisible,
        MouseClick,
        MouseDown,
        MouseOver,
        MouseUp,
        Move,
        NE,
        /// <summary>
        /// None is 2473 here; unlike GuiLayer.None it is neither 0 nor negative, and the zero value
        /// is enter.
        /// </summary>
        None,
        NONE_MAX,
        /// <summary>
        /// Normal is NONE_MAX (2474) + 64 = 2538; the built-in normal is 3.
        /// </summary>
        Normal = NONE_MAX + 64,
        Normal_FadeInPlay,
        Normal_FadeOutPlay,
        Normalize,
        NormalSet,
        NormalState,
        NotEnought_Off = NormalState + 64,
        NotEnought_On,
        notLocked,
        NoVIPVisible_Image = notLocked + 64,
        OFF = NoVIPVisible_Image + 64,
        OK,
        OK_Button,
        ON,
        /// <summary>
        /// OPEN is ON (2740) + 64 = 2804, and Open follows at 2805.
        /// </summary>
        OPEN = ON + 64,
        Open,
        Opened,
        OpenEffect,
        OUT,
        Out,
        Over,
        P_LBS2MenuTransformIn,
        P_Menu2MainTransformIn,
        P_Menu2RankTransformIn,
        P_Menu2StoreTransformIn,
        P_MoneyBaoAutoIn,
        P_Rank2MenuTransformIn,
        PageButtonOff,
        PageButtonOn,
        Pet,
        PetBonusWindow,
        PetBreakState,
        PetDeathPlay = PetBreakState + 64,
        PetElementBg_Thunder_Big,
        PetFinishBreakState = PetElementBg_Thunder_Big + 64,
        PetInfoRace_0,
        PetSelect1 = PetInfoRace_0 + 64,
        /// <summary>
        /// Play is PetSelect1 (3015) + 64 = 3079.
        /// </summary>
        Play = PetSelect1 + 64,
        PlayerInfo_EquipField2,
        PlayerInfo_EquipField3,
        PopUpUIVisible,
        Press,
        race_1 = Press + 64,
        RACE_ICON_PUMPKIN = race_1 + 64,
        Rare_EquipA = RACE_ICON_PUMPKIN + 64,
        Rare_EquipBG_F0,
        Rare_EquipS,
        Rare_Reset,
        Rare_ResourceBG_G0,
        Rare_TameA,
        Rare_TameBG_E0,
        Rare_TameNon,
        Rare_TameS,
        Rare_TrainA,
        Rare_TrainBG_D0,
        Rare_TrainNon,
        Rare_TrainS,
        ReceiveNewPetWindow,
        ReceiveRewardWindow,
        RedSquareIn,
        Reinforce_Open = RedSquareIn + 64,
        ReinforceEndState,
        ReinforceNormalState,
        Release,
        Return,
        RightEffect,
        SacrificePetCount_1,
        Sale = SacrificePetCount_1 + 64,
        SaleOut,
        SamePlay,
        Select,
        SelectOff,
        SelectOn,
        SelfDefine1,
        /// <summary>
        /// SelfDefine1 is 3430, so SelfDefine2 is 3431 and SelfDefine4 to 6 are 3433 to 3435; 3432
        /// has no name.
        /// </summary>
        SelfDefine2 = SelfDefine1 + 1,
        SelfDefine4 = SelfDefine1 + 3,
        SelfDefine5 = SelfDefine1 + 4,
        SelfDefine6 = SelfDefine1 + 5,
        SetSkillIntoMouse = SelfDefine6 + 64,
        Show,
        /// <summary>
        /// Show is 3500, and Show2 is Show + 64 = 3564.
        /// </summary>
        Show2 = Show + 64,
        SHOW_LAYER1,
        ShowMeasurementCommon,
        ShowMeasurementCommonL,
        ShowMeasurementCommonLL,
        ShowNormalityState,
        ShowState,
        ShowStateNoSound,
        ShrinkZero,
        SignIn1,
        Special,
        SpecialRewardWindow = Special + 64,
        specifyPet,
        stage_0,
        Star0 = stage_0 + 64,
        StarCount1,
        /// <summary>
        /// STATE_00 is StarCount1 (3705) + 64 = 3769, so STATE_n is 3769 + n and STATE_10 is 3779.
        /// </summary>
        STATE_00 = StarCount1 + 64,
        STATE_01 = STATE_00 + 1,
        STATE_02 = STATE_00 + 2,
        STATE_04 = STATE_00 + 4,
        STATE_06 = STATE_00 + 6,
        STATE_10 = STATE_00 + 10,
        TalkSetting = STATE_10 + 64,
        TeamMemberButton_empty,
        TeamMemberButton_lock,
        TeamMemberButton_unlock,
        TrainGui_ExceedStep_2,
        /// <summary>
        /// TrainGui_ExceedStep_2 is 3847, so TrainGui_ExceedStep_n is 3845 + n: _5 is 3850 and _11
        /// is 3856, while steps 3 and 4 have no name.
        /// </summary>
        TrainGui_ExceedStep_5 = TrainGui_ExceedStep_2 + 3,
        TrainGui_ExceedStep_6 = TrainGui_ExceedStep_2 + 4,
        TrainGui_ExceedStep_7 = TrainGui_ExceedStep_2 + 5,
        TrainGui_ExceedStep_8 = TrainGui_ExceedStep_2 + 6,
        TrainGui_ExceedStep_9 = TrainGui_ExceedStep_2 + 7,
        TrainGui_ExceedStep_10 = TrainGui_ExceedStep_2 + 8,
        TrainGui_ExceedStep_11 = TrainGui_ExceedStep_2 + 9,
        /// <summary>
        /// TransactionArenaRefreshShow is 3856 + 64 = 3920.
        /// </summary>
        TransactionArenaRefreshShow = TrainGui_ExceedStep_11 + 64,
        TransactionArenaResourceShow,
        TransactionAutoRefreshShow,
        TransactionBuySuccessShow,
        TransactionRefreshShow,
        TransactionShopResourceShow,
        UI_GUI_STATE_ANIMTION,
        UI_GUI_STATE_GRAY,
        UI_SET_COLOR_SUB_TOP_BUTTOM,
        /// <summary>
        /// UI_SET_COLOR_SUB_TOP_BUTTOM_1 is 3928 + 64 = 3992, and _3 follows at 3993.
        /// </summary>
        UI_SET_COLOR_SUB_TOP_BUTTOM_1 = UI_SET_COLOR_SUB_TOP_BUTTOM + 64,
        UI_SET_COLOR_SUB_TOP_BUTTOM_3,
        ultra,
        UnitBg_Equip_Icon,
        UP,
        Up,
        VIP_FRAME_NOT_VIP,
        VIPVisible_Image,
        visible,
        warning,
        water,
        /// <summary>
        /// XS is water (4002) + 64 = 4066.
        /// </summary>
        XS = water + 64,
        YellowSquareIn,
        /// <summary>
        /// zoom_in_small_to_normal_enable is 4068, the largest GuiState value; members added after
        /// it get new numbers without moving any existing one.
        /// </summary>
        zoom_in_small_to_normal_enable,
    }
}
