/*
 * Scrolls a queue of text and image entries across a panel from right to left, one after another.
 * Add queues entries and Run starts the first. Each frame OnUpdate moves every running
 * MarqueeItem, and when an item passes the panel's mPercent point it pulls the next entry, so
 * entries follow each other with a gap. Items that leave the panel return to a free list for
 * reuse, and Stop empties the queue while letting running items finish.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class MarqueeComp : AdvanceComponent
{
    /// <summary>
    /// Holds one queued entry, a texture name or a text string, marked by its type.
    /// </summary>
    private class MarqueeData
    {
        private MarqueeType mType;
        private string mData;

        public MarqueeData(MarqueeType type, string data)
        {
            mType = type;
            mData = data;
        }

        public MarqueeType Type
        {
            get { return mType; }
            set { mType = value; }
        }

        public string Data
        {
            get { return mData; }
            set { mData = value; }
        }
    }

    /// <summary>
    /// One reusable on-screen entry loaded from the MarqueeItem layout under the panel; it reports
    /// when it passes the spawn point and when it has fully left the panel.
    /// </summary>
    class MarqueeItem
    {
        public delegate void OnReachPointPtr();
        public OnReachPointPtr OnReachPoint;
        public delegate void OnRunFinishPtr(MarqueeItem item);
        public OnRunFinishPtr OnRunFinish;

        private MarqueeData mData;

        private float mPercentPos;
        private float mMinPos;
        private float mMaxPos;
        private Direction mDirection;

        private BaseUI mUI;
        private Image mImage;
        private EditText mEditText;
        private bool mIsActiveNextMarquee;

        public MarqueeItem(BaseUI mParent,Direction dir, float percent)
        {   
            mDirection = dir;
            mMinPos = mParent.Pos.x;
            mMaxPos = mParent.Pos.x + mParent.Size.x;
            // Spawn point in panel coordinates: panel x 0, width 600 and percent 0.5 give 300.
            mPercentPos = (mMaxPos - mMinPos) * percent + mMinPos;
            mUI = InstanceService<LayoutService>.Instance.LoadLayout("MarqueeItem", mParent, string.Empty, GuiLayer.Static);
            mImage = (Image)mUI.GetChild("MarqueeItem_Image");
            mEditText = (EditText)mUI.GetChild("MarqueeItem_EditText");
        }

        public void SetData(MarqueeData data)
        {
            mData = data;
            mUI.IsVisible = true;
            // Resets the one-shot flag so a reused item can release the next entry again.
            mIsActiveNextMarquee = false;

            switch(mData.Type)
            {
                case MarqueeType.Texture:
                    mImage.TextureName = data.Data;
                    // Starts the item just past the right edge when moving right to left, or just
                    // before the left edge otherwise, so it scrolls in from off-panel.
                    mUI.Pos = new Vector2((mDirection==Direction.RtoL)?mMaxPos:mMinPos-mUI.Size.x,mUI.Pos.y);
                    mImage.IsVisible = true;
                    mEditText.IsVisible = false;
                    break;
                case MarqueeType.String:
                    mEditText.Text = data.Data;
                    mUI.Pos = new Vector2((mDirection==Direction.RtoL)?mMaxPos:mMinPos-mUI.Size.x,mUI.Pos.y);
                    mImage.IsVisible = false;
                    mEditText.IsVisible = true;
                    break;
            }
        }

        public void Move(float distance)
        {
            mUI.Pos = new Vector2(mUI.Pos.x+distance,mUI.Pos.y);
            
            if(!mIsActiveNextMarquee && OnReachPoint != null)
            {
                // For right to left the item's right edge must pass the spawn point; the flag
                // keeps this firing once per run.
                if(mDirection==Direction.RtoL? (mUI.Pos.x+mUI.Size.x <= mPercentPos):(mUI.Pos.x>=mPercentPos))
                {
                    OnReachPoint();
                    mIsActiveNextMarquee = true;
                }
            }
            
            if(OnRunFinish != null)
            {
                // Finished once the right edge passes the panel's left edge; the item is hidden
                // after the owner has moved it to the free list.
                if(mDirection==Direction.RtoL? (mUI.Pos.x+mUI.Size.x<=mMinPos):(mUI.Pos.x>=mMaxPos))
                {
                    OnRunFinish(this);
                    mUI.IsVisible = false;
                }
            }
        }
    }

    private bool mIsInRunner;
    public enum MarqueeType
    {
        Texture,
        String
    }

    public enum Direction
    {
        RtoL
    }

    /// <summary>
    /// Left at its default, RtoL, the only Direction value.
    /// </summary>
    private Direction mDirection;

    private BaseUI mUI;

    private List<MarqueeData> mDriverList = new List<MarqueeData>();
    private List<MarqueeItem> mFreeList = new List<MarqueeItem>();
    private List<MarqueeItem> mRunnerList = new List<MarqueeItem>();

    /// <summary>
    /// Seconds an item takes to move one panel width.
    /// </summary>
    private float mTotalTime = 3;
    /// <summary>
    /// Fraction of the panel width at which a running item releases the next entry.
    /// </summary>
    private float mPercent = 0.5f;
    
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();

        mUI.OnVisibleChange += OnVisibleChange;
    }

    protected override void OnCompDestroy()
    {
        mUI.OnVisibleChange -= OnVisibleChange;
    }

    protected override void OnInit()
    {
        Add(MarqueeType.String, "跑跑看_跑跑看_跑跑看1");
        Add(MarqueeType.Texture, "EditTextBg");
        Add(MarqueeType.String, "跑跑看_跑跑看_跑跑看2");
        Add(MarqueeType.Texture, "EditTextBg");
        Add(MarqueeType.String, "跑跑看_跑跑看_跑跑看3");
        Add(MarqueeType.Texture, "EditTextBg");
        Add(MarqueeType.String, "跑跑看_跑跑看_跑跑看4");
        Add(MarqueeType.Texture, "EditTextBg");
        Add(MarqueeType.String, "跑跑看_跑跑看_跑跑看5");
        Add(MarqueeType.Texture, "EditTextBg");
        Add(MarqueeType.String, "跑跑看_跑跑看_跑跑看6");

        Run();
    }

    protected override void OnUpdate(float dt)
    {
        if(mIsInRunner)
        {
            RunInfo(dt);
        }
    }

    private void OnVisibleChange(BaseUI ui, bool bIsVisible)
    {
        if(!bIsVisible)
        {
            Stop();
        }
    }

    private void RunInfo(float dt)
    {
        // Speed is one panel width per mTotalTime seconds, negated for right to left: width 600,
        // mTotalTime 3 and dt 0.02 give -4.
        float movedistance = dt*(mUI.Size.x/mTotalTime)*(mDirection==Direction.RtoL?-1:1);

        if(mRunnerList.Count > 0)
        {
            for(int i=0; i< mRunnerList.Count; i++)
            {
                mRunnerList[i].Move(movedistance);
            }
        }
    }

    private MarqueeItem GetMarqueeItem()
    {
        MarqueeItem item = null;

        if(mFreeList.Count > 0)
        {
            item = mFreeList[0];
            mFreeList.Remove(item);
        }
        else
        {
            // New items get their callbacks wired once here; recycled items keep them.
            item = new MarqueeItem(mUI,mDirection, mPercent);
            item.OnReachPoint+=OnReachPoint;
            item.OnRunFinish += OnRunFinish;
        }

        return item;
    }

    private void OnReachPoint()
    {
        if(mDriverList.Count > 0)
        {
            AddNewMarqueeItem();
        }
    }

    private void OnRunFinish(MarqueeItem item)
    {
        mRunnerList.Remove(item);

        // Running ends only when no item is left on screen; queued entries then wait for another
        // Run.
        if(mRunnerList.Count == 0)
        {
            mIsInRunner = false;
        }

        mFreeList.Add(item);
    }

    private void AddNewMarqueeItem()
    {
        MarqueeItem item  = GetMarqueeItem();
        // Takes the oldest queued entry, so entries appear in the order they were added.
        MarqueeData data = mDriverList[0];
        item.SetData(data);
        mDriverList.Remove(data);
        mRunnerList.Add(item);
        mIsInRunner = true;
    }

    /// <summary>
    /// 走马灯开始跑
    /// </summary>
    public void Run()
    {
        // Does nothing while items run, since the reach-point callbacks already feed the queue.
        if(mIsInRunner)
        {
            return;
        }

        if(mDriverList.Count > 0)
        {
            AddNewMarqueeItem();
        }
    }

    /// <summary>
    /// 添加走马灯子项
    /// </summary>
    /// <param name="type">数据类型</param>
    /// <param name="data">具体数据（内容）</param>
    public void Add(MarqueeType type, string data)
    {
        MarqueeData marqueeData = new MarqueeData(type,data);

        mDriverList.Add(marqueeData);
    }

    /// <summary>
    /// 中止走马灯
    /// </summary>
    public void Stop()
    {
        // Only the queue is cleared; running items keep moving until they leave the panel.
        mDriverList.Clear();
    }
}
