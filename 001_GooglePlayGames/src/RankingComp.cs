/*
 * Shows a ranking panel that loads leaderboard entries in blocks of ten for each ranking type.
 * lastLoad counts, per type, how many entries have been requested. A count of zero means nothing
 * is loaded, so showing the panel or switching tab asks RankingService for the first block;
 * otherwise the list is rebuilt from the service's cached Ranking array. Each reply arrives
 * through the OnRankingListFinish event, which appends the block and closes the loading screen.
 * The Refresh button is disabled for three seconds after each request, counted down in OnUpdate.
 */
using System;
using UnityEngine;
using Cyterix;

public class RankingComp : AdvanceComponent
{
    #region Variables

    /// <summary>
    /// Per-panel paging state: the active type, the per-type load counts and the refresh countdown.
    /// sort is set to ByAll here.
    /// </summary>
    class RankingInfo
    {
        public RankingInfo()
        {
            sort = RankingSort.ByAll;
            type = RankingType.ByTotal;
            // One counter per RankingType, indexed by the type cast to int.
            lastLoad = new int[4];
            refreshBlockTime = 0;
        }

        public RankingSort sort
        {
            set;
            get;
        }

        public RankingType type
        {
            set;
            get;
        }

        public int[] lastLoad
        {
            set;
            get;
        }

        public float refreshBlockTime
        {
            set;
            get;
        }
    };
    /// <summary>
    /// Seconds the Refresh button stays disabled after any request.
    /// </summary>
    static float refreshBlockTimeDefault = 3f;

    /// <summary>
    /// Block size: each request asks for this many ranks and each reply advances lastLoad by it.
    /// </summary>
    static int itemAmountDefault = 10;
    
    RankingInfo mInfo = new RankingInfo();

    Panel mPanel;

    EditText mAchievement;
    EditText mNickname;
    EditText mGameID;
    EditText mRank;

    Button mRefresh;

    Button mAll;
    Button mFriends;

    Button mTotal;
    Button mWin;
    Button mLose;
    Button mWPCT;

    ListBox mRankingList;

    #endregion

    #region Callback

