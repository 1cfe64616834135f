/*
 * A drop-down widget made of three children: a selected-item button, an open button with an image,
 * and an option ListBox that starts hidden. OnConstructor creates and wires these children. OnInit
 * hooks the ComboBoxOption click on each list item. OnParseEnd loads the selected-item layout and
 * routes every child button's events through OnEventHandleFun. A click on an option finds its
 * index, then the SelectedIndex setter clamps it. SetSelectedItem then stores the data, hides the
 * list and redraws the selected item, and OnSelectedIndexChange receives the new data. A leave
 * event closes the list, except when the active widget is still this combo or one of its children.
 */
using System.Collections;
using UnityEngine;

namespace Cyterix
{
  public class ComboBox : BaseUI
  {
    //===============================================================================
    //  Delegate 
    //===============================================================================
    public delegate void OnOpenButtnoClickFunPtr();
    /// <summary>
    /// Raised after the open button toggles the list, and only while the combo is enabled.
    /// </summary>
    public OnOpenButtnoClickFunPtr OnOpenButtnoClick;

    public delegate void OnSelectedIndexChangeFunPtr(object userData);
    /// <summary>
    /// Receives the selected user data, which is null when the index is -1; it fires on every
    /// SelectedIndex assignment, even when the index does not change.
    /// </summary>
    public OnSelectedIndexChangeFunPtr OnSelectedIndexChange;

    public delegate void OnItemListBoxVisibleChangeFunPtr(BaseUI ui, bool isVisible);
    /// <summary>
    /// Relays the option list box's own visibility change, including closes caused by selection or
    /// by leaving.
    /// </summary>
    public OnItemListBoxVisibleChangeFunPtr OnItemListBoxVisibleChange;
    //===============================================================================
    //    Widget Variant 
    //===============================================================================
    private bool mIsEnable = true;
    /// <summary>
    /// Created in OnConstructor; nearly all Item* properties forward straight to it, so they must
    /// not be used before construction.
    /// </summary>
    private ListBox mItemListBox;
    private Button mSelectedItem;
    /// <summary>
    /// The option object at mSelectedIndex, cached by SetSelectedItem; it is null whenever the
    /// index is -1.
    /// </summary>
    private object mSelectedUserData;
    /// <summary>
    /// Added in OnParseEnd; SetSelectedItem calls it, so a valid index can only be selected after
    /// parsing ends.
    /// </summary>
    private ComBoxSelectedItem mSelectedComp;
    /// <summary>
    /// -1 means nothing is selected; SelectedIndex keeps this value within -1 up to the viewed item
    /// count minus 1.
    /// </summary>
    private int mSelectedIndex = -1;

    /// <summary>
    /// Read only in OnParseEnd, so it must be set during layout parsing, before that point.
    /// </summary>
    private string mSelectedItemLayoutFile;
    /// <summary>
    /// The name of a component type that OnParseEnd adds to the loaded selected-item root; when it
    /// is null, nothing is added.
    /// </summary>
    private string mSelectedItemUserComp;

    private Button mOpenButton;
    private Image mOpenButtonImage;

    //===============================================================================
    //    Attribute property 
    //===============================================================================    
    public bool IsEnable
    {
      get
      {
        return mIsEnable;
      }
      set
      {
        // The stored flag gates OpenButtonClick, OptionClick and SwitchItemListBox, so while
        // disabled the list cannot open and option clicks are ignored.
        mIsEnable = value;
        // The open button is touched directly here, so IsEnable must not be set before
        // OnConstructor has created it.
        mOpenButton.IsEnable = mIsEnable;
        if (value)
        {
          this.OnEvent(GuiState.normal);
        }
        else
        {
          this.OnEvent(GuiState.disable);
        }

      }
    }

    /// <summary>
    /// Position and size go straight through to the selected-item button; they do not affect the
    /// layout loaded into it.
    /// </summary>
    public Vector2 SelectedItemPos
    {
      get
      {
        return mSelectedItem.Pos;
      }
      set
      {
        mSelectedItem.Pos = value;
      }
    }

    public Vector2 SelectedItemSize
    {
      get
      {
        return mSelectedItem.Size;
      }
      set
      {
        mSelectedItem.Size = value;
      }
    }

    /// <summary>
    /// Write-only; the value is consumed once in OnParseEnd.
    /// </summary>
    public string SelectedItemLayoutFile
    {
      set
      {
        mSelectedItemLayoutFile = value;
      }
    }

