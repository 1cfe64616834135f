/*
 * Shows, for five pet stats (hp, atk, matk, def, spd), a current value beside a changed value and
 * colors each stat's row by comparing the two. The constructor builds one PropertyUI per stat,
 * locating each row panel by the upper-cased enum name. ResetPropertyUI sets both values to the
 * same text, while SetChangedValue updates only the changed side. Types not among the five are
 * silently ignored.
 */
using Cyterix;
using CyterixSTL;

class PetPropertyChangedUIComp : CyterixComponent
{
    /// <summary>
    /// Read-only bundle of one stat's row panel and its current and changed value texts.
    /// </summary>
    struct PropertyUI
    {
        readonly BaseUI mUi;
        readonly EditText mCurrentValueText;
        readonly EditText mChangedValueText;

        public PropertyUI(BaseUI ui, EditText current, EditText changed)
        {
            mUi = ui;
            mCurrentValueText = current;
            mChangedValueText = changed;
        }

        public BaseUI Ui
        {
            get { return mUi; }
        }

        public EditText CurrentValueText
        {
            get { return mCurrentValueText; }
        }

        public EditText ChangedValueText
        {
            get { return mChangedValueText; }
        }
    }
    BaseUI mUi;
    /// <summary>
    /// Keyed by the int value of ReinforceType; filled once in OnConstructor.
    /// </summary>
    Dictionary<int, PropertyUI> mPropertyUis;

    protected override void OnConstructor()
    {
        mUi = GetComponent<BaseUI>();
        mPropertyUis = new Dictionary<int, PropertyUI>();
        mPropertyUis.Add((int)ReinforceType.hp, NewPropertyUI(ReinforceType.hp));
        mPropertyUis.Add((int)ReinforceType.atk, NewPropertyUI(ReinforceType.atk));
        mPropertyUis.Add((int)ReinforceType.matk, NewPropertyUI(ReinforceType.matk));
        mPropertyUis.Add((int)ReinforceType.def, NewPropertyUI(ReinforceType.def));
        mPropertyUis.Add((int)ReinforceType.spd, NewPropertyUI(ReinforceType.spd));
    }

    PropertyUI NewPropertyUI(ReinforceType type)
    {
        // For example, ReinforceType.hp looks up the child named "HP"; its title image is found by
        // the panel's own name plus "_Title_Image".
        var ui = mUi.GetChild(type.ToString().ToUpper());
        var title = ui.GetChild(ui.name + "_Title_Image");
        // The title color state is offset from the base state by the enum value minus one, so a
        // type with value 1 plays the base state itself.
        title.PlayEffectAnimation(GuiState.UI_SET_COLOR_SUB_TOP_BUTTOM + ((int)type - 1));
        var current = ui.GetChild("CurrentVelue_Text") as EditText;
        var changed = ui.GetChild("ChangedValue_Text") as EditText;
        return new PropertyUI(ui, current, changed);
    }

    void UpdateChangedValue(PropertyUI propertyUi, string changed, bool isLimit)
    {
        propertyUi.ChangedValueText.Text = changed;
        // The comparison is plain string equality, so "10" and "10.0" count as different values.
        if (propertyUi.CurrentValueText.Text.Equals(changed))
        {
            // Equal values take the _3 state; otherwise a limited value takes _1, and anything
            // else takes the base state.
            propertyUi.Ui.PlayEffectAnimation(GuiState.UI_SET_COLOR_SUB_TOP_BUTTOM_3);
        }
        else if (isLimit)
        {
            propertyUi.Ui.PlayEffectAnimation(GuiState.UI_SET_COLOR_SUB_TOP_BUTTOM_1);
        }
        else
        {
            propertyUi.Ui.PlayEffectAnimation(GuiState.UI_SET_COLOR_SUB_TOP_BUTTOM);
        }
    }

    public void ResetPropertyUI(ReinforceType type, string current)
    {
        PropertyUI propertyUI;
        if (!mPropertyUis.TryGetValue((int)type, out propertyUI))
        {
            return;
        }

        propertyUI.CurrentValueText.Text = current;
        // Passing current as the changed value makes the two texts equal, so a reset always plays
        // the unchanged color.
        UpdateChangedValue(propertyUI, current, false);
    }

    public void SetChangedValue(ReinforceType type, string changed, bool isLimit)
    {
        PropertyUI propertyUI;
        if (!mPropertyUis.TryGetValue((int)type, out propertyUI))
        {
            return;
        }
        UpdateChangedValue(propertyUI, changed, isLimit);
    }
}
