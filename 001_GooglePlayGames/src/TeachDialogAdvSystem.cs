/*
 * Adventure-story variant for teaching dialogs, built on the TeachDialogMainUI layout. OnInit
 * collects sub-dialog panels (the count comes from the UI's CustomValue), the unit images, the
 * talk box and the next/finish image. OnSetDialog shows the main text, picks the talk-box state
 * from which character slots are filled, and fills or hides each sub panel. OnPlayerExtra updates
 * the unit images and plays effect states driven by the row's extra action. The load, setup and
 * end transitions invoke their callback at once.
 */
using Cyterix;

public class TeachDialogAdvSystem : AdvSystem
{
    /// <summary>
    /// Pairs a sub-dialog panel with the text field found inside it.
    /// </summary>
    struct DialogSub
    {
        readonly BaseUI mUI;
        readonly EditText mEditText;

        public DialogSub(BaseUI ui, EditText editText)
        {
            mUI = ui;
            mEditText = editText;
        }

        public BaseUI UI
        {
            get
            {
                return mUI;
            }
        }

        public EditText EditText
        {
            get
            {
                return mEditText;
            }
        }
    }
    DialogSub[] mDialogSubs;
     Image mTalkBoxImage;
     Image mNextFinishImage;

    Image[] mUnits;

    protected override string StoryLayoutFileName
    {
        get { return "TeachDialogMainUI"; }
    }

    public override void OnInit()
    {
        base.OnInit();
        // CustomValue sets the panel count; 3 gives panels TeachDialogSub_0 to TeachDialogSub_2.
        mDialogSubs = new DialogSub[mUI.CustomValue];
        for (int i = 0; i < mUI.CustomValue; ++i)
        {
            BaseUI dialogSubUI = mUI.GetChild("TeachDialogSub_" + i);
            EditText dialogSubText = dialogSubUI.GetComponentInChildren<EditText>();
            mDialogSubs[i] = new DialogSub(dialogSubUI, dialogSubText);
        }

        mUnits = GetUnitImages();

        mTalkBoxImage = (Image)mUI.GetChild("talkbox");
        mNextFinishImage = (Image)mUI.GetChild("next_finish_image");
    }

    public override void OnSetDialog(adv_story_map.row storyRow)
    {
        var teachDialog = storyRow as teach_dialog.row;
        if(null == teachDialog)
        {
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "TeachDialogAdvSystem => OnSetDialog : Failed To Start Teach Dialog, Row is Null");
            return;
        }
        mAdvSystemMainUIComp.SetDialogText(teachDialog.dialog_main);

        #region 对话框背景
        // A left character takes priority and plays SHOW02; a center or right character plays
        // SHOW03; with none, the talk box keeps its state.
        if (!string.IsNullOrEmpty(teachDialog.character_l))
        {
            mTalkBoxImage.PlayEffectAnimation(GuiState.GUI_STATE_SHOW02);
        }
        else if (!string.IsNullOrEmpty(teachDialog.character_c) || !string.IsNullOrEmpty(teachDialog.character_r))
        {
            mTalkBoxImage.PlayEffectAnimation(GuiState.GUI_STATE_SHOW03);
        }
        #endregion

        #region 播放上滚动框动画
        var subDialogs = teachDialog.DialogSub;
        for (int i = 0; i < mUI.CustomValue; ++i)
        {
            // A panel is hidden when the row has no sub texts, too few of them, or a "-"
            // placeholder at that index.
            if (null == subDialogs || i >= subDialogs.Length || subDialogs[i] == "-")
            {
                mDialogSubs[i].UI.IsVisible = false;
            }
            else
            {
                mDialogSubs[i].UI.IsVisible = true;
                mDialogSubs[i].EditText.Text = subDialogs[i];
                //指引类型 ->指引文字出现
                if (i == 1)
                {
                    // For "ui_dialog_sub_pos" the value is a 1-based state: "2" plays SHOW01 + 1
                    // on panel 1, and a non-numeric value plays nothing.
                    if (teachDialog.extra_action_type.Equals("ui_dialog_sub_pos"))
                    {
                        int state = 0;
                        if(int.TryParse(teachDialog.extra_action_value,out state))
                        {
                            mDialogSubs[1].UI.PlayEffectAnimation(GuiState.GUI_STATE_SHOW01 + state - 1);
                        }

                    }
                    else
                    {
                       
                        mDialogSubs[1].UI.PlayEffectAnimation(GuiState.GUI_STATE_SHOW01);
                    }
                   
                }
               
            }
        }
        #endregion
    }
    public override void OnPlayerExtra(adv_story_map.row storyRow)
    {
        var teachDialog = storyRow as teach_dialog.row;
        if (null == teachDialog)
        {
            return;
        }

        #region 播放特写动画
        UpdateUnits(mUnits, teachDialog.UnitDatas);
        #endregion

        //指引类型 ->显示NEXT出现
        mNextFinishImage.PlayEffectAnimation(GuiState.GUI_STATE_SHOW01);

        #region extra_action
        if (teachDialog.extra_action_type == "ui_effect")
        {
            // Comma-separated states: the first drives the main UI effect and the second the
            // next/finish image, and later entries are ignored. "3,2" plays SHOW01 + 2 and SHOW01
            // + 1.
            string[] valueArray = teachDialog.extra_action_value.Split(',');
            if (valueArray.Length > 0)
            {
                for (int i = 0; i < valueArray.Length; ++i)
                {
                    int state = 0;
                    // Entries that do not parse are skipped, without shifting the position of the
                    // ones that follow.
                    if (int.TryParse(valueArray[i], out state))
                    {
                        if (i == 0)
                            mAdvSystemMainUIComp.PlayEffect(GuiState.GUI_STATE_SHOW01 + state - 1);
                        if (i == 1)
                            mNextFinishImage.PlayEffectAnimation(GuiState.GUI_STATE_SHOW01 + state - 1);
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// No transition is played; the callback runs synchronously.
    /// </summary>
    public override void OnLoad(AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr callback)
    {
        if (null != callback)
        {
            callback();
        }
    }

    public override void OnSetup(AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr callback)
    {
        if (null != callback)
        {
            callback();
        }
    }

    public override void OnEnd(AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr callback)
    {
        if (null != callback)
        {
            callback();
        }
    }
}
