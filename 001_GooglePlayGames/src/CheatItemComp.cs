/*
 * Shows one cheat entry's button name and hands its CheatInfo to the list when clicked.
 */
using Cyterix;


public class CheatItemComp : AdvanceComponent
{ 
    //UIs
    Button mButton;
    CheatService.CheatInfo mCheatInfo;  
    //Comps
    ListItem mListItem;

    protected override void OnConstructor()
    {
        mButton = GetComponent<Button>();
        mListItem = (ListItem)GetComponent(typeof(ListItem));

        mButton.OnMouseClick += OnSelectCheatClick;
        mListItem.OnRefreshData = OnRefreshData;
    }

    protected override void OnCompDestroy()
    {
        mButton.OnMouseClick -= OnSelectCheatClick;
        mListItem.OnRefreshData = null;
    }

    public void OnSelectCheatClick(Button btn)
    {
        mListItem.ItemExecute(mCheatInfo);
    }

    /// <summary>
    /// Another data type clears the stored info, so a later click passes null.
    /// </summary>
    void OnRefreshData(object obj)
    {
        if (obj.GetType() == typeof(CheatService.CheatInfo))
        {
            mCheatInfo = (CheatService.CheatInfo)obj;
            EditText text = (EditText)mButton.GetChild("Btn_Text"); 
            text.Text = mCheatInfo.ButtonName; 
        }
        else
        {
            mCheatInfo = null;
        }
    }
}
