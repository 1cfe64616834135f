/*
 * Drives one row of a monster training list. When the list hands the row a MonsterData, it shows
 * the pet's portrait, star level and level, then switches its sub-panels through named GUI events
 * chosen by the parent MonsterTrainUIComp's current train type. Per-type behaviour goes to an
 * IMonsterTrainListItem looked up from the parent; that object receives refresh, select and
 * item-used calls with this row. The nested MonsterTrainCommon wraps each item-grid slot and skips
 * replaying an animation state it just played. MonsterUIEffectData keeps effect panels attached to
 * a row positioned over it every frame, and reports when all have finished or were stopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyterix;


public class MonsterTrainListItemComp : AdvanceComponent 
{
    private Button mBaseUI;
    private Image mMonsterImg;
    private EditText mLvText;
    private PetStarComp mPetStarComp;
    private ListItem mListItem;
    private MonsterTrainUIComp mMonsterTrainUIComp;

    //InfoForm
    private ProgressBar mExpProgressBar;
    /// <summary>
    /// Two slots filled lazily in SetupUIFormExpBar from the children "CustomText_1" and
    /// "CustomText_2"; they stay null until the Exp form has been triggered and returned a UI.
    /// </summary>
    private EditText[] mCustomText;

    //ItemGrid
    private MonsterTrainCommon[] mItemGrids = new MonsterTrainCommon[6];

    /// <summary>
    /// Reassigned on every non-empty refresh from the current train type; null when the parent has
    /// no interface for that type.
    /// </summary>
    private IMonsterTrainListItem mIMonsterTrainListItem;

    //CustomImage
    private string mLoadAssetBundleName = string.Empty;
    private Image mCustomImage;

    /// <summary>
    /// True from press until release or pointer exit; while true in Exp mode, OnUpdate repeats the
    /// selection.
    /// </summary>
    private bool mIsPress;
    /// <summary>
    /// Seconds held since the press or the last repeated selection.
    /// </summary>
    private float mWaitTime = 0.0f;

    public PuzzlePanel mCustomPanelBg;

    /// <summary>
    /// Needs a Button on this object, a MonsterTrainUIComp above it and a "PetStar" child with
    /// PetStarComp; the two event subscriptions made here are removed in OnCompDestroy.
    /// </summary>
    protected override void OnConstructor()
    {
        mBaseUI =GetComponent<Button>();
        mBaseUI.OnMouseClick = this.OnSelectMonster;
        mBaseUI.OnMousePress = this.OnMousePress;
        mBaseUI.OnMouseRelease = this.OnMouseRelease;
        mBaseUI.OnMouseExit = this.OnBaseUIMouseExit;
        
        mMonsterImg = mBaseUI.GetChild("MonsterHead") as Image;
        mLvText = mBaseUI.GetChild("LV") as EditText;
        mPetStarComp = mBaseUI.GetChild("PetStar").GetComponent<PetStarComp>();
        mCustomPanelBg = mBaseUI.GetChild("CustomPanel/Bg_Panel") as PuzzlePanel;
        mCustomText = new EditText[2];

        // The ListItem is optional; when present, it calls OnRefreshData each time the row is
        // given new data.
        mListItem = this.GetComponent<ListItem>();
        if (mListItem != null)
           mListItem.OnRefreshData = new ListItem.OnRefreshDataFunPtr(this.OnRefreshData);

        // Stars stay hidden until SetPetIcon actually applies the portrait.
        mPetStarComp.ShowOrHide(false);
        mBaseUI.PlayEffectAnimation(GuiState.LoadReset2Delay);
        InstanceService<PlayerItemService>.Instance.OnUseItemFinished += OnUseItemFinished;

        mMonsterTrainUIComp = GetComponentInParent<MonsterTrainUIComp>();
        mMonsterTrainUIComp.OnReturnBack += OnReturnBack;
    }


    /// <summary>
    /// Removes the two handlers added in OnConstructor; the service is skipped when IsNull reports
    /// none.
    /// </summary>
    protected override void OnCompDestroy()
    {
        if (mMonsterTrainUIComp != null)
            mMonsterTrainUIComp.OnReturnBack -= OnReturnBack;

        if (!InstanceService<PlayerItemService>.IsNull())
            InstanceService<PlayerItemService>.Instance.OnUseItemFinished -= OnUseItemFinished;
    }


    public EditText LvText
    {
        get{ return mLvText; }
    }

    #region UIAccesser   
    public MonsterTrainUIComp MonsterTrainUIComp
    {
        get{ return mMonsterTrainUIComp;}
    }

    public ProgressBar ExpProgressBar
    {
        get{ return mExpProgressBar; }
    }

    public EditText[] CustomText
    {
        get { return mCustomText; }
    }

    public MonsterTrainCommon[] ItemGrids
    {
        get { return mItemGrids; }
    }

    public Image CustomImage
    {
        get { return mCustomImage; }
    }

    public bool IsPress
    {
        get { return mIsPress; }
    }

    #endregion


    private MonsterData mMonsterData;
    public MonsterData MonsterData
    {
        get{ return mMonsterData; }
    }

	/// <summary>
	/// A null userData hides the row and keeps it empty. In Init mode only the data is stored.
	/// Otherwise the portrait is taken from an already loaded resource, or a placeholder is shown
	/// and a deferred load is scheduled. Then stars, level and the type-specific form are set up
	/// and the per-type interface refreshes the row.
	/// </summary>
	private void OnRefreshData(object userData)
    {
        mBaseUI.IsVisible = (userData == null)? false : true;

        mMonsterData = (MonsterData)userData;
        // Cleared before the early return so that a pending SetPetIcon for the previous pet no
        // longer matches.
        mLoadAssetBundleName = string.Empty;

        if (userData == null || mMonsterTrainUIComp.CurrentTrainType == MonsterTrainUIComp.TrainType.Init)
            return;

        mBaseUI.PlayEffectAnimation(GuiState.LoadReset2);

        if (mCustomPanelBg != null)
            mCustomPanelBg.SetAllColor = Color.white;

        mMonsterImg.PlayEffectAnimation(GuiState.LoadReset);
        mLoadAssetBundleName = NameConvention.GetPetFileName(mMonsterData.petData.PetRow.model_id);

        string prefabName = NameConvention.GetPetAllBodyTextureName(mMonsterData.petData.PetRow.model_id);
        // A hit in the shared GUI group means the texture is ready and can be applied at once.
        UnityEngine.Object loadedRes = InstanceService<ResourceGroupService>.Instance.GetLoadedResource(ResourceGroupService.ResourceGroup.GuiSharedResource, prefabName, null);

        if (loadedRes != null) 
        {
            SetPetIcon(loadedRes, ResourceGroupService.ResourceGroup.GuiSharedResource, mLoadAssetBundleName);
        }
        else
        {
            mMonsterImg.TextureName = "mon_000";
            // OnUpdate counts this second down and then asks PetService to create the image, with
            // SetPetIcon as the callback.
            mSetPetIconTimer = 1.0f;
        }
        
        mPetStarComp.SetStar(mMonsterData.petData.PlayerPetRow.star_level, mBaseUI.RatioScale);

        mLvText.Text = mMonsterData.petData.PlayerPetRow.level.ToString();
        
        // Looked up before SetupUIForm, but Refresh runs after it, so the interface can fill the
        // grids, texts and bar that the form events produced.
        mIMonsterTrainListItem = MonsterTrainUIComp.GetInterface(mMonsterTrainUIComp.CurrentTrainType);
        SetupUIForm();

        if (mIMonsterTrainListItem != null)
        {
            mIMonsterTrainListItem.Refresh(this);
        }

        else
            CyterixDebug.Log(CyterixDebug.Type.GUI, CyterixDebug.Level.Warn, "MonsterTrainListItemComp:GetInterface == null" + 
                " ,  currentTrainType:" + mMonsterTrainUIComp.CurrentTrainType, null, true, false);
    }

    /// <summary>
    /// Applies the portrait only if file still equals the current bundle name. For example, if the
    /// row is refreshed from pet A to pet B and A's load then completes with A's file name, nothing
    /// changes.
    /// </summary>
    private void SetPetIcon(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
    {       
        if(mLoadAssetBundleName.Equals(file))
        {
            mMonsterImg.TextureName = NameConvention.GetPetAllBodyTextureName(mMonsterData.petData.PetRow.model_id);

            mMonsterImg.PlayEffectAnimation(GuiState.LoadReset2Delay);
            mPetStarComp.ShowOrHide(true);

            mBaseUI.PlayEffectAnimation(GuiState.LoadReset);
        }
    }


    /// <summary>
    /// When the parent screen goes back, stops this row's effect panels and drops its UI data.
    /// </summary>
    private void OnReturnBack()
    {
        if(mMonsterData != null && mMonsterData.uiData != null)
        {
            mMonsterData.uiData.StopEffect();
            mMonsterData.ClearUIData();
        }
    }


    private void OnSelectMonster(Button button)
    {
        // Ignores clicks while the list is scrolling, so a drag does not select a monster.
        if (mListItem.ParentListBox.IsMovingNow)
            return;

        if (mIMonsterTrainListItem != null)
        {
            mIMonsterTrainListItem.OnSelectMonster(this);
        }

        if (GameUIEvent.OnTrainItemClick != null)
            GameUIEvent.OnTrainItemClick();
    }

    /// <summary>
    /// Restarts the hold timer that OnUpdate uses for repeated selection.
    /// </summary>
    private void OnMousePress(Button button)
    {
        mIsPress = true;
        mWaitTime = 0.0f;
    }

    private void OnMouseRelease(Button button)
    {
        mIsPress = false;
    }

    private void OnBaseUIMouseExit(Button button)
    {
        mIsPress = false;
    }

    public BaseUI GetUI()
    {
        return mBaseUI;
    }

    /// <summary>
    /// The service event reaches every row; only a row showing the same PlayerPetID, with a visible
    /// parent, passes it to the per-type interface.
    /// </summary>
    public void OnUseItemFinished(PetData petData)
    {
        if (mMonsterData == null || 
            mMonsterData.petData.PlayerPetID != petData.PlayerPetID)
            return;

        if (!mBaseUI.IsParentVisible)
            return;

        if (mIMonsterTrainListItem != null)
        {
            mIMonsterTrainListItem.OnUseItemFinished(this);
        }
    }

    /// <summary>
    /// A positive value means a portrait load is pending. It fires once when it drops below zero
    /// and then stays negative until the next refresh sets it again.
    /// </summary>
    private float mSetPetIconTimer = 0.0f;

    /// <summary>
    /// Runs three independent jobs each frame: the deferred portrait load, hold-to-repeat selection
    /// in Exp mode, and keeping effect panels on the row.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        if (mSetPetIconTimer > 0.0f)
        {
            mSetPetIconTimer -= dt;
            if (mSetPetIconTimer < 0.0f && mMonsterImg != null && mMonsterData != null && mMonsterData.petData != null)
            {
                InstanceService<PetService>.Instance.CreatePetImage(mMonsterImg, mMonsterData.petData.PetRow.model_id, true, SetPetIcon);         
            }
        }

        if (mMonsterTrainUIComp != null)
        {
            if (mMonsterTrainUIComp.CurrentTrainType == MonsterTrainUIComp.TrainType.Exp)
            {
                if (mIsPress == true)
                {
                    // Example with a 0.5 delay and dt of 0.1: mWaitTime climbs 0.1 to 0.6 over six
                    // frames, and on the seventh the difference of about 0.1 exceeds 0.001. The
                    // selection fires, and the timer resets, so it repeats about every seven
                    // frames.
                    if ((mWaitTime - InstanceService<GameSettingComp>.Instance._WaitingDelayTime) > 0.001f)
                    {
                        mIMonsterTrainListItem.OnSelectMonster(this);
                        mWaitTime = 0.0f;
                    }

                    else
                    {
                        mWaitTime += dt;
                    }
                }
            }
        }

        // Effect panels live outside the row, so they are moved to its position and given its
        // parent's visibility every frame.
        if (MonsterData != null && MonsterData.uiData != null)
            MonsterData.uiData.SetPos();
	}

    /// <summary>
    /// 進入Detail
    /// </summary>
	public void TriggerMonsterTrainInfoUI()
    {
        mMonsterTrainUIComp.OpenTrainInfoUI(mMonsterData, false);
    }

    /// <summary>
    /// Requires MonsterData to be set. MonInfo value 1 is the non-gray state, the same value
    /// SetupUIGray uses. Equip is called with 0, so in Equipment mode the grids are left as the
    /// item-grid step set them.
    /// </summary>
    public void SetupUIForm()
    {
        mBaseUI.TriggerGuiEvent("MonsterTrainListItemEvent_MonInfo_Event", 1);
        SetupUIFormItemGrid();
        SetupUIFormTitleImage();
        SetUpLvMaxUIFormExpBar(MonsterData.petData.Level, MonsterData.petData.Exp, MonsterData);
        SetupUIFood();
        SetupUIEquip(0);
    }

    /// <summary>
    /// Only the Exp mode has three states. At max level the row is grayed with bar variant 2, when
    /// no more exp can be added it is grayed with variant 1, and otherwise it is normal with the
    /// default bar. The row is left untouched while its exp effect is playing. Other modes get bar
    /// value 4.
    /// </summary>
    public void SetUpLvMaxUIFormExpBar(int level, int exp, MonsterData monsterData)
    {
        if (this.MonsterTrainUIComp.CurrentTrainType == MonsterTrainUIComp.TrainType.Exp)
        {
            if (level >= InstanceService<PetService>.Instance.GetPetMaxLevel())
            {
                if (monsterData.uiData == null || !(monsterData.uiData as MonsterUIUseExpEffectData).IsPlayingEffect)
                {
                    SetupUIGray(true);
                    SetupUIFormExpBar(2);
                }
            }

            else if (PetData.IsCanAddExp(level, exp) == false)
            {
                if (monsterData.uiData == null || !(monsterData.uiData as MonsterUIUseExpEffectData).IsPlayingEffect)
                {
                    SetupUIGray(true);
                    SetupUIFormExpBar(1);
                }
            }
     
            else
            {
                if (monsterData.uiData == null || !(monsterData.uiData as MonsterUIUseExpEffectData).IsPlayingEffect)
                {
                    SetupUIGray(false);
                    SetupUIFormExpBar();
                }
            }
        }

        else
            SetupUIFormExpBar();
    }

    /// <summary>
    /// The event value is the train type's enum value plus one. Each slot remembers the last value
    /// sent, so the event fires only when the type changes. Grid events sent by SetupUIEquip or
    /// SetupUIGray do not update this cache.
    /// </summary>
    private void SetupUIFormItemGrid()
    {
        int idx = 0;
        idx = (int)(this.mMonsterTrainUIComp.CurrentTrainType) + 1;

        if (mPreItemGridTriggerIdx == null)
        {
            // Filled with -1, meaning never triggered, so the first call fires the event for every
            // slot.
            mPreItemGridTriggerIdx = new int[mItemGrids.Length];

            for(int i = 0; i < mPreItemGridTriggerIdx.Length; i++)
            {
                mPreItemGridTriggerIdx[i] = -1;
            }
        }

        for (int i = 0; i < mItemGrids.Length; ++i)
        {
            if (mPreItemGridTriggerIdx[i] == idx)
                continue;

            mPreItemGridTriggerIdx[i] = idx;
            BaseUI ui = mBaseUI.TriggerGuiEvent("MonsterListItemEvent_ItemGrid" + i + "_Event", idx);

            if (ui != null && mItemGrids[i] == null)
                mItemGrids[i] = new MonsterTrainCommon(ui);
        }
    }
    private int[] mPreItemGridTriggerIdx;

    private void SetupUIFormTitleImage()
    {
        int idx = 0;
        idx = (int)(this.mMonsterTrainUIComp.CurrentTrainType) + 1;


        mBaseUI.TriggerGuiEvent("MonsterListItemEvent_TitleImage", idx);
    }

    /// <summary>
    /// Maps isMaxLevel 0, 1 and 2 to event values 1, 2 and 3 in Exp mode; every other mode sends 4.
    /// The child lookups happen once, after the event has returned a UI.
    /// </summary>
    public void SetupUIFormExpBar(int isMaxLevel=0)
    {
        if (this.mMonsterTrainUIComp.CurrentTrainType == MonsterTrainUIComp.TrainType.Exp)
        {
            BaseUI basUi = mBaseUI.TriggerGuiEvent("MonsterTrainListItemEvent_Exp_Event", 1 + isMaxLevel);

            if (mExpProgressBar == null && basUi != null)
                mExpProgressBar = mBaseUI.GetChild("Exp_ProgressBar") as ProgressBar;

            for(int i = 0; i < mCustomText.Length; i++)
            {
                if (mCustomText[i] == null && basUi != null)
                    mCustomText[i] = mBaseUI.GetChild("CustomText_" + (i+1)) as EditText;
            }
        }

        else
            mBaseUI.TriggerGuiEvent("MonsterTrainListItemEvent_Exp_Event", 4);
    }


    private void SetupUIFood()
    {
        // Variant 1 for None and Food modes, variant 2 for all others.
        if (this.mMonsterTrainUIComp.CurrentTrainType == MonsterTrainUIComp.TrainType.None
            || this.mMonsterTrainUIComp.CurrentTrainType == MonsterTrainUIComp.TrainType.Food)
        {
            mBaseUI.TriggerGuiEvent("MonsterTrainListItemEvent_Food_Event", 1);
        }

        else
        {
            mBaseUI.TriggerGuiEvent("MonsterTrainListItemEvent_Food_Event", 2);
        }
    }

    /// <summary>
    /// In Equipment mode, a count from 1 to 3 also sends 20 plus the count to every grid slot; for
    /// example, 2 sends 22. A count of 0 or above 3 only sets the equip event. Other modes send 4.
    /// </summary>
    public void SetupUIEquip(int canEquipCount)
    {
        if (this.mMonsterTrainUIComp.CurrentTrainType == MonsterTrainUIComp.TrainType.Equipment)
        {
            mBaseUI.TriggerGuiEvent("MonsterTrainListItemEvent_Equip_Event", canEquipCount);

            if (canEquipCount > 0 && canEquipCount <= 3)
            {
                for (int i = 0; i < mItemGrids.Length; ++i)
                {
                    mBaseUI.TriggerGuiEvent("MonsterListItemEvent_ItemGrid" + i + "_Event", 20 + canEquipCount);
                }
            }
        }

        else
        {
            mBaseUI.TriggerGuiEvent("MonsterTrainListItemEvent_Equip_Event", 4);
        }
    }

    /// <summary>
    /// Only the title image and grid slot 0 change: 10 when grayed, 11 when normal, alongside
    /// MonInfo values 2 and 1.
    /// </summary>
    public void SetupUIGray(bool isGray)
    {
        if (isGray == true)
        {
            mBaseUI.TriggerGuiEvent("MonsterTrainListItemEvent_MonInfo_Event", 2);
            mBaseUI.TriggerGuiEvent("MonsterListItemEvent_TitleImage", 10);
            mBaseUI.TriggerGuiEvent("MonsterListItemEvent_ItemGrid0_Event", 10);
        }

        else
        {
            mBaseUI.TriggerGuiEvent("MonsterTrainListItemEvent_MonInfo_Event", 1);
            mBaseUI.TriggerGuiEvent("MonsterListItemEvent_TitleImage", 11);
            mBaseUI.TriggerGuiEvent("MonsterListItemEvent_ItemGrid0_Event", 11);
        }
    }

    #region Detail
    /// <summary>
    /// Wraps one grid slot's UI and its four child images. mPreGuiState holds the last state sent
    /// through PlayEffectAnimation, so repeated states are skipped.
    /// </summary>
    public class MonsterTrainCommon
    {
        private GuiState mPreGuiState = GuiState.IdleDefault;

        private BaseUI mUI;
        private Button mButton;
        private Image mImage1;
        private Image mImage2;
        private Image mImage3;
        private Image mImage4;

        public MonsterTrainCommon(BaseUI baseUI)
        {
            mUI = baseUI;
            mButton = baseUI.GetComponent<Button>();
            mUI.OnPlayAnimationFinish = OnPlayAnimFinished;
            mImage2 = mUI.GetChild("Image_2") as Image;
            mImage4 = mUI.GetChild("Image_4") as Image;
            mImage3 = mUI.GetChild("Image_3") as Image;
            mImage1 = mUI.GetChild("Image_1") as Image;
        }

        public BaseUI UI
        {
            get { return mUI; }
        }

        public Button Button
        {
            get { return mButton; }
        }

        /// <summary>
        /// An empty texture name hides the slot. Otherwise Image_2 shows the full 128×128 texture
        /// from the origin. The checks run in order: cannot eat gives disabled, already eaten gives
        /// the eat print then a rarity state, having the item gives Normal2, and anything else
        /// gives Normal.
        /// </summary>
        public void SetEatFoodItem(string textureName, bool hasItem, bool alreadyEat, bool isCanEat, Rare rarity)
        {
            if (String.IsNullOrEmpty(textureName))
            {
                mUI.IsVisible = false;
                return;
            }

            if (mUI.IsVisible != true)
                mUI.IsVisible = true;

            mImage2.TextureName = textureName;
            mImage2.NormalUV = Vector2.zero;
            mImage2.UVDimensions = Vector2.one * 128;


            if (mImage4 != null)
                mImage4.TextureName = textureName;

            if (isCanEat == false)
            {
                PlayEffectAnimation(GuiState.ItemGridUi_Disable);
                return;
            }

            if (alreadyEat == true)
            {
                PlayEffectAnimation(GuiState.AddItem_EatPrint);
                // Rarities other than S and A use the n level state.
                if (rarity == Rare.S)
                {
                    PlayEffectAnimation(GuiState.FeedItem_level_s);
                }
                else if (rarity == Rare.A)
                {
                    PlayEffectAnimation(GuiState.FeedItem_level_a);
                }
                else
                {
                    PlayEffectAnimation(GuiState.FeedItem_level_n);
                }
            }

            else if (hasItem == true)
            {
                PlayEffectAnimation(GuiState.ItemGridUi_Normal2);
            }

            else
            {
                PlayEffectAnimation(GuiState.ItemGridUi_Normal);
            }
        }

        /// <summary>
        /// Plays the eat print, then NotEnought_On for idx 0 and NotEnought_Off for any other
        /// value.
        /// </summary>
        public void SetEatFoodMax(int idx)
        {
            PlayEffectAnimation(GuiState.AddItem_EatPrint);
            if (idx == 0)
            {
                PlayEffectAnimation(GuiState.NotEnought_On);
            }
            else
            {
                PlayEffectAnimation(GuiState.NotEnought_Off);
            }
        }

        /// <summary>
        /// The same state requested twice in a row plays only once; SetAttitudeOrPersonalityImage
        /// resets the cache so that the next request always plays.
        /// </summary>
        public void PlayEffectAnimation(GuiState guiState)
        {
            if (mPreGuiState == guiState)
                return;

            mPreGuiState = guiState;
            mUI.PlayEffectAnimation(guiState);
        }

        public void SetChangeTextureName(string TextureName, int idx = 0)
        {
            if (!String.IsNullOrEmpty(TextureName))
            {
                mImage2.TextureName = TextureName;
            }

            else
            {
                // Enum arithmetic offsets from ItemGridUi_Normal in enum order; idx 0 plays
                // ItemGridUi_Normal. This plays on Image_2 directly and does not touch
                // mPreGuiState.
                mImage2.PlayEffectAnimation(GuiState.ItemGridUi_Normal + idx);
            }
        }

        /// <summary>
        /// Copies scale and transparency layer from Image_4 back to Image_2, shows Image_2 at the
        /// origin and hides Image_4. Runs when the ItemGridUi_Use animation finishes.
        /// </summary>
        public void ResetUpstarIcon()
        {
            if (mImage2.Pos != Vector2.zero)
                mImage2.Pos = Vector2.zero;

            if (mImage4 != null)
            {
                mImage2.Scale = mImage4.Scale;
                mImage2.TransparentLayer = mImage4.TransparentLayer;
                mImage2.IsVisible = true;
                mImage2.Alpha = 1;
                mImage4.IsVisible = false;
            }
        }

        /// <summary>
        /// Image_3 is always cleared. Any rarity other than A or S uses the common state, and a
        /// null item clears the icon and plays NE.
        /// </summary>
        public void SetEquipImage(IItem item)
        {
            mImage3.TextureName = string.Empty;

            if (item != null)
            {
                mImage2.UVDimensions = Vector2.one * 128;
                mImage2.TextureName = item.Icon;
                switch (item.Rarity)
                {
                    default:
                        PlayEffectAnimation(GuiState.EquipItem_Common);
                        break;
                    case Rare.A:
                        PlayEffectAnimation(GuiState.EquipItem_Rare);
                        break;
                    case Rare.S:
                        PlayEffectAnimation(GuiState.EquipItem_SRare);
                        break;
                }
            }
            else
            {
                mImage2.TextureName = string.Empty;
                PlayEffectAnimation(GuiState.NE);
            }
        }

        /// <summary>
        /// Ids of zero or below are logged and ignored. Otherwise the frame name is the id padded
        /// to three digits, so 7 becomes "007.png".
        /// </summary>
        public void SetAttitudeOrPersonalityImage(int id)
        {
            if (id <= 0)
            {
                CyterixDebug.Log(CyterixDebug.Type._Default, CyterixDebug.Level.Warn, "MonsterTrainListItemComp : SetAttitudeOrPersonalityImage => Have Error Id = " + id, null, true, false);
                return;
            }

            mImage3.TextureFrameName = String.Empty;
            mImage3.TextureFrameName = string.Format("{0:D3}.png", id);
            // Forgets the last played state so the next PlayEffectAnimation call is not skipped.
            mPreGuiState = GuiState.IdleDefault;
        }

        private void OnPlayAnimFinished(GuiState state)
        {
            if (state == GuiState.ItemGridUi_Use)
                ResetUpstarIcon();
        }
    }
    #endregion
}


/// <summary>
/// Collects the effect panels attached to one row. OnPlayAnimFinish receives this object and the
/// row when the last panel finishes or when StopEffect runs.
/// </summary>
public class MonsterUIEffectData : IMonsterUiData
{
    public delegate void OnPlayAnimFinishFunPtr(MonsterUIEffectData monsterUIEffectData, MonsterTrainListItemComp listItem);
    public OnPlayAnimFinishFunPtr OnPlayAnimFinish = null;

    protected CyterixSTL.List<UIPlayFinishComp> mEffectUIList = null;
    protected MonsterTrainListItemComp mListItem = null;

    /// <summary>
    /// True only while the list exists and still holds at least one panel.
    /// </summary>
    public virtual bool IsPlayingEffect
    {
        get { return mEffectUIList != null ? mEffectUIList.Count != 0 : false; }
    }

    /// <summary>
    /// Sets the row only through SetEffectUI or RefreshData, so a panel in the list means the row
    /// has been set.
    /// </summary>
    public void SetPos()
    {
        if (mEffectUIList == null)
            return;

        for (int i = 0; i < mEffectUIList.Count; i++)
        {
            mEffectUIList[i].BaseUI.Pos = mListItem.GetUI().RealPos;
            mEffectUIList[i].BaseUI.IsVisible = mListItem.GetUI().IsParentVisible;
        }
    }

    /// <summary>
    /// Records the row, creates the list on first use, shows the panel and listens for its finish
    /// before adding it.
    /// </summary>
    public virtual void SetEffectUI(MonsterTrainListItemComp listItem, UIPlayFinishComp comp)
    {
        mListItem = listItem;
        if (mEffectUIList == null)
            mEffectUIList = new CyterixSTL.List<UIPlayFinishComp>();

        comp.BaseUI.IsVisible = true;
        comp.OnPlayAnimFinish += OnPlayAnimationFinish;
        mEffectUIList.Add(comp);
    }

    /// <summary>
    /// Unhooks and hides every panel and empties the list, then raises OnPlayAnimFinish even if no
    /// panel was playing.
    /// </summary>
    public void StopEffect()
    {
        for (int i = 0; mEffectUIList != null && i < mEffectUIList.Count; i++)
        {
            mEffectUIList[i].OnPlayAnimFinish -= OnPlayAnimationFinish;
            mEffectUIList[i].BaseUI.IsVisible = false;
        }

        if (mEffectUIList != null)
            mEffectUIList.Clear();

        if (OnPlayAnimFinish != null)
            OnPlayAnimFinish(this, mListItem);
    }

    /// <summary>
    /// Each finished panel is unhooked, hidden and removed. The callback fires only when the list
    /// becomes empty; for example, with three panels, only the third to finish raises it.
    /// </summary>
    private void OnPlayAnimationFinish(UIPlayFinishComp comp)
    {
        comp.OnPlayAnimFinish -= OnPlayAnimationFinish;
        comp.BaseUI.IsVisible = false;
        mEffectUIList.Remove(comp);

        if (OnPlayAnimFinish != null && mEffectUIList.Count <= 0)
        {
            OnPlayAnimFinish(this, mListItem);
        }
    }

    /// <summary>
    /// Rebinds the effects to another row object; IsNullListItem lets callers check whether any row
    /// is bound yet.
    /// </summary>
    public void RefreshData(MonsterTrainListItemComp listItem)
    {
        mListItem = listItem;
    }


    public bool IsNullListItem()
    {
        return mListItem == null;
    }
}