    public string SelectedItemUserComp
    {
      set
      {
        mSelectedItemUserComp = value;
      }
    }

    public Vector2 OpenButtonPos
    {
      get
      {
        return mOpenButton.Pos;
      }
      set
      {
        mOpenButton.Pos = value;
      }
    }

    public Vector2 OpenButtonSize
    {
      get
      {
        return mOpenButton.Size;
      }
      set
      {
        mOpenButton.Size = value;
      }
    }

    /// <summary>
    /// The OpenButtonBg* properties configure the Image created as a child of the open button.
    /// </summary>
    public string OpenButtonBgTextureName
    {
      get
      {
        return mOpenButtonImage.TextureName;
      }
      set
      {
        mOpenButtonImage.TextureName = value;
      }
    }

    public Vector2 OpenButtonBgNormalUV
    {
      get
      {
        return mOpenButtonImage.NormalUV;
      }
      set
      {
        mOpenButtonImage.NormalUV = value;
      }
    }

    public Vector2 OpenButtonBgUVDimensions
    {
      get
      {
        return mOpenButtonImage.UVDimensions;
      }
      set
      {
        mOpenButtonImage.UVDimensions = value;
      }
    }

    public string OpenButtonBgShaderName
    {
      get
      {
        return mOpenButtonImage.ShaderName;
      }
      set
      {
        mOpenButtonImage.ShaderName = value;
      }
    }

    public int OpenButtonBgTransparentLayer
    {
      get
      {
        return mOpenButtonImage.TransparentLayer;
      }
      set
      {
        mOpenButtonImage.TransparentLayer = value;
      }
    }

    /// <summary>
    /// From here on, the ItemListBox* and Item* properties pass through unchanged to the option
    /// ListBox.
    /// </summary>
    public Vector2 ItemListBoxPos
    {
      get
      {
        return mItemListBox.Pos;
      }
      set
      {
        mItemListBox.Pos = value;
      }
    }

    public Vector2 ItemListBoxSize
    {
      get
      {
        return mItemListBox.Size;
      }
      set
      {
        mItemListBox.Size = value;
      }
    }

    public Rect ItemListBoxItemListRect
    {
      get
      {
        return mItemListBox.ItemListRect;
      }
      set
      {
        mItemListBox.ItemListRect = value;
      }
    }

    public Vector2 ItemListBoxItemBlank
    {
      get
      {
        return mItemListBox.ItemBlank;
      }
      set
      {
        mItemListBox.ItemBlank = value;
      }
    }

    public Vector2 ItemListBoxDisplayItemCount
    {
      get
      {
        return mItemListBox.DisplayItemCount;
      }
      set
      {
        mItemListBox.DisplayItemCount = value;
      }
    }


    public string ItemListBoxBgTextureName
    {
      get
      {
        return mItemListBox.BgImageTextureName;
      }
      set
      {
        mItemListBox.BgImageTextureName = value;
      }
    }

    public Vector2 ItemListBoxBgNormalUV
    {
      get
      {
        return mItemListBox.BgImageNormalUV;
      }
      set
      {
        mItemListBox.BgImageNormalUV = value;
      }
    }

    public Vector2 ItemListBoxBgUVDimensions
    {
      get
      {
        return mItemListBox.BgImageUVDimensions;
      }
      set
      {
        mItemListBox.BgImageUVDimensions = value;
      }
    }

    public string ItemListBoxBgShaderName
    {
      get
      {
        return mItemListBox.BgImageShaderName;
      }
      set
      {
        mItemListBox.BgImageShaderName = value;
      }
    }

    public int ItemListBoxBgTransparentLayer
    {
      get
      {
        return mItemListBox.BgTransparentLayer;
      }
      set
      {
        mItemListBox.BgTransparentLayer = value;
      }
    }

    public string ItemListBoxItemLayout
    {
      get
      {
        return mItemListBox.ItemLayoutFile;
      }
      set
      {
        mItemListBox.ItemLayoutFile = value;
      }
    }

    public bool ItemSliderActive
    {
      get
      {
        return mItemListBox.SliderActive;
      }
      set
      {
        // Both flags are set together, so turning the slider on here enables it and also makes the
        // list box use it.
        mItemListBox.SliderActive = value;
        mItemListBox.UseSlider = value;
      }
    }

    public Slider.Mode ItemSliderMode
    {
      get
      {
        return mItemListBox.SliderMode;
      }
      set
      {
        mItemListBox.SliderMode = value;
      }
    }

