/*
 * Shows the friend pet's head as a button that fires the friend ultra through BattleService. The
 * button starts disabled. It is re-enabled from CanUseFriendUltra when the countdown state
 * changes, or when the battle period changes to anything but UseSkill.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// UI.FriendUltraComp
/// </summary>
public class FriendUltraComp : CyterixComponent
{
    BaseUI mUI;
    Button mFriendHeadBtn;
    Image mHeadImg;
    Image mReadyImg;

    BattlePetComp mPetComp;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mHeadImg = mUI.GetChild("HeadImg") as Image;
        mReadyImg = mUI.GetChild("ready") as Image;
        mFriendHeadBtn = mUI.GetComponent<Button>();
        mFriendHeadBtn.OnMouseClick = OnFriendHeadClick;
        
        mFriendHeadBtn.IsEnable = false;

        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.OnFriendUltraCoundDownStateChangeHandle += OnFriendUltraCoundDownOver;
            InstanceService<BattleService>.Instance.OnAddFriendPetHandle += OnAddFriendPetHandle;
            InstanceService<BattleService>.Instance.OnChangePeriodHandle += OnChangePeriodHandle;
        }

    }
    void OnFriendHeadClick(Button btn)
    {
        // Requires a visible UI as well as the service allowing it. The button is disabled right
        // after use until one of the events enables it again.
        if (mUI.IsVisible && InstanceService<BattleService>.Instance.CanUseFriendUltra)
        {
            InstanceService<BattleService>.Instance.UseFriendUltra();
            mFriendHeadBtn.IsEnable = false;
        }
    }

    void OnFriendUltraCoundDownOver(bool isReady)
    {
        mFriendHeadBtn.IsEnable = InstanceService<BattleService>.Instance.CanUseFriendUltra;
    }

    void OnAddFriendPetHandle(BattlePetComp petComp)
    {
        mPetComp = petComp;
        // A null pet clears the stored pet but leaves the current head image in place.
        if (mPetComp!=null)
        {
            InstanceService<PetService>.Instance.CreatePetImage(mHeadImg, petComp.PetData.PetRow.model_id);
        }
    }

    void OnChangePeriodHandle(BattlePeriodType type)
    {
        if (type != BattlePeriodType.UseSkill)
        {
            mFriendHeadBtn.IsEnable = InstanceService<BattleService>.Instance.CanUseFriendUltra;
        }
    }
}
