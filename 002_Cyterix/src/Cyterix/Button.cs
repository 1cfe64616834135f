/*
 * Drives a clickable widget's state machine through OnEvent. Passing update polls the left mouse
 * button through MouseService on each call. Any other state is assigned to CurrentState, whose
 * setter plays the matching effect animation. Press, release, enter and exit become calls on
 * public delegate fields, and a click counter separates single from double clicks within
 * mDoubleClickTolerateTime. Tip text is shown and hidden through GuiService, and the BoxCollider
 * found at construction is sized to Size or collapsed to zero as enablement and visibility change.
 * An optional restrict property, hooked up after parsing, turns mouse events on or off by
 * comparing a float custom property with a value from GuiService.
 */
using UnityEngine;

namespace Cyterix
{
    public class Button : BaseUI
    {
        /// <summary>
        /// Starts as normal, which InitPlayEffectAnimation checks before playing the initial
        /// animation.
        /// </summary>
        private GuiState mCurrentState = GuiState.normal;

        public GuiState CurrentState
        {
            get { return mCurrentState; }
            // Every assignment calls PlayEffectAnimation, even when the state is the same as
            // before, because the setter has no equality check.
            set
            {
                mCurrentState = value;

                PlayEffectAnimation(value);
            }
        }

        private bool mIsEnable = true;

        /// <summary>
        /// 按钮是否可用
        /// </summary>
        public bool IsEnable
        {
            get { return mIsEnable; }

            set
            {
                // The field is written before the comparison, so a repeated value leaves it
                // unchanged and the early return skips the side effects.
                bool lastValue = mIsEnable;
                mIsEnable = value;

                if (mIsEnable == lastValue) return;

                // Enabling sends normal and restores the collider size. Disabling sends disable
                // and shrinks the collider to zero, in that order.
                if (value)
                {
                    OnEvent(GuiState.normal);
                    UpdateCollider();
                }
                else
                {
                    OnEvent(GuiState.disable);
                    DisableCollider();
                }
            }
        }

        private bool mIsEnableMouseEvent = true;

        public bool IsEnableMouseEvent
        {
            get { return mIsEnableMouseEvent; }

            set
            {
                // Only a real change sends show or hide through OnEvent. Setting the same value
                // again sends nothing.
                bool isModify = mIsEnableMouseEvent != value;
                mIsEnableMouseEvent = value;
                if (isModify)
                {
                    OnEvent(value ? GuiState.show : GuiState.hide);
                }
            }
        }

        private bool mIsFocus = false;

        /// <summary>
        /// 鼠标移动进来(加到鼠标管理器以后会进入hover和exit状态);
        /// </summary>
        public bool IsFocus
        {
            get { return mIsFocus; }
            set
            {
                // While the button is disabled or has mouse events off, the assignment is dropped
                // entirely and mIsFocus keeps its old value.
                if (!this.IsEnable || !this.IsEnableMouseEvent) return;

                bool isModify = mIsFocus != value;
                mIsFocus = value;
                if (isModify)
                {
                    if (value)
                        OnEvent(GuiState.focus);
                    else
                        OnEvent(GuiState.normal);
                }
            }
        }

        /// <summary>
        /// When non-empty at OnParseEnd, the button subscribes to GuiService.OnLiftingRestrict for
        /// this property name.
        /// </summary>
        private string mRestrictProperty;
        public string RestrictProperty
        {
            get { return mRestrictProperty; }
            set { mRestrictProperty = value; }

        }
        /// <summary>
        /// Snapshot of IsEnableMouseEvent taken at OnParseEnd. If it was false, restrict updates
        /// are ignored and can never turn mouse events on.
        /// </summary>
        private bool mIsEnableMouseEventDefault = true;

        private BoxCollider mBoxCollider;

