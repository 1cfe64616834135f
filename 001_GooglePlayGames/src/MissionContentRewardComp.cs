/*
 * Shows one mission reward as an icon with an optional count. SetRewrdInfo looks the reward up
 * through RewardService by type and ref_id, and changes nothing when that lookup returns null.
 * Pet, m_chase and mb_tame rewards get a pet icon with the count hidden, and every other type gets
 * an item icon with its count. Reset closes the icon and blanks the count text.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// 應采獎勵元件
/// </summary>
class MissionContentRewardComp : CyterixComponent 
{
    /// <summary>
    /// 獎勵
    /// </summary>
    RewardInfo mRewardInfo;
    /// <summary>
    /// 資訊按鈕
    /// </summary>
    Button mInfoButton;
    /// <summary>
    /// 獎勵數量
    /// </summary>
    EditText mCountText;
    /// <summary>
    /// 圖示管理
    /// </summary>
    IconManage miIconManage;

    protected override void OnConstructor()
    {
        mInfoButton = GetComponent<Button>();
        var item_grid  = mInfoButton.GetChild("MissionRewardItem");
        miIconManage = item_grid.GetComponent<IconManage>();
        mCountText = (EditText)mInfoButton.GetChild("ItemCount_Text");
    }

    /// <summary>
    /// 重置
    /// </summary>
    public void Reset()
    {
        // A null lookup in SetRewrdInfo leaves the earlier display in place, so Reset is the way
        // to clear a reused slot.
        miIconManage.CloseIcon();
        mCountText.Text = string.Empty;
    }

    /// <summary>
    /// 設定獎勵物品訊息
    /// </summary>
    /// <param name="info">獎勵物品</param>
    public void SetRewrdInfo(RewardInfo info)
    {       
        mRewardInfo = info;
        IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(mRewardInfo.type, mRewardInfo.ref_id);
        // When the reward is not found, the previous icon and count stay on screen.
        if (item != null)
        {
            switch (mRewardInfo.type)
            {
                case ItemType.pet: // 寵物
                case ItemType.m_chase:
                case ItemType.mb_tame:
                    miIconManage.SetIconComp(IconType.PetIcon, "MissionReward_Pet_Icon_Event");
                    // These types are assumed to come back from RewardService as pet.row, and the
                    // cast throws otherwise.
                    pet.row pet_row = (pet.row)item;
                    // Icon failures are logged as GUI warnings instead of being thrown, so the
                    // count is still hidden afterwards.
                    try
                    {
                        miIconManage.PetIcon.SetPetInfo(pet_row, false);
                    }
                    catch (System.Exception ex)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.GUI, CyterixDebug.Level.Warning, "MissionContentRewardComp => SetRewrdInfo : Exception Error = " + ex, null, true, false);
                    }
                    mCountText.IsVisible = false;
                    mCountText.Text = string.Empty;
                    break;

                default: // 物品
                    miIconManage.SetIconComp(IconType.ItemIcon, "MissionReward_Item_Icon_Event");
                    try
                    {
                        // Item icons are looked up by the item's own Type and ID, not by the
                        // reward's ref_id.
                        miIconManage.ItemIcon.SetItemIcon(item.Type, item.ID, null);
                    }
                    catch (System.Exception ex)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.GUI, CyterixDebug.Level.Warning, "MissionContentRewardComp => SetRewrdInfo : Exception Error = " + ex, null, true, false);
                    }
                    // The count is shown only when it is positive. A count of 0 still sets the
                    // text to "0" but keeps it hidden.
                    mCountText.IsVisible = mRewardInfo.count > 0;
                    mCountText.Text = mRewardInfo.count.ToString();
                    break;
            }
        }
    }
}
