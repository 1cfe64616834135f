/*
 * Forwards a widget's animation-finished events to the OnPlayAnimFinish delegate, passing itself,
 * but only when the finished state is visible or hide; PlayAnimFinish raises the same callback on
 * demand.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

/// <summary>
/// UIPlayFinishComp 考虑用于监听动画播放结束
/// </summary>
public class UIPlayFinishComp : CyterixComponent
{
    #region property
    public OnPlayAnimFinishFunPtr OnPlayAnimFinish;
    private BaseUI mBaseUI;
    public BaseUI BaseUI
    {
        get { return mBaseUI; }
    }
    #endregion

    protected override void OnConstructor()
    {
        mBaseUI = GetComponent<BaseUI>();
        if (mBaseUI != null)
        {
            // Without a BaseUI on the object nothing is subscribed, and OnCompDestroy then has
            // nothing to remove.
            mBaseUI.OnPlayAnimationFinish += OnPlayAnimationFinish;
        }
    }

    protected override void OnCompDestroy()
    {
        if (mBaseUI != null)
        {
            mBaseUI.OnPlayAnimationFinish -= OnPlayAnimationFinish;
        }
    }
    /// <summary>
    /// Finished states other than visible and hide are ignored.
    /// </summary>
    private void OnPlayAnimationFinish(GuiState state)
    {
        if (state == GuiState.visible)
        {
            if (OnPlayAnimFinish != null)
            {
                OnPlayAnimFinish(this);
            }
        }

        else if (state == GuiState.hide)
        {
            if (OnPlayAnimFinish != null)
            {
                OnPlayAnimFinish(this);
            }
        }
    }

    public void PlayAnimFinish()
    {
        if (OnPlayAnimFinish != null)
        {
            OnPlayAnimFinish(this);
        }
    }
    //动画播放结束后 所执行的代理
    public delegate void OnPlayAnimFinishFunPtr(UIPlayFinishComp comp);
}
