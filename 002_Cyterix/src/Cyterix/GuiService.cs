/*
 * Finds which UI widget is under the mouse, which one has focus, and which on-screen layer
 * currently blocks input, and creates, layers, sorts and destroys widgets. Each update raycasts
 * through the GUI cameras, tried from the highest index down. As the hovered widget changes, it
 * sends exit, enter and update events, and a left press moves focus to the hovered widget. A
 * per-layer registry of root UIs drives both depth sorting and the collision mask. While any UI in
 * a mask layer is visible, only that layer's widgets get enter and update, and a full-screen
 * blocking panel shows. OnInit must run before widgets are created, layered or drawn, since it
 * builds the cameras, the registry and the draw list.
 */
using UnityEngine;
using System;
using System.Collections;
using CyterixSTL;

namespace Cyterix
{
    /// <summary>
    /// GUI服務
    /// 用來搜尋場景中所有覆蓋在GUI之上的物件,並標記是否可互動
    /// </summary>
    public class GuiService : InstanceService<GuiService>
    {
        /// <summary>
        /// Host-supplied resolver used by GetType in place of System.Type.GetType.
        /// </summary>
        public delegate System.Type GetOutsideTypeFunPtr(string type);
        public static GetOutsideTypeFunPtr GetOutsideType = null;
        /// <summary>
        /// When GetOutsideType is set, its answer is returned even if it is null, and Type.GetType
        /// is not tried.
        /// </summary>
        public static System.Type GetType(string className)
        {
            if (GetOutsideType != null)
            {
                return GetOutsideType(className);
            }
            else
            {
                return System.Type.GetType(className);
            }
        }

        /// <summary>
        /// 根據UI生成一些比例狀態。　
        /// </summary>
        private static Vector2 mScreenProportion = Vector2.zero;
        /// <summary>
        /// Computed once and cached, with a zero vector meaning not yet computed; assign
        /// Vector2.zero through the setter to force a recompute after the screen size changes.
        /// </summary>
        public static Vector2 ScreenProportion
        {
            get
            {
                if (mScreenProportion == Vector2.zero)
                {
                    switch (InstanceService<SingletonService>.Instance.ZoomMode)
                    {
                        case ZOOM_MODE.NORMAL:
                            mScreenProportion.x = Screen.width / InstanceService<SingletonService>.Instance.UIResolution.x;
                            mScreenProportion.y = Screen.height / InstanceService<SingletonService>.Instance.UIResolution.y;
                            break;
                        case ZOOM_MODE.WIDTH:
                            mScreenProportion.x = Screen.width / InstanceService<SingletonService>.Instance.UIResolution.x;
                            mScreenProportion.y = mScreenProportion.x;
                            break;
                        case ZOOM_MODE.HEIGHT:
                            mScreenProportion.y = Screen.height / InstanceService<SingletonService>.Instance.UIResolution.y;
                            mScreenProportion.x = mScreenProportion.y;
                            break;
                        // AUTO takes the smaller of the two factors for both axes; for example, a
                        // 1920x1200 screen with a 1280x720 UI gives wa 1.5 and ha about 1.67, so
                        // both axes use 1.5.
                        case ZOOM_MODE.AUTO:
                            float ha = Screen.height / InstanceService<SingletonService>.Instance.UIResolution.y;
                            float wa = Screen.width / InstanceService<SingletonService>.Instance.UIResolution.x;
                            if (wa > ha)
                            {
                                mScreenProportion.y = ha;
                                mScreenProportion.x = mScreenProportion.y;
                            }
                            else
                            {
                                mScreenProportion.x = wa;
                                mScreenProportion.y = mScreenProportion.x;
                            }
                            break;
                    }
                }
                return mScreenProportion;
            }
            set { mScreenProportion = value; }
        }

        /// <summary>
        /// Read from Screen.width once, at static initialisation; from then on it only changes
        /// through the setter.
        /// </summary>
        private static float mScreenWidth = Screen.width;
        public static float ScreenWidth
        {
            get { return GuiService.mScreenWidth; }
            set { GuiService.mScreenWidth = value; }
        }
        private static float mScreenHeight = Screen.height;
        public static float ScreenHeight
        {
            get { return GuiService.mScreenHeight; }
            set { GuiService.mScreenHeight = value; }
        }


