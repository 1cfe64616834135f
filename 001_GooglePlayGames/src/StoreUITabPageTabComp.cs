/*
 * Styles a store tab button from its list item data. When the ListItem refreshes, the tab name
 * picks a texture base name, and two effects swap the button background between its selected and
 * unselected frames.
 */
using UnityEngine;
using Cyterix;

class StoreUITabPageTabComp : CyterixComponent
{
    ListItem mListItem;
    Image mTitle;
    Button mButton;

    protected override void OnConstructor()
    {
        mListItem = (ListItem)GetComponent(typeof(ListItem));
        if(mListItem != null)
            mListItem.OnRefreshData += OnRefreshData;
    }
    protected override void OnInit()
    {
    }
    protected override void OnCompDestroy()
    {
        if (mListItem != null)
            mListItem.OnRefreshData -= OnRefreshData;
    }

    /// <summary>
    /// Returns early when the TabItem has no name. Names other than Diamond, Bp and Item get no
    /// effects, but they still set the button's name.
    /// </summary>
    void OnRefreshData(object userData)
    {
        TabItem itemData = (TabItem)userData;
        if (itemData.Name == null)
            return;
        mButton = GetComponent<Button>();

        if (itemData.Name.Equals("Diamond"))
            CreateEffect("ui_z_Button_shop01");
        else if (itemData.Name.Equals("Bp"))
            CreateEffect("ui_z_Button_shop02");
        else if (itemData.Name.Equals("Item"))
            CreateEffect("ui_z_Button_shop03");

        mButton.name = itemData.Name;
        return;
    }

    /// <summary>
    /// Registers PageButtonOn to set the BgImage frame to the base name plus "_select.png", and
    /// PageButtonOff to the base name plus ".png".
    /// </summary>
    void CreateEffect(string baseImageName)
    {
        GuiEffect effect = mButton.CreateEffect(GuiState.PageButtonOn, "BgImage");
        EffectProperty textProperty = new EffectProperty("TextureFrameName", baseImageName + "_select.png");
        effect.AddAnimation(EffectMode.Start, 0, 0, true, textProperty);

        effect = mButton.CreateEffect(GuiState.PageButtonOff, "BgImage");
        textProperty = new EffectProperty("TextureFrameName", baseImageName + ".png");
        effect.AddAnimation(EffectMode.Start, 0, 0, true, textProperty);
    }
}
