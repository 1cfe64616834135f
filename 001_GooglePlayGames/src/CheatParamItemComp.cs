/*
 * Shows one cheat parameter and mirrors its focus state on the button.
 */
using Cyterix;


public class CheatParamItemComp : AdvanceComponent
{
    //UIs
    Button mButton;
    EditText mEditText;
    CheatService.ParamInfo mParamInfo;

    //Comps
    ListItem mListItem;

    #region Life Cycle 
    protected override void OnConstructor()
    {
        mButton = GetComponent<Button>();
        mEditText = (EditText)mButton.GetChild("Btn_Text");
        mListItem = (ListItem)GetComponent(typeof(ListItem));

        mButton.OnMouseClick += OnSelectParamClick;
        mListItem.OnRefreshData = OnRefreshData;
    }

    protected override void OnCompDestroy()
    {
        mButton.OnMouseClick -= OnSelectParamClick;
        mListItem.OnRefreshData = null;
    }
    #endregion

    #region Game Event
    public void OnSelectParamClick(Button btn)
    {
        mListItem.ItemExecute(mParamInfo);
    }

    /// <summary>
    /// Stores the ParamInfo and shows its Parameter text on the button.
    /// </summary>
    void OnRefreshData(object obj)
    {
        if (obj.GetType() == typeof(CheatService.ParamInfo))
        {
            mParamInfo = (CheatService.ParamInfo)obj;
            mEditText.Text = mParamInfo.Parameter;
            
        }
        else
        {
            mParamInfo = null;
        }
        // Copies the parameter's focus onto the button: unfocused plays Show, focused plays Hide.
        mButton.IsFocus = mParamInfo.IsFocus;
        if (mParamInfo.IsFocus == false)
        {
            mButton.PlayEffectAnimation(GuiState.Show);
        }
        else
        {
            mButton.PlayEffectAnimation(GuiState.Hide);
        }
    }
    #endregion
}