        /// <summary>
        /// 0 means idle, 1 means one press counted, and 2 means a second press came within
        /// mDoubleClickTolerateTime of the previous one. It is reset on exit and after a release
        /// that follows a double press.
        /// </summary>
        private int mClickCount = 0;
        /// <summary>
        /// CyterixTime.time of the latest update call that saw the button pressed.
        /// </summary>
        private float mLastClickTime = 0;
        public delegate void OnButtonEventFunPtr(Button button);
        public OnButtonEventFunPtr OnMousePress;
        public OnButtonEventFunPtr OnMouseRelease;
        public OnButtonEventFunPtr OnMouseClick;
        public OnButtonEventFunPtr OnMouseDoubleClick;
        public OnButtonEventFunPtr OnMouseDown;
        public OnButtonEventFunPtr OnMouseEnter;
        public OnButtonEventFunPtr OnMouseExit;
        public OnButtonEventFunPtr OnMouseAfterExit;

        /// <summary>
        /// The backup click delegate is also invoked by OnMouseClickEvent, and the backup enter and
        /// exit delegates are called right after their main counterparts.
        /// </summary>
        public OnButtonEventFunPtr OnMouseClick_backup;
        public OnButtonEventFunPtr OnMouseEnter_backup;
        public OnButtonEventFunPtr OnMouseExit_backup;

        /// <summary>
        /// Maximum gap in CyterixTime.time units between two presses, or between the last press and
        /// the release, for a double click.
        /// </summary>
        private float mDoubleClickTolerateTime = 0.3f;

        protected override void OnConstructor()
        {
            base.OnConstructor();

            // The collider may be absent, in which case UpdateCollider and DisableCollider do
            // nothing.
            mBoxCollider = gameObject.GetComponent(typeof(BoxCollider)) as BoxCollider;
        }

        protected override void OnParseEnd()
        {
            base.OnParseEnd();

            // Must be captured before the restrict check below, because OnLiftingRestrict can
            // change IsEnableMouseEvent.
            mIsEnableMouseEventDefault = this.IsEnableMouseEvent;

            if (!string.IsNullOrEmpty(mRestrictProperty))
            {
                // Subscribes for later changes, then applies the current restrict value at once,
                // so the initial state does not wait for the next event.
                InstanceService<GuiService>.Instance.OnLiftingRestrict += OnLiftingRestrict;
                object restrictvalue = InstanceService<GuiService>.Instance.GetRestrictValue(mRestrictProperty);
                OnLiftingRestrict(mRestrictProperty, restrictvalue);
            }
        }

        private void OnLiftingRestrict(string restrict_property, object restrict_value)
        {
            // Events for other properties and null values are ignored. Any value that is not a
            // float also has no effect.
            if (!mIsEnableMouseEventDefault)
                return;
            if (restrict_property != mRestrictProperty)
                return;
            if (restrict_value == null)
                return;

            if (restrict_value.GetType() == typeof(float))
            {

                // Mouse events stay enabled while the button's own value is at most the restrict
                // value. For example, 5 against 3 disables them, while 5 against 5 or against 8
                // enables them.
                float ui_value = this.GetCustomProperty<float>(restrict_property);
                this.IsEnableMouseEvent = ui_value <= (float)restrict_value;
            }

        }

        protected override void OnCompDestroy()
        {
            // Unsubscribes only while the GuiService instance still exists.
            if (!InstanceService<GuiService>.IsNull())
                InstanceService<GuiService>.Instance.OnLiftingRestrict -= OnLiftingRestrict;
            base.OnCompDestroy();
        }

        protected override void InitPlayEffectAnimation()
        {
            // The initial effect animation is played only while the button is still in the normal
            // state.
            if (this.CurrentState == GuiState.normal)
                base.InitPlayEffectAnimation();
        }

        /// <summary>
        /// UpdateCollider sets only the collider size, so a move needs no collider work.
        /// </summary>
        protected override void OnPositionChanged()
        {
        }

        protected override void OnSizeChanged()
        {
            // Keeps the collider matching the new Size. UpdateCollider skips this while the button
            // is hidden or disabled.
            this.UpdateCollider();
        }

        protected override void OnVisibleChanged()
        {
            // The collider is sized only when both the button and its parent are visible.
            // Otherwise it is collapsed.
            if (IsVisible && IsParentVisible)
            {
                this.UpdateCollider();

            }
            else
            {
                this.DisableCollider();
            }
        }

        protected override void OnParentVisibleChanged(BaseUI parent)
        {
            OnVisibleChanged();
        }

