/*
 * Runs the online fight list panel: the panel's visibility event and the refresh button both go
 * through RequestMatchList, which in this code only empties the list box, and hiding the panel
 * empties it as well. The jewel button only writes a debug log line. All handlers are attached in
 * OnConstructor.
 */
using UnityEngine;

public class MainOnlineFightUIComp : Cyterix.CyterixComponent {

    private Cyterix.BaseUI mPanelMain;
    private Cyterix.ListBox mArcBoxFight;
    private Cyterix.Button mBtnRefresh;
    private Cyterix.Button mBtnGetJewel;
    /// <summary>
    /// 构造方法
    /// </summary>
    public  MainOnlineFightUIComp()
    {
        
    }

    protected override void OnConstructor()
    {
        mPanelMain = GetComponent<Cyterix.BaseUI>();
        mBtnGetJewel = (Cyterix.Button)mPanelMain.GetChild("MainUI_OnlineFight_Jewel");
        mBtnRefresh = (Cyterix.Button)mPanelMain.GetChild("MainUI_Btn_Refresh");
        mArcBoxFight = (Cyterix.ListBox)mPanelMain.GetChild("MainUI_ArcBox_FightList");
        // Both showing and hiding the panel clear the list, so no entries carry over from an
        // earlier visit.
        mPanelMain.OnVisibleChange += AskMatchList;
        mBtnGetJewel.OnMouseClick += OnGetJewelClick;
        mBtnRefresh.OnMouseClick += OnRefreshClick;
    }

    private void OnGetJewelClick(Cyterix.Button button)
    {
        CyterixDebug.Log(CyterixDebug.Type.Custom, CyterixDebug.Level.Debug, "MainOnlineFightUIComp => OnGetJewelClick");
    }

    private void AskMatchList(Cyterix.BaseUI ui,bool isvisible)
    {
        if (isvisible)
        {
            RequestMatchList();
        }
        else
        {
            mArcBoxFight.CleanItem();
        }
    }

    protected override void OnCompDestroy()
    {
    }

    private void OnRefreshClick(Cyterix.Button button)
    {
        RequestMatchList();
    }

    private void RequestMatchList()
    {
        mArcBoxFight.CleanItem();
    }
}
