/*
 * Fills a pet icon grid from a player pet row, a pet table row or a mission enemy, and each path
 * ends in SetPetIconUIInfo, which sets the head texture, race, element, lock, star and grade
 * displays. If the head texture is already loaded it is shown at once. Otherwise a fixed texture
 * name is set, and a short timer makes OnUpdate request the image from PetService. That request
 * calls back SetPetIcon, which applies the texture only if the icon still shows the model it was
 * requested for.
 */
using Cyterix;
using UnityEngine;


public class PetIconComp : AdvanceComponent
{
    private Image mPetHeadImage;
    private bool mIsUseBigImage;
    private Image mRaceImage;
    private Image mGridImage;
    private EditText mLvText;
    private EditText mGradText;
    private PetStarComp mPetStarComp;
    /// <summary>
    /// Bundle name of the model currently shown; SetPetIcon compares each callback's file against
    /// it.
    /// </summary>
    private string mLoadAssetBundleName = string.Empty;
    private int mCurrentPetModelID;
    /// <summary>
    /// Positive while a deferred image request is pending; counted down in OnUpdate.
    /// </summary>
    private float mSetPetIconTimer;

    public bool IsVisible
    {
        get
        { return (mGridImage != null) && mGridImage.IsVisible; }
        set
        {
            if (mGridImage == null)
            {
                return;
            }
            mGridImage.IsVisible = value;
        }
    }

    protected override void OnConstructor()
    {
        mGridImage = GetComponent<Image>();
        if (mGridImage != null)
        {
            mIsUseBigImage = mGridImage.GetCustomProperty<bool>("IsUseBigImage");
            mRaceImage = (Image)mGridImage.GetChild("PetRace_Image");
            mPetHeadImage = (Image)mGridImage.GetChild("Pet_Image");
            mLvText = (EditText)mGridImage.GetChild("Lv_EditText");
            mGradText = (EditText)mGridImage.GetChild("Grade_Text");
            BaseUI petStar = mGridImage.GetChild("PetStar");
            if (petStar != null)
            {
                mPetStarComp = petStar.GetComponent<PetStarComp>();
            }
        }
    }
    
    public void SetPetInfo(player_pet.row playerPetRow, int level = 0)
    {
        if (playerPetRow == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.PetLogic, CyterixDebug.Level.Error, "PetIconComp => SetPetInfo : playerPetRow is Null!!! ");
            return;
        }
        // A positive level argument overrides the row's level. The lock state is shown only for
        // the logged-in account's own pets; other pets pass 0.
        level = level > 0 ? level : playerPetRow.level;
        SetPetIconWithLevelUIInfo(playerPetRow.pet_id, playerPetRow.star_level, level, playerPetRow.account_id == InstanceService<SmartFoxService>.Instance.AccountId ? playerPetRow.is_lock : 0);
    }

    public void SetPetInfo(pet.row petRow, bool isDark = false)
    {
        if (petRow == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.PetLogic, CyterixDebug.Level.Error, "PetIconComp => SetPetInfo : playerPetRow is Null!!! ");
            return;
        }

        // Icons filled from the pet table get one star and no lock, and their level text is not
        // updated.
        SetPetIconUIInfo(GetPetHeadTextureName(petRow.model_id), petRow.race, petRow.element, 1, petRow.Grade, petRow.model_id, 0, isDark);
    }

    public void SetPetInfo(MissionEnemyData.EnemyInfo enemyInfo)
    {
        SetPetIconWithLevelUIInfo(enemyInfo.petId, enemyInfo.star, enemyInfo.level);
    }

    public void PetIconDarken(bool isDarken)
    {
        GuiState state = isDarken ? GuiState.disable : GuiState.normal;
        mPetHeadImage.PlayEffectAnimation(state);
    }

    public void PetIconEffect(GuiState state)
    {
        mPetHeadImage.PlayEffectAnimation(state);
    }

    public void PlayAnimation(GuiState guiState)
    {
        mGridImage.PlayEffectAnimation(guiState);
    }

    private string GetPetHeadTextureName(int model_id)
    {
        return (mIsUseBigImage ? NameConvention.GetPetAllBodyTextureName(model_id) : NameConvention.GetPetHeadTextureName(model_id));
    }

    private void SetPetIconUIInfo(string headTextureName, Race race, Element element, int star, GradeType grade, int modelID, int is_lock, bool isDark = false)
    {
        mLoadAssetBundleName = NameConvention.GetPetFileName(modelID);
        mCurrentPetModelID = modelID;

        headTextureName = GetPetHeadTextureName(mCurrentPetModelID);
        Object res = InstanceService<ResourceGroupService>.Instance.GetLoadedResource(ResourceGroupService.ResourceGroup.PetTextures, headTextureName);
        if (res != null)
        {
            SetPetIcon(res, ResourceGroupService.ResourceGroup.PetTextures, mLoadAssetBundleName);
        }
        else
        {
            mSetPetIconTimer = 0.01f;
            mPetHeadImage.TextureName = mIsUseBigImage ? "mon_000" : "mon_000_head";
        }

        if (mRaceImage != null)
        {
            // Race values map onto consecutive GUI states starting at earth, so race 1 plays earth
            // and race 2 plays the state after it.
            mRaceImage.PlayEffectAnimation((GuiState)((int)GuiState.earth + (int)race - 1));
        }
        // Element picks a state counted from water, and a dark icon shifts it by ten, so element 2
        // when dark plays water + 12.
        mGridImage.PlayEffectAnimation((GuiState)((int)GuiState.water + (int)element + CyterixConvert.ToInt(isDark) * 10));
        // is_lock is added to notLocked, so 0 plays notLocked and 1 plays the next state.
        mGridImage.PlayEffectAnimation((GuiState)((int)GuiState.notLocked + is_lock));
        
        if (mPetStarComp != null)
        {
            mPetStarComp.SetStar(star, mGridImage.RatioScale);
        }

        if (mGradText != null)
        {
            mGradText.Text = grade.ToString();
        }
    }

    protected override void OnUpdate(float dt)
    {
        // The countdown runs only while the head image is visible, so a hidden icon defers its
        // request. Once the timer drops below zero the request is made a single time, because the
        // negative timer then fails this check.
        if (mPetHeadImage != null && mPetHeadImage.IsVisible && mSetPetIconTimer > 0)
        {
            mSetPetIconTimer -= dt;
            if (mSetPetIconTimer < 0)
            {
                InstanceService<PetService>.Instance.CreatePetImage(mPetHeadImage, mCurrentPetModelID, mIsUseBigImage, SetPetIcon);
            }
        }
    }

    private void SetPetIconWithLevelUIInfo(int petId, int star, int level, int is_lock = 0)
    {
        pet.row petRow = InstanceService<PetService>.Instance.GetPetTableRow(petId);
        if (petRow == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.PetLogic, CyterixDebug.Level.Error, "PetIconComp => SetPetIconWithLevelUIInfo : playerPetRow is Null!!! ");
            return;
        }
        SetPetIconUIInfo(GetPetHeadTextureName(petRow.model_id), petRow.race, petRow.element, star, petRow.Grade, petRow.model_id, is_lock);
        if (mLvText != null)
        {
            mLvText.Text = level.ToString();
        }
    }

    private void SetPetIcon(Object res, ResourceGroupService.ResourceGroup group, string file)
    {
        // Comparing the file to the current bundle name stops a late callback for a model the icon
        // no longer shows from overwriting the texture.
        if(mLoadAssetBundleName.Equals(file))
            mPetHeadImage.TextureName = GetPetHeadTextureName(mCurrentPetModelID);
    }
}
