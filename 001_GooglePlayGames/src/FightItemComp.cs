/*
 * Wires a list item button. The constructor writes PlayerDataService.PLAYERCARDLIMITATION into the
 * card-limit text once and hooks refresh and click handlers that do nothing, and OnCompDestroy
 * unhooks them.
 */
using Cyterix;

public class FightItemComp : CyterixComponent
{
    private ListItem mListItem;
    private Button mButton;
    private EditText mPlayerCardLimit;
    protected override void OnConstructor()
    {
        mListItem = (ListItem)GetComponent(typeof(ListItem));
        mButton = GetComponent<Button>();

        mPlayerCardLimit = (EditText)mButton.GetChild("CardCountPanel/MainUI_Text_CardNum/MainUI_Text_CardLimit");
        mPlayerCardLimit.Text = PlayerDataService.PLAYERCARDLIMITATION.ToString();
        mListItem.OnRefreshData = OnRefreshData;
        mButton.OnMouseClick += OnMouseClick;
    }

    protected override void OnCompDestroy()
    {
        mListItem.OnRefreshData = null;
        // The click handler was added with +=, so it is removed with -= instead of clearing the
        // whole delegate.
        mButton.OnMouseClick -= OnMouseClick;
    }

    private void OnMouseClick(Button btn)
    {
    }

    private void OnRefreshData(object obj)
    {
    }
}
