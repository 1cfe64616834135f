/*
 * Fills one arena rank-reward list row. When the owning ListItem refreshes with a rank_reward.row,
 * the row's text goes into Content, and each of its three type/ref_id/value triples goes to one of
 * three reward icons. The sum of what those icons return picks which effect animation the row
 * plays.
 */
using Cyterix;
using UnityEngine;



    class ArenaUIRewardListItemComp : CyterixComponent
    {
        BaseUI mUI;

        EditText mContent;

        ArenaUIRewardIconComp[] mRewardIcons;

        protected override void OnConstructor()
        {
            #region UI初始化

            mUI = GetComponent<BaseUI>();

            ListItem item = mUI.GetComponent<ListItem>();
            if (item != null)
            {
                item.OnRefreshData = OnRefreshData;
            }

            mContent = mUI.GetChild("Content") as EditText;
            // Three icons, Reward_0 to Reward_2, one for each of the three fixed column groups
            // that OnRefreshData reads.
            mRewardIcons = new ArenaUIRewardIconComp[3];
            for (int i = 0; i < 3; ++i)
            {
                BaseUI ui = mUI.GetChild("Reward_" + i);
                mRewardIcons[i] = ui.GetComponent<ArenaUIRewardIconComp>();
            }

            #endregion
        }

        private void OnRefreshData(object userData)
        {
            if (userData == null)
            {
                return;
            }

            #region 刷新Reward_Icon

            rank_reward.row data = userData as rank_reward.row;
            mContent.Text = data.Text;

            int rewardAccounts = 0;
            rewardAccounts += mRewardIcons[0].SetRewardIcon(data.type_0, data.ref_id_0, data.value_0);
            rewardAccounts += mRewardIcons[1].SetRewardIcon(data.type_1, data.ref_id_1, data.value_1);
            rewardAccounts += mRewardIcons[2].SetRewardIcon(data.type_2, data.ref_id_2, data.value_2);
            // If the total is zero, no effect plays. A total of 2 plays effect_0 + 1, the GuiState
            // one step past effect_0.
            if (rewardAccounts > 0)
            {
                mUI.PlayEffectAnimation(GuiState.effect_0 + (rewardAccounts - 1));
            }

            #endregion
        }
    }
