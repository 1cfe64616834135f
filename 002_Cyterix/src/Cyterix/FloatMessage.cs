/*
 * Keeps a fixed pool of MessageShowLine message panels, each built in OnInit from ItemLayout with
 * a FloatMessageItem timer and a user component. AddMessage gives user data to the first pool item
 * not showing and, when all are showing, forces the oldest one out first. Items leave the showing
 * list when their OnDisappear event fires. After each add or disappearance,
 * RefreshFloatMessagesPosition stacks the showing items vertically, newest at the bottom or at the
 * top depending on NewMsgAlwaysOnTop. An optional restrict property compared with GuiService's
 * value can block new messages and hide the widget.
 */
using UnityEngine;
using CyterixSTL;
using System.Collections;
using Cyterix;

namespace Cyterix
{
/// <summary>
/// 浮动消息管理,对外提供添加新消息和清除消息的接口,自动区分置顶和置底
/// </summary>

public  class FloatMessage : BaseUI 
{
	/// <summary>
	/// The pool of panels; filled once in OnInit and never resized.
	/// </summary>
	CyterixSTL.List<FloatMessageItem> mFloatMessages=new List<FloatMessageItem>();
    /// <summary>
    /// Items now showing, in order of appearance: Add appends and Remove keeps order, so index 0 is
    /// always the oldest.
    /// </summary>
    CyterixSTL.List<FloatMessageItem> mAppearItems=new List<FloatMessageItem>();
	/// <summary>
	/// Read only in OnInit, so changing it later does not change the pool size.
	/// </summary>
	int mMessageShowLine=3;//消息行数，消息行数上限
    /// <summary>
    /// ShowTime and FadeOutTime are copied to each item in OnInit only.
    /// </summary>
    float mShowTime=30;
    float mFadeOutTime=1.0f;
    string nItemLayout="";
    string mItemUserComp="";//挂载自定义组件的名称,这个组件用于初始化模板并更新显示数据
    Vector2 mItemSize=Vector2.zero;
    string mAddMessageSound="";
    bool mNewMsgAlwaysOnTop=false;//新消息永远在顶端
    /// <summary>
    /// Vertical gap added between stacked messages.
    /// </summary>
    float mBlank=0;
    /// <summary>
    /// Cleared by OnLiftingRestrict to make AddMessage ignore new messages.
    /// </summary>
    bool mCanAddMsg=true;
    
    public int MessageShowLine
    {
        get { return mMessageShowLine; }
        set { mMessageShowLine = value; }
    }
    
    public float ShowTime
    {
        get { return mShowTime; }
        set { mShowTime = value; }
    }
    public float FadeOutTime
    {
        get { return mFadeOutTime; }
        set { mFadeOutTime = value; }
    }

    public bool NewMsgAlwaysOnTop
    {
        get { return mNewMsgAlwaysOnTop; }
        set { mNewMsgAlwaysOnTop = value; }
    }

    protected override void OnConstructor()
    {
        base.OnConstructor();
        
    }
    
    public string ItemLayout
    {
        get {return nItemLayout;}
        set {
        	nItemLayout=value;
        	
        }
    }
    public float Blank
    {
    	get { return mBlank;}
    	set {mBlank=value;}
    }

    public string ItemUserComp
    {
    	get { return mItemUserComp;}
    	set {
    		mItemUserComp=value;
    		// Registers this widget's GameObject with FloatMessageService under the component
    		// name; OnCompDestroy removes it. It is skipped when the service does not exist or the
    		// name is empty.
    		if (!InstanceService<FloatMessageService>.IsNull() && mItemUserComp!="")
    		{
    			InstanceService<FloatMessageService>.Instance.RegisterFloatMessage(mItemUserComp,this.gameObject);
    		}
    	}
    }
    public Vector2 ItemSize
    {
    	get { return mItemSize;}
    	set {
    		mItemSize=value;
    	}
    }

    public string AddMessageSound
    {
    	get { return mAddMessageSound;}
    	set { mAddMessageSound=value;}
    }

