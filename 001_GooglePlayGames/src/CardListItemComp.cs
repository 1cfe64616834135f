/*
 * Wires a card list item so a click hands the pet data it holds to the list's ItemExecute.
 */
using Cyterix;

/// <summary>
/// 背包頁左側的寵物卡片
/// </summary>
public class CardListItemComp : CyterixComponent 
{ 
    //UIs
    Image mCardPet;
    Button mButton;
    ListItem mListItem;
    PetData mPetData;


    #region Life Cycle
    protected override void OnConstructor()
    {
        mButton = GetComponent<Button>();
        mCardPet = (Image)mButton.GetChild("CardPet");
        mListItem = (ListItem)GetComponent( typeof(ListItem));

        mButton.OnMouseClick += OnSelectCardClick;
        mListItem.OnRefreshData = OnRefreshData;
    }

    /// <summary>
    /// Detaches the click handler added with +=, so the button stops calling into a destroyed
    /// component.
    /// </summary>
    protected override void OnCompDestroy()
    {
        mButton.OnMouseClick -= OnSelectCardClick;
        mListItem.OnRefreshData = null;
    }
    #endregion

    #region Events
    public void OnSelectCardClick(Button btn)
    {
        // Passes mPetData, which stays null unless something assigns it.
        mListItem.ItemExecute(mPetData);
    }

    void OnRefreshData(object obj)
    {
    }
    #endregion

}