        /// <summary>
        /// 取得Focus UI
        /// </summary>
        /// <returns></returns>
        private Widget mActiveWidget = null;
        private Widget mLastFocusWidget = null;
        /// <summary>
        /// The focused UI is the widget set at the last left press; it is null before any press.
        /// </summary>
        public BaseUI FocusUI
        {
            get
            {
                if (mLastFocusWidget == null)
                    return null;
                return mLastFocusWidget.BaseUI;
            }
        }

        /// <summary>
        /// 視窗的列表
        /// </summary>
        private MultiMap<GuiLayer, BaseUI> mGuiList = null;
        /// <summary>
        /// Passed to RaycastAllUi on every update; true selects the sorted, CheckHit-filtered
        /// search.
        /// </summary>
        private bool mPixelPerfectCollision = true;

        public MultiMap<GuiLayer, BaseUI> GuiList
        {
            get { return mGuiList; }
        }
        /// <summary>
        /// 取得Gui的Camera數量
        /// </summary>
        private int mGuiCameraCount = 2;

        /// <summary>
        /// 取得目前UI的COllisionMask
        /// </summary>
        private GuiLayer mCollisionMask = GuiLayer.None;

        private Panel mBlockingPanel;
        /// <summary>
        /// Set by RefreshCollisionMask when the hovered widget falls outside a new mask, so the
        /// next update sends it exit even if it is still under the mouse.
        /// </summary>
        private bool mIsActiveWidgetExit = false;
        /// <summary>
        /// Events registered by name through AddGuiEvent(GuiEvent); the first registration of a
        /// name wins.
        /// </summary>
        private Dictionary<string, GuiEvent> mGuiEvents;

        /// <summary>
        /// None means no mask; otherwise only widgets on this layer receive enter and update.
        /// </summary>
        public GuiLayer CollisionMask
        {
            get { return mCollisionMask; }
        }
        public BaseUI ActiveWidget
        {
            get
            {
                if (this.mActiveWidget != null) return mActiveWidget.BaseUI;
                return null;
            }
        }

        public bool IsHasActiveWidget
        {
            get
            {
                return mActiveWidget != null;
            }
        }

        protected override void OnConstructor()
        {
            mGuiEvents = new Dictionary<string, GuiEvent>();
        }

        protected override void OnInit()
        {
            mGUICameras = new GUICameras();
            mGUICameras.Init(this.gameObject, mGuiCameraCount);

            //UI物件顯示列表

            mGuiList = new MultiMap<GuiLayer, BaseUI>();
            // Every GuiLayer except None gets an empty list, so the mGuiList[layer] lookups in
            // SetGuiLayer and RefreshCollisionMask find a key.
            GuiLayer[] values = (GuiLayer[])(Enum.GetValues(typeof(GuiLayer)));
            foreach (GuiLayer tmp in values)
            {
                if (tmp != GuiLayer.None)
                {
                    mGuiList.AddKey(tmp);
                }
            }

            mDrawGuiList = new MultiMap<GuiLayer, OnDrawGUIFunPtr>();
            
            //創建遮罩面板
            mBlockingPanel = (Panel)CreateWidget(typeof(Panel), "BlockingMessagePanel",GuiLayer.AlwaysOnTop);
            // The registry must already exist here, because creating the panel on AlwaysOnTop
            // lists it there; the panel covers the whole UI resolution from the origin and stays
            // hidden until a mask appears.
            mBlockingPanel.IsUseCollider = true;
            mBlockingPanel.IsAutoRefreshCollisionMask = false;
            mBlockingPanel.Size = InstanceService<SingletonService>.Instance.UIResolution;
            mBlockingPanel.Pos = Vector2.zero;
            mBlockingPanel.IsVisible = false;
        }

        /// <summary>
        /// 是否啟用滑鼠輸入偵測
        /// </summary>
        private bool mIsEnable = true;
        public bool IsEnable
        {
            get
            {
                return mIsEnable;
            }
            set
            {
                mIsEnable = value;
            }
        }