    protected override void OnParseEnd()
    {
        base.OnParseEnd();
        if (!string.IsNullOrEmpty(mRestrictProperty))
        {
            // Subscribes for later restrict changes, then applies the current value right away so
            // the starting state matches.
            InstanceService<GuiService>.Instance.OnLiftingRestrict += OnLiftingRestrict;
            
            object ret = InstanceService<GuiService>.Instance.GetRestrictValue(mRestrictProperty);
            OnLiftingRestrict(mRestrictProperty, ret);
        }
    }

    private void OnLiftingRestrict(string restrict_property, object restrict_value)
    {
        // Ignores other properties, null values and non-float values, which leave mCanAddMsg and
        // visibility unchanged.
        if (restrict_property != mRestrictProperty)
            return;
        if (restrict_value == null)
            return;
        if (restrict_value.GetType() == typeof(float))
        {
            float client_value = GetCustomProperty<float>(restrict_property);
            // Example: a client value of 5 against a limit of 10 allows messages and shows the
            // widget; 12 blocks them and hides it.
            mCanAddMsg = client_value <= (float)restrict_value;
            IsVisible = mCanAddMsg;
        }
    }

    string mRestrictProperty = string.Empty;
    public string RestrictProperty
    {
        get { return mRestrictProperty; }
        set { mRestrictProperty = value; }
    }
    protected override void OnCompDestroy()
    {
    	if (!InstanceService<GuiService>.IsNull())
    	{
    		InstanceService<GuiService>.Instance.OnLiftingRestrict -= OnLiftingRestrict;
    	}
    	if (!InstanceService<FloatMessageService>.IsNull() && mItemUserComp!="")
    	{
    		InstanceService<FloatMessageService>.Instance.UnRegisterFloatMessage(mItemUserComp);
    	}
    }
	protected override void OnInit()
	{
        //创建数量为mMessageShowLine的Widget，放置到mFloatMessages中
        for (int i = 0; i < mMessageShowLine; i++)
        {
            // Each panel is named Panel_i, given ItemSize, filled from ItemLayout and given the
            // timer and the type named by ItemUserComp.
            BaseUI child = InstanceService<GuiService>.Instance.CreateWidget(typeof(Panel), "Panel_" + i , this);
            child.Size = mItemSize;
            InstanceService<LayoutService>.Instance.LoadLayout(nItemLayout, child);
            FloatMessageItem msg_item = child.gameObject.AddComponent<FloatMessageItem>();
            msg_item.ShowTime = mShowTime;
            msg_item.FadeOutTime = mFadeOutTime;
            msg_item.OnDisappear += OnFloatMessageItemDisappear;
            child.gameObject.AddComponent(GuiService.GetType(mItemUserComp));
            mFloatMessages.Add(msg_item);
        }
        RefreshFloatMessagesPosition();
	}

    private void OnFloatMessageItemDisappear(FloatMessageItem item)
    {
        if (mAppearItems.Contains(item))
        {
            mAppearItems.Remove(item);
        }
        RefreshFloatMessagesPosition();
    }

