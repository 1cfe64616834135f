/*
 * Fills one row of a battle friend list from the record that the list's refresh callback passes
 * in, and sends that record to the battle content service when the row's select button is clicked.
 * The refresh hook and click handler are wired at construction. The stored record is what a click
 * sends, and it holds null until the first refresh that carries data.
 */
using UnityEngine;

using Cyterix;


public class BattleFriendListItemComp : CyterixComponent
{
    private Image mLeaderIcon;
    private EditText mInfoText;
    private Button mSelectButton;

    private PlayerFriendService.playerFriendBasicInfo mBattleFriendBasicInfo;

    public BattleFriendListItemComp()
    {

    }

    protected override void OnConstructor()
    {
        BaseUI ui = base.GetComponent<BaseUI>();

        ListItem listItem = base.GetComponent<ListItem>();
        // Without a ListItem the row is never refreshed, so its text, icon and record stay unset.
        if(listItem != null)
        {
            listItem.OnRefreshData = OnRefreshData;
        }

        mInfoText = (EditText)ui.GetChild("bg/InfoText");
        mLeaderIcon = (Image)ui.GetChild("bg/LeaderIcon");
        mSelectButton = (Button)ui.GetChild("bg/Select_Btn");
        mSelectButton.OnMouseClick = OnSelectBtnClick;
    }

    void OnRefreshData(object userData)
    {
        if (userData == null)
        {
            return;
        }

        // A direct cast, so userData of any other type throws here instead of being skipped.
        PlayerFriendService.playerFriendBasicInfo info = (PlayerFriendService.playerFriendBasicInfo)userData;
        if (info != null)
        {
            mBattleFriendBasicInfo = info;

            // The select button is hidden for entries that cannot be picked as battle friends.
            mSelectButton.IsVisible = mBattleFriendBasicInfo.canBeBattleFriend;
            // For example, account 1001 at level 12 with nickname abc gives "1001 , LV: 12,abc". A
            // stranger or friend suffix is then appended below.
            mInfoText.Text = mBattleFriendBasicInfo.account_id.ToString() + " , LV: " + mBattleFriendBasicInfo.player_level + "," + mBattleFriendBasicInfo.nickname;

            pet.row leaderPetRow = InstanceService<PetService>.Instance.GetPetTableRow(mBattleFriendBasicInfo.leader_pet.pet_id);
            // The icon name is built from the leader pet's table row (its element and model id)
            // with a fixed third argument of 1.
            mLeaderIcon.TextureName = NameConvention.GetPetIconName(leaderPetRow.element, leaderPetRow.model_id, 1);

            if (mBattleFriendBasicInfo.is_stranger)
            {
                mInfoText.Text += " , is_stranger ";
            }
            else
            {
                mInfoText.Text += " , is_friend";
            }
        }
    }

    void OnSelectBtnClick(Button button)
    {
        InstanceService<BattleContentService>.Instance.SelectBattleFriend(mBattleFriendBasicInfo);
    }
}
