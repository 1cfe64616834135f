/*
 * Ties an experience bar animation to a monster list entry and re-raises the bar's level-up and
 * finish events with this object and the entry. A bar is attached through SetEffectUI and released
 * when it finishes, after which another bar can be attached.
 */
using Cyterix;
using UnityEngine;

public class MonsterUIUseExpEffectData : MonsterUIEffectData
{
	#region 宣告類別

	public delegate void OnPlayLevelUpFunPtr(MonsterUIUseExpEffectData monsterUIEffectData, MonsterTrainListItemComp listItem);
    public delegate void OnPlayBarRunAnimFinishFunPtr(MonsterUIUseExpEffectData monsterUIEffectData, MonsterTrainListItemComp listItem);

	#endregion


	#region 宣告事件

    public OnPlayLevelUpFunPtr OnPlayLevelUp;

    public OnPlayBarRunAnimFinishFunPtr OnPlayBarRunAnimFinish;

	#endregion

	#region 宣告私有參數
	#endregion

	#region 宣告私有類別

	private BarRunEffectComp mBarRunEffectComp;

	#endregion

	#region 宣告共用屬性
	public BarRunEffectComp BarRunEffectComp
	{
		get { return mBarRunEffectComp; }
	}

	public override bool IsPlayingEffect
	{
		// With no bar attached, the effect counts as not playing.
		get { return mBarRunEffectComp != null ? mBarRunEffectComp.IsRun : false; }
	}
	#endregion

	#region 宣告共用方法

	public void SetEffectUI(MonsterTrainListItemComp listItem, UIPlayFinishComp comp, BarRunEffectComp barRunEffectComp = null)
	{
		base.SetEffectUI(listItem, comp);

        // A bar is taken only when none is held, so repeated calls do not subscribe the handlers
        // twice.
        if (mBarRunEffectComp == null && barRunEffectComp != null)
        {
            mBarRunEffectComp = barRunEffectComp;
            mBarRunEffectComp.OnLevelUp += OnLevelUp;
            mBarRunEffectComp.OnPlayFinish += OnPlayFinish;
        }
	}
	#endregion


	#region 宣告私有方法

	private void OnLevelUp(UIPlayFinishComp comp)
	{
        if (OnPlayLevelUp != null)
        {
            OnPlayLevelUp(this, mListItem);
        }
	}

	/// <summary>
	/// Both handlers are removed and the bar is dropped before PlayAnimFinish and the finish
	/// callback run.
	/// </summary>
	private void OnPlayFinish(UIPlayFinishComp comp)
    {
        mBarRunEffectComp.OnPlayFinish -= OnPlayFinish;

        mBarRunEffectComp.OnLevelUp -= OnLevelUp;

        mBarRunEffectComp = null;

        // 發送播放結束
        comp.PlayAnimFinish();

        if (OnPlayBarRunAnimFinish != null)
		{
            OnPlayBarRunAnimFinish(this, mListItem);
		}
	}

	#endregion


	#region 宣告事件處理程序

	/// <summary>
	/// 怪物有升級時會觸發，因為會延後一點點出現訊息，因此必須會在這邊註銷事件
	/// </summary>
	public void RemoveOnLevelUpEvent()
	{
		// Must be called while a bar is attached; OnPlayFinish clears the field.
		mBarRunEffectComp.OnLevelUp -= OnLevelUp;
	}
	#endregion
}
