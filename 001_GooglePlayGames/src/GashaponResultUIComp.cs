/*
 * Shows the outcome of a gashapon draw, either as one large result on panel 10 with a spawned
 * reward effect or as a grid of up to eleven result buttons, and plays the reveal animations and
 * sounds in sequence. Showing the UI fires OnVisibleChange, which locks the buttons, resets the
 * effect queue and fills the panels from GashaponMainUIComp's result list through
 * OnUpdateGashaponResult and SetResultButton. In skip mode the panel effects play at once;
 * otherwise they are queued in mEffectList and played by OnUpdate when mNoneSkipEffectCountdown
 * runs out. A second countdown, mCountdown, later stops the good-draw audio and re-enables the
 * buttons. Animation-finish callbacks chain the line animation, the grade sound and the
 * single-result sound.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Cyterix;

/// <summary>
/// GashaponResultUIComp : This is the result UI for Gashapon.
/// </summary>
class GashaponResultUIComp : AdvanceComponent
{
    //Data
    private const int  mMaxResultField                  = 11;
    /// <summary>
    /// Texture loaded in place of a pet's body texture when LoadPetResources reports failure.
    /// </summary>
    private const string mDefaultPetIconImageName       = "mon_000";
    //UI control
    private BaseUI       mUi;
    //Bottom
    private Image        mPlayerResourceIcon_Image;
    private EditText     mPlayerResourceCount_Text;
    //Gashapon button control
   
    private Image           mResourceIcon_Image;
    private EditText        mResourceCount_Text;
    private Image           mTimes_Image;
    //Result control
    private Panel[]         mResultPanelList;
    /// <summary>
    /// The constructor loop reassigns these four on every pass, so afterwards they point at the
    /// children of the last panel (index 10). That is the panel the single-result path fills.
    /// </summary>
    private Image           mIcon_Image;
    private EditText        mItemName_Text;
    private EditText        mOneItemCount_Text;
    private EditText        mGrade_Text;
    private Button          mReturn_Button;
    private Button          mGashaponTimes_Button;
    private Button[]        mGashaponIconButtonList;
    private Image[]         mIsNewList;
    private EditText[]      mItemCountList;

    /// <summary>
    /// Maps a result panel index to the reward shown there, so OnResultButtonPress can find what a
    /// pressed button stands for. Created lazily and cleared when either bottom button is clicked.
    /// </summary>
    private CyterixSTL.Dictionary<int, RewardInfo> mResultInfoList;

    private TipUIComp mTipUIcomp;

    //for result time
    private float       mCountdown                      = -1.0f;
    //noneSkip
    private float       mNoneSkipEffectCountdown        = 0;
    private IconManage[] mIconManages;

    //Action
    private int[][]     mEffectList;

    /// <summary>
    /// One flag per row returned by GetRow (0 to 4). A flag is set when a panel in that row gets
    /// grade or rarity S or A, and cleared when the row's treasure animation plays.
    /// </summary>
    private bool[]      mHasTreasure;

    private GameObject mFxObjFlower;
    private GameObject mFxObjReward;
    private FxComponent mFxComponentReward;

    /// <summary>
    /// Sound chosen for a single result. It plays when panel 10's Icon_Image finishes
    /// Effect_Change_12.
    /// </summary>
    private string      mSoundName;
    /// <summary>
    /// Highest int value of GradeType or Rare seen while filling the grid, reset to 0 on every
    /// fill. It chooses the grade sound in OnPlayAnimationFinish and the one-shot that
    /// StopSoundEffect stops.
    /// </summary>
    private int         mTopResultGradOrRare;

    protected override void OnConstructor()
    {
        //UI
        mUi = GetComponent<BaseUI>();
        mUi.OnPlayAnimationFinish = OnPlayAnimationFinish;
        mPlayerResourceIcon_Image = (Cyterix.Image)mUi.GetChild("BottomBg_Panel/PlayerResourceIcon_Image");
        mPlayerResourceCount_Text = (EditText)mPlayerResourceIcon_Image.GetChild("PlayerResourceCount_Text");
        mReturn_Button = (Cyterix.Button)mUi.GetChild("BottomBg_Panel/Return_Button");
        mReturn_Button.OnMouseClick = OnOKButtonClick;

        //GashaponTimesButton
        mGashaponTimes_Button = (Cyterix.Button)mUi.GetChild("BottomBg_Panel/GashaponTimes_Button");
        mGashaponTimes_Button.OnMouseClick = OnGashaponTimesButtonClick;
        mResourceIcon_Image = (Cyterix.Image)mGashaponTimes_Button.GetChild("ResourceIcon_Image");
        mTimes_Image = (Cyterix.Image)mGashaponTimes_Button.GetChild("Times_Image");
        mResourceCount_Text = (Cyterix.EditText)mGashaponTimes_Button.GetChild("ResourceCount_Text");


        //ResultButtons
        mResultPanelList = new Cyterix.Panel[mMaxResultField];
        mGashaponIconButtonList = new Cyterix.Button[mMaxResultField];
        mIsNewList = new Cyterix.Image[mMaxResultField];
        mItemCountList = new EditText[mMaxResultField];
        mIconManages = new IconManage[mMaxResultField];
        for (int i = 0; i < mMaxResultField; ++i)
        {
            mResultPanelList[i] = (Cyterix.Panel)mUi.GetChild("Result" + (i + 1) + "_Panel");
            mIcon_Image = (Cyterix.Image)mResultPanelList[i].GetChild("ChangeIcon_Image");
            mOneItemCount_Text = (EditText)mResultPanelList[i].GetChild("ChangeIcon_Image/OneItemCount_Text");
            mItemName_Text = (EditText)mResultPanelList[i].GetChild("ChangeIcon_Image/ItemName_Text");
            mGrade_Text = (EditText)mResultPanelList[i].GetChild("ChangeIcon_Image/Grade_Text");

            mGashaponIconButtonList[i] = (Cyterix.Button)mResultPanelList[i].GetChild("Result_Panel/GashaponItem_Button");
            mItemCountList[i] = (EditText)mGashaponIconButtonList[i].GetChild("ItemCount_Text");
            mIsNewList[i] = (Image)mGashaponIconButtonList[i].GetChild("IsNew_Image");

            mIconManages[i] = mGashaponIconButtonList[i].GetComponent<IconManage>();

            // Only the last panel's Icon_Image gets a finish callback, because the single-result
            // sound and reward effect are triggered from that panel.
            if(i == mMaxResultField - 1)
            {
                BaseUI temp = mResultPanelList[i].GetChild("Icon_Image");
                temp.OnPlayAnimationFinish = OnIconImagePlayAnimationFinish;
            }
        }
        BaseUI tipTemp = mUi.GetChild("TipInfo_ProtoTip");
        // When the TipInfo_ProtoTip child is absent, mTipUIcomp stays null.
        if (tipTemp != null)
        {
            mTipUIcomp = tipTemp.GetComponent<TipUIComp>();
        }

        //OnVisiable change
        mUi.OnVisibleChange = OnVisibleChange;

        // Five flags, one for each row value GetRow can return.
        mHasTreasure = new bool[5];
        // Keeps the wallet display current while coin or gem totals change. The same handlers are
        // removed in _OnDestroy.
        InstanceService<PlayerDataService>.Instance.OnUpdateNormalityCoin += UpdatePlayerResource;
        InstanceService<PlayerDataService>.Instance.OnUpdateNormalityGem += UpdatePlayerResource;

        // The flower effect is created only after the asynchronous load completes, so mFxObjFlower
        // can still be null when FxFlowerVisible runs. That method checks for null.
        GameResourceGroupService.Instance.LoadResourceFromUrl(
            AssetBundleType.Resource,
            ResourceGroupService.ResourceGroup.Gug_Common,
            @"p_e_flower_01",
            delegate(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file) 
            {
                mFxObjFlower
                    = InstanceService<FxService>.Instance.CreateFx("p_e_flower_01", "p_e_flower_01", base.transform);
                FxComponent component = mFxObjFlower.GetComponent<FxComponent>();
                component.SetRenderQueue(4502);
                component.Scale(base.transform.localScale.x);
            });
    }

    protected override void _OnDestroy()
    {
        // Unsubscribes only while the player data service still exists, since it may be gone when
        // this component is destroyed.
        if (!InstanceService<PlayerDataService>.IsNull())
            {
                InstanceService<PlayerDataService>.Instance.OnUpdateNormalityCoin -= UpdatePlayerResource;
                InstanceService<PlayerDataService>.Instance.OnUpdateNormalityGem -= UpdatePlayerResource;
            }
    }

    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            FxFlowerVisible(isVisible);

            //button control
            EnableButton(false);
            // A fresh queue on every show keeps effects from an earlier draw from being replayed
            // by OnUpdate.
            mEffectList = new int[14][];
            OnUpdateGashaponResult();

            mUi.PlayEffectAnimation(GuiState.Effect_Change_15);
            // In skip mode the line animation and its sound start at once; otherwise they run
            // through DelayMethod with a delay of 1.
            if (GashaponMainUIComp.Instance.IsSkip)
            {
                PlayLineAnimationAndSound();
            }
            else
            {
                base.DelayMethod(PlayLineAnimationAndSound, 1);
            }
        }
        else
        {
            // Hiding deactivates the reward effect and, through FxObjVisible's default isClean,
            // drops the reference to it. It also hides the flower and stops the grade one-shot
            // chosen from mTopResultGradOrRare.
            FxObjVisible(false);
            FxFlowerVisible(isVisible);
            StopSoundEffect();
        }
    }

    private void PlayLineAnimationAndSound()
    {
        Cyterix.InstanceService<Cyterix.AudioService>.Instance.PlayOnce("ui_act_063", false);

        mUi.PlayEffectAnimation(GuiState.Effect_Change_16);
    }

    private void OnPlayAnimationFinish(GuiState state)
    {
        if (state == GuiState.Effect_Change_16)
        {
            // The grade sound plays only for the grid layout. This is the negation of the
            // single-result test in OnUpdateGashaponResult.
            if (GashaponMainUIComp.Instance.ResultList.Count() != 1
                  || GashaponMainUIComp.Instance.ResultList[0].batch_count.Split(',').Length != 1)
            {
                switch (mTopResultGradOrRare)
                {
                    case (int)GradeType.S:
                        {
                            InstanceService<Cyterix.AudioService>.Instance.PlayOnce("ui_act_067", false);
                            break;
                        }
                    case (int)GradeType.A:
                        {
                            InstanceService<Cyterix.AudioService>.Instance.PlayOnce("ui_act_066", false);
                            break;
                        }
                    default:
                        {
                            InstanceService<Cyterix.AudioService>.Instance.PlayOnce("ui_act_065", false);
                            break;
                        }
                }
            }
            // Effect_Change_17 follows Effect_Change_16 in both layouts.
            mUi.PlayEffectAnimation(Cyterix.GuiState.Effect_Change_17);
        }
    }
    private void OnIconImagePlayAnimationFinish(Cyterix.GuiState state)
    {
        if (state == Cyterix.GuiState.Effect_Change_12)
        {
            // mSoundName was chosen in OnUpdateGashaponResult for the single result. The reward
            // effect kept hidden there is shown now.
            InstanceService<Cyterix.AudioService>.Instance.PlayOnce(mSoundName, false);

            FxObjVisible(true);
        }
    }

    private void CheckPetReachMax()
    {
        // Both branches re-enable the buttons. When RewardService raises the pet-limit flag, its
        // message is shown first.
        if (InstanceService<RewardService>.Instance.ShowPetReachMax)
        {
            InstanceService<RewardService>.Instance.ShowOverMaxResourceMsg();
            EnableButton(true);
        }
        else
        {
            EnableButton(true);
        }
    }

    private void EnableButton( object userdata)
    {
        // userdata must be a boxed bool, or this cast throws.
        bool enable = (bool)userdata;
        mReturn_Button.IsEnable = enable;
        // The draw-again button also stays disabled while a TeachService exists and reports
        // IsLock. The return button follows enable alone.
        mGashaponTimes_Button.IsEnable = (InstanceService<TeachService>.IsNull()
            || !InstanceService<TeachService>.Instance.IsLock) && enable;
    }

    private void OnUpdateGashaponResult()
    {
        // Reset so the grade sound reflects only this draw's grid.
        mTopResultGradOrRare = 0;

        UpdatePlayerResource();
        HideAllButton();
        if (mResultInfoList == null)
        {
            mResultInfoList = new CyterixSTL.Dictionary<int, RewardInfo>();
        }
        int index = 0;
        // The single layout is used only when there is exactly one reward and its batch_count has
        // no comma. For example, one reward with "3" takes this branch, while one reward with
        // "3,4" or two rewards fill the grid.
        if ((GashaponMainUIComp.Instance.ResultList.Count() == 1
                    && GashaponMainUIComp.Instance.ResultList[0].batch_count.Split(',').Length == 1))
        {
            //result is only single item, not table
            string iconTextureName;
            RewardInfo info = GashaponMainUIComp.Instance.ResultList[0];
            string fxName;
            pet.row petRow = null;
            IItem reward = null;
            // For a pet, the effect name comes from its grade lowercased, so GradeType.S gives
            // "p_e_gashapon_s". The sound is chosen by grade: S, then A, then any other grade.
            if (info.type == ItemType.pet)
            {
                petRow = InstanceService<PetService>.Instance.GetPetTableRow(info.ref_id);
                iconTextureName = NameConvention.GetPetAllBodyTextureName(petRow.model_id);
                fxName = @"p_e_gashapon_" + petRow.Grade.ToString().ToLower();
                mSoundName = petRow.Grade == GradeType.S ? "ui_act_067" 
                    : petRow.Grade == GradeType.A ? "ui_act_066" : "ui_act_065";
            }
            else
            {
                // For other rewards, the effect suffix is "h" for Rare.S and "l" otherwise. The
                // sound follows the same split.
                reward = InstanceService<RewardService>.Instance.GetRewardInfo(info.type, info.ref_id);
                fxName = @"p_e_treasure_" + (reward.Rarity == Rare.S ? "h" : "l");
                iconTextureName = reward.Icon;
                mSoundName = @"ui_act_" + (reward.Rarity == Rare.S ? "066" : "065");
            }

            //fx object control
            mFxObjReward = InstanceService<FxService>.Instance.CreateFx(fxName, fxName, base.transform);
            mFxComponentReward = mFxObjReward.GetComponent<FxComponent>();
            mFxComponentReward.Scale(base.transform.localScale.x);
            mFxComponentReward.SetRenderQueue(4502);
            // Child effect objects 1 and 2 get the reward texture on their particle renderers. For
            // pets, this happens in the LoadPetResources callback, with mDefaultPetIconImageName
            // as the fallback.
            ParticleSystemRenderer temp = mFxComponentReward._GameObjects[1].GetComponent<ParticleSystemRenderer>();
            if(temp != null)
            {
                if (info.type == ItemType.pet)
                {
                    InstanceService<PetService>.Instance.LoadPetResources(petRow.model_id, iconTextureName,
                        delegate(bool isSuccess) 
                    {
                        temp.material.mainTexture = InstanceService<TextureService>.Instance
                                                    .LoadResourceTexture(isSuccess ? iconTextureName : mDefaultPetIconImageName);
                    });
                }
                else
                {
                    temp.material.mainTexture = InstanceService<TextureService>.Instance
                                                    .LoadResourceTexture(iconTextureName);
                }
            }

            temp = mFxComponentReward._GameObjects[2].GetComponent<ParticleSystemRenderer>();
            if(temp != null)
            {
                if (info.type == ItemType.pet)
                {
                    InstanceService<PetService>.Instance.LoadPetResources(petRow.model_id, iconTextureName,
                        delegate(bool isSuccess)
                        {
                            temp.material.mainTexture = InstanceService<TextureService>.Instance
                                                        .LoadResourceTexture(isSuccess ? iconTextureName : mDefaultPetIconImageName);
                        });
                }
                else
                {
                    temp.material.mainTexture = InstanceService<TextureService>.Instance.LoadResourceTexture(iconTextureName);
                }
            }

            // The effect starts hidden but its reference is kept (isClean false), so
            // OnIconImagePlayAnimationFinish can show it later.
            FxObjVisible(false, false);
            //result item
            index = 10;                                               //index 10 = mResultPanelList[10] = result panel
            mResultPanelList[index].IsVisible = true;
            // Only panel 10's large display is used; its grid button stays hidden. mIcon_Image and
            // mGrade_Text are panel 10's children, as set up in the constructor loop.
            mGashaponIconButtonList[index].IsVisible = false;
            RewardInfo gashaponReward = GashaponMainUIComp.Instance.ResultList[0];
            mIcon_Image.IsVisible = false;
            mGrade_Text.IsVisible = false;
            if (GashaponMainUIComp.Instance.ResultList[0].type == ItemType.pet)
            {
                mOneItemCount_Text.Text = string.Empty;
                // Skip mode stops the three effect sounds and plays the final panel animation
                // directly, choosing it by whether the pet is new and whether row 4's treasure
                // flag is set.
                if(GashaponMainUIComp.Instance.IsSkip)
                {
                    Cyterix.InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_062");
                    Cyterix.InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_061");
                    Cyterix.InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_060");
                    // A new pet shows child effect objects 3 and 4 through FxNewVisible and is
                    // passed to ViewedNewPet.
                    if (InstanceService<PlayerPetService>.Instance.IsNewPet(gashaponReward.ref_id))
                    {
                        FxNewVisible(true);
                        InstanceService<PlayerPetService>.Instance.ViewedNewPet(gashaponReward.ref_id);

                        if(mHasTreasure[4])
                        {
                            mHasTreasure[4] = false;
                            InstanceService<GameAudioService>.Instance.PlayEffectAudio(AudioEffectType.GoodGashapon, false);
                            mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_27);
                        }
                        else
                        {
                            Cyterix.InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_062");
                            Cyterix.InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_061");
                            Cyterix.InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_060");
                            mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_13);
                        }
                    }
                    else
                    {
                        FxNewVisible(false);
                        if(mHasTreasure[4])
                        {
                            mHasTreasure[4] = false;
                            InstanceService<GameAudioService>.Instance.PlayEffectAudio(AudioEffectType.GoodGashapon, false);
                            mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_33);
                        }
                        else
                        {
                            mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_25);
                        }
                    }
                    // Delay in seconds before the buttons are re-enabled in skip mode.
                    mCountdown = 3.3f;
                    mNoneSkipEffectCountdown = 0;
                }
                else
                {
                    // Non-skip mode queues the panel instead. Slot 1 is used for a new pet, so
                    // OnUpdate plays Effect_Change_13 or 27 (GetRow(10) is row 4). Slot 13 is used
                    // otherwise, which gives Effect_Change_25 or 33.
                    if (InstanceService<PlayerPetService>.Instance.IsNewPet(gashaponReward.ref_id))
                    {
                        FxNewVisible(true);
                        mEffectList[1] = new int[1];
                        mEffectList[1][0] = index;
                        InstanceService<PlayerPetService>.Instance.ViewedNewPet(gashaponReward.ref_id);
                    }
                    else
                    {
                        FxNewVisible(false);
                        mEffectList[13] = new int[1];
                        mEffectList[13][0] = index;
                    }
                    mCountdown = 4.3f;                   //set count down for show effect finish
                    // The queued animation starts after this many seconds.
                    mNoneSkipEffectCountdown = 1.05f;
                }
            }
            else
            {
                // Non-pet single results use Effect_Change_12, or Effect_Change_26 when row 0's
                // treasure flag is set.
                if (GashaponMainUIComp.Instance.IsSkip)
                {
                    InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_062");
                    InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_061");
                    InstanceService<GameAudioService>.Instance.StopEffectAudio("ui_act_060");
                    if (mHasTreasure[0])
                    {
                        mHasTreasure[0] = false;
                        InstanceService<GameAudioService>.Instance.PlayEffectAudio(AudioEffectType.GoodGashapon, false);
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_26);
                    }
                    else
                    {
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_12);
                    }
                    mCountdown = 3.3f;
                    mNoneSkipEffectCountdown = 0;
                }
                else
                {
                    // Queued in slot 0, so OnUpdate plays the same Effect_Change_12 or 26 that
                    // skip mode plays directly.
                    mEffectList[0] = new int[1];
                    mEffectList[0][0] = index;
                    mCountdown = 4.3f;                   //set count down for show effect finish
                    mNoneSkipEffectCountdown = 1.05f;
                }
                mItemName_Text.Text = reward.Text;
                mOneItemCount_Text.Text = gashaponReward.count.ToString();
                // Child effect object 3 shows the reward name and object 4 shows the count, in the
                // count text's font. Both use the effect's render queue.
                TextMesh mesh = mFxComponentReward._GameObjects[3].GetComponent<TextMesh>();
                if(mesh)
                {
                    mesh.text = reward.Text;
                    MeshRenderer mr
                        = mesh.GetComponent<MeshRenderer>();
                    mr.material.renderQueue = 4502;
                }
                TextMesh mesh2 = mFxComponentReward._GameObjects[4].GetComponent<TextMesh>();
                if(mesh2)
                {
                    // The count mesh is scaled by its characterSize before its font and text are
                    // set.
                    mesh2.transform.localScale *= mesh2.characterSize;
                    mesh2.font = InstanceService<FontService>.Instance.Load(mOneItemCount_Text.FontName);
                    mesh2.text = gashaponReward.count.ToString();
                    MeshRenderer mr
                        = mesh2.GetComponent<MeshRenderer>();
                    mr.material.renderQueue = 4502;
                }
                // For a non-pet single result the buttons are enabled immediately and mCountdown
                // is cleared, so OnUpdate does not call CheckPetReachMax here. The queued effect
                // still runs through mNoneSkipEffectCountdown.
                EnableButton(true);
                mCountdown = -1;
            }
        }
        else
        {
            //result is item table
            //set result button
            for (int i = 0; i < mMaxResultField; ++i)
            {
                // SetResultButton can fill several panels for one reward and returns the next free
                // panel index, which the next reward starts from.
                if (i < GashaponMainUIComp.Instance.ResultList.Count())
                {
                    index = SetResultButton(index, GashaponMainUIComp.Instance.ResultList[i]);
                }
            }

            //set new pet flag
            for (int i = 0; i < mMaxResultField; ++i)
            {
                // ViewedNewPet runs only after SetResultButton has read IsNewPet to set the New
                // badges.
                if (i < GashaponMainUIComp.Instance.ResultList.Count()
                    && InstanceService<PlayerPetService>.Instance.IsNewPet(GashaponMainUIComp.Instance.ResultList[i].ref_id))
                {
                    InstanceService<PlayerPetService>.Instance.ViewedNewPet(GashaponMainUIComp.Instance.ResultList[i].ref_id);
                }
            }
        }

        //update GashaponSelectedButton
        gashapon.row gashapon = GashaponMainUIComp.Instance.SelectedGashapon;
        // The draw-again button shows the selected gashapon's currency icon, the lottery image for
        // its total count, and its price.
        mResourceIcon_Image.TextureName 
            = NameConvention.GetCommonIconTextureName(((ResourceType)gashapon.currency_type).ToString());
        GashaponMainUIComp.Instance.GetLotteryImage(mTimes_Image, gashapon._total_count);
        mResourceCount_Text.Text = gashapon.currency_value.ToString();

    }

    private int SetResultButton(int index, RewardInfo reward_info)
    {
        Button btn = null;
        // One panel is filled per comma-separated batch entry. For example, with rewards whose
        // batch_count values are "5,10" and "1", the first call fills panels 0 and 1 with counts 5
        // and 10 and returns 2, and the second call fills panel 2 and returns 3.
        string[] batchCount = reward_info.batch_count.Split(',');
        for (int i = 0; i < batchCount.Length; ++i)
        {
            // Past the last panel the remaining entries are logged and dropped.
            if (index >= mResultPanelList.Length)
            {
                CyterixDebug.Log(
                    CyterixDebug.Type.Game,
                    CyterixDebug.Level.Warning,
                    "Get Gashapon item over 11 count, index:" + index + ",mResultPanelList.count:" + mResultPanelList.Count());
                break;
            }
            mResultPanelList[index].IsVisible = true;

            if (reward_info.type == ItemType.pet)
            {
                btn = mGashaponIconButtonList[index];
                btn.IsVisible = true;
                // CustomValue holds the result type plus the panel index. OnResultButtonPress
                // splits it with division and remainder by 100.
                btn.CustomValue = (int)ResultType.Monster + index;
                btn.PlayEffectAnimation(Cyterix.GuiState.Effect_Change_13);
                btn.OnMousePress = OnResultButtonPress;
                btn.OnMouseRelease = OnResultButtonReleaseOrExit;
                btn.OnMouseExit = OnResultButtonReleaseOrExit;
                //set pet icon
                pet.row petRow = InstanceService<PetService>.Instance.GetPetTableRow(reward_info.ref_id);
                // Without a pet row the panel and button are still shown and stored, but no icon,
                // badge or grade effect is set.
                if (petRow != null)
                {
                    mIconManages[index].SetIconComp(IconType.PetIcon, "Gashapon_Pet_Icon_Event");
                    try
                    {
                        mIconManages[index].PetIcon.SetPetInfo(petRow, false);
                    }
                    catch (System.Exception error)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error,
                            "GashaponResultUIComp => SetResultButton : Exception Error = " + error);
                    }
                    //Check Player is new pet
                    mIsNewList[index].IsVisible = InstanceService<PlayerPetService>.Instance.IsNewPet(reward_info.ref_id);
                    
                    //Play Effect
                    PlayEffectByGrade(petRow.Grade, index);
                }

                if(!mResultInfoList.ContainsKey(index))
                {
                    mResultInfoList.Add(index, reward_info);
                }
            }
            else
            {
                btn = mGashaponIconButtonList[index];
                btn.IsVisible = true;
                btn.CustomValue = (int)ResultType.Item + index;
                btn.OnMousePress = OnResultButtonPress;
                btn.OnMouseRelease = OnResultButtonReleaseOrExit;
                btn.OnMouseExit = OnResultButtonReleaseOrExit;
                btn.PlayEffectAnimation(Cyterix.GuiState.Effect_Change_12);
                //set resource icon
                mIconManages[index].SetIconComp(IconType.ItemIcon, "Gashapon_Item_Icon_Event");
                try
                {
                    mIconManages[index].ItemIcon.SetItemIcon(reward_info.type, reward_info.ref_id);
                }
                catch (System.Exception error)
                {
                    CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error,
                        "GashaponResultUIComp => SetResultButton : Exception Error = " + error);
                }
                //set resource count
                string tCount = batchCount[i];
                mItemCountList[index].Text = tCount;
                reward_info.count = tCount.ToInt();

                //Check Player is new pet
                mIsNewList[index].IsVisible = false;

                if(!mResultInfoList.ContainsKey(index))
                {
                    mResultInfoList.Add(index, reward_info);
                }

                //Play Effect
                IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(reward_info.type, reward_info.ref_id);
                PlayEffectByRare(item.Rarity, index);
            }

            // Every panel writes the same values, so the countdowns end up matching the skip
            // setting.
            if (GashaponMainUIComp.Instance.IsSkip)
            {
                mCountdown = 3.4f;
                mNoneSkipEffectCountdown = 0;
            }
            else
            {
                mCountdown = 4.4f;
                mNoneSkipEffectCountdown = 0.9f;
            }

            //row effect: play now when skipping, otherwise queue it for OnUpdate
            if (index < 3)
            {
                if (GashaponMainUIComp.Instance.IsSkip)
                {
                    // In skip mode the flag is cleared right after the panel that set it plays the
                    // treasure animation, so later panels in the same row play the plain one
                    // unless they set the flag again.
                    if (mHasTreasure[0])
                    {
                        mHasTreasure[0] = false;
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_28);
                    }
                    else
                    {
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_14);
                    }
                }
                else
                {
                    if (mEffectList[2] == null)
                    {
                        mEffectList[2] = new int[3];
                    }
                    // A panel's position within its slot array is its index minus the first index
                    // of its band.
                    mEffectList[2][index] = index;
                }
            }
            else if (index == 3 || index == 4)
            {
                if (GashaponMainUIComp.Instance.IsSkip)
                {
                    if (mHasTreasure[1])
                    {
                        mHasTreasure[1] = false;
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_29);
                    }
                    else
                    {
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_15);
                    }
                }
                else
                {
                    if (mEffectList[3] == null)
                    {
                        mEffectList[3] = new int[2];
                    }
                    mEffectList[3][index - 3] = index;
                }
            }
            else if (index == 5 || index == 6)
            {
                if (GashaponMainUIComp.Instance.IsSkip)
                {
                    if (mHasTreasure[2])
                    {
                        mHasTreasure[2] = false;
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_30);
                    }
                    else
                    {
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_16);
                    }
                }
                else
                {
                    if (mEffectList[4] == null)
                    {
                        mEffectList[4] = new int[2];
                    }
                    mEffectList[4][index - 5] = index;
                }
            }
            else if (index > 6 && index < 10)
            {
                if (GashaponMainUIComp.Instance.IsSkip)
                {
                    if (mHasTreasure[3])
                    {
                        mHasTreasure[3] = false;
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_31);
                    }
                    else
                    {
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_17);
                    }
                }
                else
                {
                    if (mEffectList[5] == null)
                    {
                        mEffectList[5] = new int[3];
                    }
                    mEffectList[5][index - 7] = index;
                }
            }
            else
            {
                if (GashaponMainUIComp.Instance.IsSkip)
                {
                    if (mHasTreasure[4])
                    {
                        mHasTreasure[4] = false;
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_32);
                    }
                    else
                    {
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_18);
                    }
                }
                else
                {
                    if (mEffectList[6] == null)
                    {
                        mEffectList[6] = new int[1];
                    }
                    mEffectList[6][index - 10] = index;
                }
            }
            // Advances to the next panel, including past a pet with no table row.
            index++;
        }
        return index;
    }

    private void PlayEffectByGrade(GradeType grade, int index)
    {
        // Every panel gets Effect_Change_22. Grade S adds 23 and grade A adds 24, and both set the
        // row's treasure flag.
        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_22);
        if (grade == GradeType.S)
        {
            mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_23);
            HasTreasure(index);
        }
        else if (grade == GradeType.A)
        {
            mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_24);
            HasTreasure(index);
        }

        // Keeps the larger int value. For example, draws of grades B then S leave the value of S.
        if ((int)grade > mTopResultGradOrRare)
        {
            mTopResultGradOrRare = (int)grade;
        }
    }

    private void PlayEffectByRare(Rare rarity, int index)
    {
        // Same as PlayEffectByGrade but for item rarity. Its int value shares
        // mTopResultGradOrRare, which is later compared with GradeType values.
        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_22);
        if (rarity == Rare.S)
        {
            mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_23);
            HasTreasure(index);
        }
        else if (rarity == Rare.A)
        {
            mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_24);
            HasTreasure(index);
        }

        if ((int)rarity > mTopResultGradOrRare)
        {
            mTopResultGradOrRare = (int)rarity;
        }
    }

    private void HasTreasure(int index)
    {
        // Marks the panel's row (see GetRow) as holding an S or A result.
        mHasTreasure[GetRow(index)] = true;
    }
    private void OnResultButtonPress(Cyterix.Button button)
    {
        // Splits CustomValue into result type and panel index. For example, 104 gives type 1 and
        // panel 4.
        int temp1 = button.CustomValue / 100;
        int temp2 = button.CustomValue % 100;
        RewardInfo info = mResultInfoList[temp2];
        if (temp1 == 0)
        {
            pet.row petRow = InstanceService<PetService>.Instance.GetPetTableRow(info.ref_id);
            // Type 0 shows the pet's table row in the tip. Type 1 goes through GetRewardTip.
            mTipUIcomp.SetTip(button.RealPos, petRow);
        }
        else if (temp1 == 1)   //1 == result type
        {
            IItem rewardInfo = GetRewardTip(info);
            mTipUIcomp.SetTip(button.RealPos, rewardInfo);
        }
    }

    /// <summary>
    /// Gets the reward tip.
    /// </summary>
    /// <returns>The reward tip.</returns>
    /// <param name="info">Info.</param>
    private IItem GetRewardTip(RewardInfo info)
    {
        // Types not listed here give null.
        switch (info.type)
        {
            case ItemType.equip:
            case ItemType.tame:
            case ItemType.train:
                return InstanceService<RewardService>.Instance.GetRewardInfo(info.type, info.ref_id);
            case ItemType.pet:
                return InstanceService<PetService>.Instance.GetPetTableRow(info.ref_id);
            case ItemType.resource:
                return InstanceService<ResourceService>.Instance.GetResource(info.ref_id);
        }
        return null;
    }

    private void OnResultButtonReleaseOrExit(Cyterix.Button button)
    {
        // Releasing or leaving a result button hides the tip.
        mTipUIcomp.IsVisible = false;
    }

    private void UpdatePlayerResource()
    {
        // Runs only while visible, since the coin and gem events fire at any time.
        if (mUi.IsVisible)
        {
            gashapon.row gashapon = GashaponMainUIComp.Instance.SelectedGashapon;
            mPlayerResourceIcon_Image.TextureName = NameConvention.GetCommonIconTextureName(((ResourceType)gashapon.currency_type).ToString());
            InstanceService<ResourceService>.Instance.SetResourceCount(mPlayerResourceCount_Text, (ResourceType)gashapon.currency_type);
        }
    }

    private void OnGashaponTimesButtonClick(Cyterix.Button button)
    {
        // Stored results are cleared before buying again with the selected store id and gashapon
        // index.
        mResultInfoList.Clear();
        InstanceService<PlayerGashaponService>.Instance.BuyGashapon(GashaponMainUIComp.Instance.SelectedGashaponStore.id,
            GashaponMainUIComp.Instance.SelectedGashaponIndex, false);
    }

    private void OnOKButtonClick(Cyterix.Button button)
    {
        mResultInfoList.Clear();
        // A registered teaching-unlock hook takes over, and the music and page change are skipped.
        if (GameUIEvent.OnUnlockTeach != null)
        {
            GameUIEvent.OnUnlockTeach();
            return;
        }

        //BGM from Gashapon to Normal
        InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Gashapon, 0);

        MenuMainUIComp.Instance.ChangePageWithEffect(
            MenuMainUIComp.PageType.GashaponMainUIVisible,
            MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndOpenNormalityUI,
            isForce: false);
    }

    /// <summary>
    /// Hides all result panels.
    /// </summary>
    private void HideAllButton()
    {
        // Every panel plays Effect_Change_21 before it is hidden.
        for (int i = 0; i < mMaxResultField; ++i)
        {
            mResultPanelList[i].PlayEffectAnimation(GuiState.Effect_Change_21);
            mResultPanelList[i].IsVisible = false;
        }
    }

    protected override void OnUpdate(float dt)
    {
        // When the countdown reaches zero it stops the good-draw audio, lets CheckPetReachMax
        // re-enable the buttons, and returns to the idle value -1.
        if (mCountdown != -1)
        {
            mCountdown -= dt;
            if (mCountdown <= 0)
            {
                InstanceService<GameAudioService>.Instance.StopEffectAudio(AudioEffectType.GoodGashapon);
                CheckPetReachMax();
                mCountdown = -1;
            }
        }
        if (mNoneSkipEffectCountdown > 0)
        {
            mNoneSkipEffectCountdown -= dt;
            if (mNoneSkipEffectCountdown <= 0)
            {
                // Slot 13 is filled only for a single pet that is not new, so it replaces the slot
                // loop.
                if (mEffectList[13] != null)
                {
                    int index = mEffectList[13][0];
                    if (mHasTreasure[4])
                    {
                        mHasTreasure[4] = false;
                        InstanceService<GameAudioService>.Instance.PlayEffectAudio(AudioEffectType.GoodGashapon, false);
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_33);
                    }
                    else
                    {
                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_25);
                    }
                }
                else
                {
                    // Slots 0 to 6 are played in order. The row's treasure flag is cleared by the
                    // first queued panel of that row, so that panel alone gets the treasure
                    // animation.
                    for (int i = 0; i < 7; ++i)
                    {
                        if (mEffectList[i] != null)
                        {
                            for (int j = 0; j < mEffectList[i].Length; ++j)
                            {
                                int index = mEffectList[i][j];
                                if (mResultPanelList[index] != null)
                                {
                                    int row = GetRow(index);
                                    // The good-draw audio plays only for slot 1 (a single new pet)
                                    // whose row 4 flag is set.
                                    if ( i == 1 && row == 4 && mHasTreasure[row] )
                                    {
                                        InstanceService<GameAudioService>.Instance.PlayEffectAudio(AudioEffectType.GoodGashapon, false);
                                    }
                                    if (mHasTreasure[row])
                                    {
                                        mHasTreasure[row] = false;
                                        // Adds the slot to the enum value. For example, slot 2
                                        // gives Effect_Change_28, or Effect_Change_14 without a
                                        // treasure, matching skip mode.
                                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_26 + i);
                                    }
                                    else
                                    {
                                        mResultPanelList[index].PlayEffectAnimation(GuiState.Effect_Change_12 + i);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Groups panel indices into rows: 0 to 2 give row 0, 3 to 4 row 1, 5 to 6 row 2, 7 to 9 row 3,
    /// and anything else, such as 10, gives row 4.
    /// </summary>
    private int GetRow(int index)
    {
        if (index < 3)
        {
            return 0;
        }
        else if (index == 3 || index == 4)
        {
            return 1;
        }
        else if (index == 5 || index == 6)
        {
            return 2;
        }
        else if (index > 6 && index < 10)
        {
            return 3;
        }
        else
        {
            return 4;
        }
    }

    /// <summary>
    /// Toggles the flower effect, which stays null until its asynchronous load completes.
    /// </summary>
    private void FxFlowerVisible(bool isVisible)
    {
        if (mFxObjFlower != null)
        {
            mFxObjFlower.SetActive(isVisible);
        }
    }

    /// <summary>
    /// Hiding with isClean true also drops the reference. Passing false keeps it so the effect can
    /// be shown again.
    /// </summary>
    private void FxObjVisible(bool isVisible, bool isClean = true)
    {
        if (mFxObjReward != null)
        {
            mFxObjReward.SetActive(isVisible);
        }
        if (!isVisible && isClean)
        {
            mFxObjReward = null;
        }
    }

    /// <summary>
    /// Toggles child effect objects 3 and 4, which the single-item path also fills with name and
    /// count text.
    /// </summary>
    private void FxNewVisible(bool isVisible)
    {
        if (mFxComponentReward == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.Game,
                          CyterixDebug.Level.Warning,
                          "FxNewVisible  mFxComponentReward = null");
            return;
        }

        GameObject temp = mFxComponentReward._GameObjects[3];
        if (temp != null)
        {
            temp.SetActive(isVisible);
        }
        temp = mFxComponentReward._GameObjects[4];
        if (temp != null)
        {
            temp.SetActive(isVisible);
        }
    }

    private void StopSoundEffect()
    {
        // The stored value may come from Rare as well as GradeType. It is read as a grade, and any
        // value other than S or A stops the default sound.
        switch((GradeType)mTopResultGradOrRare)
        {
            case GradeType.S:
                {
                    InstanceService<AudioService>.Instance.StopOneShot("ui_act_067");
                    break;
                }
            case GradeType.A:
                {
                    InstanceService<Cyterix.AudioService>.Instance.StopOneShot("ui_act_066");
                    break;
                }
            default:
                {
                    InstanceService<Cyterix.AudioService>.Instance.StopOneShot("ui_act_065");
                    break;
                }
        }
    }
}
