/*
 * Binds the icons and texts of one pet-item row in a list box. A click on the row's button is
 * forwarded to the owning list item together with the stored item info.
 */
using Cyterix;

class PetItem_ListBox_ItemComp : CyterixComponent
{
    private Button mUI;

    private Image mPetItemIcon;            //道具图示
    private Image mPetItemEquip;           //附着道具图示
    private Image mNewPetItem;             //是否为新道具
    private Image mPet1PImage;             //宠物1P
    private Image mPet2PImage;             //宠物2P
    private Image mPetProperty;            //宠物属性
    private EditText mPetPropertyText;     //宠物属性信息
    private EditText mItemCount;           //道具数量
    private ListItem mListItem;            //道具栏位
    private object mItemInfo;              //道具讯息

    public PetItem_ListBox_ItemComp()
    {

    }

    protected override void OnConstructor()
    {
        mUI = GetComponent<Button>();

        //修改内容可能会影响到 ListItemComp 里的 ConstructItemRender
        mPetItemIcon = mUI.GetChild("PetItem_Icon") as Image;
        mPetItemEquip = mUI.GetChild("PetItem_Equip_Icon") as Image;
        mNewPetItem = mUI.GetChild("NewPetItem_Icon") as Image;
        mPet1PImage = mUI.GetChild("Pet_1P_Icon") as Image;
        mPet2PImage = mUI.GetChild("Pet_2P_Icon") as Image;
        mPetProperty = mUI.GetChild("Pet_Property_Icon") as Image;
        mPetPropertyText = mUI.GetChild("Pet_Property_Number") as EditText;
        mItemCount = mUI.GetChild("Item_Count_Text") as EditText;

        // The handler is assigned with `=`, replacing any earlier click handler on this button
        // rather than adding to it.
        mUI.OnMouseClick = OnButtonClick;
    }

    protected override void OnInit()
    {

    }

    protected override void OnCompDestroy()
    {

    }

    private void OnButtonClick(Button button)
    {
        // Passes mItemInfo to mListItem.ItemExecute, so both fields must be set before the row can
        // be clicked.
        mListItem.ItemExecute(mItemInfo);
    }
}
