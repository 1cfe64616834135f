/*
 * Links named key buttons to content widgets or GUI events, so that clicking or hovering a button
 * shows its content the way a tab set does. The DirectoryItem and DirectoryHoverItem setters parse
 * "key,value[,mode]" strings and hand them to AddDirectoryItem. AddDirectoryItem resolves the
 * widgets, hooks the button's click or mouse enter/exit callbacks, and stores a DirctoryValue in a
 * per-trigger dictionary keyed by button. Clicks go through OnKeyUIClick, which tracks the last
 * button and its content to hide the previous page and raise the selection callbacks.
 * OnConstructor must run before any setter, because it creates the dictionary.
 */
using UnityEngine;
using System.Collections;
using System;
using CyterixSTL;
namespace Cyterix
{
    public class DirectoryUI : BaseUI
    {
        /// <summary>
        /// Only read when auto focus is off: when true, clicking a button toggles its content
        /// instead of always showing it, so a second click on the same button hides it.
        /// </summary>
        private bool mIsEnableCloseCurrentUI = false;
        /// <summary>
        /// When true, a click flips the button's IsFocus and the content follows that focus, and
        /// StateValue is set to the page state that matches the selected item's index.
        /// </summary>
        private bool mIsAutoFocus = false;
        public delegate void OnKeyButtonClickFunPtr(Button button, BaseUI valueUI);
        public delegate void OnSelectChangedFunPtr(Button button);
        /// <summary>
        /// Picks the pointer action that opens an item; each type gets its own button-to-item
        /// dictionary in mDirectoryUI.
        /// </summary>
        private enum TriggerValueType
        {
            Click,
            Hover,
        }

        /// <summary>
        /// Picks how an item shows and hides: Visible sets IsVisible, Custom plays the custom_01
        /// and custom_02 effect animations, and Event triggers a GuiEvent.
        /// </summary>
        private enum TriggerValueMode
        {
            Visible,
            Custom,
            Event,
        }
        /// <summary>
        /// AddDirectoryItem compares each click key name with this when the key is registered, so
        /// it has to be set before the DirectoryItem setters run. The matching button is clicked at
        /// once and every other click item starts hidden.
        /// </summary>
        private string mDefaultKeyUI = "";
        /// <summary>
        /// When false, selecting another button leaves the previous button's content in whatever
        /// state it had.
        /// </summary>
        private bool mIsHideLastUI = true;
        public string DefaultKeyUI { get { return mDefaultKeyUI; } set { mDefaultKeyUI = value; } }
        public bool IsHideLastUI { get { return mIsHideLastUI; } set { mIsHideLastUI = value; } }
        public bool IsEnableCloseCurrentUI { get { return mIsEnableCloseCurrentUI; } set { mIsEnableCloseCurrentUI = value; } }
        public bool IsAutoFocus { get { return mIsAutoFocus; } set { mIsAutoFocus = value; } }

        /// <summary>
        /// The getter always returns "", and the setter registers one click item. For example,
        /// "btnA,null,Custom" registers btnA with no content widget in Custom mode. A value with
        /// fewer than two fields logs a warning and registers nothing.
        /// </summary>
        public string DirectoryItem
        {
            get => "";
            set
            {
                CyterixSTL.ArrayList array = CyterixSTL.ArrayList.Parse(value, ',', null);
                if (array == null || array.Count < 2)
                {
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "DirectoryUIFactory::Parse() ui " + name + " DirectoryItem value Error");
                    return;
                }
                // When the third field is absent the mode stays Visible.
                TriggerValueMode tMode = TriggerValueMode.Visible;
                if (array.Count > 2)
                {
                    tMode = (TriggerValueMode)CyterixConvert.ToEnum(typeof(TriggerValueMode), (string)array[2]);
                }
                string valueName = (string)array[1];
                // The literal "null", in any letter case, becomes "", which AddDirectoryItem
                // accepts as "no content".
                if (valueName.ToLower() == "null")
                {
                    valueName = "";
                }
                AddDirectoryItem(TriggerValueType.Click, (string)array[0], valueName, tMode);
            }
        }

