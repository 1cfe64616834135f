/*
 * Shows one announce letter in a detail panel. The constructor finds the back button and three
 * text fields under GrayBg/PostBg, and if a PlayerLetterService exists it subscribes SetAnnounce
 * to that service's OnSetAnnounce; OnCompDestroy removes that subscription. SetAnnounce takes a
 * letter id, finds the matching row in the service's PlayerLetterRows, and copies its title,
 * formatted sender and content into the fields.
 */
using UnityEngine;
using Cyterix;

public class AnnounceLetterUIComp : CyterixComponent
{
    private BaseUI mUI;
    private Button mBackBtn;
    private EditText mTitleText;
    private EditText mFromText;
    private EditText mContentText;

    public AnnounceLetterUIComp()
    {
    }

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();

        mBackBtn = mUI.GetChild("GrayBg/PostBg/Back_Btn") as Button;
        mBackBtn.OnMouseClick = OnBackBtnClick;

        mTitleText = mUI.GetChild("GrayBg/PostBg/Title_Text") as EditText;

        mFromText = mUI.GetChild("GrayBg/PostBg/From_Text") as EditText;

        mContentText = mUI.GetChild("GrayBg/PostBg/Content_Text") as EditText;

        if (InstanceService<PlayerLetterService>.IsNull() == false)
        {
            InstanceService<PlayerLetterService>.Instance.OnSetAnnounce += new PlayerLetterService.OnSetAnnounceLetterUIFunptr(SetAnnounce);
        }
    }

    protected override void OnCompDestroy()
    {
        if (InstanceService<PlayerLetterService>.IsNull() == false)
        {
            // Removing a newly built delegate works because delegates compare equal by target and
            // method, so this detaches the one added in OnConstructor.
            InstanceService<PlayerLetterService>.Instance.OnSetAnnounce -= new PlayerLetterService.OnSetAnnounceLetterUIFunptr(SetAnnounce);
        }
    }

    private void OnBackBtnClick(Button button)
    {
        // Back only hides the panel, so the fields keep the text of the last letter shown.
        mUI.IsVisible = false;
    }

    private void SetAnnounce(int letter_id)
    {
        CyterixSTL.List<player_letter.row> player_letter_rows  = InstanceService<PlayerLetterService>.Instance.PlayerLetterRows;
        // This is a linear search by id and the first match wins; an id with no matching row
        // leaves all three fields unchanged.
        for (int i = 0; i < player_letter_rows.Count; i++ )
        {
            if (letter_id == player_letter_rows[i].id)
            {
                mTitleText.Text = player_letter_rows[i]._title;
                mFromText.Text = NameConvention.GetMessageStr(TextConfig.From, false, player_letter_rows[i]._name);
                if (!string.IsNullOrEmpty(player_letter_rows[i]._content))
                {
                    mContentText.Text = player_letter_rows[i]._content;
                }
                else
                {
                    mContentText.Text = string.Empty;
                }
                break;
            }
        }

    }
}