    public bool ItemSliderOpposite
    {
      get
      {
        return mItemListBox.SliderOpposite;
      }
      set
      {
        mItemListBox.SliderOpposite = value;
      }
    }

    public Vector2 ItemPreNextBtnSize
    {
      get
      {
        return mItemListBox.PreNextBtnSize;
      }
      set
      {
        mItemListBox.PreNextBtnSize = value;
      }
    }

    public Vector2 ItemThumbSize
    {
      get
      {
        return mItemListBox.ThumbSize;
      }
      set
      {
        mItemListBox.ThumbSize = value;
      }
    }

    public string ItemPlusTexName
    {
      get
      {
        return mItemListBox.SliderPlusTexName;
      }
      set
      {
        mItemListBox.SliderPlusTexName = value;
      }
    }

    public Vector2 ItemPlusNormalUV
    {
      get
      {
        return mItemListBox.SliderPlusNormalUV;
      }
      set
      {
        mItemListBox.SliderPlusNormalUV = value;
      }
    }

    public string ItemMinusTexName
    {
      get
      {
        return mItemListBox.SliderMinusTexName;
      }
      set
      {
        mItemListBox.SliderMinusTexName = value;
      }
    }

    public Vector2 ItemMinusNormalUV
    {
      get
      {
        return mItemListBox.SliderMinusNormalUV;
      }
      set
      {
        mItemListBox.SliderMinusNormalUV = value;
      }
    }

    public string ItemSliderThumbLayout
    {
      set
      {
        mItemListBox.SliderThumbLayout = mItemListBox.SliderThumbLayout = value;
      }
    }

    public string ItemSliderPlusLayout
    {
      set
      {
        mItemListBox.SliderPlusLayout = value;
      }
    }

    public string ItemSliderMinusLayout
    {
      set
      {
        mItemListBox.SliderMinusLayout = value;
      }
    }

    public string ItemSliderBgTexName
    {
      get
      {
        return mItemListBox.SliderBgTexName;
      }
      set
      {
        mItemListBox.SliderBgTexName = value;
      }
    }

    public Vector2 ItemSliderBgNormalUV
    {
      get
      {
        return mItemListBox.SliderBgNormalUV;
      }
      set
      {
        mItemListBox.SliderBgNormalUV = value;
      }
    }

    public string ItemSliderThumbTexName
    {
      get
      {
        return mItemListBox.SliderThumbTexName;
      }
      set
      {
        mItemListBox.SliderThumbTexName = value;
      }
    }

    public Vector2 ItemThumbNormalUV
    {
      get
      {
        return mItemListBox.SliderThumbNormalUV;
      }
      set
      {
        mItemListBox.SliderThumbNormalUV = value;
      }
    }

    public Vector2 ItemSliderPos
    {
      get
      {
        return mItemListBox.SliderPos;
      }
      set
      {
        mItemListBox.SliderPos = value;
      }
    }

    public Vector2 ItemSliderSize
    {
      get
      {
        return mItemListBox.SliderSize;
      }
      set
      {
        mItemListBox.SliderSize = value;
      }
    }

    public Vector2 ItemSliderBgUVDimension
    {
      get
      {
        return mItemListBox.SliderBgUVDimensions;
      }
      set
      {
        mItemListBox.SliderBgUVDimensions = value;
      }
    }

    public int ItemListBoxMoveIndexStep
    {
      get
      {
        return mItemListBox.MoveIndexStep;
      }
      set
      {
        mItemListBox.MoveIndexStep = value;
      }
    }

    public bool ItemListBoxSmoothMove
    {
      get
      {
        return mItemListBox.SmoothMove;
      }
      set
      {
        mItemListBox.SmoothMove = value;
      }
    }

    public float ItemListBoxIntervalTime
    {
      get
      {
        return mItemListBox.IntervalTime;
      }
      set
      {
        mItemListBox.IntervalTime = value;
      }
    }

    public Color ItemPageTextColor
    {
      get
      {
        return mItemListBox.PageTextColor;
      }
      set
      {
        mItemListBox.PageTextColor = value;
      }
    }

    public float ItemPageTextScale
    {
      get
      {
        return mItemListBox.PageTextScale;
      }
      set
      {
        mItemListBox.PageTextScale = value;
      }
    }

    public Vector2 ItemPageTextPos
    {
      get
      {
        return mItemListBox.PageTextPos;
      }
      set
      {
        mItemListBox.PageTextPos = value;
      }
    }

