/*
 * Drives a pop-up of eleven sort buttons for pet lists. Picking a button highlights it, updates
 * the label on the parent board's Sort_Btn, reports the matching SortType through OnSort and hides
 * the panel; sorting itself is left to whoever subscribes. InitSortTitle sets the same highlight
 * and label from a SortType without raising OnSort. The comparer classes order MonsterData, one
 * per sort criterion, through PetComparer's CustomCompare override.
 */
using Cyterix;

/// <summary>
/// 使用 : 用來排序怪獸, 包含了排序按鈕.
/// 另外 BaseUI一定要是Button. 表格背景最外層
/// </summary>
public class SortButtonComp : CyterixComponent
{
    public delegate void OnSortFunPtr(SortType sortType);
    /// <summary>
    /// A single subscriber slot; ListBoxSort calls it only when it is set, and this class never
    /// sorts by itself.
    /// </summary>
    public OnSortFunPtr OnSort;

    BaseUI mUI;
    Button mSortButtonBackGroundButton;
    EditText mSortEdtiText;
    /// <summary>
    /// Eleven buttons, looked up with GetSortButtonName(1) to (11) and stored at indices 0 to 10.
    /// </summary>
    static int mSortMethodCount = 11;
    Button[] mSortButtons = new Button[mSortMethodCount];
    /// <summary>
    /// The currently highlighted button; it starts as the last one in mSortButtons.
    /// </summary>
    Button mNowSortButton;
    Button mSortSelectButton;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        // The component's BaseUI must be a Button, since the backdrop click handler is attached
        // through this cast.
        mSortButtonBackGroundButton = mUI as Button;
        mSortButtonBackGroundButton.OnMouseClick = OnSortButtonBackGroundButtonClick;

        for (int i = 0; i < mSortMethodCount; i++)
        {
            mSortButtons[i] = mSortButtonBackGroundButton.GetChild(NameConvention.GetSortButtonName(i+1)) as Button;
            mSortButtons[i].OnMouseClick = OnSortButtonsClick;
        }

        mNowSortButton = mSortButtons[mSortButtons.Length - 1];

        // The Sort_Btn and its label sit on the parent's Board_Image; they are wired only when the
        // parent has a BaseUI.
        BaseUI parentUI = mUI.transform.parent.GetComponent<BaseUI>();

