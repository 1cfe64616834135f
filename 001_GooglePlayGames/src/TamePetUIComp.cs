/*
 * Drives the pet-taming screen. A start event from TamePetService fills in the target pet, the
 * scene background, the base capture rate and the player's usable tame items. The player then
 * moves items into a fixed set of slots, and each slot adds its item's rate to the shown total.
 * Pressing the tame button sends the slot contents to TamePetService and plays a highlight. The
 * result screen plays only once the highlight has finished and the service has reported the
 * outcome, whichever of the two comes second. A fade-out on the result widget then shows the
 * success or fail view and advances the mission event list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cyterix;

public class TamePetUIComp:CyterixComponent
{
	private BaseUI mBaseUI;
	private BaseUI mAnimationUI;
	/// <summary>
	/// Holds one entry for each owned, suitable item, plus empty padding entries so that at least
	/// mMaxItemCount cells are shown; mPetLikeItemList holds only the real entries.
	/// </summary>
	private ListBox mPetLikeItemListBox;
	/// <summary>
	/// Holds one list item for each mUsedItemList slot, added in the same order in the constructor,
	/// so UpdateItem(i) redraws slot i.
	/// </summary>
	private ListBox mUsingItemListBox;
	// 品级文本编辑框
	private EditText mGradeText;
    // 宠物图片
    private Image mPetImage;
    // 捕宠场景背景图片
    private Image mBGImage;
    // 捕捉率编辑框
    private EditText mTameProbabilityEditText;
    private EditText mPetName;
    // 捕捉按钮
    private Button mTameButton;
    // 主界面点击捕捉按钮高光动画是否播放完
    private bool mIsPlayActiveLightFinish;
    // 捕捉结果是否已返回
    private bool mIsTameResultReceive;
    // 捕捉成功与否
    private bool mTamePetResult;
    // 宠物简介编辑框
    private EditText mPetIntorEditText;
    // 详细信息框
    private Panel mDetailInforPanel;
    // 左箭头
    private Image mLeftArrowImage;
    // 右箭头
    private Image mRightArrowImage;
    // 淡出面板
    private BaseUI mFadeout_Panel;
    // 游戏捕捉界面显示的位置
    private int mTraceScore;
    // 触发捕捉成功的宠物事件ID
    private int mTriggerEventId;
    // 游戏捕捉界面的宠物捕捉率
    private float mTameProbability;
    // 最大使用物品个数
    private int mMaxUsedItemCount = 3;
    // 最大物品显示个数
    private const int mMaxItemCount = 5;
    // 游戏捕捉界面的已使用物品列表
    private TameItemData[] mUsedItemList;
    // 已经拥有的物品列表
    private CyterixSTL.List<TameItemData> mPetLikeItemList;
    // 当前的宠物信息
    private pet.row mTamePet;
    // 花瓣特效
    private GameObject mFxObjFlower;
    // 绽放动画ui
    private BaseUI mResultUI;
	
	protected override void OnConstructor()
	{
		mBaseUI = GetComponent<BaseUI>();
		// Each time the screen is shown, OnVisibleChange hides the fade-out panel left over from
		// the previous result.
		mBaseUI.OnVisibleChange = OnVisibleChange;

		// 经过调整UI使用逻辑之后，背景要比实际显示的宠物站位要高一些
		// 因此需求通过增加一层图片的方式，来解决此问题
        mBGImage = (Image)mBaseUI.GetChild("TamePetBG_Image");
        mPetImage = (Image)mBaseUI.GetChild("Pet_Image");

		mPetLikeItemListBox = (ListBox)mBaseUI.GetChild("PetLikeItem_Panel/PetLikeItemList");
		mPetLikeItemListBox.OnItemExecute = OnPetLikeItemExecute;
		mPetLikeItemListBox.OnCurrentItemIndex = OnCurrentItemIndex;

        mPetLikeItemListBox.OnIntoItemIndexEdge = OnIntoItemIndexEdge;
        // Starts at the value DisaplayerArrow sets when the list sits at its last position;
        // DisaplayerArrow rewrites it whenever the list reaches an edge.
        mPetLikeItemListBox.TriggerEventIndex = 1;

        mLeftArrowImage = (Image)mBaseUI.GetChild("PetLikeItem_Panel/Left_Arrow_Image");
        mRightArrowImage = (Image)mBaseUI.GetChild("PetLikeItem_Panel/Right_Arrow_Image");
        // Both arrows start closed and are opened only by OnCurrentItemIndex or DisaplayerArrow.
        mLeftArrowImage.PlayEffectAnimation(GuiState.CloseEffect);
        mRightArrowImage.PlayEffectAnimation(GuiState.CloseEffect);

		mUsingItemListBox = (ListBox)mBaseUI.GetChild("UseItemBG_Image/UsingItemList");
		mUsingItemListBox.OnItemExecute = OnUsingItemExecute;

        mTameButton = (Button)mBaseUI.GetChild("UseItemBG_Image/Tame_Button");
        mTameButton.OnMouseClick = OnMouseClick;
        mTameButton.OnPlayAnimationFinish = OnPlayAnimationFinish;

		mTameProbabilityEditText = (EditText)mTameButton.GetChild("TameProbability_EditText");

        mPetName = (EditText)mBaseUI.GetChild("PetInfoBg_Panel/PetName_EditText");
        mGradeText = (EditText)mBaseUI.GetChild("PetInfoBg_Panel/Grade_Text");

        Button showPetIntroBut = (Button)mBaseUI.GetChild("PetInfoBg_Panel/PetIntroduction_Button");
        showPetIntroBut.OnMouseClick = OnShowPetIntroClick;

        mDetailInforPanel = (Panel)mBaseUI.GetChild("DetailInforFramePanel");
        mPetIntorEditText = (EditText)mDetailInforPanel.GetChild("PetIntroduction_EditText");
		// Each slot is a TameItemData whose null row marks it empty. The same objects are handed
		// to the using list box, so changing a slot and calling UpdateItem(i) is enough to redraw
		// it.
		mUsedItemList = new TameItemData[mMaxUsedItemCount];
		mPetLikeItemList = new CyterixSTL.List<TameItemData>();

		for ( int i = 0; i < mUsedItemList.Length; ++i )
		{
			mUsedItemList[i] = new TameItemData();
			mUsedItemList[i].mPlayerItemRow = null;
			mUsedItemList[i].mUsedCount = 0;
			mUsingItemListBox.AddItem(mUsedItemList[i]);
		}

        // 监听捕宠
        if (!InstanceService<TamePetService>.IsNull())
        {
            // Without this subscription the screen never receives start events; it is removed
            // again in OnCompDestroy.
            InstanceService<TamePetService>.Instance.OnStartTamePet += OnStartTamePet;
        }

        if ( !TracePetManager.IsNull() )
        {
            GameObject traceCameraObj = TracePetManager.Instance.CameraObj;
            if ( traceCameraObj != null )
                traceCameraObj.SetActive(false);
        }
        // 加载宠物花瓣资源
        Cyterix.Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(AssetBundleType.Temp, GameResourceType.TamePetFlowerParticle,
            "p_e_flower_01", delegate(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
            {
            	// 创建特效
				mFxObjFlower = InstanceService<Cyterix.FxService>.Instance.CreateFx(
					"p_e_flower_01", "p_e_flower_01", transform);
				// The effect is created in the load callback, so mFxObjFlower stays null until the
				// resource has arrived. Render queue 4500 + 2 = 4502, scaled by this component's x
				// scale and kept hidden until ShowFlower runs.
				FxComponent fxComp = mFxObjFlower.GetComponent<FxComponent>();
				fxComp.SetRenderQueue( 4500 + 2 );
                fxComp.Scale(this.transform.localScale.x);
				mFxObjFlower.SetActive(false);
					
            }, null);
	}

    /// <summary>
    /// OnTameResult is assigned rather than added to, so it replaces any handler set before; only
    /// the component that initialized last receives results.
    /// </summary>
    protected override void OnInit()
    {
        // 监听捕捉结果
        InstanceService<TamePetService>.Instance.OnTameResult = OnTameResultEvent;

        // The result widget is looked up once here; when its Fadeout_Image animation finishes,
        // OnGameEndFadeoutEnd shows the outcome and moves the mission on.
        mResultUI = InstanceService<GuiService>.Instance.GetWidget("TamePetResult");
        mFadeout_Panel = mResultUI.GetChild("Fadeout_Image");
        mFadeout_Panel.OnPlayAnimationFinish = OnGameEndFadeoutEnd;
        
        // 展示战斗粉出
        if (!InstanceService<AdvSystemService>.IsNull())
        {
            InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideBlackFade);
            InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideChangeSceneEffect);
        }

        if (BattleMainUIComp.Instance != null)
        {
            BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.FadeOut);
        }

        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_SetUIVisible", 2, true);
        }
    }

    // 组件释放时一些需要的操作
    protected override void OnCompDestroy()
    {
        if (!InstanceService<TamePetService>.IsNull())
        {
            InstanceService<TamePetService>.Instance.OnStartTamePet -= OnStartTamePet;
        }
    }

	// 界面显示隐藏状态改变
	private void OnVisibleChange(BaseUI ui, bool isvisible)
	{
		if (isvisible)
		{
            // 淡出面板隐藏
            if (mFadeout_Panel != null)
            {
                mFadeout_Panel.IsVisible = false;
            }

            if (!InstanceService<AdvSystemService>.IsNull())
            {
                InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideBlackFade);
                InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideChangeSceneEffect);
            }
		}
	}

	#region BaseUI Event
	// 点击使用中的物品列表
	private void OnUsingItemExecute(ListItem listItem, object userData)
	{
		int index = listItem.Index;
		mUsedItemList[index].mPlayerItemRow = null;
		// Searches mPetLikeItemList by the id carried in userData; padding entries exist only in
		// the list box, so every entry searched here has a row.
		TameItemData item = mPetLikeItemList.Find(delegate(TameItemData playerItem) 
	    {
	        return playerItem.mPlayerItemRow.id == (int)userData;
	    });
	    --item.mUsedCount;

		item_tame.row itemtame_row = item.mPlayerItemRow.Item as item_tame.row;
		// Removes the item's rate from the running total; for example, a total of 40 with an item
		// worth 15 drops to 25.
		UpdateCaptureRate(mTameProbability - itemtame_row.tameprobability);

		mPetLikeItemListBox.UpdateItem(item);
		mUsingItemListBox.UpdateItem(index);
	}

	// 点击拥有物品列表
	private void OnPetLikeItemExecute(ListItem listItem, object userData)
	{
		TameItemData itemIndex = (TameItemData)userData;
		// The item goes into the first empty slot; when all mMaxUsedItemCount slots are filled,
		// the click changes nothing.
		for (int i = 0; i < mMaxUsedItemCount; ++i)
		{
			TameItemData item = null;
			if (mUsedItemList[i].mPlayerItemRow == null)
			{
				item = mPetLikeItemList.Find(delegate(TameItemData x)
				{
					return x.mPlayerItemRow.id == itemIndex.mPlayerItemRow.id;
				});
				if (item != null)
				{
					mUsedItemList[i].mPlayerItemRow = item.mPlayerItemRow;
					item.mUsedCount++;

					item_tame.row itemtame_row = mUsedItemList[i].mPlayerItemRow.Item as item_tame.row;
					// Adds the item's rate to the running total; for example, a base of 25 plus an
					// item worth 15 gives 40. Using the same item in two slots adds its rate
					// twice.
					UpdateCaptureRate(mTameProbability + itemtame_row.tameprobability);

					mPetLikeItemListBox.UpdateItem(item);
					mUsingItemListBox.UpdateItem(i);
					break;
				}
			}
		}
	}

    private void OnShowPetIntroClick(Button btn)
    {
        mDetailInforPanel.IsVisible = !mDetailInforPanel.IsVisible;
    }

    // 点击使用道具捕捉
    private void OnMouseClick(Button btn)
	{
        // Merges the slots into distinct ids with counts. For example, slots [A, B, A] give itemId
        // [A, B, 0] and itemCount [2, 1, 0].
        int[] itemId = new int[mMaxUsedItemCount];
        int[] itemCount = new int[mMaxUsedItemCount];
		for (int i = 0; i < mMaxUsedItemCount; ++i)
		{
			if (mUsedItemList[i].mPlayerItemRow != null)
			{
				for (int j=0; j<mMaxUsedItemCount; ++j)
				{
					// A zero id marks the first unfilled entry, so a new id is stored there; a
					// matching id only increases its count.
					if ( itemId[j] == 0 )
					{
						itemId[j] = mUsedItemList[i].mPlayerItemRow.id;
						itemCount[j] = 1;
						break;
					}
					else if ( mUsedItemList[i].mPlayerItemRow.id == itemId[j] )
					{
						++itemCount[j];
						break;
					}
				}
            }
        }

        // The button stays disabled until OnStartTamePet enables it again, so one attempt sends
        // one request.
        btn.IsEnable = false;
        // 不管成功与失败, 图片都要改变（这样画面感会更好）
        InstanceService<TamePetService>.Instance.TamePet(itemId, itemCount, mTraceScore, mTriggerEventId);
        // When this highlight finishes, OnPlayAnimationFinish runs, which is one of the two
        // conditions for showing the result.
        mTameButton.PlayEffectAnimation(GuiState.OpenEffect);
    }

    // 按钮动画播放完毕
    private void OnPlayAnimationFinish(GuiState state)
    {
		if (state == GuiState.OpenEffect)
		{
			mIsPlayActiveLightFinish = true;
			GameAudioService.Instance.StopBackGroundMusic();
			// If the result is already in, it plays now; otherwise OnTameResultEvent plays it when
			// it arrives.
			if (mIsTameResultReceive)
			{
				PlayTameResultAnimation(mTamePetResult);
			}
		}
    }
    #endregion

    private void OnCurrentItemIndex()
    {
        // Opens both arrows while the list scrolls; when an edge is reached, DisaplayerArrow
        // closes the arrow on that side.
        mLeftArrowImage.PlayEffectAnimation(GuiState.OpenEffect);
        mRightArrowImage.PlayEffectAnimation(GuiState.OpenEffect);
    }

    private void OnIntoItemIndexEdge()
    {
        DisaplayerArrow();
    }

    // 捕捉宠物
    private void OnStartTamePet(pet.row pet_row, float tameProbability, int sceneId, int traceScore, int mission_event_id)
    {
        // The taming music starts here and stops when the button highlight finishes.
        GameAudioService.Instance.PlayerBackGroundMusic(AudioMusicType.TamePet, 0f);

        SetTamePet(pet_row, tameProbability, sceneId, traceScore, mission_event_id);
        mBaseUI.IsVisible = true;
        mTameButton.IsEnable = true;
        // Clearing both flags keeps a result or highlight from a previous attempt from triggering
        // this attempt's result animation.
        mIsTameResultReceive = false;
        mIsPlayActiveLightFinish = false;
    }

    // 设置需要捕宠的宠物信息
    public void SetTamePet(pet.row pet_row, float probability, int sceneId, int traceScore, int mission_event_id)
    {
    	// 设置捕宠场景图片
    	mBGImage.TextureName = NameConvention.GetTameSceneTextureName(sceneId);
        // 设置宠物信息
        UpdatePetInfo(pet_row);
        mTraceScore = traceScore;
        mTriggerEventId = mission_event_id;
        mTameProbability = probability;
        UpdateCaptureRate(mTameProbability);
		mTamePet = pet_row;

		// 清空已经使用的物品信息
        for (int i = 0; i < mUsedItemList.Length; i++)
        {
            mUsedItemList[i].mPlayerItemRow = null;
            mUsedItemList[i].mUsedCount = 0;
        }
        mUsingItemListBox.UpdateAllItem();
        // mTamePet is set above before this call reads it, and the slots are emptied first so that
        // no slot points to an item from the old list.
        UpdatePetLikeItemList(mTamePet);
    }

    // 添加并更新宠物可以拥有的道具
    private void UpdatePetLikeItemList(pet.row petData)
    {
        // Both the data list and the list box are emptied, because items are appended to them
        // again below.
        mPetLikeItemList.Clear();
        mPetLikeItemListBox.CleanItem();

        // 获取玩家拥有的道具
        List<TableService.TableRow> itemlist = InstanceService<PlayerItemService>.Instance.GetPlyaerItemFromClient(ItemType.tame);
        foreach (player_item.row playerItem in itemlist)
        {
            // 不适用于该宠物的道具不显示
            item_tame.row itemtame_row = playerItem.Item as item_tame.row;
            // An item is listed only if it allows both the pet's element and its race; items with
            // no stock are skipped next.
            if (!itemtame_row.AllowElement(petData.element) || !itemtame_row.AllowRace(petData.race))
            {
            	continue;
            }

            // 如果拥有该道具的数量为0则不显示
            if (playerItem.GetCount() <= 0)
            {
                continue;
            }
            TameItemData item = new TameItemData();
            item.mPlayerItemRow = playerItem;
            item.mUsedCount = 0;
            mPetLikeItemList.Add(item);
        }

        // 排序
        mPetLikeItemList.Sort(delegate(TameItemData x, TameItemData y)
        {
        	item_tame.row x_row = x.mPlayerItemRow.Item as item_tame.row;
            item_tame.row y_row = y.mPlayerItemRow.Item as item_tame.row;
            // The comparison is negated, so items are sorted by rate from high to low; for
            // example, rates 10, 30, 20 become 30, 20, 10.
            return -x_row.tameprobability.CompareTo(y_row.tameprobability);
        });

        mPetLikeItemListBox.AddItems(mPetLikeItemList);

        // 如果拥有的道具小于显示的道具数, 则添加空的子项
        if (mPetLikeItemList.Count < mMaxItemCount)
        {
            // Pads up to mMaxItemCount cells with empty entries; for example, 2 owned items get 3
            // empty entries after them.
            for (int i = mPetLikeItemList.Count; i < mMaxItemCount; ++i)
            {
                TameItemData item = new TameItemData();
                item.mPlayerItemRow = null;
                item.mUsedCount = 0;
                mPetLikeItemListBox.AddItem(item);
            }
        }
        // 添加UI数据后, 刷新两个箭头的状态
        DisaplayerArrow();
    }

    // 更新宠物信息
    private void UpdatePetInfo(pet.row petData)
    {
		mPetName.Text = Singleton<TextService>.Instance.GetText(petData.text);
		InstanceService<PetService>.Instance.CreatePetImage(mPetImage, petData.model_id, true);
        string petIntr = Singleton<TextService>.Instance.GetText(petData.story_text);
        if (!string.IsNullOrEmpty(petIntr))
        {
            mPetIntorEditText.ReplaceText = "...";
            mPetIntorEditText.Text = petIntr;
        }
        else
        {
            // Without a story the intro text is not assigned here; only a warning is logged.
            CyterixDebug.Log(CyterixDebug.Type.Logic, CyterixDebug.Level.Warning, "TamePetUIComp => this is pet has no story，this pet Id is: " + petData.id + "。 this Pet story Id is:" + petData.story_text);
        }
        mGradeText.Text = petData.Grade.ToString();
    }

    private void UpdateCaptureRate(float tameProbability)
    {
        mTameProbability = tameProbability;

        // The rate is cut to two decimals and shown as given, followed by " %"; for example,
        // 37.456 becomes 3745, which is shown as "37.45 %".
        int capPer = (int)(mTameProbability * 100);
		mTameProbabilityEditText.Text = (capPer / 100f) + " %";
    }

    // 判断是否是否需要显示两侧箭头(子项小于五个时 隐藏箭头)
    private void DisaplayerArrow()
    {
        // Runs only when there are more than mMaxItemCount real items; with fewer or equal, the
        // arrow states are left as they are.
        if (mPetLikeItemList.Count > mMaxItemCount)
        {
            // 头到尾之间始终显示
            if (mPetLikeItemListBox.CurrentItemIndex == 0)
            {
                mLeftArrowImage.PlayEffectAnimation(GuiState.CloseEffect);
                mRightArrowImage.PlayEffectAnimation(GuiState.OpenEffect);
                // At the first position the right arrow opens and the left one closes;
                // TriggerEventIndex is moved next to the far end.
                mPetLikeItemListBox.TriggerEventIndex = mPetLikeItemListBox.MaxItemIndex - 1;
            }
            else if (mPetLikeItemListBox.MaxItemIndex == mPetLikeItemListBox.CurrentSliderIndex)
            {
                mLeftArrowImage.PlayEffectAnimation(GuiState.OpenEffect);
                mRightArrowImage.PlayEffectAnimation(GuiState.CloseEffect);
                // At the last position the arrows swap, and TriggerEventIndex goes back to 1.
                mPetLikeItemListBox.TriggerEventIndex = 1;
            }
        }
    }

    // 捕捉结果返回
    private void OnTameResultEvent(bool result)
    {
		CyterixDebug.Log(CyterixDebug.Type.Logic, CyterixDebug.Level.Info, "TamePetUIComp => OnTameResultEvent : result = " + result);
    	// Records the outcome before checking the highlight flag, so whichever of this and
    	// OnPlayAnimationFinish runs second starts the animation.
    	mIsTameResultReceive = true;
        mTamePetResult = result;
        if (mIsPlayActiveLightFinish)
        {
           	// 点中按钮高光动画已经播放完， 直接播放捕捉结果动画
        	PlayTameResultAnimation(result);
        }
    }
    
    /// <summary>
    /// 播放成功失败动画
    /// </summary>
    /// <param name="result"></param>
    private void PlayTameResultAnimation(bool result)
    {
        if (mResultUI != null)
        {
            // The result widget shows the same pet and background textures as the taming screen.
            Image mon = mResultUI.GetChild("mon") as Image;
            mon.TextureName = mPetImage.TextureName;
            Image bg1 = mResultUI.GetChild("bg1") as Image;
            bg1.TextureName = mBGImage.TextureName;
        }


        // On success the flower effect is shown after 4.2 seconds through ShowFlower; both
        // branches end by hiding the taming screen.
        if ( result )
        {
            // 播放结算动画
			InstanceService<GuiService>.Instance.TriggerGuiEvent("TamePetSuccess_Event", 1, true);

            // 延后显示花瓣绽放特效
            DelayMethod(ShowFlower, 4.2f);
            
            if (mResultUI == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.Logic, CyterixDebug.Level.Warning, "Can not found ui: TamePetSuccess");
            }
        }
        else
        {
            InstanceService<GuiService>.Instance.TriggerGuiEvent("TamePetFail_Event", 1, true);
            
            if (mResultUI == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.Logic, CyterixDebug.Level.Warning, "Can not found ui: TamePetFail");
            }
        }
        
        mBaseUI.IsVisible = false;
    }

    private void ShowFlower()
    {
        mFxObjFlower.SetActive(true);
    }



    // 播放淡出动画结束时, 改变界面的状态为副本界面
    void OnGameEndFadeoutEnd(GuiState state)
    {
    	// Reacts only to the fade-out's RightEffect state. It then raises the visibility event,
    	// shows the black transition, shows the success or fail view (hiding the flowers again on
    	// success) and moves the mission to its next event.
    	if (state == GuiState.RightEffect)
    	{
	        InstanceService<GuiService>.Instance.TriggerGuiEvent("TamePetUIVisible_Event", 2, true);
	        
	        if (!InstanceService<AdvSystemService>.IsNull())
	        {
	            InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.ShowBlack, null);
	        }
	        
	        // 显示成功失败界面
	        if (mTamePetResult)
                {
					InstanceService<GuiService>.Instance.TriggerGuiEvent("TamePetSuccess_Event", 2, true);
                    mFxObjFlower.SetActive(false);
	        }
	        else
	        {
					InstanceService<GuiService>.Instance.TriggerGuiEvent("TamePetFail_Event", 2, true);
	        }
            // 将改变事件列表, 进入下一环节
            Singleton<MissionEventService>.Instance.ChangeToNextEvent();
        }
    }
}