    public Vector2 ItemPageTextSize
    {
      get
      {
        return mItemListBox.PageTextSize;
      }
      set
      {
        mItemListBox.PageTextSize = value;
      }
    }

    public string ItemPageLayout
    {
      set
      {
        mItemListBox.PageLayout = value;
      }
    }

    public string ItemPageStyle
    {
      get
      {
        return mItemListBox.PageStyle;
      }
      set
      {
        mItemListBox.PageStyle = value;
      }
    }

    public Vector2 ItemListBoxPreviousMaskImagePos
    {
      get
      {
        return mItemListBox.PreviousMaskImagePos;
      }
      set
      {
        mItemListBox.PreviousMaskImagePos = value;
      }
    }

    public Vector2 ItemListBoxPreviousMaskImageSize
    {
      get
      {
        return mItemListBox.PreviousMaskImageSize;
      }
      set
      {
        mItemListBox.PreviousMaskImageSize = value;
      }
    }

    public string ItemListBoxPreviousMaskImageName
    {
      get
      {
        return mItemListBox.PreviousMaskImageName;
      }
      set
      {
        mItemListBox.PreviousMaskImageName = value;
      }
    }

    public Vector2 ItemListBoxPreviousMaskImageNormalUV
    {
      get
      {
        return mItemListBox.PreviousMaskImageNormalUV;
      }
      set
      {
        mItemListBox.PreviousMaskImageNormalUV = value;
      }
    }

    public Vector2 ItemListBoxNextMaskImagePos
    {
      get
      {
        return mItemListBox.NextMaskImagePos;
      }
      set
      {
        mItemListBox.NextMaskImagePos = value;
      }
    }

    public Vector2 ItemListBoxNextMaskImageSize
    {
      get
      {
        return mItemListBox.NextMaskImageSize;
      }
      set
      {
        mItemListBox.NextMaskImageSize = value;
      }
    }

    public string ItemListBoxNextMaskImageName
    {
      get
      {
        return mItemListBox.NextMaskImageName;
      }
      set
      {
        mItemListBox.NextMaskImageName = value;
      }
    }

    public Vector2 ItemListBoxNextMaskImageNormalUV
    {
      get
      {
        return mItemListBox.NextMaskImageNormalUV;
      }
      set
      {
        mItemListBox.NextMaskImageNormalUV = value;
      }
    }

    public ListBox.Mode ItemListBoxListMode
    {
      get
      {
        return mItemListBox.ListMode;
      }
      set
      {
        mItemListBox.ListMode = value;
      }
    }

    /// <summary>
    /// Each assignment registers one more user component type by name with the list box; it does
    /// not replace the earlier ones.
    /// </summary>
    public string ItemUserComp
    {
      set
      {
        mItemListBox.AddUserComp(value);
      }
    }

    private bool mIsSelectedItemActive;
    /// <summary>
    /// Read only in OnParseEnd; when it is true then, clicking the selected item also toggles the
    /// list, just like the open button.
    /// </summary>
    public bool IsSelectedItemActive
    {
      get
      {
        return mIsSelectedItemActive;
      }
      set
      {
        mIsSelectedItemActive = value;
      }
    }