        /// <summary>
        /// When disabled, the hovered widget gets exit and hover is cleared, but focus is left
        /// unchanged.
        /// </summary>
        protected override void OnUpdate(float dt)
        {
            if (mIsEnable == false)
            {
                if (mActiveWidget != null)
                    mActiveWidget.OnEvent(GuiState.exit);
                mActiveWidget = null;
                return;
            }

            // While a loading screen shows, no hit test runs and nothing counts as hovered, so the
            // current active widget receives exit below.
            Widget widget = (!InstanceService<LoadingService>.IsNull() && InstanceService<LoadingService>.Instance.IsShow) ? null : RaycastAllUi(mPixelPerfectCollision);
            if (widget != null)
            {
                DebugConsole.Log(widget.name);
            }

            if (mActiveWidget != null)
            {
                // Exit goes out whether or not the widget's layer matches the mask.
                if (mActiveWidget != widget || mIsActiveWidgetExit)
                {
                    mActiveWidget.OnEvent(GuiState.exit);
                    mIsActiveWidgetExit = false;
                }
            }

            // LastPressButton only lasts until the left button is released.
            if (InstanceService<MouseService>.Instance.GetMouseState(Mouse.L_Button) == MouseState.MouseRelease)
            {
                mLastPressButton = null;
            }

            //候選(hover)按鈕為新的
            if (widget != null && mActiveWidget != widget)
            {
                // A widget outside the mask still becomes active below, without an enter event,
                // and later gets exit like any other.
                if (mCollisionMask == GuiLayer.None || widget.GuiLayer == mCollisionMask)
                {
                    widget.OnEvent(GuiState.enter);

            }
            }

            // Set before the press check, so a press focuses the widget under the mouse this
            // frame.
            mActiveWidget = widget;

            //按下滑鼠
            if (InstanceService<MouseService>.Instance.GetMouseState(Mouse.L_Button) == MouseState.MousePress)
            {
                //將點到的widget壓入遊標
                SetFocusWidget(mActiveWidget);
            }

            // Update is sent every frame to the hovered widget, under the same mask rule as enter.
            if (mActiveWidget != null)
            {
                if (mCollisionMask == GuiLayer.None || mActiveWidget.GuiLayer == mCollisionMask)
                {
                    mActiveWidget.OnEvent(GuiState.update);
                }
            }
        }

        private Button mLastPressButton = null;
        public Button LastPressButton
        {
            get
            {
                return mLastPressButton;
            }
            set
            {
                mLastPressButton = value;
            }
        }

        public delegate void OnUIVisibleChangeFunPtr(BaseUI ui, bool isVisible);
        /// <summary>
        /// 事件:UI顯示的狀態有變更
        /// </summary>
        public OnUIVisibleChangeFunPtr OnUIVisibleChange = null;
        /// <summary>
        /// Forwards to the single OnUIVisibleChange delegate if one is set; otherwise it does
        /// nothing.
        /// </summary>
        public void UIVisisbleChanged(BaseUI ui, bool isVisible)
        {
            if (OnUIVisibleChange != null) OnUIVisibleChange(ui, isVisible);
        }

        public static Vector2 ConvertToInGameRealPoint(Vector2 point)
        {
            return ConvertToInGameRealPoint(point.x, point.y);
        }

        /// <summary>
        /// Divides screen pixels by ScreenProportion to get UI-resolution units; with a proportion
        /// of 1.5, (960, 540) becomes (640, 360).
        /// </summary>
        public static Vector2 ConvertToInGameRealPoint(float x, float y)
        {
            Vector2 pos = new Vector2();
            pos.x = x / ScreenProportion.x;
            pos.y = y / ScreenProportion.y;
            return pos;
        }
        #region Lifting restrict
        private Dictionary<string, object> mRestrictValues = new Dictionary<string, object>();
        /// <summary>
        /// Overwrites any earlier value for the key, then notifies OnLiftingRestrict with the new
        /// value.
        /// </summary>
        public void SetRestrictValue(string restrict_property, object restrict_value)
        {
            mRestrictValues[restrict_property] = restrict_value;
            if (OnLiftingRestrict != null) OnLiftingRestrict(restrict_property, restrict_value);
        }
        /// <summary>
        /// Returns null for a key that was never set, because TryGetValue leaves the default.
        /// </summary>
        public object GetRestrictValue(string restrict_property)
        {
            object restrictValue;
            mRestrictValues.TryGetValue(restrict_property, out restrictValue);
            return restrictValue;
        }
        #endregion

