/*
 * Drives an in-game cheat menu: the main list shows the cheats from CheatService whose Active flag
 * is set, and executing one either runs it at once or opens a parameter panel. The parameter panel
 * keeps mPtrInputList in step with its list box rows, and the select and edit buttons act as a
 * two-state mode switch that decides what tapping a row does. A separate input box appends or
 * edits parameter text, using mTempIndex to remember which it is doing. OK collects the parameters
 * still marked, calls CheatService with "Cheat" prefixed to the function name, and closes the
 * cheat panel through GuiService.
 */
using Cyterix;
using System;
using CyterixSTL;
using UnityEngine;

public class CheatUIComp : AdvanceComponent
{
    private ListBox mCheatListBox;
    private Panel mCheatParam;
    private ListBox mCheatParamListBox;
    private Button mCheatSelectBtn;
    private Button mCheatEditBtn;
    private Button mCheatOKBtn;
    private Button mCheatCancelBtn;

    private Panel mInputBox;
    private EditText mInputEditText;
    private Button mInputOKBtn;
    private Button mInputCancelBtn;

    /// <summary>
    /// Parameter entries for the cheat now open, rebuilt each time the panel opens; index i matches
    /// list box row i, and for UnLimit cheats the "+" row sits after the last entry.
    /// </summary>
    private List<CheatService.ParamInfo> mPtrInputList = new List<CheatService.ParamInfo>();
    private CheatService.CheatInfo mCheatInfo;
    /// <summary>
    /// -1 means the input box will append a new parameter; any other value is the visible row being
    /// edited, before the scroll offset is added.
    /// </summary>
    private int mTempIndex = -1;

    protected override void OnConstructor()
    {
        BaseUI parentUI = GetComponent<BaseUI>();

        mCheatListBox = parentUI.GetChild("CheatListBox") as ListBox;
        mCheatParam = parentUI.GetChild("CheatParamPanel") as Panel;
        mCheatParamListBox = mCheatParam.GetChild("CheatParamListBox") as ListBox;
        mCheatSelectBtn = mCheatParam.GetChild("CheatParamSelectBtn") as Button;
        mCheatEditBtn = mCheatParam.GetChild("CheatParamEditBtn") as Button;
        mCheatOKBtn = mCheatParam.GetChild("CheatParamOKBtn") as Button;
        mCheatCancelBtn = mCheatParam.GetChild("CheatParamCancelBtn") as Button;

        mInputBox = parentUI.GetChild("CheatInputPanel") as Panel;
        mInputEditText = mInputBox.GetChild("CheatInputText_BG/CheatInputText") as EditText;
        mInputOKBtn = mInputBox.GetChild("CheatInputOKBtn") as Button;
        mInputCancelBtn = mInputBox.GetChild("CheatInputCancelBtn") as Button;

        // Both sub-panels start hidden and are opened only by list item actions.
        mCheatParam.IsVisible = false;
        mInputBox.IsVisible = false;

        mCheatListBox.OnItemExecute += OnCheatItemExecute;
        mCheatParamListBox.OnItemExecute += OnParamItemExecute;
        mCheatSelectBtn.OnMouseClick += OnCheatSelect;
        mCheatEditBtn.OnMouseClick += OnCheatEdit;
        mCheatOKBtn.OnMouseClick += OnCheatOK;
        mCheatCancelBtn.OnMouseClick += OnCheatCancel;
        mInputOKBtn.OnMouseClick += OnInputOK;
        mInputCancelBtn.OnMouseClick += OnInputCancel;
    }

    protected override void OnCompDestroy()
    {
        mCheatSelectBtn.OnMouseClick -= OnCheatSelect;
        mCheatEditBtn.OnMouseClick -= OnCheatEdit;
        mCheatOKBtn.OnMouseClick -= OnCheatOK;
        mCheatCancelBtn.OnMouseClick -= OnCheatCancel;
        mInputOKBtn.OnMouseClick -= OnInputOK;
        mInputCancelBtn.OnMouseClick -= OnInputCancel;
    }

    protected override void OnInit()
    {
        for (int i = 0; i < CheatService.Instance.DefaultCheat.Count; ++i)
        {
            if (CheatService.Instance.DefaultCheat[i].Active)
            {
                mCheatListBox.AddItem(CheatService.Instance.DefaultCheat[i]);
            }
        }
    }

    void OnCheatItemExecute(ListItem item, object obj)
    {
        mCheatInfo = (CheatService.CheatInfo)obj;
        // A Limit cheat with no parameters runs immediately with an empty argument array and
        // closes the cheat panel; every other cheat opens the parameter panel instead.
        if (mCheatInfo.Type == CheatService.CheatType.Limit && mCheatInfo.Params.Length == 0)
        {
            CheatService.Instance.CheatFunction("Cheat" + mCheatInfo.FunctionName, new string[0]);
            GuiService.Instance.TriggerGuiEvent("CheatTrigger", (int)GuiPanel.PanelCmd.CLOSE, true);
        }
        else
        {
            initInputBox();
        }
    }

