/*
 * Attached to each option ListItem. It keeps the data last pushed into its row and turns a click
 * on the row's Button into ListItem.ItemExecute. It then raises OnOptionClick, which ComboBox
 * subscribes to in OnInit.
 */
namespace Cyterix
{
  public class ComboBoxOption : CyterixComponent
  {
    //===============================================================================
    //  Delegate 
    //===============================================================================
    public delegate void OnOptionClickFunPtr(ListItem item, object userData);
    public OnOptionClickFunPtr OnOptionClick;
    //===============================================================================
    //    Widget Variant 
    //===============================================================================
    private Button mButton;
    private ListItem mListItem;
    private object mUserData;
    //===============================================================================
    public object UserData
    {
      get
      {
        return mUserData;
      }
      set
      {
        mUserData = value;
      }
    }

    //===============================================================================
    protected override void OnConstructor()
    {
      // Listen for refresh notice .
      mListItem = (ListItem)GetComponent(typeof(ListItem));
      // Subscribes to the row's refresh so that mUserData follows whatever data the list box shows
      // in this row; OnCompDestroy removes the subscription again.
      mListItem.OnRefreshData += OnRefreshData;
      mButton = (Button)this.gameObject.GetComponent(typeof(Button));
      if (mButton != null)
      {
        // Rows with no Button get no click handler, so their options can never be picked.
        mButton.OnMouseClick = OptionClick;
      }
    }

    //===============================================================================
    protected override void OnCompDestroy()
    {
      mListItem.OnRefreshData -= OnRefreshData;
    }

    void OnRefreshData(object userData)
    {
      if (mButton != null)
      {
        // Data is stored only when a button exists, because only a button click reads it.
        mUserData = userData;
      }
    }

    void OptionClick(Button button)
    {
      // The row's own execute logic runs before OnOptionClick, so the combo's selection change
      // happens afterwards.
      mListItem.ItemExecute(mUserData);
      if (OnOptionClick != null)
      {
        OnOptionClick(mListItem, mUserData);
      }
    }

  }
}
