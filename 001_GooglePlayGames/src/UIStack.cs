/*
 * Pools instances of one layout on one GUI layer. GetUI hands out the oldest free instance, or
 * loads a new one and attaches a UIPlayFinishComp whose finish callback is RecoverUI, so an
 * instance returns to the pool whenever its visible or hide animation finishes.
 */
using System;
using System.Linq;
using Cyterix;
using CyterixSTL;

/// <summary>
/// 一种UI动画循环的效果
/// </summary>
public class UIStack
{
    private string mLayoutName;
    private GuiLayer mLayer;
    private List<UIPlayFinishComp> mFreeUIList = new List<UIPlayFinishComp>();

    /// <summary>
    /// When no layer is given, it takes GuiLayer's default value.
    /// </summary>
    public UIStack(string layoutName, GuiLayer layer = default(GuiLayer))
    {
        mLayoutName = layoutName;
        mLayer = layer;
    }

    /// <summary>
    /// Detaches RecoverUI from the instances that are in the pool.
    /// </summary>
    ~UIStack()
    {
        for (int i = 0; i < mFreeUIList.Count; i++)
        {
            mFreeUIList[i].OnPlayAnimFinish -= RecoverUI;
        }
    }

    public UIPlayFinishComp GetUI()
    {
        UIPlayFinishComp uiComp = null;
        if (mFreeUIList.Count <= 0)
        {
            //获得图层
            BaseUI widget = InstanceService<LayoutService>.Instance.LoadLayout(mLayoutName, null, string.Empty, mLayer);
            uiComp = widget.gameObject.AddComponent<UIPlayFinishComp>();
            // Subscribed once, when the instance is created; a pooled instance keeps this
            // subscription across reuse.
            uiComp.OnPlayAnimFinish += RecoverUI;
            return uiComp;
        }
        // Takes from the front, so instances are reused in the order they were recovered.
        uiComp = mFreeUIList[0];
        mFreeUIList.RemoveAt(0);
        return uiComp;
    }

    public void RecoverUI(UIPlayFinishComp comp)
    {
        CyterixDebug.Log(CyterixDebug.Type.scripts, CyterixDebug.Level.info,
            "UIStack" + " : " + "RecoverUI" + " => " + "comp name is " + comp.BaseUI.name);
        // An instance that finishes both show and hide is already in the pool and is added once.
        if (mFreeUIList.Contains(comp))
            return;
        mFreeUIList.Add(comp);
    }
}