    protected override void OnConstructor()
    {
        mPanel = GetComponent<Panel>();

        mAchievement = (EditText)mPanel.GetChild("PlayerInfo/Achievement");
        mNickname = (EditText)mPanel.GetChild("PlayerInfo/Nickname");
        mGameID = (EditText)mPanel.GetChild("PlayerInfo/GameID");
        mRank = (EditText)mPanel.GetChild("Rank");

        mRefresh = (Button)mPanel.GetChild("Refresh");

        mAll = (Button)mPanel.GetChild("All");
        mFriends = (Button)mPanel.GetChild("Friends");

        mTotal = (Button)mPanel.GetChild("Total");
        mWin = (Button)mPanel.GetChild("Win");
        mLose = (Button)mPanel.GetChild("Lose");
        mWPCT = (Button)mPanel.GetChild("WPCT");

        mRankingList = (ListBox)mPanel.GetChild("RankingList");

        mPanel.OnVisibleChange = OnPanelChange;

        mRefresh.OnMouseClick = OnButtonClick;

        mAll.OnMouseClick = OnButtonClick;
        mFriends.OnMouseClick = OnButtonClick;

        mTotal.OnMouseClick = OnButtonClick;
        mWin.OnMouseClick = OnButtonClick;
        mLose.OnMouseClick = OnButtonClick;
        mWPCT.OnMouseClick = OnButtonClick;

        // Removed in OnCompDestroy if RankingService still exists.
        InstanceService<RankingService>.Instance.OnRankingListFinish += OnRankingListFinish;

        InitPlayerInfo();
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<RankingService>.IsNull())
        {
            InstanceService<RankingService>.Instance.OnRankingListFinish -= OnRankingListFinish;
        }
    }

    /// <summary>
    /// The countdown uses Time.deltaTime. Once it reaches zero or below, the button is re-enabled
    /// every frame.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        if (mInfo.refreshBlockTime > 0)
        {
            mInfo.refreshBlockTime -= Time.deltaTime;
        }
        else
        {
            mRefresh.IsEnable = true;
        }
    }

    #endregion
    #region Feature

    void OnPanelChange(BaseUI ui, bool isVisible)
    {
        CyterixDebug.Log(CyterixDebug.Type.GameLogic, "RankingComp => OnPanelChange : isVisible = " + isVisible);

        if (isVisible == true)
        {
            if (mInfo.lastLoad[(int)mInfo.type] == 0)
            {
                mRankingList.CleanItem();
                AskRankingList();
            }
            else
            {
                ReloadRankingList();
            }
        }
    }
    void OnButtonClick(Button button)
    {
        // Buttons are routed by a substring of their name, with Refresh and Friends checked first.
        // All matches no type, so it falls to the last branch and reloads or requests the current
        // type.
        if (button.name.Contains("Refresh"))
        {
            /// Ask server refresh now item.
            if (mInfo.refreshBlockTime <= 0)
            {
                // Resetting the counter and clearing the list makes the next request start at
                // index 0 and be flagged as the first page. Clicks are ignored while the countdown
                // is running.
                mInfo.lastLoad[(int)mInfo.type] = 0;
                mRankingList.CleanItem();
                AskRankingList();
            }
        }
        else if (button.name.Contains("Friends"))
        {
            // Requests the next block of the current type after the entries already loaded,
            // without clearing the list.
            AskRankingList();
        }
        else
        {
            if (button.name.Contains("Total"))
            {
                mInfo.type = RankingType.ByTotal;
            }
            else if (button.name.Contains("Win"))
            {
                mInfo.type = RankingType.ByWin;
            }
            else if (button.name.Contains("Lose"))
            {
                mInfo.type = RankingType.ByLose;
            }
            else if (button.name.Contains("WPCT"))
            {
                mInfo.type = RankingType.ByWPCT;
            }

            if (mInfo.lastLoad[(int)mInfo.type] == 0)
            {
                mRankingList.CleanItem();
                AskRankingList();
            }
            else
            {
                ReloadRankingList();
            }
        }
    }

    void OnRankingListFinish()
    {
        CyterixDebug.Log(CyterixDebug.Type.GameLogic, "RankingComp => OnRankingListFinish");
        AddRankingList();
        InstanceService<LoadingService>.Instance.Close();
    }
    void AskRankingList()
    {
        CyterixDebug.Log(CyterixDebug.Type.GameLogic, "RankingComp => AskRankingList");
        InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting);
        // The range is lastLoad to lastLoad plus 9; for example, lastLoad 10 asks for 10 to 19
        // with the last argument false, while a first page asks for 0 to 9 with true.
        InstanceService<RankingService>.Instance.AskRankingList(mInfo.type, mInfo.lastLoad[(int)mInfo.type], mInfo.lastLoad[(int)mInfo.type] + itemAmountDefault - 1, mInfo.lastLoad[(int)mInfo.type] == 0);
        mInfo.refreshBlockTime = refreshBlockTimeDefault;
        mRefresh.IsEnable = false;
    }

    void ShowSelfRank()
    {
        int tRank = InstanceService<RankingService>.Instance.GetSelfRank(mInfo.type);
        // A rank of 0 is treated as not ranked, so the label is hidden.
        if (tRank == 0)
        {
            mRank.IsVisible = false;
        }
        else
        {
            mRank.Text = tRank.ToString();
            mRank.IsVisible = true;
        }

    }

    /// <summary>
    /// The player's own rank is refreshed only when the first block arrives. Slots whose rank is
    /// not positive are skipped, but lastLoad still advances by the full block; for example, from
    /// 10 to 20.
    /// </summary>
    void AddRankingList()
    {
        if (mInfo.lastLoad[(int)mInfo.type] == 0)
        {
            ShowSelfRank();
        }
        /// Add info to list
        for (int i = 0; i < itemAmountDefault; ++i)
        {
            if (InstanceService<RankingService>.Instance.Ranking[(int)mInfo.type, mInfo.lastLoad[(int)mInfo.type] + i].rank > 0)
            {
                mRankingList.AddItem(InstanceService<RankingService>.Instance.Ranking[(int)mInfo.type, mInfo.lastLoad[(int)mInfo.type] + i]);
            }
        }

        mInfo.lastLoad[(int)mInfo.type] += itemAmountDefault;
    }

    /// <summary>
    /// Rebuilds the list from index 0 up to lastLoad minus 1 using already cached entries, with no
    /// server request.
    /// </summary>
    void ReloadRankingList()
    {
        mRankingList.CleanItem();
        /// Add info to list
        for (int i = 0; i < mInfo.lastLoad[(int)mInfo.type]; ++i)
        {
            if (InstanceService<RankingService>.Instance.Ranking[(int)mInfo.type, i].rank > 0)
            {
                mRankingList.AddItem(InstanceService<RankingService>.Instance.Ranking[(int)mInfo.type, i]);
            }
        }
    }

    void InitPlayerInfo()
    {
        mNickname.Text = InstanceService<PlayerDataService>.Instance.SelfName;
        mGameID.Text = InstanceService<PlayerDataService>.Instance.SelfGameID;
        // The achievement label is a fixed string, not read from player data.
        mAchievement.Text = "Dinosaur King";
    }

    #endregion
}