    void OnParamItemExecute(ListItem item, object obj)
    {
        CheatService.ParamInfo param = (CheatService.ParamInfo)obj;
        switch (param.Parameter)
        {
            // Only UnLimit cheats have a "+" row; mTempIndex is left at -1, so OnInputOK appends
            // rather than edits.
            case "+":
                {
                    mInputEditText.Text = string.Empty;
                    mInputBox.IsVisible = true;
                }
                break;
            default:
                if (mCheatSelectBtn.IsFocus)
                {
                    // item.Index counts rows in the visible window, so the slider offset is added
                    // to reach the list entry: visible row 1 with the slider at 3 toggles entry 4.
                    int inputIndex = item.Index + (int)mCheatParamListBox.CurrentSliderIndex;
                    mPtrInputList[inputIndex].IsFocus = !mPtrInputList[inputIndex].IsFocus;
                    item.RefreshData(param);
                }
                else if (mCheatEditBtn.IsFocus)
                {
                    // Only the visible row is stored here; OnInputOK adds the slider offset when
                    // it writes the new text.
                    mTempIndex = item.Index;
                    mInputEditText.Text = param.Parameter;
                    mInputBox.IsVisible = true;
                }
                break;
        }
    }

    void initInputBox()
    {
        mPtrInputList.Clear();
        mCheatParamListBox.CleanItem();
        for (int i = 0; i < mCheatInfo.Params.Length; ++i)
        {
            // Every entry is created with true, so all of them are sent by OnCheatOK until the
            // user toggles some off in select mode.
            mPtrInputList.Add(new CheatService.ParamInfo(mCheatInfo.Params[i].value, true));
        }

        switch (mCheatInfo.Type)
        {
            // Limit cheats open in edit mode, and OnCheatSelect refuses to switch them out of it,
            // so their values can be changed but never deselected.
            case CheatService.CheatType.Limit:
                mCheatParamListBox.AddItems(mPtrInputList);
                mCheatSelectBtn.IsFocus = false;
                mCheatEditBtn.IsFocus = true;
                break;
            case CheatService.CheatType.UnLimit:
                mCheatParamListBox.AddItems(mPtrInputList);
                // The "+" row is created with false and placed after the real entries; OnCheatOK
                // stops at mPtrInputList.Count, so it never reads this row.
                mCheatParamListBox.AddItem(new CheatService.ParamInfo("+", false));
                mCheatSelectBtn.IsFocus = true;
                mCheatEditBtn.IsFocus = false;
                break;
        }

        mCheatParam.IsVisible = true;
    }

    void OnCheatSelect(Button button)
    {
        if (mCheatInfo.Type == CheatService.CheatType.Limit)
        {
            return;
        }

        mCheatSelectBtn.IsFocus = true;
        mCheatEditBtn.IsFocus = false;
    }

    void OnCheatEdit(Button button)
    {
        mCheatSelectBtn.IsFocus = false;
        mCheatEditBtn.IsFocus = true;
    }

    void OnCheatOK(Button button)
    {
        List<string> Params = new List<string>();
        // The marked state is read from the list box items, while the text comes from
        // mPtrInputList at the same index.
        for (int i = 0; i < mPtrInputList.Count; i++)
        {
            if(((CheatService.ParamInfo)mCheatParamListBox.GetItem(i)).IsFocus)
            {
                Params.Add(mPtrInputList[i].Parameter);
            }
        }

        // With nothing marked the panel just closes and no cheat call is made.
        if (Params.Count == 0)
        {
            mCheatParam.IsVisible = false;
            return;
        }

        CheatService.Instance.CheatFunction("Cheat" + mCheatInfo.FunctionName, Params.ToArray());
        mCheatParam.IsVisible = false;
        GuiService.Instance.TriggerGuiEvent("CheatTrigger", (int)GuiPanel.PanelCmd.CLOSE, true);
    }

    void OnCheatCancel(Button button)
    {
        mCheatParam.IsVisible = false;
    }

    void OnInputOK(Button button)
    {
        if (mTempIndex == -1)
        {
            // ItemCount - 1 is the slot just before the "+" row: with two parameters plus "+" (3
            // items) the new entry goes to index 2 and "+" moves to 3, matching the entry's new
            // place at the end of mPtrInputList.
            mTempIndex = mCheatParamListBox.ItemCount - 1;
            CheatService.ParamInfo param = new CheatService.ParamInfo(mInputEditText.Text, true);
            mPtrInputList.Add(param);
            mCheatParamListBox.InsertItem(mTempIndex, param, true);
        }
        else
        {
            mPtrInputList[mTempIndex + (int)mCheatParamListBox.CurrentSliderIndex].Parameter = mInputEditText.Text;
            mCheatParamListBox.UpdateItem(mTempIndex);
        }
        
        // Reset so that the next "+" tap appends again.
        mTempIndex = -1;
        mInputBox.IsVisible = false;
    }

    void OnInputCancel(Button button)
    {
        mTempIndex = -1;
        mInputBox.IsVisible = false;
    }
}