        /// <summary>
        /// Copies Size.x and Size.y into the collider and forces z to 0. It returns early when the
        /// button is hidden or disabled, so a collider collapsed by DisableCollider stays at zero
        /// until the button is shown or enabled again.
        /// </summary>
        private void UpdateCollider()
        {
            if (mBoxCollider == null) return;
            if (!IsVisible || !IsParentVisible || !mIsEnable) return;

            Vector3 size = mBoxCollider.size;
            size.x = Size.x;
            size.y = Size.y;
            size.z = 0;
            mBoxCollider.size = size;
        }

        private void DisableCollider()
        {
            if (mBoxCollider == null) return;

            mBoxCollider.size = Vector3.zero;
        }

        /// <summary>
        /// -1 means no id. TipText looks up text only for a non-negative id.
        /// </summary>
        private int mTipTextId = -1;
        private string mTipText = "";
        /// <summary>
        /// Last tip text passed to ShowTip, so a changed text is shown again.
        /// </summary>
        private string mBeforeText = "";
        private bool mIsTipVisible = false;
        /// <summary>
        /// Set on exit and cleared on enter. It lets the update branch fire the enter callbacks
        /// once when the button becomes hover again after an exit.
        /// </summary>
        private bool mIsExit = false;
        public int TipTextId
        {
            get { return mTipTextId; }
            set { mTipTextId = value; }
        }
        public string TipText
        {
            get
            {
                // The looked-up text is cached in mTipText. An empty result is looked up again on
                // each read.
                if (mTipText == "" && mTipTextId >= 0)
                {
                    mTipText = Singleton<TextService>.Instance.GetText(mTipTextId);
                }
                return mTipText;
            }
            set
            {
                mTipText = value;
            }
        }
        public override void OnEvent(GuiState state)
        {
            // The click StateValue set on a single-click release lasts only until the next OnEvent
            // call, which puts it back to normal.
            if (StateValue == (int)GuiState.click)
            {
                StateValue = (int)GuiState.normal;
            }

            if (state == GuiState.update)
            {


                //鼠标处于悬浮中
                if (IsEnableMouseEvent && InstanceService<MouseService>.Instance.GetMouseState(Mouse.L_Button) == MouseState.MousePress)
                {
                    // Disable and focus are not overwritten by active, but the press callback and
                    // click counting still run.
                    if (CurrentState != GuiState.disable && CurrentState != GuiState.focus)
                        CurrentState = GuiState.active;

                    if (OnMousePress != null)
                        OnMousePress(this);

                    // For example, presses at time 1.00 and 1.20 give a count of 2, while presses
                    // at 1.00 and 1.50 leave it at 1. After a single click the count also stays 1,
                    // so the next press within the window becomes a double click.
                    if (mClickCount == 0)
                    {
                        mClickCount = 1;
                    }
                    else if (mClickCount == 1)
                    {
                        float deltaTime = CyterixTime.time - mLastClickTime;
                        if (deltaTime < mDoubleClickTolerateTime)
                        {
                            mClickCount = 2;
                        }
                    }
                    mLastClickTime = CyterixTime.time;
                }
                else
                {
                    // Becoming hover only happens from a state other than hover, active or focus.
                    // A disabled button keeps its state but still fires the enter callbacks once
                    // after an exit.
                    if (CurrentState != GuiState.hover && CurrentState != GuiState.active &&
                        CurrentState != GuiState.focus)
                    {
                        if (CurrentState != GuiState.disable)
                            CurrentState = GuiState.hover;

                        if (mIsExit)
                        {
                            if (OnMouseEnter != null)
                                OnMouseEnter(this);

                            if (OnMouseEnter_backup != null)
                                OnMouseEnter_backup(this);

                            mIsExit = false;
                        }
                    }

                    if (IsEnableMouseEvent && InstanceService<MouseService>.Instance.GetMouseState(Mouse.L_Button) == MouseState.MouseRelease)
                    {
                        if (CurrentState == GuiState.active)
                            CurrentState = GuiState.hover;

                        if (OnMouseRelease != null)
                        {
                            OnMouseRelease(this);
                        }

                        // A double press always resets the counter on release, but the
                        // double-click callback fires only if the release comes within the window
                        // after the last press. No single-click callbacks run in this case.
                        if (mClickCount == 2)
                        {
                            float deltaTime = CyterixTime.time - mLastClickTime;
                            if (OnMouseDoubleClick != null &&
                                deltaTime < mDoubleClickTolerateTime)
                            {
                                OnMouseDoubleClick(this);
                            }

                            mClickCount = 0;

                        }
                        else if (mClickCount == 1)
                        {
                            // A single click plays the click animation and marks StateValue as
                            // click, then calls the backup delegate before OnMouseClick.
                            PlayEffectAnimation(GuiState.click);
                            StateValue = (int)GuiState.click;

                            //因为不是架构调用的点击触发,所以调专门用来做backup,但属性系统改变时不会经过Widgetfactory故还是会调
                            if (OnMouseClick_backup != null)
                                OnMouseClick_backup(this);



                            //现存架构会调用到HitTest导致再次调用
                            if (OnMouseClick != null)
                                OnMouseClick(this);
                        }
                    }
                    else if (IsEnableMouseEvent &&
                        InstanceService<MouseService>.Instance.GetMouseState(Mouse.L_Button) == MouseState.MouseDown)
                    {
                        // Reached only when the button is not in the pressed or released state but
                        // is reported as down.
                        if (OnMouseDown != null)
                        {
                            OnMouseDown(this);
                        }
                    }
                }
                // The tip is shown when the text is non-empty and either not shown yet or
                // different from the last text shown. Reading TipText first can fill mTipText from
                // the id.
                if ((TipText != "" && !mIsTipVisible) || (TipText != "" && mBeforeText != mTipText))
                {
                    mBeforeText = mTipText;
                    mIsTipVisible = true;
                    InstanceService<GuiService>.Instance.ShowTip(this, TipText);
                }
            }
            else
            {
                // normal is always applied. Other states are ignored while the button is disabled
                // or focused, so hover cannot replace disable but normal can.
                if (state == GuiState.normal || ((CurrentState != GuiState.disable && CurrentState != GuiState.focus)))
                    CurrentState = state;

                if (state == GuiState.enter)
                {
                    if (OnMouseEnter != null)
                        OnMouseEnter(this);

                    if (OnMouseEnter_backup != null)
                        OnMouseEnter_backup(this);

                    //精灵上次点击的是这个按钮,那么鼠标进来就激活另一个状态
                    if (InstanceService<GuiService>.Instance.LastPressButton == this)
                    {
                        // GuiService records this button as the last one pressed when an exit
                        // happens with mClickCount at 1. Re-entering then restores the count, so a
                        // release here still counts as a click.
                        mClickCount = 1;
                    }

                    mIsExit = false;
                }
                else if (state == GuiState.exit)
                {
                    //点击过程中的出边框返回的应该是上一次按下的按钮 , 精灵不一定出的是其他按钮,可能是响应这个按钮,故按下后离开的就是当前这个按钮
                    if (OnMouseExit != null)
                        OnMouseExit(this);

                    if (OnMouseExit_backup != null)
                        OnMouseExit_backup(this);

                    // Only a pending single press is recorded for re-entry. The counter is then
                    // cleared, the exit is noted for the next enter, and any visible tip is
                    // hidden.
                    if (mClickCount == 1)
                    {
                        InstanceService<GuiService>.Instance.LastPressButton = this;
                    }
                    mClickCount = 0;
                    mIsExit = true;
                    if (mIsTipVisible)
                    {
                        mIsTipVisible = false;
                        InstanceService<GuiService>.Instance.HideTip();
                    }
                }

                //鼠标离开后重置为normal状态
                if (CurrentState == GuiState.exit)
                {
                    // An exit state is replaced by normal at once, then OnMouseAfterExit fires.
                    // This does not happen for a disabled or focused button, because exit was
                    // never assigned to it.
                    CurrentState = GuiState.normal;

                    if (OnMouseAfterExit != null)
                        OnMouseAfterExit(this);
                }
            }
        }

        private object mUserData;
        public object UserData
        {
            get { return mUserData; }
            set { mUserData = value; }
        }

        /// <summary>
        /// only use for button
        /// </summary>
        public void OnMouseClickEvent()
        {
            // Invokes only the backup click delegate, not OnMouseClick.
            if (OnMouseClick_backup != null)
                OnMouseClick_backup(this);
        }
    }
}