        #region Tipping

        public delegate void OnShowTipFunPtr(Button button, string tipText);
        public delegate void OnHideTipFunPtr();
        public OnShowTipFunPtr OnShowTip = null;
        public OnHideTipFunPtr OnHideTip = null;

        /// <summary>
        /// Both tip methods only forward to their delegates and do nothing when none is set.
        /// </summary>
        public void ShowTip(Button button, string tipText)
        {
            if (OnShowTip != null) OnShowTip(button, tipText);
        }
        public void HideTip()
        {
            if (OnHideTip != null) OnHideTip();
        }
        #endregion
        /// <summary>
        /// 設定Focus UI
        /// </summary>
        /// <param name="ui"></param>
        private void SetFocusWidget(Widget widget)
        {
            // Does nothing if the widget already has focus; otherwise the old focus gets leave,
            // and the new one gets no event here. A null widget clears focus.
            if (mLastFocusWidget == widget) return;
            mActiveWidget = widget;
            if (mLastFocusWidget != null)
                mLastFocusWidget.OnEvent(GuiState.leave);
            mLastFocusWidget = widget;
        }

        /// <summary>
        /// Only works when the UI's GameObject carries a Widget; otherwise the call is ignored.
        /// </summary>
        public void SetFocusWidget(BaseUI ui)
        {
            Widget widget = ui.GetComponent<Widget>();
            if (widget != null)
            {
                this.SetFocusWidget(widget);
            }
        }
        /// <summary>
        /// 收到廣播時取消Active Widget
        /// </summary>
        public void CancelActiveWidget()
        {
            // Sends exit but keeps mActiveWidget, so a widget that stays hovered gets no new enter
            // on the next update.
            if (mActiveWidget != null)
            {
                mActiveWidget.OnEvent(GuiState.exit);
                mIsActiveWidgetExit = false;
            }
            return;

        }

        public delegate void OnGuiEffectTriggeredFunPtr(string eventName, int idx);
        public OnGuiEffectTriggeredFunPtr OnGuiEffectTriggered = null;
        public void _OnGuiEffectTriggered(string eventName, int idx)
        {
            if (OnGuiEffectTriggered != null) OnGuiEffectTriggered(eventName, idx);
        }

        /// <summary>
        /// Called by SetRestrictValue after each value is stored.
        /// </summary>
        public OnLiftingRestrictFunPtr OnLiftingRestrict = null;
        public delegate void OnLiftingRestrictFunPtr(string restrict_property, object restrict_value);

        /// <summary>
        /// Unity may call OnGUI several times a frame; each call runs every registered draw
        /// function, grouped by layer in the map's key order. The null check covers calls made
        /// before OnInit.
        /// </summary>
        protected void OnGUI()
        {
            if (mDrawGuiList == null)
                return;
            foreach (GuiLayer layer in mDrawGuiList.Keys)
            {
                foreach (OnDrawGUIFunPtr func in mDrawGuiList[layer])
                {
                    func();
                }
            }
        }

        public delegate void OnDrawGUIFunPtr();
        private MultiMap<GuiLayer, OnDrawGUIFunPtr> mDrawGuiList = null;

        /// <summary>
        /// mDrawGuiList exists only after OnInit.
        /// </summary>
        public void AddDrawGuiFun(GuiLayer layer, OnDrawGUIFunPtr onDrawGui)
        {
            mDrawGuiList.Add(layer, onDrawGui);
        }

        public void RemoveDrawGuiFun(GuiLayer layer, OnDrawGUIFunPtr onDrawGui)
        {
            mDrawGuiList.Remove(layer, onDrawGui);
        }

