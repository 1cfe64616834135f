/*
 * Hooks the online fight button on the trial panel so that a click asks MenuService to switch to
 * the online fight page; the handler is attached in OnInit and removed in OnCompDestroy.
 */
using UnityEngine;

/// <summary>
/// 主菜单-试炼（过关斩将）界面
/// </summary>
public class MainFightComp : Cyterix.CyterixComponent
{


    private Cyterix.Button mBtnOnlineFight;



    /// <summary>
    /// 构造方法
    /// </summary>
    public MainFightComp()
    {

    }

    /// <summary>
    /// 初始化方法
    /// </summary>
    protected override void OnInit()
    {
        Cyterix.BaseUI baseUI = GetComponent<Cyterix.BaseUI>();
        mBtnOnlineFight = (Cyterix.Button)baseUI.GetChild("MainUI_Btn_OnlineFight");
        mBtnOnlineFight .OnMouseClick += OnOnlineFightClick;
    }

    /// <summary>
    /// 组件摧毁
    /// </summary>
    protected override void OnCompDestroy()
    {
        // Detaching uses mBtnOnlineFight, so it relies on OnInit having run first.
        mBtnOnlineFight.OnMouseClick -= OnOnlineFightClick;
    }
    /// <summary>
    /// 在线对战按钮被点击
    /// </summary>
    /// <param name="btn"></param>
    private void OnOnlineFightClick(Cyterix.Button btn)
    {
        Cyterix.InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.OnlineFight);
    }
}
