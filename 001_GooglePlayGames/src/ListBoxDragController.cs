/*
 * Turns a ListBox into a drag-to-swap list. The controller keeps one DragData per row and gives
 * that list to the ListBox. When the ListBox reports a row through OnItemExecute, the controller
 * branches on the row's itemState: a be_drag row starts a drag that marks every other row
 * wait_drag, and hang_on and wait_drag rows set or clear the swap target. The InputService
 * mouse-ended event then calls ExitDrag, which swaps or reports failure and returns every row to
 * normal. While dragging, OnUpdate keeps the cursor frame under the pointer; after a drag without
 * a swap, it eases the cursor back to the spot recorded when the drag began.
 */
using System;
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class ListBoxDragController : AdvanceComponent
{
    //微調回歸速度
    private const int mCursorReturnSpeed = 5;

    //是否鎖定
    bool mIsLock = false;

    //是否拖曳中
    bool mIsDraging = false;

    //ListBox參考  必須另外綁
    ListBox mListBox = null;

    //回原來位子的差異距離向量
    Vector2 mRealPosDiff = new Vector2();

    //要回去的位置
    Vector2 mCursorResetPos = new Vector2();

    //這條差異長度的平方 最近一次的
    float mLastSqrMagnitude = 0;

    //由外界建立好 所有物件的框  =>  游標
    BaseUI mCursor = null;

    //初始游標框的座標
    Vector2 mCursorInitRealPos = new Vector2();

    //游標於滑鼠的落點偏差 => 為計算游標座標  減去 此量  => 兩者落點相同  游標不會一下震盪
    Vector2 mCursorCenterShift = new Vector2();

    //外界由外界建立好 所有物件如何顯示  =>  聚焦
    BaseUI mFocus = null;

    //初始聚焦框的座標
    Vector2 mFocusInitRealPos = new Vector2();

    //外界由外界建立好所有物件  =>  選取
    BaseUI mSelected = null;

    //初始選取框的座標
    Vector2 mSelectedInitRealPos = new Vector2();

    /// <summary>
    /// Set by StartDrag and read by ExitDrag as the swap source; ExitDrag resets both ends to null
    /// so a later drag cannot reuse them.
    /// </summary>
    ListItem mSwitchFrom = null;//交換起始項目
    /// <summary>
    /// Set only by a hang_on execute and cleared by a wait_drag execute, so it names the row last
    /// reported as hovered; ExitDrag swaps only when it is non-null and differs from mSwitchFrom.
    /// </summary>
    ListItem mSwitchTo = null;//交換終止項目

    //拖曳列表
    List<DragData> mDragDatas = new List<DragData>();

    /// <summary>
    /// Receives the dragged row's DragData and its index plus the ListBox's CurrentItemIndex, while
    /// mDragDatas itself is indexed by the row's own Index.
    /// </summary>
    public delegate void OnItemDragedFunPtr(DragData dragData, int index);//項目被拖出 回呼

    public delegate void OnItemSelectedFunPtr(DragData dragData, int index);//項目被選 回呼

    public delegate void OnItemSwapFunPtr(DragData source, DragData target);//項目交換 回呼

    /// <summary>
    /// ExitDrag passes true with the two row indices after an automatic swap and false otherwise,
    /// using 0 for an end that was never set.
    /// </summary>
    public delegate void OnItemSwapResultFunPtr(bool isSuccess, int fromIndex, int toIndex);//項目交換結果 回呼
    public delegate void OnItemWantSwapFunPtr(int source, int target);//項目要求交換 回呼

    public delegate void OnItemLongPressFunPtr(int index);//長按回呼

    public delegate void OnItemLongPressNoPetPositionFunPtr(int index);//長按回呼

    public OnItemSelectedFunPtr OnItemSelected = null;//外界自行綁定
    public OnItemDragedFunPtr OnItemDraged = null;//外界自行綁定
    public OnItemSwapFunPtr OnItemSWAP = null;//外界自行綁定
    public OnItemWantSwapFunPtr OnItemWantSwap = null;
    public OnItemSwapResultFunPtr OnItemSwapResult = null;//交換之後的結果處理
    public OnItemLongPressFunPtr OnItemLongPress = null;//長按 回呼
    public OnItemLongPressNoPetPositionFunPtr OnItemLongPressNoPetPosition = null;//沒有寵物 長按 回呼
    private int mLongPressItemIndex = -1;//長按的項目index

    Vector2 mCursorPosBackup = new Vector2();//游標位置資訊備存 為了和滑鼠釋放的座標比較 需自己備份

    private bool mIsAutoSwap = true;//拖曳完成後自動交換

    /// <summary>
    /// Fixed row count for SetData, which always builds exactly this many rows whatever the length
    /// of its input.
    /// </summary>
    private int mTeamMemberCount = 6;//隊伍成員數量

    //外界設定  是否上鎖
    public bool IsLock
    {
        get
        {
            return mIsLock;
        }

        // Setting either value ends a drag in progress through CanelDrag, which runs the full
        // ExitDrag, so a pending swap is still carried out and its callbacks fire; with no drag
        // active it does nothing.
        set
        {
            mIsLock = value;
            //清除狀態
            CanelDrag();
        }
    }

    public bool IsAutoSwap
    {
        get
        {
            return mIsAutoSwap;
        }
        set
        {
            mIsAutoSwap = value;
        }
    }

    public ListBox ListBox
    {
        get
        {
            return mListBox;
        }
    }

    protected override void OnConstructor()
    {
        mDragDatas = new List<DragData>();
    }

    /// <summary>
    /// OnInit replaces mDragDatas again, so any rows added to it between construction and init are
    /// dropped from the controller's list.
    /// </summary>
    protected override void OnInit()
    {
        //滑鼠事件註冊
        mDragDatas = new List<DragData>();

        // Registration happens only if InputService exists at init; without it, a drag ends only
        // through CanelDrag.
        if (!InputService.IsNull())
        {
            InputService.Instance.OnMouseEnded += OnMouseEnded;
        }
    }

    protected override void OnCompDestroy()
    {
        //滑鼠事件註銷
        if (!InputService.IsNull())
        {
            // Unregistering keeps the service from invoking this handler after the component is
            // destroyed.
            InputService.Instance.OnMouseEnded -= OnMouseEnded;
        }
    }

    protected override void OnUpdate(float dt)
    {
        if (mIsDraging)
        {
            //游標位置校正---------------------------
            //判斷是否有偏移游標
            if (mCursor != null)
            {
                // While dragging, the cursor is placed under the pointer from scratch each frame
                // rather than moved by deltas.
                SetCursorPos();
            }
        }
        else if (mLastSqrMagnitude > 0)//回復拖曳游標的自然座標   瞬間移動太突兀  多了回復的時間  怪而喔玩家自然喔
        {
            //將游標回復至原本位置
            Vector2 _newPos = mRealPosDiff;
            // Each frame adds the fixed gap times dt times mCursorReturnSpeed (5): a gap of (100,
            // 0) at dt 0.03 moves 15 units per frame, leaving distances 85, 70 … 10, then 5 past
            // the target.
            _newPos.x = _newPos.x * dt * mCursorReturnSpeed + mCursor.Pos.x;
            _newPos.y = _newPos.y * dt * mCursorReturnSpeed + mCursor.Pos.y;

            //回復
            mCursor.Pos = _newPos;

            //自動回復 與  玩家是否將游標放掉  邏輯
            Vector2 _diff = mCursorResetPos - mCursor.Pos;
            // A growing distance is how the overshoot is caught: in the example, the next frame
            // lands 20 past the target, 20² > 5², so the cursor is hidden and the animation stops;
            // this branch runs only when ExitDrag set a gap under a non-null mCursor.
            if (mLastSqrMagnitude < _diff.sqrMagnitude)
            {
                //差異距離  是正在 增長的 => 視為已經達到目標    停止移動  清除資訊
                mCursorResetPos = Vector2.zero;//目標
                mCursor.IsVisible = false;//隱藏游標
                mLastSqrMagnitude = 0;//差異量為0
            }
            else
            {
                mLastSqrMagnitude = _diff.sqrMagnitude;
            }
        }
    }

    #region UI Process
    //設定listbox
    public void SetListBox(ListBox listbox)
    {
        // Overwrites any handler the ListBox had, so this controller becomes the receiver of item
        // executes; every data method dereferences mListBox and so needs this call first.
        mListBox = listbox;
        //註冊點擊事件
        mListBox.OnItemExecute = OnItemExecute;
    }

    //設定顯示用的聚焦物件
    public void SetFocus(BaseUI obj)
    {
        mFocus = obj;

        if (obj == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "ListBoxDragController => SetFocus : obj is Null!!!", null, true, false);
        }
        else
        {
            // Remembered so FrameEffect can turn a target's absolute RealPos into a Pos for this
            // frame.
            mFocusInitRealPos = obj.RealPos;
        }
    }

    //設定顯示用的選取物件
    public void SetSelected(BaseUI obj)
    {
        mSelected = obj;
        mSelectedInitRealPos = obj.RealPos;
    }

    //設定顯示用的游標
    public void SetCursor(BaseUI obj)
    {
        mCursor = obj;
        Vector2 _shift = new Vector2();
        // ShiftPos and CenterShiftPos are custom properties of the cursor object; RealPos minus
        // ShiftPos becomes the origin that FrameEffect and SetCursorPos measure against.
        _shift = mCursor.GetCustomProperty<Vector2>("ShiftPos");
        mCursorInitRealPos = obj.RealPos - _shift;
        mCursorCenterShift = mCursor.GetCustomProperty<Vector2>("CenterShiftPos");
    }

    //計算當下游標的位置
    void SetCursorPos()
    {
        Vector2 m = MouseService.Instance.UiMousePosition;
        // Dividing by ScreenProportion turns the pointer into GUI units, e.g. 800 with proportion
        // 2 becomes 400; subtracting the origin and center shift then puts the cursor's grab point
        // under the pointer.
        m.x /= GuiService.ScreenProportion.x;
        m.y /= GuiService.ScreenProportion.y;
        mCursor.Pos = m - mCursorInitRealPos - mCursorCenterShift;
        mCursorPosBackup = m;
    }
    #endregion

    #region Data Process
    //初始化拖曳資料(不自訂義)
    public void InitDragData(int num)
    {
        // Both the controller list and the ListBox items are cleared first so the two start empty
        // together; num 0 leaves both empty and skips AddItems.
        mDragDatas.Clear();
        mListBox.CleanItem();

        for (int i = 0; i < num; ++i)
        {
            DragData dd = new DragData();
            //建立資料並加入新的
            mDragDatas.Add(dd);
        }


        if (mDragDatas.Count > 0)
        { 
            //加入新增項目
            mListBox.AddItems(mDragDatas);
        }
    }

    //初使化拖曳資料(經由自訂資料)
    public void SetData(List<object> datas)
    {
        mDragDatas.Clear();
        mListBox.CleanItem();

        for (int i = 0; i < mTeamMemberCount; ++i)
        {
            DragData dd = new DragData();

            // Rows past the end of datas, or all rows when datas is null, get a new MonsterData,
            // so those padded rows count in GetUserDataCount.
            if (datas != null && datas.Count > i)
            {
                dd.userData = datas[i];
            }
            else
            {
                dd.userData = new MonsterData();
            }

            //建立資料並加入新的
            mDragDatas.Add(dd);
        }

        if (mDragDatas.Count > 0)
        {
            //加入新增項目
            mListBox.AddItems(mDragDatas);
        }
    }

    //增加遊戲資料
    public void AddData(object data)
    {
        DragData dd = new DragData();

        dd.userData = data;

        //建立資料並加入新的
        mDragDatas.Add(dd);

        // Adds to both lists in the same call so they grow together.
        mListBox.AddItem(dd);
    }

    //更新資料
    public void UpdateData(object data, int index)
    {
        // An index outside mDragDatas throws from the list indexer before anything is refreshed.
        DragData dd = GetDragData(index);
        dd.userData = data;

        RefreashData(index);
    }

    //刷新 為了降低MVC的ＭＶＣ的公差   將資料的　Ｖ層與Ｖ層的關係 轉為資料C層來調控
    public void RefreashData(int index = -1)
    {
        // -1, the default, refreshes every row; any other value refreshes only that row.
        if (index == -1)
        {
            mListBox.UpdateAllItem();
        }
        else
        {
            mListBox.UpdateItem(index);
        }
    }
    #endregion

    #region Event

    //處理ListBox項目 => 目標註冊((項目)物件的"按鈕事件")
    void OnItemExecute(ListItem item, object data)
    {
        // The cast throws if the ListBox hands over anything other than a DragData; null data is
        // ignored below.
        DragData temp = (DragData)data;

        // A locked controller ignores every execute, so no drag, selection or long press can
        // start.
        if(IsLock)
        {
            return;
        }

        if (temp != null)
        {
            //行為依照狀態區分
            switch (temp.itemState)
            {
                case DragItemState.be_drag:
                    //開始拖曳
                    StartDrag(item, temp.userData);
                    break;
                case DragItemState.hang_on:
                    //觸發進入
                    TriggerIn(item);
                    break;
                case DragItemState.wait_drag:
                    //觸發離開
                    TriggerOut(item);
                    break;
                case DragItemState.press:
                    // For an empty row (null userData), the press gets the no-pet callback and the
                    // row resets to normal at once; a row with data keeps its press state.
                    mLongPressItemIndex = item.Index;

                    if(temp.userData == null)
                    {
                        if (OnItemLongPressNoPetPosition != null)
                        {
                            OnItemLongPressNoPetPosition(mLongPressItemIndex);
                        }
                        temp.itemState = DragItemState.normal;
                        mListBox.UpdateAllItem();
                    }
                    break;
                // normal and release are handled alike: a selected row fires ItemSelected, and the
                // row ends in normal either way.
                case DragItemState.normal:
                    if (temp.isSelected)
                    {
                        //被點選
                        ItemSelected(temp, item);
                    }

                    temp.itemState = DragItemState.normal;

                    break;
                case DragItemState.release:
                    
                    if (temp.isSelected)
                    {
                        //被點選
                        ItemSelected(temp, item);
                    }

                    temp.itemState = DragItemState.normal;
                    break;
                case DragItemState.show_detail_information:
                    if (OnItemLongPress != null)
                    {
                        // Unlike the drag and select callbacks, this index is not offset by
                        // CurrentItemIndex.
                        OnItemLongPress(item.Index);
                    }
                    break;
            }
        }
    }


    //開始拖曳
    void StartDrag(ListItem item, object nowDrag)
    {
        //設定拖曳中
        mIsDraging = true;
        // The source row keeps its own state; only the other rows become wait_drag.
        mSwitchFrom = item;//設定拖曳來源

        //設定其餘item為wait_drag

        for (int i = 0; i < mDragDatas.Count; ++i)
        {
            if (i != item.Index)
            {
                DragData dd = mDragDatas[i];
                dd.nowDrag = nowDrag;
                dd.itemState = DragItemState.wait_drag;
            }
        }

        mListBox.UpdateAllItem();

        if (OnItemDraged != null)
        {
            OnItemDraged(mDragDatas[item.Index], item.Index + mListBox.CurrentItemIndex);
        }

        //顯示游標可用區域
        if (mCursor != null)
        {
            // mCursorPosBackup takes InputService's raw MousePosition here, while SetCursorPos
            // later stores the scaled MouseService position.
            mCursorPosBackup = InputService.Instance.MousePosition;
            // Places the cursor over the dragged row and records that spot in mCursorResetPos, the
            // point ExitDrag eases back to.
            FrameEffect(mCursor, mCursorInitRealPos, true, item.ItemUI);
        }
    }

    //觸發進入
    void TriggerIn(ListItem item)
    {
        //設定目標位置
        mSwitchTo = item;

        //聚焦框位置設定
        if (mFocus != null)
        {
            BaseUI temp = item.GetComponent<BaseUI>();
            FrameEffect(mFocus, mFocusInitRealPos, false, temp);
        }
    }

    //觸發離開
    void TriggerOut(ListItem item)
    {
        //設定目標位置為無
        mSwitchTo = null;

        if (mFocus != null)
        {
            mFocus.IsVisible = false;
        }
    }

    //滑鼠現況 事件註冊
    void OnMouseEnded(int index, Vector2 position)
    {
        // The event is ignored unless a drag is active, so an extra mouse-ended or a cancel while
        // idle changes nothing.
        if (mIsDraging)
        {
            ExitDrag();
        }
    }
    void OnMouseMoved(int index, Vector2 position)
    {
        Vector2 temp = position - mCursorPosBackup;

        temp.x /= GuiService.ScreenProportion.x;
        temp.y /= GuiService.ScreenProportion.y;

        mCursor.Pos += temp;
        mCursorPosBackup = position;
    }

    //停止拖曳處理   就算不是交換  也會是從 begin_drag 做從開始到結束
    void ExitDrag()
    {
        //設定拖曳中
        mIsDraging = false;
        //設定回呼
        if (mSwitchFrom != null && mSwitchTo != null && mSwitchFrom != mSwitchTo)
        {
            //有交換項目  滑鼠釋放的地方有說明交換的來源與目標  且來源與目標不同
            if (IsAutoSwap)
            {
                //確認交換的來源與目標才執行交換
                ItemSwap(mSwitchFrom.Index, mSwitchTo.Index);

                if (OnItemSwapResult != null)
                {
                    int n1 = mSwitchFrom != null ? mSwitchFrom.Index : 0;
                    int n2 = mSwitchTo != null ? mSwitchTo.Index : 0;

                    OnItemSwapResult(true, n1, n2);
                }
            }
            else
            {
                //操作交由外部做有效的交換 => 有效交換 會在呼叫 應驗控制器的 ItemSwap
                if (OnItemWantSwap != null)
                {
                    OnItemWantSwap(mSwitchTo.Index, mSwitchFrom.Index);
                }
            }
        }
        else
        {
            //游標 終止點  所有擾動數值都不用
            if (mCursor != null)
            {
                //判斷是否要回復至原本的滑鼠釋放時的位置
                mRealPosDiff = mCursorResetPos - mCursor.Pos;
                // A zero gap means there is nothing to animate, so the cursor is hidden here
                // instead of being left for OnUpdate.
                mLastSqrMagnitude = mRealPosDiff.sqrMagnitude;
                if (mLastSqrMagnitude <= 0)
                {
                    //已經回到定位   停止移動  清除資訊
                    mCursorResetPos = Vector2.zero;//目標
                    mCursor.IsVisible = false;//隱藏游標
                    mLastSqrMagnitude = 0;//差異量為0
                }
            }

            if (OnItemSwapResult != null)
            {
                    // An end that was never set is reported as 0.
                    int n1 = mSwitchFrom != null ? mSwitchFrom.Index : 0;
                    int n2 = mSwitchTo != null ? mSwitchTo.Index : 0;

                    OnItemSwapResult(false, n1, n2);
            }
        }

        //將物件改為normal
        for (int i = 0; i < mDragDatas.Count; ++i)
        {
            DragData dd = mDragDatas[i];
            // Every row returns to normal, including the source row and any row left in press
            // state, before one full refresh.
            dd.itemState = DragItemState.normal;
        }

        mListBox.UpdateAllItem();


        //隱藏聚焦用的框框
        if (mFocus != null)
        {
            mFocus.IsVisible = false;
        }

        //交換目標與來源 初始化
        mSwitchFrom = null;
        // With both ends cleared, the next drag has no target until a hang_on execute sets one.
        mSwitchTo = null;
    }


    //處理項目被選取
    void ItemSelected(DragData dragData, ListItem item)
    {
        //設定其餘物件為非選取狀態
        for (int i = 0; i < mDragDatas.Count; ++i)
        {
            // The chosen row's own isSelected flag is left alone; only the others are cleared, so
            // only the chosen row can stay selected.
            if (i != item.Index)
            {
                DragData dd = mDragDatas[i];
                dd.isSelected = false;
            }
        }

        if (OnItemSelected != null)
        {
            OnItemSelected(dragData, item.Index + mListBox.CurrentItemIndex);
        }

        //顯示「目前被選取的物件」選取框
        if (mSelected != null && item != null)
        {
            BaseUI temp = item.GetComponent<BaseUI>();
            FrameEffect(mSelected, mSelectedInitRealPos, false, temp);
        }
    }

    //項目交換
    public void ItemSwap(int fromIndex, int toIndex)
    {
        // Both indices go straight into the list indexer, so out-of-range values throw; equal
        // indices leave the row's data unchanged.
        DragData df = mDragDatas[fromIndex];
        DragData dt = mDragDatas[toIndex];

        bool b = df.isSelected;
        DragItemState ds = df.itemState;
        object obj = df.userData;

        df.userData = dt.userData;
        df.isSelected = dt.isSelected;
        df.itemState = dt.itemState;

        // A selected row that lands in a new slot is forced to normal, so it does not carry a drag
        // or press state along.
        if (df.isSelected)
        {
            df.itemState = DragItemState.normal;
        }

        dt.userData = obj;
        dt.isSelected = b;
        dt.itemState = ds;
        if (dt.isSelected)
        {
            dt.itemState = DragItemState.normal;
        }

        //刷新
        RefreashData(fromIndex);//df 索引
        RefreashData(toIndex);//dt 索引

        //清空游標
        if (mCursor != null)
        {
            // The cursor is reset and hidden here, which is why a successful automatic swap in
            // ExitDrag skips the ease-back.
            mCursor.Scale = Vector2.one;
            mCursor.IsVisible = false;
            mCursorResetPos = Vector2.zero;//目標
        }
    }

    //框框效果
    void FrameEffect(BaseUI frame, Vector2 frameInitRealPos, bool isCursor, BaseUI target)
    {
        if (isCursor)
        {
            // Subtracting the cursor origin converts the target's absolute RealPos into the
            // cursor's own Pos, and that spot also becomes the ease-back target.
            frame.Pos = (target.RealPos - mCursorInitRealPos);
            mCursorResetPos = frame.Pos;
        }
        else
        {
            // Every non-cursor frame is offset by its own initial origin.
            frame.Pos = target.RealPos - frameInitRealPos;
        }

        frame.IsVisible = true;
    }

    //解除拖曳
    void CanelDrag()
    {
        // The handler ignores both arguments; only its drag check matters.
        OnMouseEnded(0, Vector2.zero);
    }
    #endregion


    #region 取得ListBox Data資料
    public DragData GetDragData(int index)
    {
        return mDragDatas[index];
    }

    public int GetDragDataCount()
    {
        return mDragDatas.Count;
    }

    public int GetUserDataCount()
    {
        // Counts rows whose userData is non-null, regardless of their state.
        int _count = 0;
        for (int i = 0; i < mDragDatas.Count;++i )
        {
            if(mDragDatas[i].userData != null)
            {
                _count++;
            }
        }

        return _count;
    }
    #endregion
}
