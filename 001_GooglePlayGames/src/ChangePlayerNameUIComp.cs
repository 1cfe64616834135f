/*
 * Runs the rename dialog: OK checks the typed name against length, word-filter and pattern rules,
 * and a confirmation box then hands the name to the subscribed callback.
 */
using Cyterix;

internal class ChangePlayerNameUIComp : CyterixComponent
{
    /// <summary>
    /// Limits are in bytes of Encoding.Default, not characters, so a multibyte character counts as
    /// more than one.
    /// </summary>
    const int mMinNameLength = 4;
    const int mMaxNameLength = 16;
    #region Fields
    public OnChangePlayerNameSuccessFptr OnChangePlayerNameSuccess;
    
    EditText mInputName_Text;
    #endregion

    #region Life Cycle

    protected override void OnConstructor()
    {
        BaseUI baseUI = GetComponent<BaseUI>();
        mInputName_Text = (EditText)baseUI.GetChild("Bg_Image1/InputBackground_Image/InputName_Text");

        Button okButton = (Button)baseUI.GetChild("Bg_Image1/OK_Button");
        okButton.OnMouseClick = OKButtonClick;

        Button returnButton = (Button)baseUI.GetChild("Bg_Image1/Return_Button");
        returnButton.OnMouseClick = OnReturnButtonClick;
    }
    #endregion

    # region Events
    void OKButtonClick(Button button)
    {
        // Accepts 4 to 16 bytes; "abc" (3) or a 17-byte name shows the length warning and stops.
        if (System.Text.Encoding.Default.GetBytes(mInputName_Text.Text).Length > mMaxNameLength || System.Text.Encoding.Default.GetBytes(mInputName_Text.Text).Length < mMinNameLength)
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)Language.UI.Lang_NickNameLengthError, false), GameMessageBox.Type.ok ,GameMessageBox.SkinType.warning);
            return;
        }

        // If the filter changes the text at all, the name holds a filtered word and is rejected.
        if (Singleton<TextService>.Instance.FilterText(mInputName_Text.Text, string.Empty) != mInputName_Text.Text)
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)Language.UI.Lang_NickNameSensitiveWord, false), GameMessageBox.Type.ok ,GameMessageBox.SkinType.warning);
            return; 
        }

        // The name must match the "CharacterNameBlock" pattern from TextService.
        if(Singleton<TextService>.Instance.IsMatchRegex(mInputName_Text.Text,"CharacterNameBlock")==false){
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)Language.UI.Lang_NickNameIllegalWord, false), GameMessageBox.Type.ok ,GameMessageBox.SkinType.warning);
            return; 
        }
        // The change happens only if the user confirms, through OnChangeNameSuccess.
        InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr((int)Language.UI.Lang_ChangeNickNameAskText, false), GameMessageBox.Type.ok, GameMessageBox.SkinType.none, OnChangeNameSuccess, null);
    }

    void OnChangeNameSuccess(object userdata)
    {
        if (OnChangePlayerNameSuccess != null )
        {
            // Raised before the field is cleared, so subscribers get the typed name.
            OnChangePlayerNameSuccess(mInputName_Text.Text);
        }
        mInputName_Text.Text = string.Empty;
        MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.ChangePlayerNameVisible, false, true);
    }

    void OnReturnButtonClick(Button button)
    {
        mInputName_Text.Text = string.Empty;
        MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.ChangePlayerNameVisible, false, true);
    }
    #endregion

    # region Other Class
    public delegate void OnChangePlayerNameSuccessFptr(string name);
    #endregion
}
