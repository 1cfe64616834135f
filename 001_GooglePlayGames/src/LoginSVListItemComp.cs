/*
 * Shows one row of the server list and passes taps back to it. OnRefreshData fills the id, title,
 * new marker and highlight from a game_world_data row, and a click calls ItemExecute with that row
 * so the list can move its focus.
 */
using Cyterix;

public class LoginSVListItemComp : CyterixComponent
{
    private Button mUI;
    private ListItem mListItem;
    private EditText mGameSVID;
    private EditText mGameSVName;
    private Image mIsNewImage;
    private game_world_data.row mGameWorldDataRow;

    protected override void OnConstructor()
    {
        mUI = GetComponent<Button>();
        mUI.OnMouseClick = OnButtonClick;
        mListItem = GetComponent<ListItem>();
        mGameSVID = (EditText)mUI.GetChild("ServerId");
        mGameSVName = (EditText)mUI.GetChild("ServerName");
        mIsNewImage = (Image)mUI.GetChild("IsNewImage");

        mListItem.OnRefreshData = OnRefreshData;
    }

    private void OnRefreshData(object userData)
    {
        if (null == userData)
        {
            return;
        }

        game_world_data.row dataRow = (game_world_data.row)userData;
        mGameWorldDataRow = dataRow;
        mGameSVID.Text = string.Format("{0}.", mGameWorldDataRow.id.ToString("00"));
        mGameSVName.Text = mGameWorldDataRow.title;
        // The marker shows only on rows whose group_id equals the highest group id stored in
        // CustomValue, so with groups 1 to 3 only rows of group 3 show it.
        mIsNewImage.IsVisible = mGameWorldDataRow.group_id == mListItem.ParentListBox.CustomValue;
        
        bool isCurrentFocus = false;
        if (null != mListItem.ParentListBox.FocusData)
        {
            game_world_data.row temp = (game_world_data.row)mListItem.ParentListBox.FocusData;
            if (temp.id == mGameWorldDataRow.id)
            {
                isCurrentFocus = true;
            }
        }
        // Focus is matched by id: the focused row plays Press and every other row plays Release,
        // including when FocusData is null.
        mUI.PlayEffectAnimation(isCurrentFocus ? GuiState.Press : GuiState.Release);
    }

    private void OnButtonClick(Button button)
    {
        mListItem.ItemExecute(mGameWorldDataRow);
    }
}