        private GUICameras mGUICameras;
        /// <summary>
        /// Returns null before OnInit.
        /// </summary>
        public Camera GetGuiCamera(int index)
        {
            if (mGUICameras != null)
                return mGUICameras.GetGuiCamera(index);
            return null;
        }

        /// <summary>
        /// Returns 0 before OnInit.
        /// </summary>
        public int GetGuiCameraLayer(int index)
        {
            if (mGUICameras != null)
                return mGUICameras.GetGuiCameraLayer(index);
            return 0;
        }

        /// <summary>
        /// Applies the same enabled state to every GUI camera and skips any index that returns
        /// null.
        /// </summary>
        public void EnableGuiCameras(bool isEnable)
        {
            Camera tmp = null;
            for (int i = 0; i < mGuiCameraCount; i++)
            {
                tmp = GetGuiCamera(i);
                if (tmp != null)
                    tmp.enabled = isEnable;
            }
        }
        


        /// <summary>
        /// 射線碰撞
        /// </summary>
        /// <returns></returns>
        public Widget RaycastAllUi(bool isPixelPerfectCollision)
        {
            // Cameras are tried from the highest index down, so a later camera's hit wins; each
            // ray is tested only against its own camera's GameObject layer, up to a distance of
            // 10000.
            Camera cam = null;
            for (int i = mGuiCameraCount - 1; i >= 0; i--)
            {
                cam = GetGuiCamera(i);
                int mask = 1 << cam.gameObject.layer;
                Ray ray = cam.ScreenPointToRay(InstanceService<MouseService>.Instance.MousePosition);
                if (isPixelPerfectCollision)
                {
                    // Every hit is collected and then sorted nearest first, so the loop below
                    // checks widgets in front-to-back order.
                    RaycastHit[] hitList = Physics.RaycastAll(ray, 10000, mask);
                    RaycastHit hitData;
                    int hitDstIdx = 0;
                    int idx = 0;
                    // Insertion sort by distance: for example, [5, 2, 8] becomes [2, 5, 8] after 2
                    // shifts past 5.
                    for (idx = 1; idx < hitList.Length; idx++)
                    {
                        hitData = hitList[idx];
                        hitDstIdx = idx;
                        for (; ((hitDstIdx > 0) && (hitList[hitDstIdx - 1].distance > hitData.distance)); hitDstIdx--)
                        {
                            hitList[hitDstIdx] = hitList[hitDstIdx - 1];
                        }
                        hitList[hitDstIdx] = hitData;
                    }
                    //detail data
                    Widget retWidget = null;
                    // The nearest hit whose Widget accepts CheckHit wins; hits without a Widget
                    // are skipped, and if none accepts, the search moves on to the next camera.
                    foreach (RaycastHit hit in hitList)
                    {
                        var w = (Widget)hit.collider.gameObject.GetComponent(typeof(Widget));
                        if (w != null)
                        {
                            if (w.CheckHit(hit))
                            {
                                retWidget = w;
                                break;
                            }
                        }
                    }
                    if (retWidget != null)
                        return retWidget;
                }
                else
                {
                    RaycastHit firstHit;
                    // The nearest collider ends the search at once, and the result is whatever
                    // Widget it carries, possibly null.
                    if (Physics.Raycast(ray, out firstHit, 10000, mask))
                    {
                        return (Widget)firstHit.collider.gameObject.GetComponent(typeof(Widget));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the object by name through GameObject.Find and logs when nothing is found; an
        /// object without a Widget returns null without a log.
        /// </summary>
        public BaseUI GetWidget(string name)
        {
            GameObject gameObj = GameObject.Find(name);
            if (gameObj == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Normal, "GuiService::GetWidget Can not found \"" + name + "\"");
                return null;
            }
            var widget = (Widget)gameObj.GetComponent(typeof(Widget));
            if (widget == null)
                return null;
            return widget.BaseUI;
        }

        /// <summary>
        /// 建立UI
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <returns>BaseUI</returns>
        public BaseUI CreateWidget(Type type, String name, GuiLayer layer)
        {
            // Factories are looked up by the type's full name; a missing factory returns null.
            var factory = InstanceService<WidgetFactoryService>.Instance.GetFactory(type.ToString());
            if (factory == null) return null;
            GameObject widgetObj = factory.Create();
            return CreateWidget(widgetObj, name, layer);
        }

        /// <summary>
        /// The widget is created without a parent and then layered, so SetGuiLayer lists it as a
        /// root.
        /// </summary>
        public BaseUI CreateWidget(GameObject tmpObj, String name, GuiLayer layer)
        {
            BaseUI widget;
            widget = CreateWidget(tmpObj, name, null);
            this.SetGuiLayer(layer, widget);
            return widget;
        }

        public BaseUI CreateWidget(Type type, String name, BaseUI parent)
        {        
            var factory = InstanceService<WidgetFactoryService>.Instance.GetFactory(type.ToString());
            if (factory == null)
                return null;
            GameObject widgetObj = factory.Create();
            return CreateWidget(widgetObj, name, parent);
        }

        /// <summary>
        /// 創造Widget
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public BaseUI CreateWidget(GameObject tmpObj, String name, BaseUI parent)
        {
            // The object must carry a Widget with a BaseUI; otherwise an error is logged and null
            // is returned.
            var widget = (Widget)tmpObj.GetComponent(typeof(Widget));
            if (widget == null || widget.BaseUI == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "create widget failed " + name);
                return null;
            }

            BaseUI ui = widget.BaseUI;

            if (parent != null)
            {
                // The name is a format string with the parent's name as {0}; for example,
                // "{0}_Close" under "Shop" becomes "Shop_Close".
                ui.name = CyterixConvert.StringFormat(name, parent.name);
                Transform tmpTransform = parent.transform;
                // Starts from the child's own scale and multiplies by each ancestor's local scale
                // up to the root. For example, 1 under a parent of 2 under a root of 0.5 gives 1.
                // Because assigning transform.parent keeps world scale, an unparented, unrotated
                // child ends up with its original local scale under the parent.
                Vector3 parentScale = ui.transform.localScale;
                //計算 index child scale
                while (tmpTransform != null)
                {
                    parentScale.x = parentScale.x * tmpTransform.transform.localScale.x;
                    parentScale.y = parentScale.y * tmpTransform.transform.localScale.y;
                    parentScale.z = parentScale.z * tmpTransform.transform.localScale.z;
                    tmpTransform = tmpTransform.transform.parent;
                }

                ui.transform.localScale = parentScale;
                ui.transform.parent = parent.transform;//父設定
                // When the parent is hidden, either directly or through its own parent, its
                // ParentVisibleChanged(false) runs after the child is attached.
                if (parent.IsVisible == false || parent.IsParentVisible == false)
                    parent.ParentVisibleChanged(false);
                // Counted after attaching, so the child counts itself; for example, a parent with
                // two children already makes this 3.
                ui.QueueIndex = parent.transform.childCount;
                parent.AddChild(ui);
                // The child takes its parent's layer, but it is not listed in mGuiList because it
                // now has a parent.
                SetGuiLayer(parent.GuiLayer, ui);
            }
            else
            {
                // A root keeps the name as given; no formatting happens and it is not registered
                // here.
                tmpObj.name = name;
            }
            return ui;
        }

        /// <summary>
        /// 摧毀UI
        /// </summary>
        /// <param name="ui"></param>
        public void DestoryWidget(BaseUI ui)
        {
            // Unregisters the UI under its current layer before destroying its GameObject.
            mGuiList.Remove(ui.GuiLayer, ui);
            CyterixResources.Destroy(ui.gameObject);
        }

        /// <summary>
        /// 刪除視窗
        /// </summary>
        /// <param name="ui"></param>
        public void Remove(BaseUI ui)
        {
            // Only unregisters the UI; its GameObject is left in place.
            mGuiList.Remove(ui.GuiLayer, ui);
        }

        /// <summary>
        /// 設定層次
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="ui"></param>
        private void SetGuiLayer(GuiLayer layer, BaseUI ui)
        {
            // Layers whose enum value is below 5 go on camera 0's layer, and all others on camera
            // 1's. Only parentless UIs are listed, and each one only once per layer.
            if (ui != null && layer != GuiLayer.None)
            {
                ui.GuiLayer = layer;
                if ((int)layer < 5)
                {
                    ui.gameObject.layer = InstanceService<GuiService>.Instance.GetGuiCameraLayer(0);
                }
                else
                {
                    ui.gameObject.layer = InstanceService<GuiService>.Instance.GetGuiCameraLayer(1);
                }
            }
            //所有的GUI Root都不能加到GUI List中
            if (ui == null || ui.gameObject.transform.parent != null || layer == GuiLayer.None) return;
            if (mGuiList[layer].Contains(ui))
                return;
            mGuiList.Add(layer, ui);
        }

        /// <summary>
        /// 重新排序
        /// </summary>
        private bool mIsSorting = false;
        /// <summary>
        /// Calls made while a sort is pending merge into the single run at the end of the frame.
        /// </summary>
        public void SortUiDepth()
        {
            //這邊要判斷 是否正在sort ui?
            if (!mIsSorting)
            {
                StartCoroutine(RealSortUI());
            }

        }

        private IEnumerator RealSortUI()
        {
            mIsSorting = true;
            yield return new WaitForEndOfFrame();
            // The flag is cleared before sorting, so a request made afterwards schedules a new
            // pass. uiDepth is passed by reference through every root in layer key order, so
            // depths keep increasing across layers.
            mIsSorting = false;
            int uiDepth = 0;
            foreach (var tmp in mGuiList.Keys)
            {
                //遞迴取出父property和父註冊的child資訊
                foreach (var widget in mGuiList[tmp])
                {
                    widget.SetDepth(tmp, ref uiDepth);
                }
            }
        }

        /// <summary>
        /// 刷新面板層碰撞
        /// </summary>
        public void RefreshCollisionMask()
        {
            // Mask layers are scanned in mMaskLayers order, starting at TopGameMessage; the first
            // one with a visible UI becomes the mask, and the blocking panel shows while there is
            // one.
            mCollisionMask = GuiLayer.None;
            foreach (GuiLayer layer in mMaskLayers)
            {
                RefreshCollisionMask(layer);
                if (mCollisionMask != GuiLayer.None)
                    break;
            }
            if (mCollisionMask == GuiLayer.None)
            {
                mBlockingPanel.IsVisible = false;
                return;
            }
            mBlockingPanel.IsVisible = true;
            if (mActiveWidget != null && mActiveWidget.GuiLayer != mCollisionMask)
            {
                //標記需要拿掉Active的知道
                mIsActiveWidgetExit = true;
            }
        }

        /// <summary>
        /// Reports the blocking panel's visibility, which RefreshCollisionMask switches on and off
        /// together with the mask.
        /// </summary>
        public bool HasMaskLayer
        {
            get
            {
                if (mBlockingPanel == null)
                    return false;
                return mBlockingPanel.IsVisible;
            }
        }

        private void RefreshCollisionMask(GuiLayer layer)
        {
            foreach (var ui in mGuiList[layer])
            {
                // The blocking panel lives in AlwaysOnTop, a mask layer itself, so its own
                // visibility must not set the mask.
                if (mBlockingPanel == ui)
                    continue;
                if (ui.IsVisible)
                {
                    mCollisionMask = layer;
                    return;
                }
            }
        }

        /// <summary>
        /// 判斷是否是MaskLayer
        /// </summary>		
        private readonly GuiLayer[] mMaskLayers = new GuiLayer[] { GuiLayer.TopGameMessage, GuiLayer.GameMessage, GuiLayer.Message_2, GuiLayer.Message_1, GuiLayer.Message, GuiLayer.AlwaysOnTop };
        /// <summary>
        /// True only for the layers listed in mMaskLayers.
        /// </summary>
        public bool IsCollisionMask(GuiLayer layer)
        {
            foreach (GuiLayer tmpLayer in mMaskLayers)
            {
                if (layer == tmpLayer)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// UIs searched in insertion order for events whose names are not registered directly; each
        /// UI is added once.
        /// </summary>
        private List<BaseUI> mBaseUiEvents;

        public void AddGuiEvent(BaseUI guiEvent)
        {
            if(mBaseUiEvents == null)
            {
                mBaseUiEvents = new List<BaseUI>();
            }
            if(!mBaseUiEvents.Contains(guiEvent))
            {
                mBaseUiEvents.Add(guiEvent);
            }
        }
        /// <summary>
        /// A duplicate name is logged as a warning and ignored, so the first event keeps the name.
        /// </summary>
        public void AddGuiEvent(GuiEvent guiEvent)
        {
            if (mGuiEvents.ContainsKey(guiEvent.Name))
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "GuiService.AddGuiEvent already has gui event: " + guiEvent.Name);
                return;
            }
            mGuiEvents.Add(guiEvent.Name, guiEvent);
        }
        /// <summary>
        /// The GuiState value is passed on as the event's integer index.
        /// </summary>
        public BaseUI TriggerGuiEvent(string eventName, GuiState state, bool isUseComponent = true)
        {
            return TriggerGuiEvent(eventName, (int)state, isUseComponent);
        }

        /// <summary>
        /// Returns the result of TriggerEvent, or null when no event has the name.
        /// </summary>
        public BaseUI TriggerGuiEvent(string eventName, int idx = 0, bool isUseComponent = true)
        {
            GuiEvent findEvent = GetGuiEvent(eventName);
            if (findEvent != null)
            {
              return findEvent.TriggerEvent(idx, isUseComponent);
            }
            return null;
        }

        /// <summary>
        /// The directly registered events are checked first, then each UI in mBaseUiEvents; the
        /// first match wins, and a warning is logged when none matches.
        /// </summary>
        public GuiEvent GetGuiEvent(string eventName)
        {
            GuiEvent findEvent;
            mGuiEvents.TryGetValue(eventName, out findEvent);
            if (findEvent == null)
            {
                if (mBaseUiEvents != null)
                {
                    for(int i =0 ; i <  mBaseUiEvents.Count;++i)
                    {
                        BaseUI ui = mBaseUiEvents[i];
                        // A UI destroyed with its scene no longer answers for its events.
                        if (ui == null)
                            continue;
                        findEvent = ui.GetGuiEvent(eventName);
                        if(findEvent != null)
                        {
                            break;
                        }
                    }
                }
                if (findEvent == null)
                { 
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "GuiService can not found gui event " + eventName);
                    return null;
                }
            }
            return findEvent;
        }

        /// <summary>
        /// Converts a screen position with its origin at the top left and y pointing down into a
        /// local position with a centre origin and y pointing up; z is kept. For a root with a
        /// 1280x720 UI and a proportion of 1.5, (0, 0) becomes (-960, 540).
        /// </summary>
        public static void NormalizeToScreen(GameObject ui, Vector2 screenPos)
        {
            Vector2 parentPos = Vector2.zero;
            Vector3 newPosition = ui.transform.localPosition;
            if(ui.transform.parent == null)
            {
                parentPos.x = InstanceService<SingletonService>.Instance.UIResolution.x / 2.0f;
                parentPos.y = InstanceService<SingletonService>.Instance.UIResolution.y / 2.0f;
              
                newPosition.x = (screenPos.x - parentPos.x) * ScreenProportion.x;
                newPosition.y = (parentPos.y - screenPos.y) * ScreenProportion.y;
            }
            else
            {
                // For a child, the position is taken from the parent Widget's centre with no
                // scaling; if the parent has no Widget, the position is left unchanged.
                Widget mParent = ui.transform.parent.GetComponent(typeof(Widget)) as Widget;
                if(mParent != null)
                {
                    parentPos.x = mParent.Size.x/ 2.0f;
                    parentPos.y = mParent.Size.y /2.0f;
              
                    newPosition.x = (screenPos.x - parentPos.x);
                    newPosition.y = (parentPos.y - screenPos.y);
                }
            }
            
            ui.transform.localPosition = newPosition;
        }
    }
}
