/*
 * Shows the player's currencies and two capped resources, the capped ones as "current / max" with
 * an effect at the cap. It refreshes on PlayerDataService's resource-update event. On a visibility
 * change it also refreshes while BackpackUIComp.IsFirst is true, then clears the flag. Whenever
 * the panel becomes visible it hides the waiting message that BackpackUIComp.ChangePage showed.
 */
using Cyterix;
using UnityEngine;

    public class CoinResourceUIComp : CyterixComponent
    {
        private BaseUI mBaseUI;                         // 背包
        private EditText mGemInfoEditText;              // Gem
        private EditText mCoinInfoEditText;             // Coin
        private EditText mArenaCoinInfoEditText;        // 勇者幣
        private EditText mFriendPointEditText;          // 友情點數
        private EditText mActionPointEditText;          // 行動力
        private EditText mArenaPointEditText;           // 競技場點數

		private EditText mRaidsTicketEditText;			// 遺跡憑票
		private EditText mGashaponTicketEditText;		// 轉蛋券
		
		private BackpackUIComp mBackpackUIComp;

		protected override void OnConstructor()
        {
            mBaseUI = GetComponent<BaseUI>();
            mBaseUI.OnVisibleChange = OnCoinResourceVisibleChange;

            // 登入訊息
            mCoinInfoEditText = mBaseUI.GetChild("Coin") as EditText;
            mGemInfoEditText = mBaseUI.GetChild("Gem_Image/Gem") as EditText;
            mArenaCoinInfoEditText = mBaseUI.GetChild("ArenaCoin_Image/ArenaCoin") as EditText;
            mFriendPointEditText = mBaseUI.GetChild("FriendPoint_Image/FriendPoint") as EditText;
			mRaidsTicketEditText = mBaseUI.GetChild("Radis_Image/Radis") as EditText;
			mGashaponTicketEditText = mBaseUI.GetChild("Gashapon_Image/Gashapon") as EditText;
            mActionPointEditText = mBaseUI.GetChild("ActionPoint_Image/ActionPoint") as EditText;
            mArenaPointEditText = mBaseUI.GetChild("ArenaPoint_Image/ArenaPoint") as EditText;

			// The backpack component is found above this panel so the visibility handler can read
			// and clear its IsFirst flag.
			mBackpackUIComp = mBaseUI.GetComponentInParent<BackpackUIComp>();

			// Subscribed for the life of the component; removed in _OnDestroy.
			InstanceService<PlayerDataService>.Instance.OnPlayerResourceUpdate += OnPlayerResourceUpdate;
		}

		/// <summary>
		/// 設定Coin Resource
		/// </summary>
		private void SettingCoinResource()
		{
			UpdateCoinInfo(ResourceType.gem, mGemInfoEditText);
			UpdateCoinInfo(ResourceType.coin, mCoinInfoEditText);
			UpdateCoinInfo(ResourceType.arena_coin, mArenaCoinInfoEditText);
			UpdateCoinInfo(ResourceType.friend_point, mFriendPointEditText);
			UpdateCoinInfo(ResourceType.gashapon_ticket, mGashaponTicketEditText);
			UpdateCoinInfo(ResourceType.raids_ticket, mRaidsTicketEditText);

			// The action point cap comes from the level table row for the player's level. The
			// arena ticket cap comes from ResourceService.
			int playerLevel = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel;
			level.row levelRow = InstanceService<PlayerDataService>.Instance.GetLevelData(playerLevel);
			UpdateResourceInfo(ResourceType.action_point, levelRow.max_ap, mActionPointEditText);
			UpdateResourceInfo(ResourceType.arena_ticket, InstanceService<ResourceService>.Instance.GetResourceMaxCount(ResourceType.arena_ticket), mArenaPointEditText);
		}

		private void UpdateCoinInfo(ResourceType resourceType, EditText resourceEditText)
		{
			// ResourceService writes the count into the given text itself.
			InstanceService<ResourceService>.Instance.SetResourceCount(resourceEditText, resourceType);
		}

		private void UpdateResourceInfo(ResourceType resourceType, int levelMaxResourceCount, EditText resourceEditText)
        {
            int current = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(resourceType);
            // The value is cast to int before comparing. For example, 50 against a cap of 50 plays
            // effect_0 and reads "50 / 50", while 30 plays effect_1 and reads "30 / 50".
            if (current >= levelMaxResourceCount)
            {
                resourceEditText.PlayEffectAnimation(GuiState.effect_0);
            }
            else
            {
                resourceEditText.PlayEffectAnimation(GuiState.effect_1);
            }
            resourceEditText.Text = current.ToString() + " / " + levelMaxResourceCount.ToString();
        }

		/// <summary>
		/// 更新Coin Resource
		/// </summary>
		/// <param name="ui"></param>
		/// <param name="isVisible"></param>
		private void OnCoinResourceVisibleChange(BaseUI ui, bool isVisible)
		{
			// BackpackUIComp sets this flag to true each time the backpack becomes visible. So the
			// first coin panel visibility change after each reopen refreshes once, and clearing
			// the flag here also affects BackpackUIComp's reload check.
			if (mBackpackUIComp.IsFirst)
			{
				mBackpackUIComp.IsFirst = false;
				SettingCoinResource();
			}

			// Ends the waiting message from ChangePage, since the coin page has no item load to
			// call ChangeCurrentPage.
			if (isVisible)
			{
				InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
			}
		}

		private void OnPlayerResourceUpdate()
		{
			SettingCoinResource();
		}

		protected override void _OnDestroy()
		{
			// During teardown the service may already be gone, so the handler is removed only
			// while it exists.
			if (!InstanceService<PlayerDataService>.IsNull())
				InstanceService<PlayerDataService>.Instance.OnPlayerResourceUpdate -= OnPlayerResourceUpdate;
		}
	}
