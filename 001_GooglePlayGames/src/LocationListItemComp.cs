/*
 * Fills a location list entry from its userData by runtime type. A mission row shows its name and
 * place image, or for elite missions its boss pet image, which loads asynchronously. A string is a
 * gashapon store name, and a shop_store row shows its localised text. Any other type leaves the
 * entry unchanged.
 */
using UnityEngine;
using Cyterix;

public class LocationListItemComp : CyterixComponent
{
    #region Var
    private EditText mMissionNameEditText;
    private Image mLocationImage;
    private ListItem mListItem;
    private mission.row missionRow;
    private string mLoadAssetBundleName = string.Empty;
    #endregion
    #region Functions
    protected override void OnConstructor()
    {
        BaseUI mUI = GetComponent<BaseUI>();
        mListItem = GetComponent<ListItem>();
        mMissionNameEditText = (EditText)mUI.GetChild("MissionName_EditText");
        mLocationImage = (Image)mUI.GetChild("Location_Button/Location_Image");
        mListItem.OnRefreshData = OnRefreshData;
    }

    private void OnRefreshData(object userData)
    {
        // Resetting the expected file name first means a pet load still pending for this entry's
        // previous data no longer matches in SetPetIcon.
        mLoadAssetBundleName = string.Empty;
        if (userData == null) { return; }

        if (userData is mission.row)
        {
            missionRow = (mission.row)userData;
            if (missionRow.mission_type == MissionType.ELITE)//菁英
            {
                mLoadAssetBundleName = NameConvention.GetPetFileName(missionRow.BossPetRow.model_id);
                // The image stays in its Normal state while the pet texture loads and switches to
                // Focus once it is applied. Non-elite places use Active.
                mLocationImage.PlayEffectAnimation(GuiState.Normal);
                InstanceService<PetService>.Instance.CreatePetImage(mLocationImage, missionRow.BossPetRow.model_id, true, SetPetIcon);
            }
            else
            { mLocationImage.TextureName = missionRow.PlaceImage; mLocationImage.PlayEffectAnimation(GuiState.Active); }
            mMissionNameEditText.Text = missionRow.Name;
        }
        else if (userData is string)// 轉蛋
        {
            string gashaponStores = (string)userData;
            mMissionNameEditText.Text = gashaponStores;
            mLocationImage.TextureName = "i_summon00_01";
            mLocationImage.PlayEffectAnimation(GuiState.Active);
        }
        else if (userData is shop_store.row)// shop_store
        {
            shop_store.row shopStores = (shop_store.row)userData;
            mMissionNameEditText.Text = Singleton<TextService>.Instance.GetText(shopStores.text);
            mLocationImage.TextureName = "i_shop00_01";
            mLocationImage.PlayEffectAnimation(GuiState.Active);
        }
    }

    private void SetPetIcon(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
    {
        // Only the load whose file matches the latest requested pet is applied; results from
        // earlier loads are dropped.
        if (mLoadAssetBundleName.Equals(file))
        {
            mLocationImage.TextureName = NameConvention.GetPetAllBodyTextureName(missionRow.BossPetRow.model_id);
            mLocationImage.PlayEffectAnimation(GuiState.Focus);
        }
    }
    #endregion
}
