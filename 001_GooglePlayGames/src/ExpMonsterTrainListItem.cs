/*
 * Handles using an exp item on a pet in the training list. It checks that items are left and that
 * the pet can still gain exp, records the pet, consumes the item, and then runs a chain of
 * effects. The chain is a jump number, a running exp bar, a level-up effect and a property-up
 * effect. addExpPetData holds a simulated level and exp, with level 0 meaning nothing has been
 * added yet, so repeated uses stack on the pet's real values. The bar effect's callbacks are set
 * by UpdateMonsterExpBarEvent. Level-up then sets OnPlayAnimFinish to ShowPropertyEffect, which
 * swaps in OnPlayProperAnimFinish. The UIStack fields are created on first use and reused
 * afterwards.
 */
using System;
using Cyterix;

/// <summary>
/// 增加經驗值的物品增加經過
/// </summary>
public class ExpMonsterTrainListItem : IMonsterTrainListItem
{
    #region Var
    private UIStack mLevelUpUIStack;
    private UIStack mJumpNumberUIStack;
    private UIStack mPropertyUpUIStack;
    private UIStack mExpRunUIStack;
    #endregion
    #region Functions
    /// <summary>
    /// IMonsterTrainListItem 初始化時執行
    /// </summary>
    public void Refresh(MonsterTrainListItemComp listItem)
    {
        // The level, exp texts and bar are drawn first, before the effect data decides whether
        // they are visible.
        SettingLvMax(listItem);

        if (listItem.MonsterData.uiData != null)
        {
            MonsterUIUseExpEffectData monsterUIUseExpEffectData = (MonsterUIUseExpEffectData)listItem.MonsterData.uiData;
            // While IsPlayingEffect is true, the static bar, texts and level are hidden so only
            // the running bar effect shows. Otherwise they are shown.
            ShowBarEffectUI(listItem, !monsterUIUseExpEffectData.IsPlayingEffect);
            monsterUIUseExpEffectData.RefreshData(listItem);
        }
        else
        {
            ShowBarEffectUI(listItem, true);
        }
    }
    /// <summary>
    /// 當玩家點選IMonsterTrainListItem執行
    /// </summary>
    public void OnSelectMonster(MonsterTrainListItemComp listItem)
    {
        // Nothing happens beyond a warning box when the selected item row has no count left.
        if (listItem.MonsterTrainUIComp.PlayerItemRow.GetCount() <= 0)
        {
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Light, "ExpMonsterTrainListItem => OnSelectMonster : Item Count is not enought");
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(50902, false,
                listItem.MonsterTrainUIComp.PlayerItemRow.Item.Text),
                GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }
        // An addExpPetData.level of 0 means no exp has been queued in this session, so the check
        // uses the pet's real level and exp. Otherwise it checks the accumulated simulated values,
        // so stacking stops once the simulated pet can take no more.
        if (listItem.MonsterData.addExpPetData.level == 0)
        {
            if (!listItem.MonsterData.petData.IsCanAddExp())
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Debug, "ExpMonsterTrainListItem => OnSelectMonster : Pet can't Add Exp");
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(50901, false), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }
        }
        else
        {
            if (!PetData.IsCanAddExp(listItem.MonsterData.addExpPetData.level, listItem.MonsterData.addExpPetData.exp))
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Debug, "ExpMonsterTrainListItem => OnSelectMonster : Pet can't Add Exp");
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(50901, false), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                return;
            }
        }
        // The pet is recorded only once in PetDataList, however many items are used on it.
        if (!listItem.MonsterTrainUIComp.PetDataList.Contains(listItem.MonsterData.petData))
        {
            listItem.MonsterTrainUIComp.PetDataList.Add(listItem.MonsterData.petData);
        }
        // The item is applied to the pet data first and then consumed through PlayerItemService.
        listItem.MonsterData.petData.UseExpBook(listItem.MonsterTrainUIComp.PlayerItemRow);
        InstanceService<PlayerItemService>.Instance.UsePlayerItemFromClient(listItem.MonsterTrainUIComp.PlayerItemRow);
        #region UI
        if (mJumpNumberUIStack == null)
        {
            mJumpNumberUIStack = new UIStack("JumperNumberEffectUI");
        }
        UIPlayFinishComp uiPlayFinish = mJumpNumberUIStack.GetUI();
        JumpNumberEffectComp mLevelUpEffect = uiPlayFinish.GetComponent<JumpNumberEffectComp>();
        // The first affect value of the item's train row is the exp amount. The same value is
        // given to the bar effect and to GetLevel below.
        mLevelUpEffect.PlayAnimation((listItem.MonsterTrainUIComp.PlayerItemRow.Item as item_train.row).Affects[0].Value);

        if (listItem.MonsterData.uiData == null)
        {
            // The effect data is created on the first use and then kept on MonsterData across
            // refreshes and further uses.
            listItem.MonsterData.uiData = new MonsterUIUseExpEffectData();
        }
        MonsterUIUseExpEffectData monsterUIUseExpEffectData = (MonsterUIUseExpEffectData)listItem.MonsterData.uiData;
        monsterUIUseExpEffectData.SetEffectUI(listItem, uiPlayFinish);
        #region 計算 ExpBar
        // On the first use a new bar effect starts, the static bar is hidden, and the effect gets
        // the starting level and exp plus the gain. Uses made while it is still playing only call
        // AddExp on the running effect.
        if (!monsterUIUseExpEffectData.IsPlayingEffect)
        {
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Debug, "ExpMonsterTrainListItem => OnSelectMonster : Start Bar run effect");
            if (mExpRunUIStack == null)
            {
                mExpRunUIStack = new UIStack("ExpProgressBarRunEffectUI");
            }
            uiPlayFinish = mExpRunUIStack.GetUI();
            ShowBarEffectUI(listItem, false);
            BarRunEffectComp barRunEffectComp = uiPlayFinish.GetComponent<BarRunEffectComp>();
            monsterUIUseExpEffectData.SetEffectUI(listItem, uiPlayFinish, barRunEffectComp);
            // The start point follows the level-0 rule: the real pet values on the first use,
            // otherwise the simulated values already advanced by earlier uses.
            if (listItem.MonsterData.addExpPetData.level == 0)
            {
                monsterUIUseExpEffectData.BarRunEffectComp.SetExp(listItem.MonsterData.petData.Level, listItem.MonsterData.petData.Exp,
                                    (listItem.MonsterTrainUIComp.PlayerItemRow.Item as item_train.row).Affects[0].Value);
            }
            else
            {
                monsterUIUseExpEffectData.BarRunEffectComp.SetExp(listItem.MonsterData.addExpPetData.level, listItem.MonsterData.addExpPetData.exp,
                                    (listItem.MonsterTrainUIComp.PlayerItemRow.Item as item_train.row).Affects[0].Value);
            }
            // SetBarEffectUI must run after SetExp. It overwrites addExpPetData with the post-gain
            // values, and running it first would make the effect start from a level and exp that
            // already include this item.
            SetBarEffectUI(listItem);
            // The level-up and finish callbacks are set only when a new bar run starts; later uses
            // reuse them.
            UpdateMonsterExpBarEvent(monsterUIUseExpEffectData, listItem);
        }
        else
        {
            SetBarEffectUI(listItem);
            monsterUIUseExpEffectData.BarRunEffectComp.AddExp((listItem.MonsterTrainUIComp.PlayerItemRow.Item as item_train.row).Affects[0].Value);
        }
        #endregion
        #endregion
    }
    /// <summary>
    /// 當玩家按MonsterTrainListItem後秀道具訊息
    /// </summary>
    public string GetTip(player_item.row player_item_row)
    {
        return string.Format(Singleton<TextService>.Instance.GetText(TextConfig.MonsterTrainUseItemTip),
        player_item_row.Item.Text, player_item_row.count);
    }
    public string GetTitle()
    {
        return Singleton<TextService>.Instance.GetText(TextConfig.SelectMonster);
    }
    public void Destroy()
    {
    }
    public void OnUseItemFinished(MonsterTrainListItemComp listItem)
    {
    }
    #endregion
    #region Event
    /// <summary>
    /// 當 OnPlayBarRunAnim 播放完會觸發的事件
    /// </summary>
    private void OnPlayBarRunAnimFinish(MonsterUIUseExpEffectData monsterUIUseExpEffectData, MonsterTrainListItemComp listItem)
    {
        // When the bar run ends, the static bar comes back and is redrawn from the simulated
        // values.
        ShowBarEffectUI(listItem, true);
        SettingLvMax(listItem);
    }
    // pet level up
    private void OnPlayLevelUp(MonsterUIUseExpEffectData monsterUIUseExpEffectData, MonsterTrainListItemComp listItem)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Debug, "ExpMonsterTrainListItem => OnPlayLevelUp : Receive UpdateMonsterExpBarEvent, Start Show Level Up");
        if (mLevelUpUIStack == null)
        {
            mLevelUpUIStack = new UIStack("LevelUpEffectUI");
        }
        // The level-up effect UI is taken from its own stack and tied to this list item through
        // SetEffectUI.
        UIPlayFinishComp uiPlayFinish = mLevelUpUIStack.GetUI();
        monsterUIUseExpEffectData.SetEffectUI(listItem, uiPlayFinish);
        BaseUI playFinishUI = uiPlayFinish.GetComponent<BaseUI>();
        playFinishUI.PlayEffectAnimation(GuiState.Normal);
        // Sets OnPlayAnimFinish so the property-up effect follows when the level-up animation
        // ends.
        UpdateMonsterLevelUpEvent(monsterUIUseExpEffectData);
    }
    /// <summary>
    /// Pet 升等後顯示屬性增加
    /// </summary>
    private void ShowPropertyEffect(MonsterUIEffectData monsterUIEffectData, MonsterTrainListItemComp listItem)
    {
        // If the list item's effect data has been cleared meanwhile, no property effect is shown.
        if (listItem.MonsterData.uiData == null)
        {
            return;
        }
        // OnPlayAnimFinish must be cleared here, because UpdateMonsterPropertyEvent only sets its
        // handler when the field is null. Otherwise ShowPropertyEffect would stay set and run
        // again.
        monsterUIEffectData.OnPlayAnimFinish = null;
        if (mPropertyUpUIStack == null)
        {
            mPropertyUpUIStack = new UIStack("PropertyUpEffectUI");
        }
        UIPlayFinishComp uiPlayFinish = mPropertyUpUIStack.GetUI();
        MonsterUIUseExpEffectData monsterUIUseExpEffectData = (MonsterUIUseExpEffectData)listItem.MonsterData.uiData;
        monsterUIUseExpEffectData.SetEffectUI(listItem, uiPlayFinish);
        BaseUI propertyUpUI = uiPlayFinish.GetComponent<BaseUI>();
        propertyUpUI.PlayEffectAnimation(GuiState.Normal);

        UpdateMonsterPropertyEvent(monsterUIUseExpEffectData);
    }
    /// <summary>
    /// 當屬性動畫播放完後，清除 monsterUIUseExpEffectData events
    /// </summary>
    private void OnPlayProperAnimFinish(MonsterUIEffectData monsterUIEffectData, MonsterTrainListItemComp listItem)
    {
        MonsterUIUseExpEffectData monsterUIUseExpEffectData = (MonsterUIUseExpEffectData)monsterUIEffectData;
        // The handler removes itself, leaving OnPlayAnimFinish without it until the next level-up
        // sets a handler again.
        monsterUIUseExpEffectData.OnPlayAnimFinish -= OnPlayProperAnimFinish;
    }
    #endregion
    #region UI
    /// <summary>
    /// 更新 MonsterUseExp 的事件
    /// </summary>
    private void UpdateMonsterExpBarEvent(MonsterUIUseExpEffectData monsterUIUseExpEffectData, MonsterTrainListItemComp listItem)
    {
        monsterUIUseExpEffectData.OnPlayLevelUp = OnPlayLevelUp;
        monsterUIUseExpEffectData.OnPlayBarRunAnimFinish = OnPlayBarRunAnimFinish;
    }
    /// <summary>
    /// 更新 MonsterUseExp 後 LevelUp 的事件
    /// </summary>
    private void UpdateMonsterLevelUpEvent(MonsterUIUseExpEffectData monsterUIUseExpEffectData)
    {
        monsterUIUseExpEffectData.OnPlayAnimFinish = ShowPropertyEffect;
    }
    /// <summary>
    /// 更新 MonsterUseExp => LevelUp 後的秀出屬性增加的事件
    /// </summary>
    private void UpdateMonsterPropertyEvent(MonsterUIUseExpEffectData monsterUIUseExpEffectData)
    {
        // Assigns only when empty, so a handler that is already set is not replaced.
        if (monsterUIUseExpEffectData.OnPlayAnimFinish == null)
        {
            monsterUIUseExpEffectData.OnPlayAnimFinish = OnPlayProperAnimFinish;
        }
    }
    /// <summary>
    /// 是否顯示 Bar Effect
    /// </summary>
    /// <param name="isShow">是否顯示</param>
    private void ShowBarEffectUI(MonsterTrainListItemComp listItem, bool isShow)
    {
        // The bar, both exp texts and the level text are always toggled together.
        listItem.ExpProgressBar.IsVisible = isShow;
        listItem.CustomText[0].IsVisible = isShow;
        listItem.CustomText[1].IsVisible = isShow;
        listItem.LvText.IsVisible = isShow;
    }
    /// <summary>
    /// 計算 PetExpBar UI
    /// </summary>
    private void SetBarEffectUI(MonsterTrainListItemComp listItem)
    {
        int exp = 0;
        int level = 0;
        // The gain is applied to the real values on the first use and to the simulated values
        // afterwards. The resulting level and exp from GetLevel become the new simulated state.
        if (listItem.MonsterData.addExpPetData.level == 0)
        {
            PetData.GetLevel(listItem.MonsterData.petData.Level, listItem.MonsterData.petData.Exp, out level, out exp,
                (listItem.MonsterTrainUIComp.PlayerItemRow.Item as item_train.row).Affects[0].Value);
        }
        else
        {
            PetData.GetLevel(listItem.MonsterData.addExpPetData.level, listItem.MonsterData.addExpPetData.exp, out level, out exp,
                (listItem.MonsterTrainUIComp.PlayerItemRow.Item as item_train.row).Affects[0].Value);
        }
        listItem.MonsterData.addExpPetData.level = level;
        listItem.MonsterData.addExpPetData.exp = exp;
        // maxExp is the need_exp of the new level's table row, so the bar's denominator follows
        // level-ups.
        listItem.MonsterData.addExpPetData.maxExp = InstanceService<PetService>.Instance.GetPetLevelTableRow(level).need_exp;
        SettingLvMax(listItem);
    }
    /// <summary>
    /// 顯示 UI Lv Max
    /// </summary>
    private void SettingLvMax(MonsterTrainListItemComp listItem)
    {
        // =====ExpBar Setting
        int level = 0;
        int nowHasExp = 0;
        int maxExp = 0;
        // The same level-0 rule picks between the pet's real values and the simulated ones.
        if (listItem.MonsterData.addExpPetData.level == 0)
        {
            level = listItem.MonsterData.petData.Level;
            nowHasExp = listItem.MonsterData.petData.Exp;
            maxExp = listItem.MonsterData.petData.MaxExp;
        }
        else
        {
            level = listItem.MonsterData.addExpPetData.level;
            nowHasExp = listItem.MonsterData.addExpPetData.exp;
            maxExp = listItem.MonsterData.addExpPetData.maxExp;
        }

        listItem.SetUpLvMaxUIFormExpBar(level, nowHasExp, listItem.MonsterData);

        // At or above the maximum level, the bar is full and the texts read "Max" and nothing,
        // whatever the exp is.
        if (level >= InstanceService<PetService>.Instance.GetPetMaxLevel())// 最高等
        {
            listItem.ExpProgressBar.Percent = 1;
            listItem.CustomText[0].Text = "Max";
            listItem.CustomText[1].Text = string.Empty;
        }
        else
        {
            listItem.CustomText[0].Text = nowHasExp.ToString();
            listItem.CustomText[1].Text = "/  " + maxExp;
            // Guards against dividing by zero; with maxExp 0 the bar keeps its previous percent.
            // Example: nowHasExp 30 and maxExp 120 give the texts "30" and "/  120" and a percent
            // of 0.25.
            if (maxExp > 0)
            {
                listItem.ExpProgressBar.Percent = nowHasExp / (float)maxExp;
            }
        }

        listItem.LvText.Text = level.ToString();
    }
    #endregion
}