        /// <summary>
        /// Takes the same format as DirectoryItem, but the item shows on mouse enter and hides on
        /// exit.
        /// </summary>
        public string DirectoryHoverItem
        {
            get => "";
            set
            {
                CyterixSTL.ArrayList array = CyterixSTL.ArrayList.Parse(value, ',', null);
                if (array == null || array.Count < 2)
                {
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "DirectoryUIFactory::Parse() ui " + name + " DirectoryItem value Error");
                    return;
                }
                string valueName = (string)array[1];
                if (valueName.ToLower() == "null")
                {
                    valueName = "";
                }
                TriggerValueMode tMode = TriggerValueMode.Visible;
                if (array.Count > 2)
                {
                    tMode = (TriggerValueMode)CyterixConvert.ToEnum(typeof(TriggerValueMode), (string)array[2]);
                }
                AddDirectoryItem(TriggerValueType.Hover, (string)array[0], valueName, tMode);
            }
        }

        /// <summary>
        /// Holds a single content target per button, either a widget or a GuiEvent depending on
        /// which constructor ran; the other target stays null. mIsVisible records the last
        /// requested state, which is the only visibility an event item has.
        /// </summary>
        private class DirctoryValue
        {
            private readonly BaseUI mBaseUI;
            private readonly TriggerValueMode mHoverItemType;
            private readonly GuiEvent mGuiEvent;
            private bool mIsVisible = false;
            private bool mIsHover = false;
            private int mIndex = -1;
            public BaseUI BaseUI { get { return mBaseUI; } }
            public DirctoryValue(BaseUI ui, TriggerValueMode type)
            {
                mBaseUI = ui;
                mHoverItemType = type;
            }
            public DirctoryValue(GuiEvent ui, TriggerValueMode type)
            {
                mGuiEvent = ui;
                mHoverItemType = type;
            }
            /// <summary>
            /// For widgets, Visible mode sets IsVisible. Custom mode plays custom_01 only when
            /// showing a hidden widget and plays custom_02 on every hide. For events, every show
            /// calls TriggerEvent(1), but hide calls TriggerEvent(2) only after a show, so repeated
            /// hides do not fire.
            /// </summary>
            public void SetVisible(bool isVisible)
            {
                if (mBaseUI != null)
                {
                    if (isVisible)
                    {
                        if (mHoverItemType == TriggerValueMode.Visible)
                        {
                            mBaseUI.IsVisible = true;
                        }
                        else if (mHoverItemType == TriggerValueMode.Custom && !mBaseUI.IsVisible)
                        {
                            mBaseUI.PlayEffectAnimation(GuiState.custom_01);
                        }
                    }
                    else if (mHoverItemType == TriggerValueMode.Visible)
                    {
                        mBaseUI.IsVisible = false;
                    }
                    else if (mHoverItemType == TriggerValueMode.Custom)
                    {
                        mBaseUI.PlayEffectAnimation(GuiState.custom_02);
                    }
                }
                if (mGuiEvent != null)
                {
                    if (isVisible)
                    {
                        mGuiEvent.TriggerEvent(1, true);
                    }
                    else if (mIsVisible)
                    {
                        mGuiEvent.TriggerEvent(2, true);
                    }
                }
                mIsVisible = isVisible;
            }
            /// <summary>
            /// A widget's own visibility wins, so an external change to the widget is reflected
            /// here; event items fall back to the last requested state.
            /// </summary>
            public bool IsVisible
            {
                get
                {
                    if (mBaseUI != null)
                    {
                        return mBaseUI.IsVisible;
                    }
                    return mIsVisible;
                }
            }

            public bool IsHover
            {
                get => mIsHover;
                set => mIsHover = value;
            }

            /// <summary>
            /// Zero-based registration order within the item's trigger dictionary;
            /// RefreshStateValue maps it to a page number.
            /// </summary>
            public int Index
            {
                get => mIndex;
                set => mIndex = value;
            }
        }

        /// <summary>
        /// Maps trigger type to button to item; both levels are filled by AddDirectoryItem.
        /// </summary>
        private Dictionary<TriggerValueType, Dictionary<Button, DirctoryValue>> mDirectoryUI;
        /// <summary>
        /// Last clicked button and the item shown for it; both stay null until the first click.
        /// </summary>
        private Button mLastKeyUI = null;
        private DirctoryValue mLastShowValueUI = null;
        protected override void OnConstructor()
        {
            base.OnConstructor();
            mDirectoryUI = new Dictionary<TriggerValueType, Dictionary<Button, DirctoryValue>>();
        }
        /// <summary>
        /// Registers nothing when the key button is missing, or when a value was named but not
        /// found. Event mode looks the value up as a GuiEvent; the other modes look it up as a
        /// widget.
        /// </summary>
        private void AddDirectoryItem(TriggerValueType triggerType, string keyUiName, string valueUiName, TriggerValueMode type)
        {
            BaseUI baseUI;
            GuiEvent guiEvent = null;
            BaseUI valueUI = null;
            if (type == TriggerValueMode.Event)
            {
                GetEvent(keyUiName, valueUiName, out baseUI, out guiEvent);
            }
            else
            {
                GetUI(keyUiName, valueUiName, out baseUI, out valueUI);
            }
            if (baseUI == null || (guiEvent == null && valueUI == null && valueUiName != "")) return;
            // The key child must be a Button for this cast to succeed; GetKeyUI only logs when it
            // is not.
            Button button = (Button)baseUI;
            DirctoryValue item = null;
            if (triggerType == TriggerValueType.Hover)
            {
                //鼠标移到按钮上
                button.OnMouseEnter_backup = OnKeyUIEnter;
                //鼠标离开按钮上
                button.OnMouseExit_backup = OnKeyUIExit;
                // Hover content starts hidden. With neither a widget nor an event (value "null"),
                // item stays null and nothing is stored, although the callbacks are already
                // hooked.
                if (valueUI != null)
                {
                    valueUI.IsVisible = false;
                    item = new DirctoryValue(valueUI, type);
                }
                if (guiEvent != null)
                {
                    item = new DirctoryValue(guiEvent, type);
                }
            }
            else if (triggerType == TriggerValueType.Click)
            {
                button.OnMouseClick_backup = OnKeyUIClick;
                // A click key with no content still gets an item wrapping a null widget, so the
                // button can be selected without showing anything. When an event exists it
                // replaces this item.
                if (valueUI != null || guiEvent == null)
                {
                    item = new DirctoryValue(valueUI, type);
                }
                if (guiEvent != null)
                {
                    item = new DirctoryValue(guiEvent, type);
                }
            }
            if (item == null) return;
            if (!mDirectoryUI.TryGetValue(triggerType, out Dictionary<Button, DirctoryValue> itemList))
            {
                itemList = new Dictionary<Button, DirctoryValue>();
                mDirectoryUI.Add(triggerType, itemList);
            }
            // The index is the count before adding, so items are numbered 0, 1, 2… per trigger.
            // Registering the same button twice for one trigger makes Dictionary.Add throw.
            item.Index = itemList.Count;
            itemList.Add(button, item);
            //默认选项
            if (triggerType == TriggerValueType.Click)
            {
                // The default button is clicked immediately so its content shows; every other
                // click item is hidden.
                if (keyUiName != mDefaultKeyUI)
                {
                    item.SetVisible(false);
                }
                else
                {
                    OnKeyUIClick(button);
                }
            }
        }
        /// <summary>
        /// Returns the child even when it is not a Button, after logging.
        /// </summary>
        private BaseUI GetKeyUI(string keyUI)
        {
            BaseUI baseUI = GetChild(keyUI);
            if (baseUI == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "DirectoryUI::AddDirectoryItem() " + name + " can not found ui " + keyUI);
                return null;
            }
            if (baseUI.GetType() != typeof(Button))
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "DirectoryUI::AddDirectoryItem() keyUI must be Button");
            }
            return baseUI;
        }
        /// <summary>
        /// The value is searched among this UI's children first, then as a global widget through
        /// GuiService.
        /// </summary>
        private void GetUI(string keyUI, string valueUI, out BaseUI key, out BaseUI value)
        {
            key = GetKeyUI(keyUI);
            value = null;
            if (valueUI != "")
            {
                value = GetChild(valueUI);
                if (value == null)
                {
                    value = InstanceService<GuiService>.Instance.GetWidget(valueUI);
                }
                if (value == null)
                {
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "DirectoryUI::AddDirectoryItem() " + name + " can not found ui " + valueUI);
                }
            }
        }
        private void GetEvent(string keyUI, string valueUI, out BaseUI key, out GuiEvent value)
        {
            key = GetKeyUI(keyUI);
            value = null;
            if (valueUI != "")
            {
                value = InstanceService<GuiService>.Instance.GetGuiEvent(valueUI);
                if (value == null)
                {
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "DirectoryUI::AddDirectoryItem() " + name + " can not found event " + valueUI);
                }
            }
        }
        //最后一次选中的按钮
        public Button LastButton { get => mLastKeyUI; }
        /// <summary>
        /// 当选项卡显示、隐藏时调用
        /// </summary>
        protected override void OnVisibleChanged()
        {
            RefreshStateValue();
        }
        /// <summary>
        /// Runs only while visible, with auto focus on and an item already selected. Index 0
        /// becomes "page_1", which is parsed into GuiCustomState.
        /// </summary>
        private void RefreshStateValue()
        {
            if (IsVisible && mIsAutoFocus && mLastShowValueUI != null)
            {
                GuiCustomState state = (GuiCustomState)CyterixConvert.ToEnum(typeof(GuiCustomState), "page_" + (mLastShowValueUI.Index + 1));
                StateValue = (int)state;
            }
        }

        //选项卡切换
        public event OnKeyButtonClickFunPtr OnKeyButtonClick;
        public OnSelectChangedFunPtr OnSelectChanged;
        /// <summary>
        /// Example: A is selected and B is clicked. A loses focus, A's content hides if
        /// mIsHideLastUI is set, and B is recorded. With auto focus, B's focus flips and its
        /// content follows. Then OnSelectChanged(B) and OnKeyButtonClick(B, content) fire. Clicking
        /// A while A is current sets isBekeep: with auto focus nothing toggles, OnSelectChanged is
        /// skipped, and OnKeyButtonClick still fires.
        /// </summary>
        private void OnKeyUIClick(Button button)
        {
            if (!mDirectoryUI.TryGetValue(TriggerValueType.Click, out Dictionary<Button, DirctoryValue> itemList))
            {
                return;
            }
            if (itemList.TryGetValue(button, out DirctoryValue item))
            {
                //重复选择上次记录
                bool isBekeep = false;
                if (mLastKeyUI == button)
                {
                    isBekeep = true;
                }
                //恢复取消选中
                if (mLastKeyUI != null && mLastKeyUI != button)
                {
                    mLastKeyUI.IsFocus = false;
                }
                //隐藏上次选择
                if (mLastShowValueUI != null && mLastShowValueUI != item && mIsHideLastUI)
                {
                    mLastShowValueUI.SetVisible(false);
                }
                mLastShowValueUI = item;
                mLastKeyUI = button;
                //设置选中焦点  
                if (mIsAutoFocus)
                {
                    RefreshStateValue();
                    //选择成功
                    if (!isBekeep)
                    {
                        // Focus is flipped rather than set, so the shown state comes from the
                        // button's focus after the flip.
                        mLastKeyUI.IsFocus = !mLastKeyUI.IsFocus;
                        //显示当前选中项UI
                        if (mLastShowValueUI != null)
                        {
                            mLastShowValueUI.SetVisible(mLastKeyUI.IsFocus);
                        }
                    }
                }
                else
                {
                    if (mLastShowValueUI != null)
                    {
                        // Without auto focus the content is always shown, unless
                        // IsEnableCloseCurrentUI makes the click toggle it.
                        mLastShowValueUI.SetVisible(mIsEnableCloseCurrentUI ? !mLastShowValueUI.IsVisible : true);
                    }
                }
                //继续选择
                if (!isBekeep && OnSelectChanged != null)
                {
                    OnSelectChanged(button);
                }
                //选中的 KeyUI BaseUI
                if (OnKeyButtonClick != null)
                {
                    // item.BaseUI is null for event items and for items with no content.
                    OnKeyButtonClick(button, item.BaseUI);
                }
            }
        }
        private void OnKeyUIEnter(Button button)
        {
            if (!mDirectoryUI.TryGetValue(TriggerValueType.Hover, out Dictionary<Button, DirctoryValue> itemList))
            {
                return;
            }
            if (itemList.TryGetValue(button, out DirctoryValue item))
            {
                if (item != null)
                {
                    item.IsHover = true;
                    item.SetVisible(true);
                }
            }
        }
        /// <summary>
        /// If the content is an event, or the pointer is already outside the content widget, the
        /// content hides at once. Otherwise hiding waits until the pointer leaves the widget.
        /// </summary>
        private void OnKeyUIExit(Button button)
        {
            if (!mDirectoryUI.TryGetValue(TriggerValueType.Hover, out Dictionary<Button, DirctoryValue> itemList))
            {
                return;
            }
            if (itemList.TryGetValue(button, out DirctoryValue item))
            {
                if (item != null)
                {
                    item.IsHover = false;
                    if (item.BaseUI == null || !item.BaseUI.IsContains(InstanceService<MouseService>.Instance.UiMousePosition))
                    {
                        item.SetVisible(false);
                        return;
                    }
                    StartCoroutine(CheckHoverUIVisible(item));
                }
            }
        }
        /// <summary>
        /// Checks once per frame (yielding a plain value resumes on the next frame) while the
        /// pointer stays inside the widget. It stops without hiding if the widget is already hidden
        /// or the button is hovered again. After the pointer leaves, it hides the content unless
        /// the hover has returned.
        /// </summary>
        private IEnumerator CheckHoverUIVisible(DirctoryValue item)
        {
            while (item.BaseUI != null && item.BaseUI.IsContains(InstanceService<MouseService>.Instance.UiMousePosition))
            {
                if (!item.BaseUI.IsVisible || item.IsHover)
                {
                    yield break;
                }
                yield return false;
            }
            if (item.BaseUI == null || item.BaseUI.IsVisible)
            {
                if (!item.IsHover)
                {
                    item.SetVisible(false);
                }
            }
        }
        /// <summary>
        /// Takes the first button whose GameObject name matches, searching both trigger
        /// dictionaries, and treats it as a click. A hover-only button or an unknown name has no
        /// effect, because OnKeyUIClick only acts on click items.
        /// </summary>
        public void ChangeTo(string keyUiName)
        {
            Button btn = null;
            foreach (Dictionary<Button, DirctoryValue> list in mDirectoryUI.Values)
            {
                foreach (Button button in list.Keys)
                {
                    if (button.name != keyUiName) continue;
                    btn = button;
                    break;
                }
                if (btn != null)
                {
                    break;
                }
            }
            if (btn != null)
            {
                OnKeyUIClick(btn);
            }
        }
    }
}
