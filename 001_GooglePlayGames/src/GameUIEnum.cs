using Cyterix;

// Small ids the game's screens pass to the GUI, the text table and the services: GUI event
// indexes (1 shows, 2 hides, as the literal calls beside them use), text ids, and GuiState
// values of layouts made in the editor.

#region GUI event indexes
/// <summary>
/// Index of a visibility GUI event: left brings a screen in, right takes it out.
/// </summary>
public enum EPositiveTransition
{
    LEFT = 1,
    RIGHT = 2,
}

public enum eGuiEvent
{
    OnAddUI = 1,
    OnRemoveUI = 2,
}

public class GuiPanel
{
    public enum PanelCmd
    {
        OPEN = 1,
        CLOSE = 2,
    }
}

/// <summary>
/// Hide and show indexes of MenuMainUIComp.ChangePage for the side menu and the top bar.
/// </summary>
public enum MenuPanelViewType
{
    Left = 2,
}

public enum BarPanelViewType
{
    top = 1,
}

/// <summary>
/// Hide and show indexes that MainFunctionUIComp hands to MenuMainUIComp.SaveAndChangePage.
/// </summary>
public static class AudioCueID
{
    public const int AudioBankID1 = 1;
    public const int CueID2 = 2;
    public const int AudioBankID3 = 3;
}

public enum AddJoinState
{
    AddAndEnable = 1,
    AddAndDisable = 2,
    Remove = 3,
}

/// <summary>
/// The promotions list item's Close: the ActiveAdsUIVisible_Event index that hides the list (1 is
/// ActiveAdService's show).
/// </summary>
public enum ActiveAdsEventType
{
    OnRefreshDataAndUIVisible = 2,
}

public enum BossTotalState
{
    UltraSkillCasting = 1,
}

/// <summary>
/// Event_SetUIVisible index while an ultra skill plays (1 shows, 2 hides the battle UI).
/// </summary>
public enum MainUISetZoomType
{
    PlayUltraSkill = 4,
}

/// <summary>
/// GUI event names passed to GuiService.TriggerGuiEvent.
/// </summary>
public static class GuiEventType
{
    public const string PlayerInformationVisible_Event = "PlayerInformationVisible_Event";
    public const string ActiveAdsUIVisible_Event = "ActiveAdsUIVisible_Event";
}
#endregion

#region Text ids
public static class TextForMatType
{
    public const int TextForMat_552 = 552;
    public const int TextForMat_553 = 553;
    public const int TextForMat_569 = 569;
    public const int TextForMat_570 = 570;
    public const int TextForMat_571 = 571;
    public const int TextForMat_572 = 572;
    public const int TextForMat_573 = 573;
    public const int TextForMat_579 = 579;
    public const int PetTeamIndex = 365;
    public const int ArenaTeamIndex = 366;
    public const int DriectText_ArenaTeamNumberShort = 50351;
}

/// <summary>
/// The same texts pet.row's tip uses: race names from 747 (race 1), element names from 741
/// (element 0), and the "[element : race] grade" format 331.
/// </summary>
public static class stringKey
{
    public const int SYS_PetGradeDescriptionFormat = 331;
    public const int SYS_enemy_ElementType_1 = 741;
    public const int SYS_enemy_SquadType_1 = 747;
}

/// <summary>
/// Texts of the deposit list: MessageNNN is text 600 + NNN.
/// </summary>
public enum MessageText
{
    Message008 = 608,
    Message009 = 609,
    Message010 = 610,
    Message011 = 611,
    Message012 = 612,
    Message014 = 614,
    Message016 = 616,
}

public static class Language
{
    /// <summary>
    /// The nickname checks use TextConfig's NameWordNumLimt, NameSpecialWordLimt and
    /// NameContainBadWord texts; text 0 is empty.
    /// </summary>
    public enum UI
    {
        Lang_Empty = 0,
        Lang_NickNameLengthError = TextConfig.NameWordNumLimt,
        Lang_NickNameIllegalWord = TextConfig.NameSpecialWordLimt,
        Lang_NickNameSensitiveWord = TextConfig.NameContainBadWord,
        Lang_ChangeNickNameAskText = 50302,
    }
}
#endregion

#region Game values
/// <summary>
/// gashapon.row.priority_type values whose free draw revises the probabilities: the free draws'
/// resources (ResourceType.normal_free_gashapon, advance_free_gashapon).
/// </summary>
public enum PriorityType
{
    Normal_Point_Free_Prob_Revise = 12,
    Advance_Point_Free_Prob_Revise = 13,
}

/// <summary>
/// Base of a gashapon result button's CustomValue: value / 100 is the kind, value % 100 the slot.
/// </summary>
public enum ResultType
{
    Monster = 0,
    Item = 100,
}

/// <summary>
/// reward_id of a letter whose reward_type is ItemType.text.
/// </summary>
public enum ItemTextType
{
    FP = 1,
}

/// <summary>
/// The resource id NameConvention.GetResourceValue is given for a price.
/// </summary>
public enum ResourceValueNameType
{
    SkillLevelUp = 2,
}

/// <summary>
/// Teach dialog groups (TeachDialogService.OpenTeachDialog group_id) opened by a function.
/// </summary>
public static class eTEACH_DIALOG_FUNCTION_TYPE
{
    public const int SOCIAL_STATE = 1;
}

/// <summary>
/// Resource groups that the game's own effects are loaded into.
/// </summary>
public static class GameResourceType
{
    public const ResourceGroupService.ResourceGroup TamePetFlowerParticle = ResourceGroupService.ResourceGroup.Fx;
}

public class PetBattleService
{
    /// <summary>
    /// Keys of PlayerData's equipped pet list.
    /// </summary>
    public enum eBattlePosition
    {
        bpPet1p = 1,
        bpPet2p = 2,
    }
}
#endregion

#region GuiState of editor layouts
/// <summary>
/// GuiState values of the trace-pet game's layout.
/// </summary>
public enum TracePetUI
{
    READY_COUNT_DOWN_FINISH = 20001,
    GAME_END_APPEAR = 20002,
    FADEOUT_CLOSE = 20003,
    EVALUATION_1 = 20011,
}

/// <summary>
/// GuiState values of layouts made with the adventure editor: intro animations are numbered up
/// from LayoutIntroBegin, None marks "no animation".
/// </summary>
public static class EditorGuiState
{
    public const GuiState None = (GuiState)(-1);
    public const GuiState LayoutIntroBegin = (GuiState)21000;
}
#endregion
