/*
 * Drives one entry in a menu list: it shows an icon for a screen and, when pressed, hands that
 * screen's UiName to the owning ListItem. OnConstructor finds the ListItem, Button and icon Image
 * and registers OnRefreshData with the list. OnInit then attaches the release handler. The list
 * pushes data through OnRefreshData, which stores the value in mButtonData and chooses the icon
 * frame. OnItemMouseRelease later reads that stored value.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class Menu_ListBox_Item : CyterixComponent
{
    private Button mUI;
    private ListItem mListItem;
    private Image mItemIcon;
    /// <summary>
    /// Starts as AdventureUI, so a release before any refresh executes that entry.
    /// </summary>
    private UiName mButtonData = UiName.AdventureUI;

	/// <summary>
	/// mUI must be found here, because the icon lookup below dereferences it. The refresh callback
	/// is attached only when a ListItem component exists.
	/// </summary>
	protected override void OnConstructor()
	{
        mListItem = GetComponent<ListItem>();
        if (mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }

        mUI = GetComponent<Button>();
        mItemIcon = (Image)mUI.GetChild("Menu_Button_Image");
    }

    protected override void OnInit()
    {
        mUI.OnMouseRelease = OnItemMouseRelease;
    }

    void OnItemMouseEnter(Button button)
    {
    }

    void OnItemMouseExit(Button button)
    {
    }

    void OnItemMouseRelease(Button button)
    {
        // Relies on a ListItem having been found in OnConstructor.
        mListItem.ItemExecute(mButtonData);
    }

    void OnRefreshData(object userData)
    {
        if (userData == null)
            return;

        // userData is unboxed as an int before the enum cast, so it must carry a boxed int value.
        // A boxed long or string fails this cast.
        UiName act = (UiName)(int)userData;
		mButtonData = act;
		// mButtonData is already updated, even for values with no case below. Those values leave
		// the icon showing its previous frame.
		switch(act)
		{
		case UiName.AdventureUI:
			mItemIcon.TexturePackName = "ui_z_button";
			mItemIcon.TextureFrameName = "ui_z_button_probe.png";
			break;
        case UiName.ContestUI:
            mItemIcon.TexturePackName = "ui_z_button";
            mItemIcon.TextureFrameName = "ui_z_button_game.png";
            break;
		case UiName.PetEquipmentUI:
			mItemIcon.TexturePackName = "ui_z_button";
			mItemIcon.TextureFrameName = "ui_z_button_monster.png";
			break;
		case UiName.StoreUI:
			mItemIcon.TexturePackName = "ui_z_button";
			mItemIcon.TextureFrameName = "ui_z_button_shop.png";
			break;
		case UiName.GashaponUI:
			mItemIcon.TexturePackName = "ui_z_button";
			mItemIcon.TextureFrameName = "ui_z_button_gacha.png";
			break;
        case UiName.FriendsUI:
            mItemIcon.TexturePackName = "ui_z_button";
            mItemIcon.TextureFrameName = "ui_z_button_friend.png";
            break;
        case UiName.OptionUI:
            mItemIcon.TexturePackName = "ui_z_button";
            mItemIcon.TextureFrameName = "ui_z_button_option.png";
            break;
		}
    }
}