        if (parentUI != null)
        {
            mSortSelectButton = parentUI.GetChild("Board_Image/Sort_Btn") as Button;
            mSortSelectButton.OnMouseClick = OnSortSelectButtonClick;
            mSortEdtiText = mSortSelectButton.GetChild("SortBtn_EditText") as EditText;
        }
    }

   protected override void OnInit()
   {
   }

    protected override void OnCompDestroy()
    {
    }

    void OnSortButtonBackGroundButtonClick(Button button)
    {
        // A click on the backdrop only hides the panel; the sort stays as it was.
        mUI.IsVisible = false;
    }

    private void OnSortButtonsClick(Button btn)
    {
        // Choosing the button that is already highlighted just closes the panel, so OnSort is not
        // raised for an unchanged choice.
        if (mNowSortButton == btn)
        {
            mUI.IsVisible = false;
            return;
        }
        // The old button gets hover_focus_enter and the new one hover_focus_leave; InitSortTitle
        // uses the same pair for the same purpose.
        mNowSortButton.PlayEffectAnimation(GuiState.hover_focus_enter);
        mNowSortButton = btn;
        btn.PlayEffectAnimation(GuiState.hover_focus_leave);
        // The choice is keyed on the GameObject name, so a button whose name matches no case gets
        // no OnSort call and no label change, though the highlight and hiding still happen.
        switch (btn.gameObject.name)
        {
            case "Sort1_Button":
                ListBoxSort(SortType.Rank);
                mSortEdtiText.TextId = TextConfig.SortRank;
                break;
            case "Sort2_Button":
                ListBoxSort(SortType.Hp);
                mSortEdtiText.TextId = TextConfig.SortHp;
                break;
            case "Sort3_Button":
                ListBoxSort(SortType.Star);
                mSortEdtiText.TextId = TextConfig.SortStar;
                break;
            case "Sort4_Button":
                ListBoxSort(SortType.Atk);
                mSortEdtiText.TextId = TextConfig.SortAtk;
                break;
            case "Sort5_Button":
                ListBoxSort(SortType.Lv);
                mSortEdtiText.TextId = TextConfig.SortLevel;
                break;
            case "Sort6_Button":
                ListBoxSort(SortType.Matk);
                mSortEdtiText.TextId = TextConfig.SortMatk;
                break;
            case "Sort7_Button":
                ListBoxSort(SortType.Element);
                mSortEdtiText.TextId = TextConfig.SortElement;
                break;
            case "Sort8_Button":
                ListBoxSort(SortType.Def);
                mSortEdtiText.TextId = TextConfig.SortDef;
                break;
            case "Sort9_Button":
                ListBoxSort(SortType.Race);
                mSortEdtiText.TextId = TextConfig.SortRace;
                break;
            case "Sort10_Button":
                ListBoxSort(SortType.Speed);
                mSortEdtiText.TextId = TextConfig.SortSpd;
                break;
            case "Sort11_Button":
                ListBoxSort(SortType.GetTime);
                mSortEdtiText.TextId = TextConfig.SortTime;
                break;
        }
        mUI.IsVisible = false;
    }

    void OnSortSelectButtonClick(Button btn)
    {
        // The panel is brought up from Sort_Btn by its hover_focus_enter animation; every way out
        // sets IsVisible to false.
        mUI.PlayEffectAnimation(GuiState.hover_focus_enter);
    }

    void ListBoxSort(SortType sortType)
    {
        if (OnSort != null)
        {
            OnSort(sortType);
        }
    }

    public void InitSortTitle(SortType petSortType)
    {
        // Relies on SortType values starting at 1 in button order: value n highlights
        // mSortButtons[n - 1], so value 3 selects index 2. Unlike a click, it does not raise
        // OnSort.
        int index = (int)petSortType;
        mNowSortButton.PlayEffectAnimation(GuiState.hover_focus_enter);
        mNowSortButton = mSortButtons[index - 1];
        mSortButtons[index - 1].PlayEffectAnimation(GuiState.hover_focus_leave);
        switch (petSortType)
        {
            case SortType.GetTime:
                mSortEdtiText.TextId = TextConfig.SortTime;
                break;
            case SortType.Atk:
                mSortEdtiText.TextId = TextConfig.SortAtk;
                break;
            case SortType.Def:
                mSortEdtiText.TextId = TextConfig.SortDef;
                break;
            case SortType.Element:
                mSortEdtiText.TextId = TextConfig.SortElement;
                break;
            case SortType.Hp:
                mSortEdtiText.TextId = TextConfig.SortHp;
                break;
            case SortType.Lv:
                mSortEdtiText.TextId = TextConfig.SortLevel;
                break;
            case SortType.Matk:
                mSortEdtiText.TextId = TextConfig.SortMatk;
                break;
            case SortType.Race:
                mSortEdtiText.TextId = TextConfig.SortRace;
                break;
            case SortType.Rank:
                mSortEdtiText.TextId = TextConfig.SortRank;
                break;
            case SortType.Speed:
                mSortEdtiText.TextId = TextConfig.SortSpd;
                break;
            case SortType.Star:
                mSortEdtiText.TextId = TextConfig.SortStar;
                break;
        }
    }
}