    private void RefreshFloatMessagesPosition()
    {
        if (!mNewMsgAlwaysOnTop)//新消息在底部
        {
            // Bottom mode: the oldest item sits at y 0 and each newer one goes below the one
            // before it.
            for (int i = 0; i < mAppearItems.Count; i++)
            {
                Vector2 next_pos = Vector2.zero;
                if (i > 0)
                {
                    BaseUI last = mAppearItems[i - 1].UI;
                    EditText[] childrens = last.GetComponentsInChildren<EditText>();
                    if (childrens == null || childrens.Length <= 0)
                    {
                        // Without EditText children the spacing is a plain stride: the item's own
                        // height plus the gap, times its index.
                        next_pos.y = (mAppearItems[i].UI.Size.y + mBlank) * i;
                    }
                    else
                    {
                        foreach (var emotionDrawer in childrens)
                        {
                            // Each text's bottom edge uses the larger of its text height and
                            // ItemSize.y, so long text pushes the next item down. Example:
                            // ItemSize.y 30, gap 5, previous item at y 0 with one text at y 0 and
                            // height 50 gives the next y 55; height 20 gives 35.
                            if (next_pos.y < emotionDrawer.Pos.y + (emotionDrawer.TextSize.y > mItemSize.y ? emotionDrawer.TextSize.y : mItemSize.y))
                            {
                                next_pos.y = emotionDrawer.Pos.y + (emotionDrawer.TextSize.y > mItemSize.y ? emotionDrawer.TextSize.y : mItemSize.y);
                            }
                        }
                        next_pos.y = next_pos.y + mBlank + mAppearItems[i - 1].UI.Pos.y;

                    }
                }
                mAppearItems[i].UI.Pos = next_pos;
            }
        }
        else//新消息在顶部
        {
            // Top mode walks from newest to oldest: the newest gets row 0 at y 0, and each older
            // item goes below the next newer one.
            for (int i = mAppearItems.Count - 1; i >= 0; i--)
            {
                Vector2 next_pos = Vector2.zero;
                int row = mAppearItems.Count - 1 - i;
                if (row > 0)
                {
                    EditText[] childrens = mAppearItems[i + 1].UI.GetComponentsInChildren<EditText>();
                    if (childrens == null || childrens.Length <= 0)
                    {
                        next_pos.y = (mAppearItems[i].UI.Size.y + mBlank) * row;
                    }
                    else
                    {
                        foreach (var emotionDrawer in childrens)
                        {
                            if (next_pos.y < emotionDrawer.Pos.y + (emotionDrawer.TextSize.y > mItemSize.y ? emotionDrawer.TextSize.y : mItemSize.y))
                            {
                                next_pos.y = emotionDrawer.Pos.y + (emotionDrawer.TextSize.y > mItemSize.y ? emotionDrawer.TextSize.y : mItemSize.y);
                            }
                        }
                        Debug.Log(next_pos);
                        next_pos.y = next_pos.y + mBlank + mAppearItems[i + 1].UI.Pos.y;

                    }
                }
                mAppearItems[i].UI.Pos = next_pos;
            }
        }
    }

    public void AddMessage(object userData)
    {
        if (!mCanAddMsg)
            return;
        //若消息未消失全部出现，消失最久的
        if (mAppearItems.Count > 0 && mAppearItems.Count >= mFloatMessages.Count)
        {

            mAppearItems[0].DisappearImmediately();
        }

        // Takes the first free pool item; if none is free, no item gets userData, but the sound
        // and repositioning still run.
        foreach (var item in mFloatMessages)
        {
            if (!mAppearItems.Contains(item))
            {
                // Data first, then Reset to restart the item, then appending makes it the newest.
                item.RefreshUserData(userData);
                item.Reset();
                mAppearItems.Add(item);
                break;
            }
        }
        if (!string.IsNullOrEmpty(mAddMessageSound))
            InstanceService<AudioService>.Instance.PlayOnce(mAddMessageSound, false);
        RefreshFloatMessagesPosition();
    }

    public void EnableMessage(bool isEnable)
    {
        foreach (var item in mFloatMessages)
        {
            // Unity's SendMessage calls EnableMessage on every script attached to each panel, such
            // as the user component.
            item.gameObject.SendMessage("EnableMessage", isEnable);
        }
    }

    /// <summary>
    /// 马上让消息全部隐藏
    /// </summary>
    public void DisappearImmediately()
    {
        // Covers the whole pool, not only the items now showing.
        for (int i = 0; i < mFloatMessages.Count; i++)
        {
            mFloatMessages[i].DisappearImmediately();
        }
    }

    /// <summary>
    /// Orders items by Timer ascending, with timers of 0 or less sorted last. Example: timers 3, 0
    /// and 1 sort as 1, 3, 0.
    /// </summary>
    public class FloatMessageComparer : System.Collections.Generic.IComparer<FloatMessageItem>
    {
        public int Compare(FloatMessageItem  x, FloatMessageItem  y)
        {
            float xx = x.Timer <= 0 ? float.MaxValue : x.Timer;
            float yy = y.Timer <= 0 ? float.MaxValue : y.Timer;
            return xx.CompareTo(yy);
        }

    }
}

}
