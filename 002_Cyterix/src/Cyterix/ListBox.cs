/*
 * Shows a scrollable grid of data items by reusing a fixed set of panels instead of creating one
 * widget per item. Data sits in a full list and, when a filter delegate is active, in a filtered
 * copy; panel i shows the entry at CurrentItemIndex + i, less one slice of mSlideNum in smooth
 * mode. CreateListBox runs once layout parsing ends and builds the panels, the optional
 * background, control area, mask images and slider from properties set before that point. Slider,
 * buttons and drag input then change CurrentItemIndex in whole slices, while a drag also builds up
 * a fractional panel offset that Update carries on with inertia and rebound. Every change ends in
 * ChangeAllPanel or UpdateAllPanel, which place each panel and refresh its data from the active
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CyterixSTL;

namespace Cyterix
{
    #region ListBox
    /// <summary>
    /// ListBox
    /// </summary>
    public class ListBox : BaseUI
    {
        #region 委托
        /// <summary>
        /// 下拉聚焦的实体类型适配函数
        /// </summary>
        /// <param name="userData">数据节点</param>
        /// <returns>是否适配聚焦的实体类型</returns>
        public delegate bool FilterFunPtr( object userData );
        /// <summary>
        /// 索引改变函数
        /// </summary>
        /// <param name="listBox">数据节点</param>
        /// <param name="moveBtnStatus">滑动按钮状态</param>
        public delegate void OnListBoxViewItemChangedFunPtr( ListBox listBox, SliderButton moveBtnStatus );
        /// <summary>
        /// 调度算法函数
        /// </summary>
        /// <param name="arrayList">列表数据</param>
        public delegate void ItemIndexChangedFunPtr( ArrayList arrayList );
        /// <summary>
        /// 索引事件 
        /// </summary>
        public delegate void OnIndexEventFunPtr();
        /// <summary>
        /// 条目执行函数
        /// </summary>
        /// <param name="item">条目</param>
        /// <param name="userData">绑定的数据</param>
        public delegate void OnItemExecuteFunPtr( ListItem item, object userData );
        /// <summary>
        /// 条目指令函数
        /// </summary>
        /// <param name="item">条目</param>
        /// <param name="userData">绑定的数据</param>
        public delegate void OnListItemInstructFunPtr( ListItem item, object userData );
        #endregion

        #region 变量
        /// <summary>
        /// 下拉聚焦的实体类型适配函数
        /// </summary>
        public FilterFunPtr Filter = null;

        /// <summary>
        /// 索引改变函数
        /// </summary>
        public ItemIndexChangedFunPtr ItemIndexChanged = null;

        /// <summary>
        /// 条目执行函数
        /// </summary>
        public OnItemExecuteFunPtr OnItemExecute = null;

        /// <summary>
        /// 条目指令函数
        /// </summary>
        public OnListItemInstructFunPtr OnListItemInstruct = null;
        #endregion

        #region 内部变量
        /// <summary>
        /// 触屏响应区域
        /// </summary>
        Panel mControlAreaPanel = null;
        /// <summary>
        /// tween过程占用的时间
        /// </summary>
        float mTotalTime = 1.0f;
        /// <summary>
        /// 是否可以通过拖拽滑动控件
        /// </summary>
        bool mIsCanDragControl = true;
        /// <summary>
        /// 触屏响应模式
        /// </summary>
        TouchControl mListTouchControl = TouchControl.None;
        /// <summary>
        /// 拖拽处理区域的相对坐标矩形
        /// </summary>
        Rect mArea = CyterixUtils.DefaultRect;
        /// <summary>
        /// 显示列表各项的相对坐标矩形
        /// </summary>
        Rect mDisplayArea = CyterixUtils.DefaultRect;
        /// <summary>
        /// 条目的布局文件，相对于SD卡的路径
        /// </summary>
        string mItemLayoutFile = "";
        /// <summary>
        /// 移动滑块
        /// </summary>
        Slider mSlider = null;
        /// <summary>
        /// 是否是可聚焦列表
        /// </summary>
        bool mIsAutoFocus = true;
        /// <summary>
        /// 是否使用滑块
        /// </summary>
        bool mUseSlider = true;
        /// <summary>
        /// 波列数
        /// </summary>
        int mSlideNum = 1;
        /// <summary>
        /// 列表智能体数
        /// </summary>
        int mAnchorCount = 1;
        /// <summary>
        /// 显示窗口的块数
        /// </summary>
        Vector2 mDisplayItemCount = Vector2.zero;
        /// <summary>
        /// 面板名称前缀
        /// </summary>
        string mPanelName = "Panel_";
        /// <summary>
        /// 单个面板的大小
        /// </summary>
        Vector2 mPanelSize = Vector2.one;
        /// <summary>
        /// 两个横向挨着或两个纵向挨着的面板之间的距离
        /// </summary>
        Vector2 mPanelGap = Vector2.zero;
        /// <summary>
        /// 每个面板在列表中的坐标
        /// </summary>
        CyterixSTL.List<Vector2> mPanelPositions = new CyterixSTL.List<Vector2>();
        /// <summary>
        /// 每个面板在列表中的缩放
        /// </summary>
        CyterixSTL.List<Vector2> mPanelScales = new CyterixSTL.List<Vector2>();
        /// <summary>
        /// 每个面板在列表中是否可见
        /// </summary>
        CyterixSTL.List<bool> mPanelIsVisibles = new CyterixSTL.List<bool>();
        /// <summary>
        /// 是否即将与初始面板对齐
        /// </summary>
        bool mIsMoveOverItemIndexRange = false;
        /// <summary>
        /// 当前面板对应索引
        /// </summary>
        int mCurrentItemIndex = 0;

        /// <summary>
        /// 是否循环
        /// </summary>
        bool mIsLoop = false;
        /// <summary>
        /// 是否是平滑移动
        /// </summary>
        bool mSmoothMove = false;
        /// <summary>
        /// 是否开启滑块
        /// </summary>
        bool mSliderActive = false;
        /// <summary>
        /// 拖拽焦点物件
        /// </summary>
        object mFocusData = null;
        /// <summary>
        /// 最后一次操作物件
        /// </summary>
        ListItem mLastItem = null;

        /// <summary>
        /// 是否触发数据过滤条件
        /// </summary>
        bool mActiveFilter = false;
        /// <summary>
        /// 用户自定义排序器
        /// </summary>
        System.Collections.IComparer mSortComparer = null;

        /// <summary>
        /// 滑块方向
        /// </summary>
        Slider.Mode mSliderMode = Slider.Mode.vertical;
        /// <summary>
        /// 风琴形式
        /// </summary>
        Mode mListMode = Mode.Horizontal;
        /// <summary>
        /// 滑块是否是反向
        /// </summary>
        bool mSliderOpposite = false;
        /// <summary>
        /// 实际元素列表
        /// </summary>
        ArrayList mItemDataList;
        /// <summary>
        /// 经过过滤后的列表
        /// </summary>
        ArrayList mFilterItemDataList;
        /// <summary>
        /// 用户自定义实体类型排序器
        /// </summary>
        System.Collections.IComparer mItemDataComparer = null;
        /// <summary>
        /// 是否是反转排序
        /// </summary>
        bool mIsItemReverseSort = false;
        /// <summary>
        /// Per-item extra components, held either as Type objects or as type-name strings.
        /// CreateListBox adds each one to every item layout root as the panels are built, so
        /// entries added after that only reach panels created later. Empty strings are skipped.
        /// </summary>
        ArrayList mUserCompList;

        /// <summary>
        /// 总面板数
        /// </summary>
        int mPanelCount = 0;
        /// <summary>
        /// 背景图片名称
        /// </summary>
        Image mBgImage = null;
        /// <summary>
        /// 背景图片名称
        /// </summary>
        string mBgImageTextureName;
        /// <summary>
        /// 背景图片的AltlasXml文件名称
        /// </summary>
        string mBgImageTexturePackName;
        /// <summary>
        /// 背景图片的FrameName名称
        /// </summary>
        string mBgImageTextureFrameName;
        /// <summary>
        /// 背景图片使用Shader名称
        /// </summary>
        string mBgImageShaderName;
        /// <summary>
        /// 背景图片的显示UV
        /// </summary>
        Vector2 mBgImageNormalUV = default( Vector2 );
        /// <summary>
        /// 背景图片的显示UV长宽
        /// </summary>
        Vector2 mBgImageUVDimensions = default( Vector2 );
        /// <summary>
        /// 背景图片的深度值
        /// </summary>
        int mBgTransparentLayer = -1;

        /// <summary>
        /// 与前一个按钮相连的那个隐藏的面板
        /// </summary>
        Image mPreviousMaskImage = null;
        /// <summary>
        /// Size, position, texture and UV for the previous mask image. CreateListBox reads them
        /// only when smooth move is on and a texture name is set, so changing them afterwards has
        /// no effect on an image already created.
        /// </summary>
        Vector2 mPreviousMaskImageSize = Vector2.zero;
        Vector2 mPreviousMaskImagePos = Vector2.zero;
        string mPreviousMaskImageTextureName = "";
        Vector2 mPreviousMaskImageNormalUV = Vector2.zero;
        /// <summary>
        /// 与后一个按钮相连的那个隐藏的面板
        /// </summary>
        Image mNextMaskImage = null;
        /// <summary>
        /// Same settings for the next mask image, read under the same conditions as the previous
        /// one.
        /// </summary>
        Vector2 mNextMaskImageSize = Vector2.zero;
        Vector2 mNextMaskImagePos = Vector2.zero;
        string mNextMaskImageTextureName = "";
        Vector2 mNextMaskImageNormalUV = Vector2.zero;
        /// <summary>
        /// 前后滑动按钮一次浮动Index步数
        /// </summary>
        int mMoveStep = 1;
        /// <summary>
        /// 横向或纵向偏移量
        /// </summary>
        float mPanelOffsetRate = 0.0f;
        /// <summary>
        /// 拖拽过程中移动的速率
        /// </summary>
        float mMoveRate = 0.0f;
        /// <summary>
        /// 拖拽后滑动的距离的速率
        /// </summary>
        float mSlideForceRate = 0.0f;
        /// <summary>
        /// 面板指定索引范围，超出索引范围后面板额外移动的距离的速率
        /// </summary>
        float mExtraPanelRate = 50.0f;
        
        // 参与滚动显示的头部填充数量
        int mFrontBlankItemCount = 0;
        // 参与滚动显示的尾部填充数量
        int mRearBlankItemCount = 0;
        // 滑动到这个位置的时候触发事件
        int mTriggerEventIndex = 0;
        // 索引事件 至 mTriggerEventIndex
        public OnIndexEventFunPtr OnCurrentItemIndex;
        // 超出索引范围后面板额外移动的距离的速率 至 mExtraPanelRate
        float mMoveDistanceRateMax = 2.0f;
        // 拖拽过程中移动的速率 至 mMoveRate
        float mDragUnitScale = 0.85f;
        // 索引事件 至 mIsMoveOverItemIndexRange
        public OnIndexEventFunPtr OnDragOverItemIndexRange = null;
        // 索引事件 至 mIsMoveOverItemIndexRange
        public OnIndexEventFunPtr OnDragOverItemIndexRangeAndReleaseDrag = null;
        // 索引事件 至 mCurrentItemIndex
        public OnIndexEventFunPtr OnIntoItemIndexEdge = null;
        // 至 mCurrentItemIndex 限制最大值为 MaxItemIndex
        public int MaxItemIndex { get { return ( ( int ) ( System.Math.Ceiling( ViewedItemCount / ( double ) mSlideNum ) - mAnchorCount ) ) * mSlideNum; } }
        // 拖拽后滑动的距离的速率 至 mSlideForceRate
        float mSlideForceRateDescend = 6f;
        /// <summary>
        /// Upper bound on the absolute inertia rate that Ended assigns from the release delta, in
        /// panel offsets per second.
        /// </summary>
        float mSlideForceRateMax = 10f;
        // 基准值，影响最大值
        float mSlideForceBase = 0.125f;
        /// <summary>
        /// When set, Update eases a leftover fractional offset toward a whole slice once the
        /// pointer is up and inertia has stopped.
        /// </summary>
        bool mIsRebound = true;
        /// <summary>
        /// Offset units per second that the rebound in Update moves panels by.
        /// </summary>
        float mReboundRate = 3f;

        // 滑动按钮的尺寸[目前通用]
        Vector2 mPreNextBtnSize = Vector2.zero;
        // 滑块的尺寸[目前通用]
        Vector2 mSliderThumbSize = Vector2.zero;
        /// <summary>
        /// Passed to the slider's thumb only when it is non-zero, so a zero delta leaves the
        /// slider's own default.
        /// </summary>
        Vector2 mSliderThumbPosDelta = Vector2.zero;
        // 滑块背景图名称[目前通用]
        string mSliderBgTexName = "";
        /// <summary>
        /// The slider background settings below are copied to the slider in CreateListBox; empty
        /// strings and zero vectors count as "not set" and are skipped, while the transparent layer
        /// is always copied.
        /// </summary>
        Vector2 mSliderBgNormalUV = Vector2.zero;
        string mSliderBgTexturePackName = "";
        string mSliderBgTextureFrameName = "";
        Vector2 mSliderBgUVDimensions = Vector2.zero;
        string mSliderBgImageShaderName = "";
        int mSliderBgTransparentLayer = 0;
        // 滑块信息[目前通用]
        string mSliderThumbTexName = "";
        /// <summary>
        /// A value of -1 means "leave the slider default"; CreateListBox copies any other value.
        /// </summary>
        int mSliderThumbTransparentLayer = -1;
        string mSliderThumbTexturePackName = "";
        string mSliderThumbTextureFrameName = "";
        /// <summary>
        /// Reverse flags are copied only when true, so false never overrides the slider's own
        /// setting.
        /// </summary>
        bool mSliderThumbTextureIsVerticalReverse = false;
        bool mSliderThumbTextureIsHorizontalReverse = false;
        /// <summary>
        /// Copied only when it differs from Vector3.zero.
        /// </summary>
        Vector3 mSliderThumbTextureRotation = Vector3.zero;
        // 滑块整体信息[目前通用]
        Vector2 mSliderPos = Vector2.zero;
        /// <summary>
        /// Position and size of the whole slider widget, assigned unconditionally when the slider
        /// is used.
        /// </summary>
        Vector2 mSliderSize = Vector2.zero;
        // 页码颜色[目前通用]
        Color mPageTextColor = Color.clear;
        // 页码比例
        float mPageTextScale = 0;
        // 页码坐标[目前通用]
        Vector2 mPageTextPos = Vector2.zero;
        // 页码大小[目前通用]
        Vector2 mPageTextSize = Vector2.zero;
        // 页面布局[目前通用]
        string mPageLayout = "";
        // 页面样式
        string mPageStyle = "{0}/{1}";
        // 页码控制[目前通用]
        EditText mPageText = null;
        // 页码层级[目前通用]
        int mPageTextTransparentLayer = 0;

        // 上一个按钮信息[目前通用]
        string mSliderPlusTexName = "";
        /// <summary>
        /// -1 leaves the plus button's own layer; any other value is copied in CreateListBox.
        /// </summary>
        int mSliderPlusTransparentLayer = -1;
        string mSliderPlusTexturePackName = "";
        string mSliderPlusTextureFrameName = "";
        bool mSliderPlusTextureIsVerticalReverse = false;
        bool mSliderPlusTextureIsHorizontalReverse = false;
        Vector2 mSliderPlusNormalUV = Vector2.zero;
        // 下一个按钮信息[目前通用]
        string mSliderMinusTexName = "";
        /// <summary>
        /// -1 leaves the minus button's own layer; any other value is copied in CreateListBox.
        /// </summary>
        int mSliderMinusTransparentLayer = -1;
        string mSliderMinusTexturePackName = "";
        string mSliderMinusTextureFrameName = "";
        bool mSliderMinusTextureIsVerticalReverse = false;
        bool mSliderMinusTextureIsHorizontalReverse = false;
        Vector2 mSliderMinusNormalUV = Vector2.zero;

        // 自动适应大小[目前只支持普通列表格式]
        bool mAutoItemSize = false;
        // 自动计算队列长度
        int mAutoPanelCount = 0;
        // 是否一个一个的显示[目前只支持普通列表格式]
        bool mIsOneByOne = false;

        // 列表切换页面时触发函数
        public OnListBoxViewItemChangedFunPtr OnListBoxViewItemChanged = null;

        // 滑动拖拽开始位置
        Vector2 mBeginPos = Vector2.zero;

        // 滑动最小判定值
        public static int mDecideMoveSqrValue = 100;
        // 是否重新检测最顶层UI 对 移动起始是
        static bool mIsReRaycast = false;
        // 滑动作用在那个UI上 移动起始是
        static BaseUI mNowActiveWidget = null;
        // 是否正在拖拽
        bool mIsBegan = false;
        // 是否发生了位移
        bool mIsMove = false;
        #endregion

        #region 枚举定义
        /// <summary>
        /// Direction passed from button and slider handlers to UpdateItemIndex and on to
        /// OnListBoxViewItemChanged. UpdateItemIndex changes the index only for Previous and Next.
        /// </summary>
        public enum SliderButton
        {
            /// <summary>
            /// Used as "no direction"; UpdateItemIndex still redraws and raises the change event
            /// for it.
            /// </summary>
            None = -1,
            Previous,
            /// <summary>
            /// Next moves the index forward by mSlideNum * mMoveStep per step.
            /// </summary>
            Next,
            // Past the last button: no button of its own.
            Max,
        }

        /// <summary>
        /// 风琴形式
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// 横向
            /// </summary>
            Horizontal,
            /// <summary>
            /// 纵向
            /// </summary>
            Vertical,
            /// <summary>
            /// 自定义
            /// </summary>
            Custom,
        }
        /// <summary>
        /// Picks the drag axis and sign that Moved and Ended read from the pointer delta. A
        /// positive mapped delta raises the panel offset, and each full positive unit lowers
        /// CurrentItemIndex by one slice, so dragging in the named direction reveals earlier items.
        /// </summary>
        public enum TouchControl
        {
            /// <summary>
            /// None means the input handlers are not subscribed and GetUnitPixel falls back to
            /// panel width.
            /// </summary>
            None = -1,
            /// <summary>
            /// Uses the raw x delta; Right2Left uses the negated x delta, and the vertical pair
            /// does the same with y.
            /// </summary>
            Left2Right,
            Right2Left,
            Up2Down,
            Down2Up,
        }
        #endregion

        #region 属性
        /// <summary>
        /// 聚焦数据
        /// </summary>
        public object FocusData
        {
            get { return mFocusData; }
            set { mFocusData = value; }
        }
        /// <summary>
        /// 是否触发数据过滤条件
        /// </summary>
        public bool ActiveFilter
        {
            get { return mActiveFilter; }
            set
            {
                // Stored before FilterChanged runs, because FilterChanged reads CanFilter to
                // decide whether to rebuild the filtered list.
                mActiveFilter = value;
                // Runs on every assignment, even an unchanged one, so setting this always resets
                // CurrentItemIndex to 0 and redraws all panels.
                FilterChanged();
            }
        }
        /// <summary>
        /// 是否可以通过拖拽滑动控件
        /// </summary>
        public bool IsCanDragControl
        {
            get { return mIsCanDragControl; }
            set { mIsCanDragControl = value; }
        }
        /// <summary>
        /// 是否触发数据过滤条件
        /// </summary>
        public bool CanFilter { get { return mActiveFilter && Filter != null; } }
        /// <summary>
        /// 用户自定义排序器
        /// </summary>
        public System.Collections.IComparer SortComparer
        {
            get { return mSortComparer; }
            set { mSortComparer = value; }
        }

        /// <summary>
        /// tween过程占用的时间
        /// </summary>
        public float IntervalTime
        {
            set { mTotalTime = value; }
            get { return mTotalTime; }
        }
        /// <summary>
        /// 风琴模式
        /// </summary>
        public Mode ListMode
        {
            get { return mListMode; }
            set { mListMode = value; }
        }
        /// <summary>
        /// 触屏响应模式
        /// </summary>
        public TouchControl ListTouchControl
        {
            get { return mListTouchControl; }
            set
            {
                // Without an input service nothing can be subscribed, so the mode is forced to
                // None whatever value was asked for.
                if (InstanceService<InputService>.IsNull())
                {
                    mListTouchControl = TouchControl.None;
                    return;
                }
                // Handlers are added only on the change from None to another mode and removed only
                // on the change back to None. Switching between two non-None modes, or setting the
                // same one twice, keeps exactly one subscription.
                if (mListTouchControl == TouchControl.None)
                {
                    if (value != TouchControl.None)
                    {
                        // Touch
                        InstanceService<InputService>.Instance.OnTouchEnded += OnTouchEnded;

                        // Mouse
                        InstanceService<InputService>.Instance._OnBeforeMouseBegan += OnBeforeMouseBegan;
                        // The three began hooks are all subscribed so that OnBeforeCursorBegan,
                        // OnCursorBegan and OnAfterCursorBegan can run as the before, during and
                        // after phases of one press.
                        InstanceService<InputService>.Instance.OnMouseBegan += OnMouseBegan;
                        InstanceService<InputService>.Instance._OnAfterMouseBegan += OnAfterMouseBegan;
                        InstanceService<InputService>.Instance.OnMouseMoved += OnMouseMoved;
                        InstanceService<InputService>.Instance.OnMouseEnded += OnMouseEnded;

                        // The list already exists, so its control area panel is created here.
                        if (mControlAreaPanel == null && mPanelCount > 0)
                        {
                            // mPanelCount is non-zero only after CreateListBox has run, so this
                            // branch creates the control area panel when the mode is switched on
                            // later. Before that, CreateListBox itself creates the panel.
                            mControlAreaPanel = (Panel)InstanceService<GuiService>.Instance.CreateWidget(typeof(Panel), name + "_ControlArea", this);
                            // Kept hidden until a press starts; OnBeforeCursorBegan shows it so
                            // that the raycast in OnCursorBegan can land on it.
                            mControlAreaPanel.IsVisible = false;
                            // A ControlArea left at the default rect falls back to DisplayArea,
                            // and the private mControlArea setter pushes the rect onto the panel.
                            mControlArea = ControlArea == CyterixUtils.DefaultRect ? mDisplayArea : ControlArea;
                            // Re-sorts depth so the newly created panel takes its place in the
                            // render and raycast order.
                            InstanceService<GuiService>.Instance.SortUiDepth();
                        }
                    }

                }
                else if (value == TouchControl.None)
                {
                    // Touch
                    InstanceService<InputService>.Instance.OnTouchEnded -= OnTouchEnded;

                    // Mouse
                    InstanceService<InputService>.Instance._OnBeforeMouseBegan -= OnBeforeMouseBegan;
                    // Mirrors the subscription list above; OnCompDestroy goes through this branch
                    // by setting the mode to None.
                    InstanceService<InputService>.Instance.OnMouseBegan -= OnMouseBegan;
                    InstanceService<InputService>.Instance._OnAfterMouseBegan -= OnAfterMouseBegan;
                    InstanceService<InputService>.Instance.OnMouseMoved -= OnMouseMoved;
                    InstanceService<InputService>.Instance.OnMouseEnded -= OnMouseEnded;
                }

                // 设置mListTouchControl
                mListTouchControl = value;
            }
        }
        /// <summary>
        /// 拖拽处理区域的相对坐标矩形
        /// </summary>
        public Rect ControlArea
        {
            // Read only when the control area panel is created, in CreateListBox or the
            // ListTouchControl setter, so setting it later does not move an existing panel.
            get { return mArea; }
            set { mArea = value; }
        }
        /// <summary>
        /// 拖拽处理区域的相对坐标矩形
        /// </summary>
        private Rect mControlArea
        {
            // Write-only. It applies a rect to the control area panel if one exists; the default
            // rect turns the panel's collider off, and any other rect turns it on.
            set
            {
                if (mControlAreaPanel != null)
                {
                    if (value == CyterixUtils.DefaultRect)
                    {
                        mControlAreaPanel.IsUseCollider = false;
                    }
                    else
                    {
                        mControlAreaPanel.IsUseCollider = true;
                    }
                    // Pos and Size come straight from the rect's x, y, width and height, in the
                    // list's relative coordinates.
                    mControlAreaPanel.Pos = new Vector2(value.x, value.y);
                    mControlAreaPanel.Size = new Vector2(value.width, value.height);
                }
            }
        }
        /// <summary>
        /// 显示列表各项的相对坐标矩形
        /// </summary>
        public Rect DisplayArea
        {
            get { return mDisplayArea; }
            set { mDisplayArea = value; }
        }

        /// <summary>
        /// 列表渲染的相对坐标矩形
        /// </summary>
        public Rect ItemListRect
        {
            // Shares mDisplayArea with DisplayArea, so both names set the same rectangle.
            get { return mDisplayArea; }
            set { mDisplayArea = value; }
        }
        /// <summary>
        /// 实际数据列表
        /// </summary>
        public ArrayList ItemDataList
        {
            get
            {
                // Only when the filter is active and a delegate is set does this return the
                // filtered list. Every data index from GetPanelItemIndex, GetViewedItem and
                // UpdateItem refers to this list, not the full one.
                return CanFilter ? mFilterItemDataList : mItemDataList;
            }
        }

        /// <summary>
        /// 实际显示在列表中的实体数量
        /// </summary>
        public int ViewedItemCount
        {
            get
            {
                // Counts the active list, including any null blank entries, since FilterChanged
                // keeps nulls in the filtered copy. A missing list counts as 0.
                if ( CanFilter )
                {
                    if ( mFilterItemDataList != null )
                        return mFilterItemDataList.Count;
                }
                else
                {
                    if ( mItemDataList != null )
                        return mItemDataList.Count;
                }
                return 0;
            }
        }
        /// <summary>
        /// 实体总数量，包括被过滤过的实体
        /// </summary>
        public int ItemCount
        {
            get
            {
                // Counts the full list whatever the filter, including null blank entries.
                if ( mItemDataList != null )
                    return mItemDataList.Count;
                return 0;
            }
        }

        /// <summary>
        /// 用户自定义实体类型排序器
        /// </summary>
        public System.Collections.IComparer ItemDataComparer
        {
            get { return mItemDataComparer; }
            set { mItemDataComparer = value; }
        }
        /// <summary>
        /// 条目的布局文件，相对于SD卡的路径
        /// </summary>
        public string ItemLayoutFile
        {
            get { return mItemLayoutFile; }
            set { mItemLayoutFile = value; }
        }
        /// <summary>
        /// True while the list is dragged past the press or still sliding after a drag.
        /// </summary>
        public bool IsMovingNow
        {
            // mIsMove covers the drag itself and a non-zero mSlideForceRate covers the inertia
            // slide that follows it.
            get { return mIsMove || mSlideForceRate != 0; }
        }
        /// <summary>
		/// 是否是可聚焦列表
		/// </summary>
        public bool IsAutoFocus
        {
            get { return mIsAutoFocus; }
            set { mIsAutoFocus = value; }
        }
        /// <summary>
		/// 是否使用滑块
		/// </summary>
        public bool UseSlider
        {
            get { return mUseSlider; }
            set { mUseSlider = value; }
        }
        /// <summary>
		/// 是否使用滑动按钮
		/// </summary>
        public bool UsePreNextBtn
        {
            // Shares mUseSlider with UseSlider, so the buttons and the slider cannot be turned on
            // separately through these properties.
            get { return mUseSlider; }
            set
            {
                mUseSlider = value;
            }
        }
        /// <summary>
        /// 滑块可见性
        /// </summary>
        public bool IsSliderVisible
        {
            // Both visibility properties below toggle the whole slider widget; neither affects the
            // page text, which SetSliderVisible also changes.
            get { return mSlider != null && mSlider.IsVisible; }
            set
            {
                if ( mSlider != null )
                    mSlider.IsVisible = value;
            }
        }

        /// <summary>
        /// 前进后箭头可见性
        /// </summary>
        public bool IsPreNexBtnVisible
        {
            get { return mSlider != null && mSlider.IsVisible; }
            set
            {
                if ( mSlider != null )
                    mSlider.IsVisible = value;
            }
        }
    
        /// <summary>
        /// 是否是平滑移动
        /// </summary>
        public bool SmoothMove
        {
            get { return mSmoothMove; }
            set { mSmoothMove = value; }
        }
        /// <summary>
        /// 波列数
        /// </summary>
        public int ChainCount
        {
            // Number of items in one slice across the scroll direction. CurrentItemIndex always
            // stays a multiple of it, and each scroll step moves by it.
            get { return mSlideNum; }
            set { mSlideNum = value; }
        }
        /// <summary>
        /// 智能体数量
        /// </summary>
        public int AnchorCount
        {
            // Number of slices visible along the scroll direction; TotalAnchorCount = ChainCount *
            // AnchorCount is the window size.
            get { return mAnchorCount; }
            set { mAnchorCount = value; }
        }

        /// <summary>
		/// 显示窗口的块数
		/// </summary>
		public Vector2 DisplayItemCount 
        {
            get { return mDisplayItemCount; }
            set 
            {
                mDisplayItemCount = value;
                // Read at assignment time, so ListMode must be set before DisplayItemCount for the
                // split to match the mode.
                if (ListMode == Mode.Horizontal)
                {
                    // Horizontal lists scroll by column: y rows form one slice and x columns are
                    // visible. For DisplayItemCount (4,2), mSlideNum = 2 and mAnchorCount = 4, so
                    // 8 items show and each step moves the index by 2.
                    mSlideNum = ( int ) mDisplayItemCount.y;
                    mAnchorCount = ( int ) mDisplayItemCount.x;
                }
                else
                {
                    // Vertical lists scroll by row: x columns form one slice and y rows are
                    // visible.
                    mSlideNum = ( int ) mDisplayItemCount.x;
                    mAnchorCount = ( int ) mDisplayItemCount.y;
                }
            }
        }
        /// <summary>
        /// 总智能体数量
        /// </summary>
        public int TotalAnchorCount { get { return mSlideNum * mAnchorCount; } }

        /// <summary>
        /// 面板名称前缀
        /// </summary>
        public string PanelName
        {
            get { return mPanelName; }
            set { mPanelName = value; }
        }
        /// <summary>
        /// 单个面板的大小
        /// </summary>
        public Vector2 PanelSize
        {
            set
            {
                // Only Custom mode keeps this value; Horizontal and Vertical overwrite mPanelSize
                // from DisplayArea in CreateListBox.
                if ( mListMode == Mode.Custom )
                {
                    mPanelSize = value;
                }
            }
            get { return mPanelSize; }
        }
        /// <summary>
        /// 两个横向挨着或两个纵向挨着的面板之间的距离
        /// </summary>
        public Vector2 PanelGap
        {
            get { return mPanelGap; }
            set { mPanelGap = value; }
        }
        /// <summary>
        /// 添加空白按钮
        /// </summary>
        public Vector2 ItemBlank
        {
            // Shares mPanelGap with PanelGap.
            get { return mPanelGap; }
            set { mPanelGap = value; }
        }
        /// <summary>
        /// 自定义面板在列表中的坐标
        /// </summary>
        public Vector2 PanelPosition
        {
            set
            {
                // Each assignment appends one entry, and GetPanelPos reads these by panel number.
                // A Custom list therefore needs ListMode set first and one assignment per panel,
                // in panel order, covering TotalAnchorCount + 2 * ChainCount panels.
                if ( mListMode == Mode.Custom )
                {
                    mPanelPositions.Add( value );
                }
            }
        }
        /// <summary>
        /// 自定义面板在列表中的缩放
        /// </summary>
        public Vector2 PanelScale
        {
            // Appends one scale per assignment for Custom mode, read by GetPanelScale with the
            // same per-panel ordering as PanelPosition.
            set
            {
                if ( mListMode == Mode.Custom )
                {
                    mPanelScales.Add( value );
                }
            }
        }
        /// <summary>
        /// 自定义面板在列表中是否可见
        /// </summary>
        public bool PanelIsVisible
        {
            // Appends one visibility flag per assignment for Custom mode, read by
            // GetPanelIsVisible by panel number.
            set
            {
                if ( mListMode == Mode.Custom )
                {
                    mPanelIsVisibles.Add( value );
                }
            }
        }

        // 背景图
        public string BgImageTextureName
        {
            // Until CreateListBox makes mBgImage these background properties store and return the
            // cached fields. Afterwards the getters read the live image and the setters write both
            // the cache and the image.
            get { return mBgImage == null ? mBgImageTextureName : mBgImage.TextureName; }
            set
            {
                mBgImageTextureName = value;
                if ( mBgImage != null )
                    mBgImage.TextureName = value;
            }
        }
        public string BgImageTexturePackName
        {
            get { return mBgImage == null ? mBgImageTexturePackName : mBgImage.TexturePackName; }
            set
            {
                mBgImageTexturePackName = value;
                if ( mBgImage != null )
                    mBgImage.TexturePackName = value;
            }
        }
        public string BgImageTextureFrameName
        {
            get { return mBgImage == null ? mBgImageTextureFrameName : mBgImage.TextureFrameName; }
            set
            {
                mBgImageTextureFrameName = value;
                if ( mBgImage != null )
                    mBgImage.TextureFrameName = value;
            }
        }
        public Vector2 BgImageNormalUV
        {
            get { return mBgImage == null ? mBgImageNormalUV : mBgImage.NormalUV; }
            set
            {
                mBgImageNormalUV = value;
                if ( mBgImage != null )
                    mBgImage.NormalUV = value;
            }
        }

        public Vector2 BgImageUVDimensions
        {
            get { return mBgImage == null ? mBgImageUVDimensions : mBgImage.UVDimensions; }
            set
            {
                mBgImageUVDimensions = value;
                if ( mBgImage != null )
                    mBgImage.UVDimensions = value;
            }
        }
        public string BgImageShaderName
        {
            get { return mBgImage == null ? mBgImageShaderName : mBgImage.ShaderName; }
            set
            {
                mBgImageShaderName = value;
                if ( mBgImage != null )
                    mBgImage.ShaderName = value;
            }
        }
        public int BgTransparentLayer
        {
            get { return mBgImage == null ? mBgTransparentLayer : mBgImage.TransparentLayer; }
            set
            {
                mBgTransparentLayer = value;
                if ( mBgImage != null )
                    mBgImage.TransparentLayer = value;
            }
        }

        /// <summary>
        /// 是否循环
        /// </summary>
        public bool IsLoop
        {
            get { return mIsLoop; }
            set { mIsLoop = value; }
        }

        /// <summary>
        /// 与前一个按钮相连的那个隐藏的面板
        /// </summary>
        public Vector2 PreviousMaskImageSize
        {
            get { return mPreviousMaskImageSize; }
            set { mPreviousMaskImageSize = value; }
        }
        public Vector2 PreviousMaskImagePos
        {
            get { return mPreviousMaskImagePos; }
            set { mPreviousMaskImagePos = value; }
        }
        public string PreviousMaskImageName
        {
            get { return mPreviousMaskImageTextureName; }
            set { mPreviousMaskImageTextureName = value; }
        }
        public Vector2 PreviousMaskImageNormalUV
        {
            get { return mPreviousMaskImageNormalUV; }
            set { mPreviousMaskImageNormalUV = value; }
        }

        /// <summary>
        /// 与后一个按钮相连的那个隐藏的面板
        /// </summary>
        public Vector2 NextMaskImageSize
        {
            get { return mNextMaskImageSize; }
            set { mNextMaskImageSize = value; }
        }
        public Vector2 NextMaskImagePos
        {
            get { return mNextMaskImagePos; }
            set { mNextMaskImagePos = value; }
        }
        public string NextMaskImageName
        {
            get { return mNextMaskImageTextureName; }
            set { mNextMaskImageTextureName = value; }
        }
        public Vector2 NextMaskImageNormalUV
        {
            get { return mNextMaskImageNormalUV; }
            set { mNextMaskImageNormalUV = value; }
        }

        /// <summary>
        /// 前后滑动按钮一次浮动Index步数
        /// </summary>
        public int MoveStep
        {
            get { return mMoveStep; }
            set { mMoveStep = value; }
        }
        public int MoveIndexStep
        {
            get { return mMoveStep; }
            set { mMoveStep = value; }
        }
        /// <summary>
        /// 拖拽过程中移动的速率
        /// </summary>
        public float MoveRate
        {
            set
            {
                // Setting the rate also applies it at once as a panel offset through MoveAllPanel,
                // with the same clamping and index shifting as a drag; the getter returns the last
                // value set.
                mMoveRate = value;
                MoveAllPanel( mMoveRate );
            }
            get { return mMoveRate; }
        }
        /// <summary>
        /// 超出索引范围后面板额外移动的距离的速率
        /// </summary>
        public float ExtraPanelRate
        {
            // Overscroll allowance in pixels past either end. MoveAllPanel divides it by
            // GetUnitPixel, so 50 with a 200-pixel panel limits the offset to 0.25.
            get { return mExtraPanelRate; }
            set { mExtraPanelRate = value; }
        }
        /// <summary>
        /// 超出索引范围后面板额外移动的距离的速率
        /// </summary>
        public float MoveDistanceRateMax
        {
            // Per-call clamp on the offset change in MoveAllPanel. With 2, one call never moves
            // the list by more than two slices.
            get { return mMoveDistanceRateMax; }
            set { mMoveDistanceRateMax = value; }
        }

        /// <summary>
        /// 拖拽过程中移动的单位速率
        /// </summary>
        public float DragUnitScale
        {
            // Drag deltas are divided by panel size times this scale, so at 0.85 a drag of 85
            // pixels over 100-pixel panels moves exactly one slice.
            get { return mDragUnitScale; }
            set { mDragUnitScale = value; }
        }

        /// <summary>
        /// 拖拽后滑动的距离的速率
        /// </summary>
        public float SlideForceRateDescend
        {
            // Linear decay of the inertia rate per second. A release rate of 10 with a descent of
            // 6 slows to zero in about 1.67 seconds.
            get { return mSlideForceRateDescend; }
            set { mSlideForceRateDescend = value; }
        }
        public float SlideForceRateMax
        {
            get { return mSlideForceRateMax; }
            set { mSlideForceRateMax = value; }
        }
        /// <summary>
        /// 拖拽后滑动的距离的速率的基本值
        /// </summary>
        public float SlideForceBase
        {
            // Ended divides the last-frame delta by panel size times this base. At 0.125, an
            // 8-pixel delta over 64-pixel panels gives a rate of 1.
            get { return mSlideForceBase; }
            set { mSlideForceBase = value; }
        }

        /// <summary>
        /// 是否弹性回弹
        /// </summary>
        public bool IsRebound
        {
            get { return mIsRebound; }
            set { mIsRebound = value; }
        }
        public float ReboundRate
        {
            get { return mReboundRate; }
            set { mReboundRate = value; }
        }

        /// <summary>
        /// 参与滚动显示的头部填充数量
        /// </summary>
        public int FrontBlankItemCount
        {
            get { return mFrontBlankItemCount; }
            set 
            {
                // The value is recorded first because GetPanelIsVisible and InsertItem read the
                // count while the nulls are being added.
                mFrontBlankItemCount = value;
                // Appends that many null entries to the full list each time it is set, so setting
                // it twice adds the padding twice. CleanItem relies on this to rebuild padding
                // after clearing.
                for (int i = 0; i < value; i++)
                {
                    mItemDataList.Add(null);
                }
            }
        }

        /// <summary>
        /// 参与滚动显示的尾部填充数量
        /// </summary>
        public int RearBlankItemCount
        {
            get { return mRearBlankItemCount; }
            set 
            {
                // AddItem and AddItems insert before the last mRearBlankItemCount entries, and
                // GetPanelIsVisible hides data indices inside that tail.
                mRearBlankItemCount = value;
                for (int i = 0; i < value; i++)
                {
                    // Appends the null tail entries to the full list only; the filtered copy gets
                    // them when FilterChanged copies nulls across.
                    mItemDataList.Add(null);
                }
            }
        }

        /// <summary>
        /// 滑动到这个位置的时候触发事件
        /// </summary>
        public int TriggerEventIndex
        {
            get { return mTriggerEventIndex; }
            set { mTriggerEventIndex = value; }
        }

        /// <summary>
        /// 当前元素的索引
        /// </summary>
        public int CurrentItemIndex
        {
            set
            {
                // A non-positive value, or a list that fits in one window, pins the index to 0.
                // Note that mSlider is used here, so it must exist; OnConstructor creates it.
                if ( value <= 0 || ViewedItemCount <= TotalAnchorCount )
                {
                    mCurrentItemIndex = 0;
                    mSlider.CurrentSliderValue = 0;
                }
                else
                {
                    // Rounds down to a whole slice and caps at MaxItemIndex. With 10 items,
                    // mSlideNum 2 and mAnchorCount 3, MaxItemIndex = (ceil(10 / 2) - 3) * 2 = 4,
                    // so setting 7 gives 6 and then 4.
                    int tempValue = value / mSlideNum * mSlideNum;
                    if ( tempValue > MaxItemIndex )
                        tempValue = MaxItemIndex;

                    mCurrentItemIndex = tempValue;
                    // The slider value counts slices, so index 4 with mSlideNum 2 puts the slider
                    // at 2.
                    mSlider.CurrentSliderValue = tempValue / mSlideNum;
                }

                // Raised on every assignment that lands on the trigger index, including repeated
                // ones, not only on a change.
                if ( mCurrentItemIndex == mTriggerEventIndex )
                {
                    if ( OnCurrentItemIndex != null )
                    {
                        OnCurrentItemIndex();
                    }
                }

                // Also raised when an empty or short list is reset to 0, since 0 counts as an
                // edge.
                if ( mCurrentItemIndex == 0 || mCurrentItemIndex == MaxItemIndex )
                {
                    if ( OnIntoItemIndexEdge != null )
                    {
                        OnIntoItemIndexEdge();
                    }
                }
            }
            get { return mCurrentItemIndex ; }
        }

        /// <summary>
        /// 滑块可见性
        /// </summary>
        public bool SliderActive
        {
            get { return mSliderActive; }
            set { mSliderActive = value; }
        }
        /// <summary>
        /// 滑块模式
        /// </summary>
        public Slider.Mode SliderMode
        {
            get { return mSliderMode; }
            set { mSliderMode = value; }
        }
        /// <summary>
        /// 滑块相反
        /// </summary>
        public bool SliderOpposite
        {
            get { return mSliderOpposite; }
            set { mSliderOpposite = value; }
        }
        // 目前通用
        public Vector2 PreNextBtnSize
        {
            get { return mPreNextBtnSize; }
            set { mPreNextBtnSize = value; }
        }
        public Vector2 SliderThumbSize
        {
            get { return mSliderThumbSize; }
            set 
            {
                mSliderThumbSize = value;
            }
        }
        public Vector2 ThumbSize
        {
            get { return mSliderThumbSize; }
            set { mSliderThumbSize = value; }
        }
        // 目前通用
        public Vector2 SliderThumbPosDelta
        {
            get { return mSliderThumbPosDelta; }
            set 
            {
                mSliderThumbPosDelta = value;
            }
        }
        public string SliderBgTexName
        {
            get { return mSliderBgTexName; }
            set { mSliderBgTexName = value; }
        }
        public Vector2 SliderBgNormalUV
        {
            get { return mSliderBgNormalUV; }
            set { mSliderBgNormalUV = value; }
        }
        // 目前通用
        public string SliderBgTexturePackName
        {
            get { return mSliderBgTexturePackName; }
            set { mSliderBgTexturePackName = value; }
        }
        // 目前通用
        public string SliderBgTextureFrameName
        {
            get { return mSliderBgTextureFrameName; }
            set { mSliderBgTextureFrameName = value; }
        }
        // 目前通用
        public Vector2 SliderBgUVDimensions
        {
            get { return mSliderBgUVDimensions; }
            set { mSliderBgUVDimensions = value; }
        }
        // 目前通用
        public string SliderBgImageShaderName
        {
            get { return mSliderBgImageShaderName; }
            set { mSliderBgImageShaderName = value; }
        }
        // 目前通用
        public int SliderBgTransparentLayer
        {
            get { return mSliderBgTransparentLayer; }
            set { mSliderBgTransparentLayer = value; }
        }
        // 目前通用
        public string SliderThumbLayout
        {
            // Unlike most slider settings, this one forwards straight to the slider with no cached
            // copy, which works because the slider exists from construction.
            get { return mSlider.ThumbLayout; }
            set { mSlider.ThumbLayout = value; }
        }
        // 目前通用
        public string SliderThumbTexName
        {
            get { return mSliderThumbTexName; }
            set { mSliderThumbTexName = value; }
        }
        // 目前通用
        public int SliderThumbTransparentLayer
        {
            get { return mSliderThumbTransparentLayer; }
            set { mSliderThumbTransparentLayer = value; }
        }
        // 目前通用
        public string SliderThumbTexturePackName
        {
            get { return mSliderThumbTexturePackName; }
            set { mSliderThumbTexturePackName = value; }
        }
        // 目前通用
        public string SliderThumbTextureFrameName
        {
            get { return mSliderThumbTextureFrameName; }
            set { mSliderThumbTextureFrameName = value; }
        }
        public bool SliderThumbTextureIsVerticalReverse
        {
            get { return mSliderThumbTextureIsVerticalReverse; }
            set { mSliderThumbTextureIsVerticalReverse = value; }
        }
        public bool SliderThumbTextureIsHorizontalReverse
        {
            get { return mSliderThumbTextureIsHorizontalReverse; }
            set { mSliderThumbTextureIsHorizontalReverse = value; }
        }
        // 目前通用
        public Vector3 SliderThumbTextureRotation
        {
            get { return mSliderThumbTextureRotation; }
            set { mSliderThumbTextureRotation = value; }
        }

        // 目前通用
        public Vector2 SliderThumbNormalUV
        {
            // Forwards straight to the slider, so it takes effect whenever it is set.
            get { return mSlider.ThumbNormalUV; }
            set { mSlider.ThumbNormalUV = value; }
        }
        // 目前通用
        public Vector2 SliderPos
        {
            get { return mSliderPos; }
            set { mSliderPos = value; }
        }
        public Vector2 SliderSize
        {
            get { return mSliderSize; }
            set { mSliderSize = value; }
        }
        // 目前通用
        public Color PageTextColor
        {
            get { return mPageTextColor; }
            set { mPageTextColor = value; }
        }
        // 页码比例
        public float PageTextScale
        {
            get { return mPageTextScale; }
            set { mPageTextScale = value; }
        }
        // 目前通用
        public Vector2 PageTextPos
        {
            get { return mPageTextPos; }
            set { mPageTextPos = value; }
        }
        // 目前通用
        public Vector2 PageTextSize
        {
            get { return mPageTextSize; }
            set { mPageTextSize = value; }
        }
        // 目前通用
        public string PageLayout
        {
            get { return mPageLayout; }
            set
            {
                // Setting the layout also loads it as a child named "Page" and casts it to
                // EditText. CreateListBox then applies the PageText settings to that control, so
                // this must be set before parsing ends.
                mPageLayout = value;
                // 创建页面
                mPageText = (EditText)InstanceService<LayoutService>.Instance.LoadLayout(value, this, "Page", GuiLayer);
            }
        }
        // 目前通用
        public string PageStyle
        {
            get { return mPageStyle; }
            set { mPageStyle = value; }
        }
        public int PageTextTransparentLayer
        {
            get { return mPageTextTransparentLayer; }
            set { mPageTextTransparentLayer = value; }
        }
        // 目前通用
        public string SliderPlusLayout
        {
            // Forwards straight to the slider's plus-button layout.
            get { return mSlider.PlusLayout; }
            set { mSlider.PlusLayout = value; }
        }
        // 目前通用
        public string SliderPlusTexName
        {
            get { return mSliderPlusTexName; }
            set { mSliderPlusTexName = value; }
        }
        public int SliderPlusTransparentLayer
        {
            get { return mSliderPlusTransparentLayer; }
            set { mSliderPlusTransparentLayer = value; }
        }
        // 目前通用
        public string SliderPlusTexturePackName
        {
            get { return mSliderPlusTexturePackName; }
            set { mSliderPlusTexturePackName = value; }
        }
        // 目前通用
        public string SliderPlusTextureFrameName
        {
            get { return mSliderPlusTextureFrameName; }
            set { mSliderPlusTextureFrameName = value; }
        }
        // 目前通用
        public bool SliderPlusTextureIsVerticalReverse
        {
            get { return mSliderPlusTextureIsVerticalReverse; }
            set { mSliderPlusTextureIsVerticalReverse = value; }
        }
        // 目前通用
        public bool SliderPlusTextureIsHorizontalReverse
        {
            get { return mSliderPlusTextureIsHorizontalReverse; }
            set { mSliderPlusTextureIsHorizontalReverse = value; }
        }
        // 目前通用
        public Vector2 SliderPlusNormalUV
        {
            get { return mSliderPlusNormalUV; }
            set { mSliderPlusNormalUV = value; }
        }
        // 目前通用
        public string SliderMinusLayout
        {
            // Forwards straight to the slider's minus-button layout.
            get { return mSlider.MinusLayout; }
            set { mSlider.MinusLayout = value; }
        }
        // 目前通用
        public string SliderMinusTexName
        {
            get { return mSliderMinusTexName; }
            set { mSliderMinusTexName = value; }
        }
        // 目前通用
        public int SliderMinusTransparentLayer
        {
            get { return mSliderMinusTransparentLayer; }
            set { mSliderMinusTransparentLayer = value; }
        }
        // 目前通用
        public string SliderMinusTexturePackName
        {
            get { return mSliderMinusTexturePackName; }
            set { mSliderMinusTexturePackName = value; }
        }
        // 目前通用
        public string SliderMinusTextureFrameName
        {
            get { return mSliderMinusTextureFrameName; }
            set { mSliderMinusTextureFrameName = value; }
        }
        // 目前通用
        public bool SliderMinusTextureIsVerticalReverse
        {
            get { return mSliderMinusTextureIsVerticalReverse; }
            set { mSliderMinusTextureIsVerticalReverse = value; }
        }
        public bool SliderMinusTextureIsHorizontalReverse
        {
            get { return mSliderMinusTextureIsHorizontalReverse; }
            set { mSliderMinusTextureIsHorizontalReverse = value; }
        }
        // 目前通用
        public Vector2 SliderMinusNormalUV
        {
            get { return mSliderMinusNormalUV; }
            set { mSliderMinusNormalUV = value; }
        }

        // 自动适应大小[目前只支持普通列表格式]
        public bool AutoItemSize
        {
            // When set, AfterRefreshData lays panels out by their own sizes and
            // CalculateSliderMaxValue uses mAutoPanelCount as the window size.
            get { return mAutoItemSize; }
            set { mAutoItemSize = value; }
        }

        /// <summary>
        /// 是否一个一个的显示[目前只支持普通列表格式]
        /// </summary>
        public bool IsOneByOne
        {
            // When set, the slider range is one position per item and AfterRefreshData hides
            // panels whose data index would pass the end.
            get { return mIsOneByOne; }
            set { mIsOneByOne = value; }
        }
        #endregion

        #region 重写父类函数
        protected override void OnConstructor()
        {
            base.OnConstructor();

            // The lists and slider are made here rather than in CreateListBox, so property setters
            // used during parsing, such as FrontBlankItemCount and CurrentItemIndex, can already
            // touch them.
            mFilterItemDataList = new ArrayList();
            mItemDataList = new ArrayList();
            mUserCompList = new ArrayList();

            // The slider is a child of the list and always exists; when UseSlider is off
            // CreateListBox only hides it.
            mSlider = (Slider)InstanceService<GuiService>.Instance.CreateWidget(typeof(Slider), "ListBoxSlider", this);
            mSlider.OnInitFinish = OnSliderInitFinish;
        }
        protected override void OnParseEnd()
        {
            // Building waits for parsing to end so that every layout property, including modes,
            // counts and areas, is in place before panel sizes and counts are derived.
            CreateListBox();
        }
        private void OnSliderInitFinish()
        {
            
        }
        protected override void OnCompDestroy()
        {
            base.OnCompDestroy();
            // Going through the setter unsubscribes every input handler that the list added to the
            // input service.
            ListTouchControl = TouchControl.None;
        }
        protected override void OnSizeChanged()
        {
            // The background image is kept the same size as the list.
            if (mBgImage != null)
                mBgImage.Size = Size;
        }
        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();
            // Any leftover inertia is dropped when the list is shown again, so it does not resume
            // sliding on its own.
            if (IsVisible)
            {
                mSlideForceRate = 0;
            }
        }
        protected override void OnParentVisibleChanged(BaseUI parent)
        {
            // Same reset when a parent is shown and the list itself is visible.
            if (IsVisible && parent.IsVisible)
            {
                mSlideForceRate = 0;
            }
        }
        /// <summary>
        /// 创建ListBox
        /// </summary>
        void CreateListBox()
        {
            // These getters read the cached fields because mBgImage is still null here, so an
            // image is made only when at least one texture name was given.
            if (!string.IsNullOrEmpty(BgImageTextureName)
                || !string.IsNullOrEmpty(BgImageTexturePackName)
                || !string.IsNullOrEmpty(BgImageTextureFrameName))
            {
                // 创建控件
                mBgImage = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "BgImage", this);
                // Each property assigned below writes both the cache and the new image, which
                // pushes the cached value into it; defaults and empty values are skipped.
                mBgImage.Size = Size;

                // 贴图名称
                if (!string.IsNullOrEmpty(mBgImageTextureName))
                    BgImageTextureName = mBgImageTextureName;

                // 路径集合名
                if (!string.IsNullOrEmpty(mBgImageTexturePackName))
                    BgImageTexturePackName = mBgImageTexturePackName;

                // 帧名
                if (!string.IsNullOrEmpty(mBgImageTextureFrameName))
                    BgImageTextureFrameName = mBgImageTextureFrameName;

                // 显示UV
                if (mBgImageNormalUV != default(Vector2))
                    BgImageNormalUV = mBgImageNormalUV;

                // 显示UV长宽
                if (mBgImageUVDimensions != default(Vector2))
                    BgImageUVDimensions = mBgImageUVDimensions;

                // 指定的Shader名称
                if (!string.IsNullOrEmpty(mBgImageShaderName))
                    BgImageShaderName = mBgImageShaderName;

                // 控件的深度值
                if (mBgTransparentLayer >= 0)
                    BgTransparentLayer = mBgTransparentLayer;
            }

            // Panels are laid out from the display area's top-left corner.
            Vector2 panelPoint = new Vector2(mDisplayArea.x, mDisplayArea.y);
            // 计算面板个数
            mPanelCount = TotalAnchorCount;
            switch (mListMode)
            {
                case Mode.Horizontal:
                    // Divides the area so that N panels and N - 1 gaps fill it. Width 400, gap 10
                    // and 4 anchors give (400 + 10) / 4 - 10 = 92.5, and 4 * 92.5 + 3 * 10 = 400.
                    mPanelSize.x = (mDisplayArea.width + mPanelGap.x) / mAnchorCount - mPanelGap.x;
                    mPanelSize.y = (mDisplayArea.height + mPanelGap.y) / mSlideNum - mPanelGap.y;
                    if (mSmoothMove)
                    {
                        // Smooth mode adds one buffer slice before the window and one after it, so
                        // the start moves back by one panel pitch. A 4-by-2 horizontal list then
                        // has 8 + 4 = 12 panels.
                        panelPoint.x = panelPoint.x - (mPanelSize.x + mPanelGap.x);
                        mPanelCount += mSlideNum * 2;
                    }
                    break;
                case Mode.Vertical:
                    // Vertical lists divide width by the slice size and height by the anchor
                    // count.
                    mPanelSize.x = (mDisplayArea.width + mPanelGap.x) / mSlideNum - mPanelGap.x;
                    mPanelSize.y = (mDisplayArea.height + mPanelGap.y) / mAnchorCount - mPanelGap.y;
                    if (mSmoothMove)
                    {
                        panelPoint.y = panelPoint.y - (mPanelSize.y + mPanelGap.y);
                        mPanelCount += mSlideNum * 2;
                    }
                    break;
                // Custom mode gets the same two buffer slices but derives no size or positions;
                // those come from PanelSize, PanelPosition, PanelScale and PanelIsVisible.
                case Mode.Custom:
                    mPanelCount += mSlideNum * 2;
                    break;
            }

            //创建列表管理
            Mono.Xml.SecurityParser xmlDoc = InstanceService<LayoutService>.Instance.LoadLayoutToXml(mItemLayoutFile);
            for (int i = 0; i < mPanelCount; i++)
            {
                switch (mListMode)
                {
                    case Mode.Horizontal:
                        // Column-major: i / mSlideNum is the column and i % mSlideNum the row.
                        // With mSlideNum 2, panel 5 sits in column 2, row 1.
                        mPanelPositions.Add(new Vector2(panelPoint.x + (mPanelSize.x + mPanelGap.x) * (i / mSlideNum), panelPoint.y + (mPanelSize.y + mPanelGap.y) * (i % mSlideNum)));
                        mPanelScales.Add(Vector2.one);
                        // In smooth mode the first and last mSlideNum panels are buffers and start
                        // hidden; without it every panel is marked visible.
                        mPanelIsVisibles.Add(!mSmoothMove || i >= mSlideNum && i < mPanelCount - mSlideNum);
                        break;
                    case Mode.Vertical:
                        // Row-major: i % mSlideNum is the column and i / mSlideNum the row, so
                        // panel i + mSlideNum is always the one below panel i.
                        mPanelPositions.Add(new Vector2(panelPoint.x + (mPanelSize.x + mPanelGap.x) * (i % mSlideNum), panelPoint.y + (mPanelSize.y + mPanelGap.y) * (i / mSlideNum)));
                        mPanelScales.Add(Vector2.one);
                        mPanelIsVisibles.Add(!mSmoothMove || i >= mSlideNum && i < mPanelCount - mSlideNum);
                        break;
                }

                //===================================
                // 创建面板
                //===================================

                BaseUI panel = InstanceService<GuiService>.Instance.CreateWidget( typeof(Panel),"" + mPanelName + i, this );
                // Every panel gets the same computed size, or PanelSize in Custom mode;
                // AfterRefreshData may later place panels by their own sizes.
                panel.Size = mPanelSize;

                //加载面板布局
                BaseUI controlPanel = InstanceService<LayoutService>.Instance.LoadLayout( mItemLayoutFile, xmlDoc.ToXml(), panel, "ListBoxItem_" + i, false, true, panel.GuiLayer );
                // 自动添加脚本
                ListItem tempItem = ( ListItem ) controlPanel.gameObject.AddComponent( typeof( ListItem ) );
                // Item clicks go through ItemExecute so that focus handling runs before the user's
                // OnItemExecute.
                tempItem.OnItemExecute = ItemExecute;
                tempItem.ParentListBox = this;
                tempItem.ItemUI = panel;
                tempItem.AfterRefreshData = AfterRefreshData;
                // Index is the panel number, not a data index; the data shown changes as the list
                // scrolls.
                tempItem.Index = i;

                // 动态添加自定义控制类
                for ( int j = 0 ; j < mUserCompList.Count ; ++j )
                {
                    // Strings are resolved through GuiService.GetType, and anything else is cast
                    // to Type, so only those two kinds may be added.
                    if ( mUserCompList[j].GetType() == typeof( string ) )
                    {
                        if ( ( string ) mUserCompList[j] != "" )
                            controlPanel.gameObject.AddComponent( GuiService.GetType( ( string ) mUserCompList[j] ) );
                    }
                    else
                    {
                        controlPanel.gameObject.AddComponent( ( Type ) mUserCompList[j] );
                    }
                }

            }
            // The three per-panel lists are complete at this point, so their extra capacity is
            // released.
            mPanelPositions.TrimExcess();
            mPanelScales.TrimExcess();
            mPanelIsVisibles.TrimExcess();

            // 是否开启可移动区域
            if (mListTouchControl != TouchControl.None)
            {
                // The control area panel is created here when a touch mode was set before parsing
                // ended, and otherwise by the ListTouchControl setter. The drag handlers use it
                // without a null check.
                BaseUI controlArea = InstanceService<GuiService>.Instance.CreateWidget(typeof(Panel), name + "_ControlArea", this);
                // The control area panel starts hidden and only shows while a press or drag is in
                // progress.
                mControlAreaPanel = (Panel)controlArea;
                mControlAreaPanel.IsVisible = false;
                // Uses ControlArea when one was given, else DisplayArea.
                mControlArea = ControlArea == CyterixUtils.DefaultRect ? mDisplayArea : ControlArea;
            }
            // 是否开启后移动列表
            if (mSmoothMove)
            {
                // Mask images exist only in smooth mode and only for the sides whose texture name
                // is set.
                if (!string.IsNullOrEmpty(PreviousMaskImageName))
                {
                    mPreviousMaskImage = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "PreviousMaskImage", this);
                    mPreviousMaskImage.Size = PreviousMaskImageSize;
                    mPreviousMaskImage.Pos = PreviousMaskImagePos;
                    mPreviousMaskImage.TextureName = PreviousMaskImageName;
                    mPreviousMaskImage.NormalUV = PreviousMaskImageNormalUV;
                }
                if (!string.IsNullOrEmpty(NextMaskImageName))
                {
                    mNextMaskImage = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "NextMaskImage", this);
                    mNextMaskImage.Size = NextMaskImageSize;
                    mNextMaskImage.Pos = NextMaskImagePos;
                    mNextMaskImage.TextureName = NextMaskImageName;
                    mNextMaskImage.NormalUV = NextMaskImageNormalUV;
                }
            }

            // 创建滑块
            if (mUseSlider)
            {
                // Background and thumb visibility follow SliderActive here; SetSliderActive can
                // change both later.
                mSlider.BgImageVisible = mSliderActive;
                mSlider.ThumbImageVisible = mSliderActive;

                mSlider.SliderMode = SliderMode;
                mSlider.SliderOpposite = SliderOpposite;
                mSlider.Pos = SliderPos;
                mSlider.Size = SliderSize; // 滑块
                mSlider.ThumbSize = ThumbSize; // 滑块条
                // Zero vectors and empty strings are treated as "not set" throughout this block,
                // so the slider keeps its own defaults for them.
                if (SliderBgNormalUV != Vector2.zero)
                    mSlider.BgNormalUV = SliderBgNormalUV;
                if ( SliderBgUVDimensions != Vector2.zero )
                    mSlider.BgUVDimensions = SliderBgUVDimensions;
                if (!string.IsNullOrEmpty(SliderBgImageShaderName))
                    mSlider.BgShaderName = SliderBgImageShaderName;
                mSlider.BgTransparentLayer = SliderBgTransparentLayer;

                if (!string.IsNullOrEmpty(SliderBgTexName))
                    mSlider.BgTextureName = SliderBgTexName;
                if (!string.IsNullOrEmpty(SliderBgTexturePackName))
                    mSlider.BgTexturePackName = SliderBgTexturePackName;
                if (!string.IsNullOrEmpty(SliderBgTextureFrameName))
                    mSlider.BgTextureFrameName = SliderBgTextureFrameName;

                if (!string.IsNullOrEmpty(SliderThumbTexName))
                    mSlider.ThumbTextureName = SliderThumbTexName;

                // -1 means the thumb keeps its own layer.
                if (SliderThumbTransparentLayer != -1)
                    mSlider.ThumbTransparentLayer = SliderThumbTransparentLayer;

                if (SliderThumbTextureIsVerticalReverse)
                    mSlider.ThumbTextureIsVerticalReverse = SliderThumbTextureIsVerticalReverse;
                if (SliderThumbTextureIsHorizontalReverse)
                    mSlider.ThumbTextureIsHorizontalReverse = SliderThumbTextureIsHorizontalReverse;

                if (SliderThumbTexturePackName != "")
                    mSlider.ThumbTexturePackName = SliderThumbTexturePackName;
                if (SliderThumbTextureFrameName != "")
                    mSlider.ThumbTextureFrameName = SliderThumbTextureFrameName;
                if ( SliderThumbTextureRotation != Vector3.zero )
                    mSlider.ThumbTextureRotation = SliderThumbTextureRotation;
                if ( SliderThumbPosDelta != Vector2.zero )
                    mSlider.ThumbPosDelta = SliderThumbPosDelta;

                // Each button press moves the slider value by mMoveStep, and OnSliderChanged turns
                // slider values back into index steps of mSlideNum * mMoveStep.
                mSlider.ShiftBtnSliderStep = mMoveStep;
                mSlider.ShiftBtnSize = PreNextBtnSize;
                // Both slider drags and button presses come back through OnSliderChanged.
                mSlider.OnSliderChanged = OnSliderChanged;

                if ( !string.IsNullOrEmpty( SliderMinusTexName ) )
                    mSlider.MinusTextureName = SliderMinusTexName;

                if ( SliderMinusTransparentLayer != -1 )
                    mSlider.MinusTransparentLayer = SliderMinusTransparentLayer;

                if ( SliderMinusNormalUV != Vector2.zero )
                    mSlider.MinusNormalUV = SliderMinusNormalUV;

                if ( SliderMinusTextureIsVerticalReverse )
                    mSlider.MinusTextureIsVerticalReverse = SliderMinusTextureIsVerticalReverse;
                if ( SliderMinusTextureIsHorizontalReverse )
                    mSlider.MinusTextureIsHorizontalReverse = SliderMinusTextureIsHorizontalReverse;

                if ( SliderMinusTexturePackName != "" )
                    mSlider.MinusTexturePackName = SliderMinusTexturePackName;
                if ( SliderMinusTextureFrameName != "" )
                    mSlider.MinusTextureFrameName = SliderMinusTextureFrameName;

                if ( !string.IsNullOrEmpty( SliderPlusTexName ) )
                    mSlider.PlusTextureName = SliderPlusTexName;

                if ( SliderPlusTransparentLayer != -1 )
                    mSlider.PlusTransparentLayer = SliderPlusTransparentLayer;

                if ( SliderPlusNormalUV != Vector2.zero )
                    mSlider.PlusNormalUV = SliderPlusNormalUV;

                if ( SliderPlusTextureIsVerticalReverse )
                    mSlider.PlusTextureIsVerticalReverse = SliderPlusTextureIsVerticalReverse;
                if ( SliderPlusTextureIsHorizontalReverse )
                    mSlider.PlusTextureIsHorizontalReverse = SliderPlusTextureIsHorizontalReverse;

                if ( SliderPlusTexturePackName != "" )
                    mSlider.PlusTexturePackName = SliderPlusTexturePackName;
                if ( SliderPlusTextureFrameName != "" )
                    mSlider.PlusTextureFrameName = SliderPlusTextureFrameName;

                // The range is computed here from the current data, and later data changes
                // recompute it.
                CalculateSliderMaxValue();
            }
            else
            {
                // The hidden slider still exists and still receives CurrentSliderValue updates
                // from the index setter.
                mSlider.IsVisible = false;
            }

            // Zero, Color.clear and layer 0 mean "not set" for the page text.
            if ( PageTextPos != Vector2.zero )
                mPageText.Pos = PageTextPos;
            if ( mPageTextSize != Vector2.zero )
                mPageText.Size = PageTextSize;
            if ( PageTextColor != Color.clear )
                mPageText.TextColor = PageTextColor;
            if ( PageTextScale != 0.0f )
                mPageText.TextScale = PageTextScale;
            if ( mPageTextTransparentLayer > 0 )
                mPageText.TransparentLayer = mPageTextTransparentLayer;
            // The page text starts as "page/total" in PageStyle, e.g. "1/3".
            if ( mPageText != null )
                mPageText.Text = GetPageDefaultStyle();

            // 定位焦点
            if ( mFocusData != null )
            {
                // A FocusData set before parsing ended is applied now that panels exist.
                FocusItem( mFocusData );
            }

            // 排序面板渲染顺序
            InstanceService<GuiService>.Instance.SortUiDepth();
            // 一进入就更新滑块按钮状态
            MoveButtonEnable();
            // FilterChanged resets the index to 0, rebuilds the filtered list, sets the slider
            // range and redraws all panels, so this is the first point at which data appears.
            FilterChanged();
        }
        #endregion

        /// <summary>
        /// 条目被创建之后调用
        /// </summary>
        /// <param name="item"></param>
        void AfterRefreshData( ListItem item )
        {
            // ListItem calls this after each refresh. With AutoItemSize on, it re-lays out every
            // panel from its current size, so one item refresh triggers a full layout pass.
            if ( mAutoItemSize )
            {
                // The flow layout starts at the top-left of the display area; sizeValue holds the
                // largest cross-axis size placed so far.
                Vector2 panelPoint = new Vector2( mDisplayArea.x, mDisplayArea.y );
                float sizeValue = 0;
                Panel panel;

                for ( int i = 0; i < mPanelCount; i++ )
                {
                    panel = GetPanel( i );
                    if ( panel == null )
                        continue;
                    // Panels past the data count are hidden so that visible panels pack tightly.
                    if ( i >= ViewedItemCount )
                    {
                        // 列表里不存在的对象进行隐藏，这样可以摆放紧凑
                        panel.IsVisible = false;
                        continue;
                    }
                    // In one-by-one mode, panel i shows item i + mCurrentItemIndex, so a panel
                    // with no such item is hidden.
                    if ( mIsOneByOne )
                    {
                        // 实际序号不存在
                        if ( i + mCurrentItemIndex >= ViewedItemCount )
                        {
                            panel.IsVisible = false;
                            continue;
                        }
                    }

                    // 同样方向的每个循环都有个轮空的按钮下标，就不采用以前那种逐个循环摆放的方式
                    switch ( mListMode )
                    {
                        case Mode.Horizontal:
                            // Wraps to the next row when the panel would cross the right edge,
                            // moving down by sizeValue plus the row gap.
                            if ( panel.Size.x + panelPoint.x > mDisplayArea.xMax )
                            {
				            	panelPoint.x = mDisplayArea.x;
				            	panelPoint.y = panelPoint.y + ( sizeValue + mPanelGap.y );
                            }
                            // 纵向按钮超出边界隐藏按钮
                            if ( panelPoint.y + panel.Size.y > mDisplayArea.yMax )
                            {
					            // A panel that would cross the bottom edge is hidden rather than
					            // clipped.
					            panel.IsVisible = false;
                            }
                            else
                            {
                                panel.IsVisible = true;
                                panel.Pos = panelPoint;

					            // The next panel starts after this one's width plus the gap.
					            panelPoint.x = panelPoint.x + ( panel.Size.x + mPanelGap.x );
					            if ( panel.Size.y > sizeValue )
					            {
						            sizeValue = panel.Size.y;
					            }
                            }
                            break;
                        case Mode.Vertical:
                            // The vertical mirror of the horizontal flow: it fills a column top to
                            // bottom, then wraps right by sizeValue plus the column gap.
                            if ( panel.Size.y + panelPoint.y > mDisplayArea.yMax )
                            {
					            panelPoint.y = mDisplayArea.y;
					            panelPoint.x = panelPoint.x + ( sizeValue + mPanelGap.x );
                            }
                            if ( panelPoint.x + panel.Size.x > mDisplayArea.xMax ) // 横向按钮超出边界隐藏按钮
                            {
					            panel.IsVisible = false;
                            }
                            else
                            {
                                panel.IsVisible = true;
                                panel.Pos = panelPoint;

					            panelPoint.y = panelPoint.y + ( panel.Size.y + mPanelGap.y );
					            if ( panel.Size.x > sizeValue )
					            {
					            	sizeValue = panel.Size.x;
					            }
                            }
                            break;
                        // Custom mode places the panel at its configured position and scale with
                        // no flow.
                        case Mode.Custom:
                            panel.IsVisible = true;
                            panel.Pos = mPanelPositions[i];
                            panel.Scale = mPanelScales[i];
                            break;
                    }

                    // 记录有目的的按钮队列长度
                    if ( panel.IsVisible )
                    {
                        // Records how many panels fit, counting up to the last visible one.
                        // CalculateSliderMaxValue uses this count instead of the grid size.
                        mAutoPanelCount = i + 1;
                    }
                }
            }
        }

        /// <summary>
		/// 设置滑块是否可见
		/// </summary>
		/// <param name="visible">是否可见</param>
		public void SetSliderVisible( bool visible )
		{
            // Unlike IsSliderVisible, this also shows or hides the page text.
            mSlider.IsVisible = visible;
			// 显示页面
			if( mPageText != null )
				mPageText.IsVisible = visible;
		}

		/// <summary>
		/// 获取查看中的索引号
		/// </summary>
		/// <param name="index">在查看中数据集中的索引号</param>
		/// <returns>得到的数据</returns>
		public object GetViewedItem( int index )
		{
			// The index refers to the active list, filtered if the filter is on, and includes
			// blank padding entries.
			return ItemDataList[ index ];
        }

        /// <summary>
		/// 按照位置获得数据
		/// </summary>
		/// <param name="index">数据中的下标</param>
		/// <returns>数据</returns>
		public object GetItem( int index )
		{
			return this[ index ];
		}

		/// <summary>
		/// 按照索引得到数据
		/// </summary>
		/// <param name="idx">数据中的下标</param>
		/// <returns>数据</returns>
		public object this[ int idx ] { 
			// Reads the full list whatever the filter, including padding entries.
			get { return mItemDataList[ idx ]; }
        }

        /// <summary>
        /// Turns an active-list index into a panel number, the reverse of GetPanelItemIndex. With
        /// current index 4, mSlideNum 2 and smooth mode, item 5 maps to 5 - 4 + 2 = 3, and
        /// GetPanelItemIndex(3) = 4 + 3 - 2 = 5.
        /// </summary>
        int GetItemPanelNum( int index )
        {
            int listIndex = index - mCurrentItemIndex;
            if (mSmoothMove)
            {
                listIndex += mSlideNum;
            }

            return listIndex;
        }

        /// <summary>
        /// 添加单个元素
        /// </summary>
        /// <param name="userData">数据</param>
        /// <param name="autoUpdate">指定是否自动刷新</param>
        public void AddItem( object userData, bool autoUpdate )
        {
            // Null data is ignored, so nulls enter the list only through the blank padding
            // setters.
            if ( userData == null )
                return;

            // Inserts before the rear padding; with no padding this appends.
            mItemDataList.Insert( ( mItemDataList.Count - mRearBlankItemCount ), userData );
            // 过滤条件存在
            if ( CanFilter )
            {
                // The filter delegate decides whether the item also enters the filtered copy,
                // placed before that list's own padding.
                if ( Filter( userData ) )
                    mFilterItemDataList.Insert( ( mFilterItemDataList.Count - mRearBlankItemCount ), userData );
            }

            // Only the panel showing the last real entry is updated; if that index is off screen,
            // UpdateItem(int) does nothing.
            if ( autoUpdate )
            {
                // 压入数据就刷新最后一个空格，就不需要全部刷新了
                UpdateItem( ViewedItemCount - mRearBlankItemCount - 1 );
            }

            // Clearing mLastItem makes the next UnFocus scan panels instead of trusting a possibly
            // reused item.
            mLastItem = null;

            // 一进入就更新滑块按钮状态
            MoveButtonEnable();
            // The slider range grows with the data, so it is recomputed on every add.
            CalculateSliderMaxValue();

            if ( mPageText != null )
                mPageText.Text = GetPageDefaultStyle();
        }
        /// <summary>
		/// 添加单个元素并自动刷新
		/// </summary>
		/// <param name="userData">数据</param>
		public void AddItem( object userData )
		{
            AddItem( userData, true );
		}
        /// <summary>
        /// 插入单个元素
        /// </summary>
        /// <param name="index">指定的索引，大于零</param>
        /// <param name="userData">数据</param>
        /// <param name="autoUpdate">指定是否自动刷新</param>
        public void InsertItem( int index, object userData, bool autoUpdate )
        {
            if ( userData == null )
                return;

            // The index counts real items, so it is shifted past the front padding.
            mItemDataList.Insert( index + mFrontBlankItemCount, userData );
            // 过滤条件存在
            if ( CanFilter )
            {
                // An inserted item that passes the filter makes FilterChanged rebuild the filtered
                // list, which also resets CurrentItemIndex to 0; an item that fails leaves the
                // filtered list unchanged.
                if ( Filter( userData ) )
                    FilterChanged();
            }

            mLastItem = null;

            // 一进入就更新滑块按钮状态
            MoveButtonEnable();
            // Focus highlights are re-derived because the items shown by each panel may have
            // shifted.
            RefreshItemState();
            CalculateSliderMaxValue();
            // 事件传入的 index 是逻辑检测的，而这里只需要显示的数据
            if ( mCurrentItemIndex >= index )
            {
                // Once the window is past the first page, an insertion at or before the current
                // index bumps it by one. The setter rounds down to a slice, so with mSlideNum 2 an
                // index of 4 becomes 5 and then 4 again.
                if ( mCurrentItemIndex >= ( DisplayItemCount.x * DisplayItemCount.y ) )
                    CurrentItemIndex += 1;
            }
            if ( autoUpdate )
            {
                UpdateAllPanel();
            }

            if ( mPageText != null )
                mPageText.Text = GetPageDefaultStyle();
        }
		/// <summary>
		/// 插入单个元素并自动刷新
		/// </summary>
		/// <param name="index">指定的索引，大于零</param>
		/// <param name="userData">数据</param>
		public void InsertItem( int index, object userData )
		{
            InsertItem( index, userData, true );
        }

        /// <summary>
		/// 在开头插入单个元素
		/// </summary>
		/// <param name="userData">数据</param>
        public void InsertFirstItem( object userData )
		{
            InsertItem( 0, userData, true );
		}

        /// <summary>
        /// 添加一系列元素
        /// </summary>
        /// <param name="userDataList">数据列表</param>
        /// <param name="autoUpdate">指定是否自动刷新</param>
        public void AddItems( System.Collections.ICollection userDataList, bool autoUpdate )
        {
            // A null collection is ignored, but null elements inside it are inserted as they are.
            if ( userDataList == null )
                return;

            // The collection is inserted before the tail padding. For filtering it is also copied
            // into an ArrayList.
            mItemDataList.InsertRange( ( mItemDataList.Count - mRearBlankItemCount ), userDataList );
            // 过滤条件存在
            if ( CanFilter )
            {
                // Copied into an ArrayList so the generic ICollection can be read by position.
                ArrayList tempList = new ArrayList( userDataList );
                for ( int i = 0; i < userDataList.Count; i++ )
                {
                    // Each element is tested on its own, and passing elements keep their order
                    // before the filtered list's padding.
                    if ( Filter( tempList[i] ) )
                        mFilterItemDataList.Insert( ( mFilterItemDataList.Count - mRearBlankItemCount ), tempList[i] );
                }
            }

            if ( autoUpdate )
            {
                // A bulk add redraws every panel, not just one, since many positions may have
                // changed.
                UpdateAllPanel();
            }

            mLastItem = null;

            // 一进入就更新滑块按钮状态
            MoveButtonEnable();
            RefreshItemState();
            CalculateSliderMaxValue();

            if ( mPageText != null )
                mPageText.Text = GetPageDefaultStyle();
		}

        /// <summary>
        /// 添加一系列元素
        /// </summary>
        /// <param name="userDataList">数据列表</param>
        public void AddItems( System.Collections.ICollection userDataList )
        {
            AddItems( userDataList, true );
		}

        /// <summary>
        /// 清除单个元素
        /// </summary>
        /// <param name="userData">数据</param>
        /// <param name="autoUpdate">指定是否自动刷新</param>
        /// <returns>是否清除成功</returns>
        public bool RemoveItem( object userData, bool autoUpdate )
        {
            // Contains and Remove use Equals and remove only the first match.
            if ( mItemDataList.Contains( userData ) )
            {
                mItemDataList.Remove( userData );
                // With the filter on, the refresh, slider update and true result happen only when
                // the data was also in the filtered list.
                if ( CanFilter )
                {
                    if ( mFilterItemDataList.Contains( userData ) )
                    {
                        mFilterItemDataList.Remove( userData );
                        // Steps back one slice when the current index was the last valid one
                        // before removal. With 8 filtered items left, mSlideNum 2 and a window of
                        // 6, the test is 8 + 2 - 6 = 4, so index 4 becomes 2, the new
                        // MaxItemIndex.
                        if ( mCurrentItemIndex == ( mFilterItemDataList.Count + mSlideNum - TotalAnchorCount ) )
                            CurrentItemIndex -= mSlideNum;
                        if ( autoUpdate )
                        {
                            UpdateAllPanel();
                        }

                        // 一进入就更新滑块按钮状态
                        MoveButtonEnable();
                        RefreshItemState();
                        CalculateSliderMaxValue();
                        mLastItem = null;

                        return true;
                    }
                }
                else
                {
                    // Same end-of-list step back, measured against the full list.
                    if ( mCurrentItemIndex == ( mItemDataList.Count + mSlideNum - TotalAnchorCount ) )
                        CurrentItemIndex -= mSlideNum;
                    if ( autoUpdate )
                    {
                        UpdateAllPanel();
                    }

                    // 一进入就更新滑块按钮状态
                    MoveButtonEnable();
                    RefreshItemState();
                    CalculateSliderMaxValue();
                    mLastItem = null;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 清除单个元素
        /// </summary>
        /// <param name="userData">数据</param>
        /// <returns>是否清除成功</returns>
        public bool RemoveItem( object userData )
        {
            return RemoveItem( userData, true );
        }

        /// <summary>
        /// 清除指定索引的元素
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="autoUpdate">指定是否自动刷新</param>
        /// <returns>是否清除成功</returns>
        public bool RemoveItem( int index, bool autoUpdate )
        {
            // The index counts real items after the front padding; the range check uses the full
            // list count.
            if ( index >= 0 && index < mItemDataList.Count )
            {
                return RemoveItem( mItemDataList[ index + mFrontBlankItemCount ], autoUpdate );
            }
            return false;
        }

        /// <summary>
        /// 清除指定索引的元素
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns>是否清除成功</returns>
        public bool RemoveItem( int index )
        {
            return RemoveItem( index, true );
        }

        /// <summary>
        /// 判断是否是最后一页
        /// </summary>
        void IsLastPage()
        {
            // Steps back one full window when the current index has reached or passed the full
            // list count, and the index setter then clamps the result.
            switch ( ListMode )
            {
                case Mode.Horizontal:
                    {
                        int temp = mItemDataList.Count - CurrentItemIndex;
                        if ( temp <= 0 )
                        {
                            CurrentItemIndex -= ( ( int ) DisplayItemCount.y ) * ( ( int ) DisplayItemCount.x );
                        }
                    }
                    break;
                case Mode.Vertical:
                    {
                        int temp = mItemDataList.Count - CurrentItemIndex;
                        if ( temp <= 0 )
                        {
                            CurrentItemIndex -= ( ( int ) DisplayItemCount.x ) * ( ( int ) DisplayItemCount.y );
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// 清除所有元素
        /// </summary>
        public void CleanItem()
        {
            // Both lists are emptied together, so the filtered copy does not keep stale entries.
            mItemDataList.Clear();
            mFilterItemDataList.Clear();
            // Assigned directly rather than through the property, so neither the trigger nor the
            // edge event fires here.
            mCurrentItemIndex = 0;

            // Collapses the slider range to nothing.
            mSlider.MaxSliderValue = mSlider.MinSliderValue;
            mSlider.CurrentSliderValue = mSlider.MinSliderValue;

            // Reassigning the stored counts appends the padding nulls again to the now empty full
            // list; the filtered list gets them the next time FilterChanged runs.
            FrontBlankItemCount = mFrontBlankItemCount;
            RearBlankItemCount = mRearBlankItemCount;

            // 一进入就更新滑块按钮状态
	        MoveButtonEnable();
            UnFocus();
            // Every panel is hidden, and a later add with auto-update or a filter change makes
            // them visible again.
            VisibleAllPanel( false );
        }
        /// <summary>
        /// 设置滑块是否激活
        /// </summary>
        /// <param name="bActive">是否激活</param>
        public void SetSliderActive( bool bActive  )
        {
            // Only the background and thumb images change; the plus and minus buttons keep their
            // visibility.
            mSlider.BgImageVisible = bActive;
            mSlider.ThumbImageVisible = bActive;
        }

        /// <summary>
        /// 动态应用自定义UI脚本类名
        /// </summary>
        /// <param name="userComp"></param>
        public void AddUserComp( Type userComp )
        {
            // Stored for CreateListBox; panels that already exist do not get the component.
            mUserCompList.Add( userComp );
        }
        /// <summary>
        /// 动态应用自定义UI脚本类名
        /// </summary>
        /// <param name="userComp"></param>
        public void AddUserComp( string userComp )
        {
            mUserCompList.Add( userComp );
        }



        /// <summary>
        /// 定时器
        /// </summary>
        protected void Update()
        {
            // Inertia phase: while the rate is outside about plus or minus 0.001, the panels move
            // by rate * deltaTime and the rate decays linearly toward 0 without crossing it. A
            // rate of 6 with descent 6 at 0.016 s moves 0.096 and leaves 5.904.
            if ( mSlideForceRate > 0.001f || mSlideForceRate < -0.001f )
            {
                float value = mSlideForceRate * Time.deltaTime;
                if ( mSlideForceRate > 0 )
                {
                    MoveAllPanel( value );
                    mSlideForceRate -= mSlideForceRateDescend * Time.deltaTime;
                    if ( mSlideForceRate < 0 )
                    {
                        mSlideForceRate = 0;
                    }
                }
                else
                {
                    MoveAllPanel( value );
                    mSlideForceRate += mSlideForceRateDescend * Time.deltaTime;
                    if ( mSlideForceRate > 0 )
                    {
                        mSlideForceRate = 0;
                    }
                }
            }
            else if ( !mIsBegan && mIsRebound )
            {
                // Rebound phase, only when the pointer is up and inertia has stopped. A positive
                // offset at index 0 is overscroll and is pulled back to 0; elsewhere it is pushed
                // on to exactly 1, which MoveAllPanel turns into one slice back.
                if ( mPanelOffsetRate > 0 )
                {
                    float value = mReboundRate * Time.deltaTime;
                    if ( mCurrentItemIndex <= 0 )
                    {
                        // Moves back by at most the remaining offset, so the offset lands on
                        // exactly 0 and does not overshoot.
                        value = mPanelOffsetRate < value ? -mPanelOffsetRate : -value;
                    }
                    else if ( mPanelOffsetRate + value > 1 )
                    {
                        // Capped so the offset reaches exactly 1. From 0.4 at index 4 with rate 3
                        // and 0.1 s frames, it goes to 0.7, then to 1.0, and the index becomes 2
                        // with offset 0.
                        value = 1 - mPanelOffsetRate;
                    }

                    MoveAllPanel( value );
                }
                else if ( mPanelOffsetRate < 0 )
                {
                    float value = mReboundRate * Time.deltaTime * - 1;
                    // At or past the last window, a negative offset is overscroll and is pulled
                    // back to 0; elsewhere it is pushed to exactly -1, which becomes one slice
                    // forward.
                    if ( mCurrentItemIndex >= ViewedItemCount - mSlideNum * mAnchorCount )
                    {
                        value = mPanelOffsetRate > value ? -mPanelOffsetRate : -value;
                    }
                    else if ( mPanelOffsetRate + value < -1 )
                    {
                        value = -1 - mPanelOffsetRate;
                    }

                    MoveAllPanel( value );
                }
            }
        }

        /// <summary>
        /// 当前位置
        /// </summary>
        public float CurrentSliderIndex { get { return mSlider.CurrentSliderValue; } }
        /// <summary>
        /// 根据当前索引设置滑块位置
        /// </summary>
        public void SetCurrentSliderIndex() 
        { 
            // Integer division, so a slider value counts whole slices.
            mSlider.CurrentSliderValue = mCurrentItemIndex / mSlideNum; 
        }

        /// <summary>
        /// 设置当前页
        /// </summary>
        public void SetCurrentPage(int page)
        {
            // Pages are 1-based and one window long. Page 3 with a 6-item window asks for index
            // 12, and the setter then rounds and clamps it.
            CurrentItemIndex = (int)((page - 1) * (DisplayItemCount.x * DisplayItemCount.y));
            UpdateAllItem();

            // 一进入就更新滑块按钮状态
            MoveButtonEnable();
        }
        /// <summary>
        /// 获取当前页
        /// </summary>
        public int GetPage()
        {
            // The index is divided by the window size and truncated. Index 4 with a 6-item window
            // gives 0.66, which becomes page 1.
            return (int)(CurrentItemIndex / (DisplayItemCount.x * DisplayItemCount.y)) + 1;
        }
        /// <summary>
        /// 获取总页
        /// </summary>
        public int GetTotalPage()
        {
            // Ceiling division of the visible count by the window. 13 items over 6 give 3 pages,
            // and an empty list gives (-1) / 6 + 1 = 1, since C# truncates toward zero.
            return (ViewedItemCount - 1) / (mSlideNum * mAnchorCount) + 1;
        }
        /// <summary>
        /// 获取完整页面文本
        /// </summary>
        private string GetPageDefaultStyle()
        {
            // Fills PageStyle with the current and total page numbers, e.g. "2/3" for the default
            // "{0}/{1}".
            return CyterixConvert.StringFormat(PageStyle, GetPage().ToString(), GetTotalPage().ToString());
        }

        /// <summary>
        /// 计算滑块的最大值
        /// </summary>
        void CalculateSliderMaxValue()
        {
            if (mIsOneByOne)
            {
                // One-by-one mode gives one slider position per item.
                mSlider.MaxSliderValue = ViewedItemCount - 1;
            }
            else
            {
                int divisorValue = 0;
                switch (ListMode)
                {
                    case Mode.Horizontal:
                        divisorValue = (int)DisplayItemCount.y;
                        break;
                    case Mode.Vertical:
                        divisorValue = (int)DisplayItemCount.x;
                        break;
                    case Mode.Custom:
                        divisorValue = mSlideNum;
                        break;
                }

                float minus = 0;
                // Counts the items beyond the first window, using mAutoPanelCount as the window
                // when panels size themselves.
                minus = ViewedItemCount - (mAutoItemSize ? mAutoPanelCount : (DisplayItemCount.x * DisplayItemCount.y));
                if (minus > 0)
                {
                    // The range is the number of slice steps needed to show those items. 13 items
                    // in a 4-by-2 horizontal window leave 5, and ceil(5 / 2) = 3 steps.
                    mSlider.MaxSliderValue = mSlider.MinSliderValue + (float)System.Math.Ceiling((minus / divisorValue));
                }
                else
                {
                    mSlider.MaxSliderValue = mSlider.MinSliderValue;
                }
            }
        }
        /// <summary>
        /// 滑块长度变化
        /// </summary>
        /// <param name="value">length value</param>
        void OnSliderChanged( float value )
        {
            // Compares the slider's step count with the step the current index sits on and replays
            // the difference as button presses. With mMoveStep 1, mSlideNum 2 and index 4, the old
            // step is 2; a slider value of 5 gives 3 Next steps, and the index becomes 10.
            int newStep = ( int ) System.Math.Ceiling( value / mMoveStep );
            int oldStep = ( int ) System.Math.Floor( mCurrentItemIndex / ( double ) ( mSlideNum * mMoveStep ) );
            int step = newStep - oldStep;
            if ( step > 0 )
            {
                OnNextMouseDown(null, step );
                return;
            }
            if ( step < 0 )
            {
                OnPreviousMouseDown(null, -step );
                return;
            }
        }

        #region 按钮单击反馈
        /// <summary>
        /// 后退
        /// </summary>
        public void OnPreviousMouseDown(int step)
        {
            // Public entry for code that pages back without a button; the button argument is
            // ignored.
            OnPreviousMouseDown(null, step);
        }
        void OnPreviousMouseDown(Button button, int step)
        {
	        // Without looping, paging back from index 0 is refused; with IsLoop set the early
	        // return is skipped and the index setter still clamps at 0.
	        if( ! IsLoop )
	        {
                // 已是 第一个元素， 防止点击 前一页
                if (CurrentItemIndex == 0)
                    return;
	        }


        	// UpdateItemIndex moves the index, redraws the panels and raises
        	// OnListBoxViewItemChanged before the page text and focus are refreshed here.
        	UpdateItemIndex( SliderButton.Previous, step );

            if ( mPageText != null )
                mPageText.Text = GetPageDefaultStyle();

            // 一进入就更新滑块按钮状态
	        RefreshItemState();
	        // Button states are refreshed after the move so they reflect the new index.
	        MoveButtonEnable();
	        mLastItem = null;
        }
        /// <summary>
        /// 前进
        /// </summary>
        public void OnNextMouseDown( int step )
        {
            // Public entry for code that pages forward without a button.
            OnNextMouseDown( null, step );
        }
        void OnNextMouseDown( Button button, int step )
        {
	        // Refuses a forward page once the index reaches the full list count minus the window,
	        // taken as 1 for one-by-one, mAutoPanelCount for auto-sized panels, or columns times
	        // rows otherwise.
	        if( !IsLoop )
	        {
                // 已是 最后一个元素， 防止点击 后一页
                if ( CurrentItemIndex >= ( mItemDataList.Count - ( mIsOneByOne ? 1 : mAutoItemSize ? mAutoPanelCount : ( DisplayItemCount.x * DisplayItemCount.y ) ) ) )
			        return;
	        }
	
        	UpdateItemIndex(SliderButton.Next, step);

            if ( mPageText != null )
                mPageText.Text = GetPageDefaultStyle();

            // 一进入就更新滑块按钮状态
	        RefreshItemState();
	        MoveButtonEnable();
	        mLastItem = null;
        }

        /// <summary>
        /// 更新前后按钮的可用状态
        /// </summary>
        void MoveButtonEnable()
        {
            // Enabling is managed only for non-looping lists that use the slider; looping lists
            // leave both buttons as they are.
            if ( !IsLoop && mUseSlider )
            {
                if ( mSlider.MinusButton != null )
                {
                    if ( mCurrentItemIndex <= 0 )
	                {
                        mSlider.MinusButton.IsEnable = false;
	                }
	                else
	                {
                        mSlider.MinusButton.IsEnable = true;
	                }
                }
                if ( mSlider.PlusButton != null )
	            {
                    // The plus button turns off once the window reaches the end. With 10 items and
                    // a 6-item window, it is off from index 4 on.
                    if ( mCurrentItemIndex >= ViewedItemCount - TotalAnchorCount )
		            {
                        mSlider.PlusButton.IsEnable = false;
		            }
		            else
		            {
                        mSlider.PlusButton.IsEnable = true;
		            }
	            }
            }
        }
        #endregion

        /// <summary>
        /// 取得计算单位
        /// </summary>
        float GetUnitPixel()
        {
            // Pixel length of one panel along the drag axis, used to turn drag pixels into panel
            // offsets.
            switch ( mListTouchControl )
            {
                case TouchControl.Left2Right:
                case TouchControl.Right2Left:
                    return mPanelSize.x;
                case TouchControl.Up2Down:
                case TouchControl.Down2Up:
                    return mPanelSize.y;
            }

            // With no touch mode the panel width is used.
            return mPanelSize.x;
        }

        #region 位置调整
        /// <summary>
		/// 调整所有的按钮 
		/// </summary>
		/// <param name="rate">偏移百分比(字符/100)</param>
        void MoveAllPanel( float rate )
        {
            // Clamps the step, adds it to the fractional offset, then either turns whole units
            // into index changes or, at an end, limits the overscroll.
            if ( rate > 0 )
            {
                if ( rate > mMoveDistanceRateMax )
                {
                    rate = mMoveDistanceRateMax;
                }
            }
            else if ( rate < 0 )
            {
                if ( rate < -mMoveDistanceRateMax )
                {
                    rate = -mMoveDistanceRateMax;
                }
            }
            // mPanelOffsetRate is the list's displacement in panel pitches; GetPanelPos and
            // GetPanelScale interpolate with it.
            mPanelOffsetRate += rate;
            // 边界处理
            if ( mPanelOffsetRate > 0 && mCurrentItemIndex > 0 || mPanelOffsetRate < 0 && mCurrentItemIndex < ViewedItemCount - mSlideNum * mAnchorCount )
            {
                // 判断偏移量是否超出一个元素大小
                if ( Mathf.Abs( mPanelOffsetRate ) >= 1 )
                {
                    // The cast truncates toward zero. An offset of 1.3 at index 6 with mSlideNum 2
                    // gives index 4 and offset 0.3, and -2.4 gives an index 4 higher and offset
                    // -0.4.
                    int count = ( int ) mPanelOffsetRate;

                    // 更换索引
                    CurrentItemIndex -= mSlideNum * count;
                    // 移掉完整值
                    mPanelOffsetRate -= count;
                    // Panels now stand for different data, so their contents are refreshed before
                    // ChangeAllPanel repositions them.
                    RefreshAllPanel();

                    // 显示边界按钮
                    MoveButtonEnable();
                }
            }
            else
            {
                // Reached when dragging toward an end the window already touches. The overscroll
                // limit in offsets is ExtraPanelRate pixels divided by the panel pixel size.
                float limitMove = mExtraPanelRate / GetUnitPixel();
                // 判断是否超过限定范围
                if( Mathf.Abs( mPanelOffsetRate ) >= limitMove )
                {
                    // Inertia is cut at the limit so the list does not keep pressing against the
                    // end.
                    mSlideForceRate = 0;
                    mPanelOffsetRate = limitMove * Mathf.Sign( mPanelOffsetRate );
                    // The over-range event fires once per drag; Ended clears the flag and raises
                    // the release event.
                    if ( !mIsMoveOverItemIndexRange )
                    {
                        mIsMoveOverItemIndexRange = true;
                        if ( OnDragOverItemIndexRange != null )
                        {
                            OnDragOverItemIndexRange();
                        }
                    }
                }
            }

            // Runs after every offset change so panel positions, scales and visibility match the
            // new offset.
            ChangeAllPanel();
        }
        /// <summary>
        /// 更改面板
        /// </summary>
        /// <param name="moveBtnStatus">移动方向</param>
        /// <param name="step">移动步数</param>
        void UpdateItemIndex(SliderButton moveBtnStatus, int step)
        {
            // An empty active list leaves the index unchanged and raises no event.
            if (1 > ViewedItemCount)
            {
                return;
            }
            switch (moveBtnStatus)
            {
                case SliderButton.Previous:
                    {
                        // Each step moves one slice times MoveStep, and the index setter rounds
                        // and clamps the result.
                        CurrentItemIndex -= mSlideNum * mMoveStep * step;
                    }
                    break;
                case SliderButton.Next:
                    {
                        CurrentItemIndex += mSlideNum * mMoveStep * step;
                    }
                    break;
            }
            // Panels are updated before the event, so handlers see the new contents.
            UpdateAllPanel();

            // 此处添加移动控件后，导致该控件脚步的点击函数无法找到调用者的控件，所以创建了一个列表滑动后的函数添加
            if ( OnListBoxViewItemChanged != null )
            {
                OnListBoxViewItemChanged( this, moveBtnStatus );
            }
        }
        #endregion

        /// <summary>
        /// 按下控件的按钮
        /// </summary>
        public bool PressButton( int num )
        {
            // num is a panel number, not a data index. The first Button in the panel gets a
            // simulated click through both OnMouseClick and a click event, and false is returned
            // when there is no panel or button.
            Panel panel = GetPanel(num);
            if( panel == null )
                return false;

            Button button = panel.GetComponentInChildren<Button>();
            if ( button == null )
                return false;
            button.OnMouseClick(button);
		    button.OnEvent(GuiState.click);
            return true;
        }

        /// <summary>
        /// 条目顺序反排序
        /// </summary>
        public bool IsItemReverseSort
        {
            get { return mIsItemReverseSort; }
            set { mIsItemReverseSort = value; }
        }

        #region 获取方法
        /// <summary>
        /// 获得当前按钮的面板，或自定义控件容器
        /// </summary>
        /// <param name="num">0~条目数</param>
        /// <returns>当前按钮的面板，或自定义控件容器</returns>
        Panel GetPanel( int num )
        {
            // Panels are found by name, so PanelName must not change after CreateListBox has made
            // them.
            string panelName = mPanelName + num;
            Panel panel = ( Panel ) GetChild( panelName );
            if ( panel == null )
            {
                CyterixDebug.Log( CyterixDebug.Type.Info, CyterixDebug.Level.Warning, "ListBox - GetPanel - " + panelName + " is null" );
                return null;
            }
            return panel;
        }
        /// <summary>
        /// 获得面板上的ListItem
        /// </summary>
        /// <param name="panel">面板</param>
        /// <returns>面板上的ListItem</returns>
        ListItem GetPanelListItem( Panel panel )
        {
            // Returns the first ListItem found under the panel, which CreateListBox put on the
            // item layout root.
            ListItem item = panel.GetComponentInChildren<ListItem>();
            if ( item == null )
            {
                CyterixDebug.Log( CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "ListBox - GetPanelListItem - ListItem is null" );
                return null;
            }
            return item;
        }
        /// <summary>
        /// 获得位置上的ListItem
        /// </summary>
        /// <param name="num">0~条目数</param>
        /// <returns>面板上的ListItem</returns>
        ListItem GetPanelListItem( int num )
        {
            Panel panel = GetPanel( num );
            if ( panel == null )
                return null;
            return GetPanelListItem( panel );
        }
        /// <summary>
        /// 获得当前按钮的实体索引
        /// </summary>
        /// <param name="num">0~条目数</param>
        /// <returns>当前按钮的下标</returns>
        int GetPanelItemIndex( int num )
        {
            // Panel to active-list index. In smooth mode the first slice is the buffer before the
            // window, so with index 4 and mSlideNum 2, panel 0 shows item 2.
            int itemIndex = mCurrentItemIndex + num;
            if (mSmoothMove)
                itemIndex -= mSlideNum;
            return itemIndex;
        }
        /// <summary>
        /// 获得面板当前的位置
        /// </summary>
        /// <param name="num">0~条目数</param>
        /// <returns>面板的位置</returns>
        Vector2 GetPanelPos( int num )
        {
            // Moves the panel from its home position toward the home position of the panel one
            // slice away, in proportion to the offset.
            Vector2 pos = Vector2.zero;
            int negativeNumber = num;
            int positiveNumber = num;
            if ( mPanelOffsetRate > 0 )
            {
                // For a positive offset the partner is num + mSlideNum, wrapping by mPanelCount.
                // The last slice wraps to the first, and GetPanelIsVisible hides it in that case.
                positiveNumber = ( num + mSlideNum + mPanelCount ) % mPanelCount;
            }
            else if ( mPanelOffsetRate < 0 )
            {
                // For a negative offset the partner is num - mSlideNum, giving a pitch that the
                // negative offset moves the panel back along.
                negativeNumber = ( num - mSlideNum + mPanelCount ) % mPanelCount;
            }

            switch ( mListMode )
            {
                case Mode.Horizontal:
                    // Horizontal lists move only along x. With a 102.5 pitch and offset 0.4, the
                    // panel shifts right by 41.
                    pos.x = mPanelPositions[num].x + ( mPanelPositions[positiveNumber].x - mPanelPositions[negativeNumber].x ) * mPanelOffsetRate;
                    pos.y = mPanelPositions[num].y;
                    break;
                case Mode.Vertical:
                    pos.x = mPanelPositions[num].x;
                    pos.y = mPanelPositions[num].y + ( mPanelPositions[positiveNumber].y - mPanelPositions[negativeNumber].y ) * mPanelOffsetRate;
                    break;
                case Mode.Custom:
                    pos.x = mPanelPositions[num].x + ( mPanelPositions[positiveNumber].x - mPanelPositions[negativeNumber].x ) * mPanelOffsetRate;
                    pos.y = mPanelPositions[num].y + ( mPanelPositions[positiveNumber].y - mPanelPositions[negativeNumber].y ) * mPanelOffsetRate;
                    break;
            }

            return pos;
        }
        /// <summary>
        /// 获得面板当前的缩放
        /// </summary>
        /// <param name="num">0~条目数</param>
        /// <returns>面板的缩放</returns>
        Vector2 GetPanelScale( int num )
        {
            // Scale is interpolated against the adjacent panel numbers num + 1 or num - 1,
            // wrapping by mPanelCount, which matters in Custom mode where scales differ per panel.
            Vector2 scale = Vector2.one;
            int negativeNumber = num;
            int positiveNumber = num;
            if ( mPanelOffsetRate > 0 )
            {
                positiveNumber = ( num + 1 + mPanelCount ) % mPanelCount;
            }
            else if ( mPanelOffsetRate < 0 )
            {
                negativeNumber = ( num - 1 + mPanelCount ) % mPanelCount;
            }

            scale.x = mPanelScales[num].x + ( mPanelScales[positiveNumber].x - mPanelScales[negativeNumber].x ) * mPanelOffsetRate;
            scale.y = mPanelScales[num].y + ( mPanelScales[positiveNumber].y - mPanelScales[negativeNumber].y ) * mPanelOffsetRate;

            return scale;
        }
        /// <summary>
        /// 获得当前按钮是否可见，可见性只与当前索引有关
        /// </summary>
        /// <param name="num">0~条目数</param>
        /// <returns>按钮是否可见</returns>
        bool GetPanelIsVisible( int num )
        {
            int itemIndex = GetPanelItemIndex( num );

            // Padding entries and indices past the data are never shown; negative indices from the
            // smooth buffer fall under the first test since the padding count is never below zero.
            if ( itemIndex < mFrontBlankItemCount || itemIndex >= ViewedItemCount - mRearBlankItemCount )
            {
                return false;
            }

            // A negative offset hides the first slice and a positive one hides the last, since
            // their interpolation partner wraps around the ring.
            if ( num < mSlideNum && mPanelOffsetRate < 0 )
            {
                return false;
            }

            if ( num >= mPanelCount - mSlideNum && mPanelOffsetRate > 0 )
            {
                return false;
            }

            // The configured flag decides at rest, but any non-zero offset shows the buffer slices
            // so the content sliding into view is drawn.
            return mPanelIsVisibles[num] || mPanelOffsetRate != 0;
        }
        #endregion

        #region 渲染方法
        /// <summary>
        /// 渲染全部面板的可见性
        /// </summary>
        /// <param name="isVisible">是否可见</param>
        void VisibleAllPanel( bool isVisible )
        {
            // Changes visibility only; position and data stay as they are.
            Panel panel = null;
            for ( int i = 0; i < mPanelCount; i++ )
            {
                // 隐藏
                panel = GetPanel( i );
                if (panel != null)
                {
                    panel.IsVisible = isVisible;
                }
            }
        }
        /// <summary>
        /// 重新排列一个按钮
        /// </summary>
        /// <param name="num">0~条目数</param>
        void ChangePanel( int num )
        {
            Panel panel = GetPanel( num );
            if( panel != null )
            {
                // Position, scale and visibility only; the shown data is not refreshed here.
                panel.Pos = GetPanelPos( num );
                panel.Scale = GetPanelScale( num );
                panel.IsVisible = GetPanelIsVisible( num );
            }
        }
        /// <summary>
        /// 重新排列所有按钮
        /// </summary>
        void ChangeAllPanel()
        {
            // Repositions every panel without touching data.
            for ( int num = 0; num < mPanelCount; num++ )
            {
                ChangePanel( num );
            }
        }

        /// <summary>
        /// 刷新一个按钮
        /// </summary>
        /// <param name="num">0~条目数</param>
        void RefreshPanel( int num )
        {
            ListItem item = GetPanelListItem( num );
            if ( item != null )
            {
                // An index outside the active list leaves the old data on the panel, which
                // GetPanelIsVisible hides.
                int index = GetPanelItemIndex( num );
                if ( index >= 0 && index < ViewedItemCount )
                {
                    item.RefreshData( ItemDataList[ index ] );
                }
            }
        }
        /// <summary>
        /// 刷新所有按钮
        /// </summary>
        void RefreshAllPanel()
        {
            // Refreshes data on every panel without moving them.
            for ( int num = 0; num < mPanelCount; num++ )
            {
                RefreshPanel( num );
            }
        }
        /// <summary>
        /// 重新排列一个按钮
        /// </summary>
        /// <param name="num">0~条目数</param>
        void UpdatePanel( int num )
        {
            // Repositions and refreshes one panel.
            ChangePanel( num );
            RefreshPanel( num );
        }
        /// <summary>
        /// 重新排列所有按钮
        /// </summary>
        void UpdateAllPanel()
        {
            // The full redraw used after index or list changes.
            for ( int num = 0; num < mPanelCount; num++ )
            {
                ChangePanel( num );
                RefreshPanel( num );
            }
        }
        #endregion

        /// <summary>
        /// 刷新显示的索引下标
        /// </summary>
        /// <param name="num">0~条目数</param>
        public void _RefreshItem( int num )
        {
            // num is a slot within the window, so smooth mode shifts it past the leading buffer
            // slice.
            if ( mSmoothMove )
                num += mSlideNum;
            if ( num >= 0 && num < mPanelCount)
                RefreshPanel( num );
        }
        /// <summary>
        /// 刷新实体索引下标
        /// </summary>
        /// <param name="userData">实体数据</param>
        public void UpdateItem( object userData )
        {
            if (userData == null)
                return;
            // IndexOf uses Equals on the active list; data not in it, or filtered out, is ignored.
            int index = ItemDataList.IndexOf(userData);
            if (index < 0)
                return;

            // Only an on-screen item is refreshed, and only its data; its position stays as it is.
            int num = GetItemPanelNum(index);
            if (num >= 0 && num < mPanelCount)
            {
                RefreshPanel(num);
            }
        }
        /// <summary>
        /// 刷新所有按钮
        /// </summary>
        public void _RefreshAllItem()
        {
            // Data-only refresh of every panel.
            RefreshAllPanel();
        }
        /// <summary>
        /// 刷新实体索引下标
        /// </summary>
        /// <param name="index">显示索引上的下标</param>
        public void UpdateItem( int index )
        {
            // The index refers to the active list; an on-screen item is both repositioned and
            // refreshed.
            int num = GetItemPanelNum(index);
            if (num >= 0 && num < mPanelCount)
            {
                UpdatePanel(num);
            }
        }
        /// <summary>
        /// 刷新所有按钮
        /// </summary>
        public void UpdateAllItem()
        {
            // Full redraw of every panel from the current index.
            UpdateAllPanel();
        }

        /// <summary>
        /// 排序
        /// </summary>
        public void Sort()
        {
            // Sort does not redraw; UpdateAllItem shows the new order. The filtered copy is sorted
            // separately and only while the filter is active.
            if ( mSortComparer == null )
            {
                // Without a comparer, ArrayList.Sort relies on the elements implementing
                // IComparable.
                mItemDataList.Sort();
                if ( CanFilter )
                {
                    mFilterItemDataList.Sort();
                }
            }
            else
            {
                // The comparer goes through the bubble sort below rather than ArrayList.Sort.
                Sort( mItemDataList, mSortComparer );
                if ( CanFilter )
                {
                    Sort( mFilterItemDataList, mSortComparer );
                }
            }
        }
        void Sort( ArrayList arrayList, System.Collections.IComparer comparer )
        {
            if ( arrayList == null )
                return;
            if ( comparer == null )
            {
                arrayList.Sort();
            }
            // Bubble sort that swaps only when Compare returns more than 0, so equal items keep
            // their order. Pairs with a null are never compared or swapped, so nulls stay put and
            // items never cross one.
            for ( int i = 0; i < arrayList.Count - 1; ++i )
            {
                for ( int k = 0; k < arrayList.Count - 1 - i; ++k )
                {
                    if ( arrayList[k] != null && arrayList[k + 1] != null )
                    {
                        int compare = comparer.Compare( arrayList[k], arrayList[k + 1] );
                        if ( compare > 0 )
                        {
                            object temp = arrayList[k + 1];
                            arrayList[k + 1] = arrayList[k];
                            arrayList[k] = temp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 列表数据枚举值
        /// </summary>
        public IEnumerable<object> GetDataEnumerable()
        {
            // Lazily yields the full list, padding nulls included, whatever the filter; changing
            // the list while enumerating throws from the ArrayList enumerator.
            foreach ( object data in mItemDataList )
            {
                yield return data;
            }
        }

        /// <summary>
        /// 判断列表是否包含某个数据
        /// </summary>
        public bool IsContain( object value )
        {
            // Uses Equals on the full list, so filtered-out data still counts.
            return mItemDataList.Contains( value );
        }

        /// <summary>
        /// 执行过滤条件
        /// </summary>
        public void FilterChanged()
        {
            // 清空过滤结果
            mFilterItemDataList.Clear();

            // 初始化当前显示页面
            CurrentItemIndex = 0;

            // 填满过滤结果
            if ( CanFilter )
            {
                // Rebuilds the filtered list in full-list order.
                for ( int i = 0; i < mItemDataList.Count; i++ )
                {
                    // Filter is called before the null test, so it also receives the padding
                    // nulls; nulls are kept whatever it returns, which carries the padding into
                    // the filtered copy.
                    if ( Filter( mItemDataList[i] ) || mItemDataList[i] == null )
                        mFilterItemDataList.Add( mItemDataList[i] );
                }
            }

            // 设置当前页码
            if ( mPageText != null )
                mPageText.Text = GetPageDefaultStyle();

            // 设置滑块
            CalculateSliderMaxValue();
            // 一进入就更新滑块按钮状态
		    MoveButtonEnable();
		    // Panels may now show different data, so the remembered clicked item is dropped.
		    mLastItem = null;

            // 刷新列表
            UpdateAllPanel();
        }

        /// <summary>
        /// The item last clicked through ItemExecute, cleared by any data change, paging or
        /// UnFocus.
        /// </summary>
        public ListItem LastItem { get { return mLastItem; } }

		/// <summary>
        /// 动态控制块的响应函数
        /// </summary>
        /// <param name="item">块</param>
        /// <param name="userData">绑定的数据</param>
        void ItemExecute(ListItem item, object userData)
		{
            // With auto focus on, a click on data other than the focused data moves the focus;
            // clicking the focused data again changes nothing.
            if (IsAutoFocus)
            {
                Button focus = null;
                if (mFocusData != userData)
                {
                    UnFocus();
                    // Focus is shown on the first Button inside the clicked item; if there is
                    // none, the focus data stays null after UnFocus.
                    focus = item.GetComponentInChildren<Button>();
                    if (focus != null)
                    {
                        mFocusData = userData;
                        focus.IsFocus = true;
                    }
                }
            }
            // Set after UnFocus, which would otherwise clear it.
            mLastItem = item;
            if ( OnItemExecute != null )
			    OnItemExecute( item, userData );
		}
        /// <summary>
        /// Clears the remembered item's button when one is known; otherwise scans the panels for
        /// the first focused button. Both the item and the focus data are cleared at the end.
        /// </summary>
        public void UnFocus()
        {
            if (mLastItem != null)
            {
                Button focus = mLastItem.GetComponentInChildren<Button>();
                if (focus != null)
                {
                    focus.IsFocus = false;
                }
            }
            else if (mFocusData != null)
            {
                // 因为有过滤器等等相关的可能导致查找不到焦点，所以需要查找全部的按钮处理非焦点状态
                Panel panel = null;
                Button focus = null;
                // The scan stops at the first focused button, so it assumes at most one panel
                // shows focus.
                for ( int i = 0; i < mPanelCount; ++i )
                {
                    panel = GetPanel( i );
                    if ( panel != null )
                    {
                        focus = panel.GetComponentInChildren<Button>();
                    }
                    if ( focus != null && focus.IsFocus )
                    {
                        focus.IsFocus = false;
					    break;
                    }
                }
            }
            mLastItem = null;
            mFocusData = null;
        }
        /// <summary>
        /// 刷新物件状态
        /// </summary>
        void RefreshItemState()
        {
            // Panels are reused across data, so after scrolling or list changes every button is
            // unfocused and focus is reapplied only where the panel's data equals FocusData.
            if ( !IsAutoFocus )
                return;
            int itemIndex = 0;
            Panel panel = null;
            Button focus = null;
            for (int i = 0; i < mPanelCount; i++)
            {
                // Focus is matched by Equals against the data that GetPanelItemIndex maps to
                // panel i, including the smooth-mode buffer offset.
                itemIndex = GetPanelItemIndex( i );
                panel = GetPanel(i);
                if ( panel != null )
                {
                    focus = panel.GetComponentInChildren<Button>();
                }
                if (focus != null)
                {
                    focus.IsFocus = false;

                    // Bounds and null checks come before Equals, since buffer panels map to
                    // indices outside the list and padding entries are null.
                    if (itemIndex >= 0 && itemIndex <= ( ViewedItemCount - 1 ) && ItemDataList[itemIndex] != null && ItemDataList[itemIndex].Equals(mFocusData))
                    {
                        focus.IsFocus = true;
                    }
                }
            }
        }
        /// <summary>
        /// 定位聚焦物件
        /// </summary>
        /// <param name="userData"></param>
        public void FocusItem( object userData )
        {
            // Sets the focus data first and then marks the panel showing it, if one is on screen.
            UnFocus();
            mFocusData = userData;
            RefreshItemState();
        }

        #region 滑动函数
        void Began()
        {
            // Stops any inertia at once so a press halts a sliding list.
            mIsBegan = true;
            mControlAreaPanel.IsVisible = false;
            mSlideForceRate = 0;        // 按下后则停止惯性
        }
        void Moved( Vector2 delta )
        {
            float deltaValue = 0;

            // Keeps the control area panel shown for the rest of the drag.
            mIsBegan = true;
            if ( !mControlAreaPanel.IsVisible )
            {
                mControlAreaPanel.IsVisible = true;
            }

            // Maps the pointer delta onto the scroll axis and sign chosen by ListTouchControl;
            // None leaves 0.
            switch ( mListTouchControl )
            {
                case TouchControl.Left2Right:
                    deltaValue = delta.x;
                    break;
                case TouchControl.Right2Left:
                    deltaValue = -delta.x;
                    break;
                case TouchControl.Up2Down:
                    deltaValue = delta.y;
                    break;
                case TouchControl.Down2Up:
                    deltaValue = -delta.y;
                    break;
            }

            // Pixels to panel pitches. A 40-pixel drag over 100-pixel panels at scale 0.85 gives
            // about 0.47.
            deltaValue /= this.GetUnitPixel()* mDragUnitScale;

            // 判断索引是否在拖拽范围内
            MoveAllPanel( deltaValue );
        }
        /// <summary>
        /// Called by nothing shown here.
        /// </summary>
        void Stationary()
        {

        }
        void Ended( Vector2 delta )
        {
            float deltaValue = 0;
            // The drag flags are cleared before inertia starts, so Update's rebound can take over
            // once the slide ends.
            mIsBegan = false;
			mIsMove = false;

            if ( mControlAreaPanel.IsVisible )
            {
                mControlAreaPanel.IsVisible = false;
            }
            // Maps the release delta the same way Moved does.
            switch ( mListTouchControl )
            {
                case TouchControl.Left2Right:
                    deltaValue = delta.x;
                    break;
                case TouchControl.Right2Left:
                    deltaValue = -delta.x;
                    break;
                case TouchControl.Up2Down:
                    deltaValue = delta.y;
                    break;
                case TouchControl.Down2Up:
                    deltaValue = -delta.y;
                    break;
            }

            // Release speed becomes an inertia rate. A 30-pixel delta with 100-pixel panels and
            // base 0.125 gives 2.4, within the default cap of 10.
            deltaValue /= this.GetUnitPixel() * mSlideForceBase;

            if ( deltaValue > mSlideForceRateMax )
            {
                mSlideForceRate = mSlideForceRateMax;
            }
            else if ( deltaValue < -mSlideForceRateMax )
            {
                mSlideForceRate = -mSlideForceRateMax;
            }
            else
            {
                mSlideForceRate = deltaValue;
            }

            // Closes an over-range drag: the flag is reset and the release event fires once.
            if ( mIsMoveOverItemIndexRange )
            {
                mIsMoveOverItemIndexRange = false;
                if ( OnDragOverItemIndexRangeAndReleaseDrag != null )
                {
                    OnDragOverItemIndexRangeAndReleaseDrag();
                }
            }
        }
        #endregion

        #region 移动端事件回调
        /// <summary>
        /// Touch end and mouse end share OnCursorEnd.
        /// </summary>
        void OnTouchEnded( int index, Vector2 position )
        {
            OnCursorEnd( index, position );
        }
        /// <summary>
        /// The three began hooks must run in order for each press: Before shows the control panel
        /// and flags a raycast, the main hook raycasts and may start a drag, and After clears the
        /// shared static state.
        /// </summary>
        void OnBeforeMouseBegan( int index, Vector2 position )
        {
            OnBeforeCursorBegan( index, position );
        }
        void OnMouseBegan( int index, Vector2 position )
        {
            OnCursorBegan( index, position );
        }
        void OnAfterMouseBegan( int index, Vector2 position )
        {
            OnAfterCursorBegan( index, position );
        }
        /// <summary>
        /// Mouse and touch moves share OnCursorMoved.
        /// </summary>
        void OnMouseMoved( int index, Vector2 position )
        {
            OnCursorMoved( index, position );
        }
        void OnMouseEnded( int index, Vector2 position )
        {
            OnCursorEnd( index, position );
        }
        #endregion

        #region PC端事件回调
        /// <summary>
        /// Only pointer 0 is handled, and only while the list is visible and dragging is allowed.
        /// </summary>
        void OnBeforeCursorBegan( int index, Vector2 position )
        {
            if ( !IsVisible || !IsCanDragControl )
                return;

            if ( index != 0 )
                return;

            // mIsReRaycast is static, so any list can request the raycast that every list then
            // shares during this press.
            if ( !mControlAreaPanel.IsVisible )
            {
                mIsReRaycast = true;
            }

            // Shown so that the raycast in OnCursorBegan can hit this list's control area.
            if ( !mControlAreaPanel.IsVisible )
            {
                mControlAreaPanel.IsVisible = true;
            }
        }
        void OnCursorBegan( int index, Vector2 position )
        {
            if ( !IsVisible || !IsCanDragControl )
                return;

            if ( index != 0 )
                return;

            // The first list whose control area contains the point performs the raycast and stores
            // the topmost widget in static mNowActiveWidget for every list to compare against.
            if ( mIsReRaycast && mControlAreaPanel.IsContains( position ) )
            {
                mIsReRaycast = false;
                // No raycast happens while a LoadingService is shown, so no list starts a drag
                // then.
                Widget activeWidget = InstanceService<LoadingService>.IsNull() || ! InstanceService<LoadingService>.Instance.IsShow ? InstanceService<GuiService>.Instance.RaycastAllUi( true ) : null;
                mNowActiveWidget = activeWidget != null ? activeWidget.BaseUI : null;
            }

            // A drag starts only if the topmost UI under the press is this list's own control area
            // panel.
            if ( !mIsBegan && InControlArea() )
            {
				mBeginPos = position;
                Began();
            }
        }
        void OnAfterCursorBegan( int index, Vector2 position )
        {
            if ( !IsVisible || !IsCanDragControl )
                return;

            if ( index != 0 )
                return;

            // Clears the shared raycast result so the next press raycasts again.
            mIsReRaycast = false;
            mNowActiveWidget = null;
        }
        /// <summary>
        /// Once the movement threshold is passed the drag stays "moved" until release; before that
        /// the squared distance must exceed mDecideMoveSqrValue, and 100 means more than 10 pixels.
        /// </summary>
        bool IsCursorMoved( Vector2 position )
        {
            if ( mIsMove )
            {
                return true;
            }
            if ( mIsBegan && !mIsMove )
            {
                if ( ( mBeginPos - position ).sqrMagnitude > mDecideMoveSqrValue )
                {
                    return true;
                }
            }
            return false;
        }
        void OnCursorMoved( int index, Vector2 position )
        {
            if ( !IsVisible || !IsCanDragControl )
                return;

            if ( index != 0 )
                return;

            // Small jitters under the threshold move nothing, so a tap still reaches the item's
            // button.
            if ( IsCursorMoved( position ) )
            {
                mIsMove = true;
            }

            if ( mIsMove )
            {
                Vector2 deltaPosition = InstanceService<InputService>.Instance.MouseDeltaPosition;
                // Uses the mouse delta, falling back to the touch delta for this pointer when the
                // mouse delta is about zero.
                if ( System.Math.Abs( deltaPosition.x ) < 0.00001f && System.Math.Abs( deltaPosition.y ) < 0.00001f )
                {
                    deltaPosition = InstanceService<InputService>.Instance.GetTouchDeltaPosition( index );
                }
                Moved( deltaPosition );
            }
        }
        #endregion

        bool InControlArea()
        {
			if( mControlAreaPanel == null )
				return false;

            // Prefers the widget found by this press's shared raycast, falling back to the GUI
            // service's active widget.
            BaseUI activeWidget = mNowActiveWidget != null ? mNowActiveWidget : InstanceService<GuiService>.Instance.ActiveWidget;
            if ( ( activeWidget != null ) && ( activeWidget == mControlAreaPanel ) )
            {
                return true;
            }
            return false;
        }

        void OnCursorEnd( int index, Vector2 position )
        {
            if ( index != 0 )
                return;

            // The control panel is hidden on every release, whether or not this list was dragging.
            if ( mControlAreaPanel.IsVisible )
            {
                mControlAreaPanel.IsVisible = false;
            }

            // Nothing more happens for releases that did not start a drag on this list.
            if ( !mIsBegan )
                return;

            // Read before the flags are reset, because IsCursorMoved depends on them.
            bool isOk = IsVisible && IsCursorMoved( position );

            mIsBegan = false;
			mIsMove = false;

            // The drag state is already cleared, so a list that was hidden mid-drag stops cleanly
            // without inertia.
            if ( !IsVisible || !IsCanDragControl )
                return;

            // Only a real drag starts inertia; a tap leaves the rate at 0 and any offset is left
            // to the rebound in Update.
            if ( isOk )
            {
                Vector2 deltaPosition = InstanceService<InputService>.Instance.MouseDeltaPosition;
                if ( System.Math.Abs( deltaPosition.x ) < 0.00001f && System.Math.Abs( deltaPosition.y ) < 0.00001f )
                {
                    deltaPosition = InstanceService<InputService>.Instance.GetTouchDeltaPosition( index );
                }
                Ended( deltaPosition );
            }
        }
    }
    #endregion




}