// The same six comparers stand in PetComparer.cs, which callers use; this set (current stats, Rare) stays in its own namespace.
namespace SortButtonComparers {
/// <summary>
/// Compares y with x, so x with the higher CurAtk gives a negative result: x 120 and y 90 give
/// 90.CompareTo(120) = -1, a descending order. DefComparer, HpComparer, MatkComparer and
/// SpeedComparer do the same with their stats.
/// </summary>
public class AtkComparer : PetComparer
{
    public static readonly AtkComparer Instance = new AtkComparer();
    protected override int CustomCompare(MonsterData x, MonsterData y)
    {
        return y.petData.CurAtk.CompareTo(x.petData.CurAtk);
    }

    public AtkComparer()
    { }
}

public class DefComparer : PetComparer
{
    public static readonly DefComparer Instance = new DefComparer();
    protected override int CustomCompare(MonsterData x, MonsterData y)
    {
        return y.petData.CurDef.CompareTo(x.petData.CurDef);
    }

    public DefComparer()
    { }
}

public class HpComparer : PetComparer
{
    public static readonly HpComparer Instance = new HpComparer();
    protected override int CustomCompare(MonsterData x, MonsterData y)
    {
        return y.petData.CurHp.CompareTo(x.petData.CurHp);
    }

    public HpComparer()
    { }
}
/// <summary>
/// Higher Level first, by the same y-with-x comparison.
/// </summary>
public class LvComparer : PetComparer
{
    public static readonly LvComparer Instance = new LvComparer();
    protected override int CustomCompare(MonsterData x, MonsterData y)
    {
        return y.petData.Level.CompareTo(x.petData.Level);
    }

    public LvComparer()
    { }
}

public class MatkComparer : PetComparer
{
    public static readonly MatkComparer Instance = new MatkComparer();
    protected override int CustomCompare(MonsterData x, MonsterData y)
    {
        return y.petData.CurMatk.CompareTo(x.petData.CurMatk);
    }

    public MatkComparer()
    { }
}

/// <summary>
/// Element and race compare x with y, an ascending order, unlike the stat comparers.
/// </summary>
public class ElementComparer : PetComparer
{
    public static readonly ElementComparer Instance = new ElementComparer();
    protected override int CustomCompare(MonsterData x, MonsterData y)
    {
        return x.petData.PetRow.element.CompareTo(y.petData.PetRow.element);
    }

    public ElementComparer()
    { }
}

public class RaceComparer : PetComparer
{
    public static readonly RaceComparer Instance = new RaceComparer();
    protected override int CustomCompare(MonsterData x, MonsterData y)
    {
        return x.petData.PetRow.race.CompareTo(y.petData.PetRow.race);
    }

    public RaceComparer()
    { }
}

public class SpeedComparer : PetComparer
{
    public static readonly SpeedComparer Instance = new SpeedComparer();
    protected override int CustomCompare(MonsterData x, MonsterData y)
    {
        return y.petData.CurSpeed.CompareTo(x.petData.CurSpeed);
    }

    public SpeedComparer()
    { }
}

/// <summary>
/// Higher Rare first.
/// </summary>
public class RankComparer : PetComparer
{
    public static readonly RankComparer Instance = new RankComparer();
    protected override int CustomCompare(MonsterData x, MonsterData y)
    {
        return y.petData.Rare.CompareTo(x.petData.Rare);
    }

    public RankComparer()
    { }
}
}

/// <summary>
/// Declared after the namespace block closes, so it and TimeComparer sit in the global namespace;
/// higher StarLevel first.
/// </summary>
public class StarComparer : PetComparer
{
    public static readonly StarComparer Instance = new StarComparer();
    protected override int CustomCompare(MonsterData x, MonsterData y)
    {
        return y.petData.StarLevel.CompareTo(x.petData.StarLevel);
    }

    public StarComparer()
    { }
}

/// <summary>
/// Ascending PlayerPetID: lower ids come first.
/// </summary>
public class TimeComparer : PetComparer
{
    public static readonly TimeComparer Instance = new TimeComparer();
    protected override int CustomCompare(MonsterData x, MonsterData y)
    {
        return x.petData.PlayerPetID.CompareTo(y.petData.PlayerPetID);
    }

    public TimeComparer()
    { }
}