    //===============================================================================
    protected override void OnConstructor()
    {
      base.OnConstructor();
      // All children are created through GuiService with this combo as parent, except the
      // open-button image, which is parented to the open button.
      mSelectedItem = (Button)InstanceService<GuiService>.Instance.CreateWidget(typeof(Button),
                                                                                "SelectedItem",
                                                                                this);
      mOpenButton = (Button)InstanceService<GuiService>.Instance.CreateWidget(typeof(Button),
                                                                              "OpenButton",
                                                                              this);
      mOpenButtonImage = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image),
                                                                                  "OpenButtonImage",
                                                                                  mOpenButton);
      mItemListBox = (ListBox)InstanceService<GuiService>.Instance.CreateWidget(typeof(ListBox),
                                                                                "OptionListBox",
                                                                                this);
      // Initialize option list logic.
      mItemListBox.IsVisible = false;
      mItemListBox.ListMode = ListBox.Mode.Horizontal;
      mItemListBox.UseSlider = false;
      mItemListBox.SmoothMove = false;
      // Registers ComboBoxOption with the list box; OnInit later looks for that component on each
      // ListItem to receive option clicks.
      AddOptionListBoxUserComp(typeof(ComboBoxOption));
      // Register event.
      mOpenButton.OnMouseClick = OpenButtonClick;
      mItemListBox.OnVisibleChange = OptionListBoxVisibleChange;
    }

    //================================================================================
    protected override void OnInit()
    {
      base.OnInit();
      // Only ListItem objects already under the list box at this point are hooked; items without a
      // ComboBoxOption are skipped.
      ListItem[] items = mItemListBox.GetComponentsInChildren<ListItem>();
      foreach (ListItem item in items)
      {
        ComboBoxOption comp = item.GetComponent<ComboBoxOption>();
        if (comp != null)
        {
          // Uses += so any other subscribers on the option stay attached.
          comp.OnOptionClick += OptionClick;
        }
      }
    }
    //===============================================================================
    protected override void OnParseEnd()
    {
      // Builds the selected item's visuals from the layout file inside the selected-item button,
      // on that button's GUI layer.
      BaseUI selectedItem = InstanceService<LayoutService>.Instance.LoadLayout(mSelectedItemLayoutFile,
                                                                               mSelectedItem,
                                                                               "SelectedItem",
                                                                               false,
                                                                               true,
                                                                               mSelectedItem.GuiLayer);
      // The component is added to the loaded layout root; SetSelectedItem pushes the chosen data
      // to it through RefreshData.
      mSelectedComp = selectedItem.gameObject.AddComponent<ComBoxSelectedItem>();
      if (mSelectedItemUserComp != null)
      {
        // Adds the component type named by SelectedItemUserComp, resolved by GuiService.GetType,
        // to that same root so it can supply OnRefreshData.
        Component comp = selectedItem.gameObject.AddComponent(GuiService.GetType(mSelectedItemUserComp));
      }

      // Every Button and EditText below this combo, including the list items, gets its handler
      // replaced by plain assignment, so any handler set on them earlier is dropped.
      Button[] buttons = this.GetComponentsInChildren<Button>();
      foreach (Button button in buttons)
      {
        button.OnEventHandle = OnEventHandleFun;
      }

      EditText[] editTexts = GetComponentsInChildren<EditText>();
      foreach (EditText button in editTexts)
      {
        button.OnEventHandle = OnEventHandleFun;
      }

      if (mIsSelectedItemActive)
      {
        mSelectedItem.OnMouseClick = OpenButtonClick;
      }
    }
    //===============================================================================
    //  Called by it's self and all down widget.
    //===============================================================================
    public void OnEventHandleFun(GuiState state)
    {
      // Only leave is handled; the other states pass through without effect.
      if (state == GuiState.leave)
      {
        // Starts as true unless the active widget is the combo itself; it becomes false if any
        // child is active, meaning focus stayed inside.
        bool isFind = !this.Equals(InstanceService<GuiService>.Instance.ActiveWidget);
        BaseUI[] ui = GetComponentsInChildren<BaseUI>();
        foreach (BaseUI item in ui)
        {
          // For example, moving from the open button onto an option's button makes that option the
          // active widget, so the list stays open for the click.
          if (item.Equals(InstanceService<GuiService>.Instance.ActiveWidget))
          {
            isFind = false;
            break;
          }
        }

        // Focus has left the whole combo, so the combo closes its list through its own OnEvent.
        if (isFind)
        {
          this.OnEvent(GuiState.leave);
        }
      }
    }
    //===============================================================================
    protected override void OnSizeChanged()
    {

    }

    public void SetOptionSliderVisible(bool visible)
    {
      mItemListBox.SetSliderVisible(visible);
    }

    public void ClearAllOptions()
    {
      // Clears and redraws the list; mSelectedIndex and the cached selected data keep their
      // earlier values.
      mItemListBox.CleanItem();
      mItemListBox.UpdateAllItem();
    }

    public void AddItem(object userData)
    {
      // Options are unique as judged by ListBox.IsContain; adding a duplicate is silently ignored.
      if (IsContains(userData))
      {
        return;
      }
      mItemListBox.AddItem(userData);
      // Refreshes only the newly added row, so that its visuals show the data.
      mItemListBox.UpdateItem(userData);
    }

    public void AddItemAtFirst(object userData)
    {
      // Inserts at position 0, subject to the same duplicate check as AddItemAt.
      AddItemAt(0, userData);
    }

    public void AddItemAt(int indexof, object userData)
    {
      if (IsContains(userData))
      {
        return;
      }
      mItemListBox.InsertItem(indexof, userData);
    }

    public void AddItems(ICollection userDataList)
    {
      // Unlike AddItem, this passes the whole collection on without the IsContains filter.
      mItemListBox.AddItems(userDataList);
    }

    public void RemoveOption(object userData)
    {
      // The selection is not adjusted, so mSelectedIndex may afterwards point to a different
      // option or past the end.
      mItemListBox.RemoveItem(userData);
    }

    public void RefreshOption(object userData)
    {
      // Updating is skipped for data that is not in the list.
      if (mItemListBox.IsContain(userData))
      {
        mItemListBox.UpdateItem(userData);
      }
    }

    public int GetOptionCount()
    {
      // The count is the list box's viewed item count, the same bound that the SelectedIndex
      // setter and OptionClick use.
      return mItemListBox.ViewedItemCount;
    }

    private void SwitchItemListBox(bool isVisible)
    {
      // Opening is refused while the combo is disabled, but closing is always allowed, so a
      // disabled combo can still hide its list.
      if (isVisible && !mIsEnable)
      {
        return;
      }
      mItemListBox.IsVisible = isVisible;
    }
    public void AddOptionListBoxUserComp(System.Type userComponent)
    {
      mItemListBox.AddUserComp(userComponent);
    }

    public void AddOptionListBoxUserComp(string userComponent)
    {
      mItemListBox.AddUserComp(userComponent);
    }

    public bool IsContains(object userData)
    {
      // The null check lets this be called before OnConstructor, and it answers false in that
      // case.
      if (mItemListBox != null)
      {
        return mItemListBox.IsContain(userData);
      }

      return false;
    }

    public int SelectedIndex
    {
      get { return mSelectedIndex; }
      set
      {
        // With no options the index is forced to -1. For example, with 5 options a value of 3 is
        // kept, while 7 or -1 becomes 0, so once options exist the selection cannot be cleared
        // through this setter.
        if (mItemListBox.ViewedItemCount <= 0)
        {
          mSelectedIndex = -1;
        }
        else if (value >= 0 && value < mItemListBox.ViewedItemCount)
        {
          mSelectedIndex = value;
        }
        else
        {
          mSelectedIndex = 0;
        }

        // Runs before the event, so handlers see the updated mSelectedUserData and a closed list.
        SetSelectedItem();
        if (OnSelectedIndexChange != null)
        {
          OnSelectedIndexChange(mSelectedUserData);
        }
      }
    }

    //===============================================================================
    //    CallBack function 
    //===============================================================================
    private void OpenButtonClick(Button button)
    {
      if (mIsEnable)
      {
        // Toggles: a click opens a closed list and closes an open one.
        SwitchItemListBox(!mItemListBox.IsVisible);
        if (OnOpenButtnoClick != null)
        {
          OnOpenButtnoClick();
        }
      }
    }

    private void SetSelectedItem()
    {
      if (mSelectedIndex >= 0)
      {
        // Takes the option by its viewed position and closes the list, which raises
        // OnItemListBoxVisibleChange through the list box's own handler.
        mSelectedUserData = mItemListBox.GetViewedItem(mSelectedIndex);
        SwitchItemListBox(false);
        // Needs mSelectedComp from OnParseEnd; the selected-item layout shows the data through the
        // ComBoxSelectedItem callback.
        mSelectedComp.RefreshData(mSelectedUserData);
      }
      else
      {
        mSelectedUserData = null;
      }
    }

    //===============================================================================
    private void OptionClick(ListItem item, object userData)
    {
      if (mIsEnable)
      {
        // A linear scan by Equals; the first matching position becomes the selection, and data not
        // found leaves the selection unchanged.
        for (int i = 0; i < mItemListBox.ViewedItemCount; i++)
        {
          if (userData.Equals(mItemListBox.GetViewedItem(i)))
          {
            SelectedIndex = i;
            // The clicked row is refreshed after the selection is applied and the list has been
            // closed.
            item.RefreshData(userData);
            break;
          }
        }
      }
    }

    void OptionListBoxVisibleChange(BaseUI ui, bool isVisible)
    {
      if (OnItemListBoxVisibleChange != null)
      {
        OnItemListBoxVisibleChange(ui, isVisible);
      }
    }

    /// <summary>
    /// Only leave is acted on, and it closes the list; other states, including the normal and
    /// disable states sent by IsEnable, are not passed to the base class.
    /// </summary>
    public override void OnEvent(GuiState state)
    {
      if (state == GuiState.leave)
      {
        SwitchItemListBox(false);
      }
    }

  }
}
