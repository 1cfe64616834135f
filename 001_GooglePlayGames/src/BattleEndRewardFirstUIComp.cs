/*
 * Runs the first post-battle reward screen. On init it binds the team, rank-star and helper
 * widgets, reads the mission's three-star reward state and plays the root panel's Press animation.
 * Animation-finish callbacks then chain from the root panel to the team panel to the rank stars,
 * and the team callback arms a delay that OnUpdate counts down before the experience bars start
 * filling. OnUpdate and AddExp count finished team slots in mLevelUpAnimationCompleteCount, and
 * the close button appears once all slots and the star reward performance are done. ResetUI clears
 * per-run state so that showing the panel again replays the sequence.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// 戰鬥後獎勵畫面（Normal）組件
/// </summary>
public class BattleEndRewardFirstUIComp : AdvanceComponent
{
  //隊伍最大人數
  private int mTeamMemberCount = 6;
  //是否顯示升等
  private bool mIsShowLevelUp = false;
  //隊伍成員icon
  private PetIconComp[] mPetIconComps;
  //計時星星開始顯示時間
  private float mStarStartDelayTime = 1f;
  //每顆星星顯示延遲時間
  private float mStarDelayTime = 0.2f;
  //幾顆星數量
  private int mStarCount = 3;
  //升等時間
  private float mLevelUpTime = 2.5f;
  //升等開始計時
  private float[] mLevelUpContinueTime = new float[6];
  //升等是否開始
  private bool[] mIsLevelUpStart = new bool[6];
  //升等動畫是否是第一次播放狀態屬性按動畫
  private bool mIsFirstPlayFirstPropertyUp = true;
  //是否表演等待拿獎勵
  private bool mIsShowStarPerform = false;
  //表演星星結束
  private bool mIsPerformStarFinish = false;
  //表演獎勵時間
  private float mPerformStarTime = 0f;
  //等待領3星獎勵時間
  private float mWaitGetStarRewardTime = 2f;
  //態度升等動畫是否是第一次播放
  private bool mIsFirstPlayAttitudeUp = true;
  //升等前寵物等級
  private int[] mBeforePetLevel;
  //升等前經驗
  private int[] mBeforePetExp;
  //關卡結束後的統計資料
  private MissionEndData mMissionEndData;
  //升等前是否執行動畫
  private bool mIsPlayExpAnimation = false;
  //是否執行星星動畫
  private bool mIsPlayStarAnimation = false;
  //星星等待時間
  private float mStarTotalDelayTime;
  //星星等待計時時間
  private float mStarDelayConitnueTime;
  //寵物升等經驗動畫狀態
  private PetExpAnimationState[] mPetExpAnimationState;
  //隊伍
  private Cyterix.Panel mTeamPanel;
  //升等提示
  private Cyterix.Panel[] mLevelUpPanel;
  //升等經驗條
  private Cyterix.ProgressBar[] mTeamMemberExpProgressBars;
  //等級文字
  private Cyterix.EditText[] mLvEditTexts;
  //階級星
  private Cyterix.Panel mRankLevelPanel;
  //寵物資料
  private PetData[] mPetDatas;
  //經驗設置
  private ValueSetting[] mExpValueSetting;
  //關閉按鈕
  private Cyterix.Button mCloseButton;
  //根面板
  private Cyterix.Panel mRootPanel;
  //協助好友面板
  private Cyterix.BaseUI mHelperFriendPanel;
  //好友icon
  private PetIconComp mHelperPetIconComp;
  //好友名子文字
  private Cyterix.EditText mFriendNameEditText;
  //好友社交類別
  private Cyterix.Image mFriendSocialType;
  //等級動畫完成計數
  private int mLevelUpAnimationCompleteCount;
  //升等寵物的最新等級資料
  private pet_level.row[] mPetLevelRows;
  //好友資料
  private PlayerFriendService.playerFriendBasicInfo mFriendInfo;
  //3星領獎勵畫面
  private Cyterix.BaseUI mStarRewardUI;
  
  /// <summary>
  /// 寵物經驗動畫狀態
  /// </summary>
  private enum PetExpAnimationState
  {
    /// <summary>
    /// 添加經驗
    /// </summary>
    AddExp,
    /// <summary>
    /// 升等
    /// </summary>
    LevelUp,
    /// <summary>
    /// 動畫完成
    /// </summary>
    Done,
  }

  protected override void OnInit()
  {
    mRootPanel = this.GetComponent<Cyterix.Panel>();
    mRootPanel.OnVisibleChange = OnRootPanelVisibleChange;    

    mTeamPanel = mRootPanel.GetChild("Team_Panel") as Cyterix.Panel;
    mTeamPanel.OnPlayAnimationFinish = OnTeamPanelAnimationFinish;
    mRankLevelPanel = mTeamPanel.GetChild("RankLevel_Panel") as Cyterix.Panel;
    // The array is sized by the team count, but only the first mStarCount entries are filled, from
    // the children fin_star01 to fin_star03.
    Cyterix.Image[] stars = new Cyterix.Image[mTeamMemberCount];
    for (int i = 0; i < mStarCount; i++)
    {
      string name = "fin_star0" + (i + 1);
      stars[i] = mRankLevelPanel.GetChild(name) as Cyterix.Image;
    }
    // Each star's callback plays its own sound when that star's Move animation ends, and the third
    // star's callback can also start the three-star reward performance.
    stars[0].OnPlayAnimationFinish = OnStar1AnimationFinish;
    stars[1].OnPlayAnimationFinish = OnStar2AnimationFinish;
    stars[2].OnPlayAnimationFinish = OnStar3AnimationFinish;
    mPetIconComps = new PetIconComp[mTeamMemberCount];
    mLevelUpPanel = new Cyterix.Panel[mTeamMemberCount];
    mTeamMemberExpProgressBars = new Cyterix.ProgressBar[mTeamMemberCount];
    mLvEditTexts = new Cyterix.EditText[mTeamMemberCount];
    // A slot whose TeamMember{n}_Panel child is missing is skipped, which leaves null entries in
    // all four per-slot arrays; SetTeam checks the icon entry for null before it uses that slot.
    for (int i = 0; i < mTeamMemberCount; ++i)
    {
      Cyterix.BaseUI baseUI = mTeamPanel.GetChild(string.Format("TeamMember{0}_Panel", i + 1));
      if (baseUI == null)
        continue;

      mPetIconComps[i] = baseUI.GetComponent<PetIconComp>();
      mLevelUpPanel[i] = baseUI.GetChild("LevelUp_Panel") as Cyterix.Panel;
      mTeamMemberExpProgressBars[i] = baseUI.GetChild("Exp_ProgressBar") as Cyterix.ProgressBar;

      mLvEditTexts[i] = baseUI.GetChild("LvTitle_Img/Lv_EditText") as Cyterix.EditText;
    }
    mHelperFriendPanel = mTeamPanel.GetChild("HelperTitle_Image");
    mHelperPetIconComp = mHelperFriendPanel.GetChild("HelperPlayer_Panel").GetComponent<PetIconComp>();
    
    mFriendNameEditText = mHelperFriendPanel.GetChild("HelperName_EditText") as Cyterix.EditText;
    mFriendSocialType = mHelperFriendPanel.GetChild("SocialType_Image") as Cyterix.Image;

    mCloseButton = mRootPanel.GetChild("Close_Button") as Cyterix.Button;
    mCloseButton.OnMouseClick = OnCloseMouseClick;    
    mCloseButton.IsVisible = false;

    // SetPageContent reads MissionEndData through StageService itself, so it does not depend on
    // mMissionEndData, which is assigned on the next line.
    SetPageContent();

    mMissionEndData = InstanceService<StageService>.Instance.MissionEndData;
    //是否拿到3星獎勵
    bool get3StarReward = false;
    mission.row row = InstanceService<StageService>.Instance.CurrentPlayerMission.MissionRow;
    TableService.Table table = InstanceService<TableService>.Instance.GetTable(typeof(mission_reward));
    
    int ref_id = 0;
    ItemType itemType = ItemType.none;
    // Takes the first star_reward row in the mission's reward category; its item type and ref id
    // give the icon shown when the reward has been granted.
    foreach (mission_reward.row r in table.GetCategory(row.reward_id))
    {
      if (r.type == MissionRewardType.star_reward)
      {
        ref_id = r.ref_id;
        itemType = r.item_type;
        get3StarReward = true;
        break;
      }
    }
    
    if (get3StarReward)
    {
      mStarRewardUI = mRootPanel.GetChild("3star");
      mStarRewardUI.IsVisible = true;
      // When the reward was granted, mIsPerformStarFinish stays false so that
      // OnStar3AnimationFinish can play the reward performance; OnUpdate then sets the flag after
      // mWaitGetStarRewardTime. The other two branches (Hover when the mission already holds 3
      // stars, Focus when this run did not rate 3) mark the performance as done at once.
      if (mMissionEndData.is_give_star_reward)
      {
        //拿到星星獎勵狀態
        mStarRewardUI.PlayEffectAnimation(GuiState.Release);

        Cyterix.Image image = mStarRewardUI.GetChild("item") as Cyterix.Image;	
		image.TextureName = InstanceService<RewardService>.Instance.GetRewardInfo(itemType,ref_id).Icon;
      }
      else if(!mMissionEndData.is_give_star_reward && InstanceService<StageService>.Instance.CurrentPlayerMission.star == 3)
      {        
        //拿星星獎勵時過的狀態
        mStarRewardUI.PlayEffectAnimation(GuiState.Hover);
        //完成獎勵動畫
        mIsPerformStarFinish = true;
      }
      else if(!mMissionEndData.is_give_star_reward && mMissionEndData.evaluation !=3)
      {
        //沒到三星的狀態
        mStarRewardUI.PlayEffectAnimation(GuiState.Focus);
        //完成獎勵動畫
        mIsPerformStarFinish = true;
      }      
    }
    else
    {
      //完成獎勵動畫
      mIsPerformStarFinish = true;
    }    
    
    // Press on the root panel starts the callback chain: when it finishes,
    // OnRootPanelAnimationFinish plays the team panel's Release.
    mRootPanel.PlayEffectAnimation(GuiState.Press);
    mRootPanel.OnPlayAnimationFinish = OnRootPanelAnimationFinish;

    InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.BattleEnd);

    // These services are checked with IsNull first, so the screen still opens when a service has
    // no instance.
    if (!InstanceService<AdvSystemService>.IsNull())
    {
      //開場特效
      InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideBlackFade, null);
      InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideChangeSceneEffect, OnTransitionOver);
    }

    if (BattleMainUIComp.Instance != null)
    {
      BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.FadeOut, null, null);
    }
    if (!InstanceService<BattleEffectService>.IsNull())
    {
      //關閉攝影機，關閉戰門攝影機
      InstanceService<BattleEffectService>.Instance.CloseCamera();
    }
  }

  /// <summary>
  /// Three phases run in this order each frame, and only while the root panel is visible: the
  /// experience fill, the star delay countdown and the wait for the star reward.
  /// </summary>
  protected override void OnUpdate(float dt)
  {
    if (!mRootPanel.IsVisible)
      return;

    if (mIsPlayExpAnimation)
    {
      // The first slot that is still unfinished calls AddExp, which advances every slot, and then
      // breaks the loop. A finished slot with a pending level-up starts its LevelUp_Panel
      // animation once, because start_level_up_anim is set here.
      for (int i = 0; i < mTeamMemberCount; ++i)
      {
        if (mExpValueSetting[i] != null)
        {          
          if (!mExpValueSetting[i].is_finish)
          {
            AddExp(dt);
            break;
          }
          else if (mExpValueSetting[i].play_level_up_anim && !mExpValueSetting[i].start_level_up_anim)
          {            
            mLevelUpPanel[i].OnPlayAnimationFinish = OnPlayLevelUpAnimationFinish;
            mExpValueSetting[i].start_level_up_anim = true;
            mIsLevelUpStart[i] = true;
            
            // The first level-up plays Press and stops the looping experience sound; any later
            // level-up plays Release.
            if (mIsFirstPlayFirstPropertyUp)
            {              
              mLevelUpPanel[i].PlayEffectAnimation(GuiState.Press);
              mIsFirstPlayFirstPropertyUp = false;
              
              string systemSoundKey = NameConvention.GetAddingSoundEffect("exp");
              InstanceService<AudioService>.Instance.Stop(systemSoundKey);               
            }
            else
            {
              mLevelUpPanel[i].PlayEffectAnimation(GuiState.Release);
            }            
          }
        }
        else
        {
          // An empty slot gets a finished zero setting and is counted once. The replacement is no
          // longer null, so later frames do not count it again.
          mExpValueSetting[i] = new ValueSetting(0, 0);
          mExpValueSetting[i].is_finish = true;
          mLevelUpAnimationCompleteCount++;
        }
      }

      // A level-up counts as complete after mLevelUpTime (2.5 s) of accumulated dt. Its flag is
      // then cleared so the slot is counted only once.
      for(int i=0;i<mIsLevelUpStart.Length;i++)
      {
        if (mIsLevelUpStart[i])
        {
          mLevelUpContinueTime[i] += dt;
          if (mLevelUpContinueTime[i] > mLevelUpTime)
          {
            mIsLevelUpStart[i] = false;
            mLevelUpAnimationCompleteCount++;
          }
        }
      }
      //如果全隊伍升等完成以及過3顆星動畫
      if (mLevelUpAnimationCompleteCount >= mTeamMemberCount && mIsPerformStarFinish)
      {
        // A count above the team size is only logged as a warning, and the closing sequence still
        // runs.
        if(mLevelUpAnimationCompleteCount>mTeamMemberCount)
          CyterixDebug.Log(CyterixDebug.Type.Battle,CyterixDebug.Level.Warn,"BattleEndRewardFirstUIComp : LevelUpAnimationCompleteCount Failed,  mLevelUpAnimationCompleteCount = " + mLevelUpAnimationCompleteCount + "   mTeamMemberCount = " + mTeamMemberCount, null, true);
        // When no pet levelled up, the attitude panels are shown here; otherwise
        // OnPlayLevelUpAnimationFinish shows them after the first level-up animation ends.
        if (!mIsShowLevelUp)
        {
          ShowAttitudeLevelUp();
        }
        mIsPlayExpAnimation = false;
        //完成經驗表演
        
        mCloseButton.IsEnableMouseEvent = false;
        // Mouse events stay off until the close button's Press animation ends and
        // OnCloseButtonAnimationFinish turns them back on, so the button cannot be clicked while
        // it animates in.
        mCloseButton.OnPlayAnimationFinish = OnCloseButtonAnimationFinish;
        mCloseButton.PlayEffectAnimation(GuiState.Press);
        //停止經驗音效
        string systemSoundKey = NameConvention.GetAddingSoundEffect("exp");
        InstanceService<AudioService>.Instance.Stop(systemSoundKey);
      }
    }
    if (mIsPlayStarAnimation)
    {
      // mStarTotalDelayTime is set by OnTeamPanelAnimationFinish; an evaluation of 3 gives 1 + 3 ×
      // 0.2 = 1.6 s.
      mStarDelayConitnueTime += dt;
      if (mStarDelayConitnueTime >= mStarTotalDelayTime)
      {        
        // One setting is built per occupied slot, starting from the pre-battle experience and
        // level, that level's need_exp, and the mission's pet_exp as the amount to add; empty
        // slots stay null and are filled in by the first phase.
        mExpValueSetting = new ValueSetting[mTeamMemberCount];
        for (int i = 0; i < mTeamMemberCount; i++)
        {
          var petData = mPetDatas[i];
          if (petData == null)
            continue;

          mExpValueSetting[i] = new ValueSetting(mBeforePetExp[i], mPetLevelRows[i].need_exp, mMissionEndData.pet_exp, mBeforePetLevel[i]);
        }

        // The experience phase runs before this block in OnUpdate, so the bars start filling on
        // the next frame.
        mIsPlayExpAnimation = true;
        string systemSoundKey = NameConvention.GetAddingSoundEffect("exp");
        InstanceService<AudioService>.Instance.PlayLoop(systemSoundKey, systemSoundKey, false);
        mIsPlayStarAnimation = false;
      }
    }
    //表演獲得3星獎勵時間
    if (mIsShowStarPerform)
    {
      // Counts from the moment the third star's callback started the reward's Press animation;
      // after 2 s the closing sequence may proceed.
      mPerformStarTime += dt;
      if (mPerformStarTime > mWaitGetStarRewardTime)
      {
        mIsPerformStarFinish = true;
      }
    }
  }

  /// <summary>
  /// Only the first level-up animation to finish calls ShowAttitudeLevelUp, because the flag is
  /// cleared on that first call.
  /// </summary>
  private void OnPlayLevelUpAnimationFinish(GuiState state)
  {
    if (mIsFirstPlayAttitudeUp)
    {
      mIsFirstPlayAttitudeUp = false;      
      ShowAttitudeLevelUp();      
    }    
  }

  private void OnRootPanelAnimationFinish(GuiState state)
  {    
    // Press (opening) hands off to the team panel. Release is played by CloseUI; it fires the two
    // visibility events, with 2 and 3 as their numeric argument, and then plays Hover.
    switch (state)
    { 
      case GuiState.Press:
        mTeamPanel.PlayEffectAnimation(GuiState.Release);
        break;
      case GuiState.Release:
        Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("BattleEndRewardFirstUIVisible_Event", 2, true);
        Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("BattleEndRewardSecondUIVisible_Event", 3, true);

        mRootPanel.PlayEffectAnimation(GuiState.Hover);
        break;      
    }
  }

  /// <summary>
  /// 第一顆星動畫完成
  /// </summary>
  /// <param name="state"></param>
  private void OnStar1AnimationFinish(GuiState state)
  {
    if (state == GuiState.Move)
    {
      string soundEffect = "ui_act_013";
      InstanceService<GameAudioService>.Instance.PlayEffectAudio(soundEffect, false);
    }
  }

  /// <summary>
  /// 第二顆星動畫完成
  /// </summary>
  /// <param name="state"></param>
  private void OnStar2AnimationFinish(GuiState state)
  {
    if (state == GuiState.Move)
    {
      string soundEffect = "ui_act_019";
      InstanceService<GameAudioService>.Instance.PlayEffectAudio(soundEffect, false);
    }
  }

  /// <summary>
  /// 第三顆星動畫完成
  /// </summary>
  /// <param name="state"></param>
  private void OnStar3AnimationFinish(GuiState state)
  {
    if (state == GuiState.Move)
    {      
      string soundEffect = "ui_act_020";
      InstanceService<GameAudioService>.Instance.PlayEffectAudio(soundEffect, false);

      // This runs only when a star reward UI exists and its performance is not yet marked done,
      // which means the reward was granted in this run.
      if (mStarRewardUI != null && !mIsPerformStarFinish)
      {
        mStarRewardUI.PlayEffectAnimation(GuiState.Press);        
        mIsShowStarPerform = true;
      }
    }
  }

  /// <summary>
  /// Repeats the opening steps of OnInit when the panel is shown again, but does not re-read the
  /// three-star reward state.
  /// </summary>
  private void OnRootPanelVisibleChange(BaseUI ui, bool isVisible)
  {
    if (isVisible)
    {
      SetPageContent();

      mMissionEndData = InstanceService<StageService>.Instance.MissionEndData;
      mRootPanel.PlayEffectAnimation(GuiState.Press);

      InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.BattleEnd);

      if (!InstanceService<AdvSystemService>.IsNull())
      {
        //開場特效
        InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideBlackFade, null);
        InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideChangeSceneEffect, OnTransitionOver);
      }
    }
  }

  /// <summary>
  /// 隊伍表演動畫
  /// </summary>
  /// <param name="state"></param>
  private void OnTeamPanelAnimationFinish(GuiState state)
  {
    if (state == GuiState.Release)
    {
      // The star animation state is GuiState.Press offset by evaluation − 1, so an evaluation of 1
      // plays Press and 3 plays the state two after Press.
      mRankLevelPanel.PlayEffectAnimation(GuiState.Press + (mMissionEndData.evaluation- 1));
      mIsPlayStarAnimation = true;      
      // The delay gives the stars time to appear before the bars fill; each extra star adds
      // mStarDelayTime.
      mStarTotalDelayTime = mStarStartDelayTime + mMissionEndData.evaluation * mStarDelayTime;      
    }
  }

  /// <summary>
  /// 設置頁面資料
  /// </summary>
  private void SetPageContent()
  {
    // Every slot is reset to AddExp each time the page is filled.
    mPetExpAnimationState = new PetExpAnimationState[mTeamMemberCount];
    for (int i = 0; i < mTeamMemberCount; i++)
    {
      mPetExpAnimationState[i] = PetExpAnimationState.AddExp;
    }

    SetTeam();
    SetHelperPlayer();
  }

  /// <summary>
  /// 設置隊伍
  /// </summary>
  private void SetTeam()
  {
    // BattlePetDatas is read at index i + 1, so slot 0 shows entry 1. A null entry hides that
    // slot's icon.
    var petDatas = InstanceService<BattleContentService>.Instance.BattlePetDatas;
    mPetDatas = new PetData[mTeamMemberCount];

    // AddExp raises the entries of mBeforePetLevel as bars pass level thresholds, and it reads the
    // label and the level row from them.
    mBeforePetLevel = InstanceService<StageService>.Instance.MissionEndData.before_pet_level;
    mBeforePetExp = InstanceService<StageService>.Instance.MissionEndData.before_pet_exp;

    mPetLevelRows = new pet_level.row[mTeamMemberCount];
    for (int i = 0; i < mTeamMemberCount; ++i)
    {
      var petData = petDatas[i + 1];
      mPetDatas[i] = petData;
      PetIconComp iconComp = mPetIconComps[i];
      if (iconComp == null)
      {
        continue;
      }
      if (petData == null)
      {
        iconComp.IsVisible = false;
      }
      else
      {
        iconComp.IsVisible = true;
        iconComp.SetPetInfo(petData.PlayerPetRow);
        
        mLvEditTexts[i].Text = mBeforePetLevel[i].ToString();
        mPetLevelRows[i] = InstanceService<PetService>.Instance.GetPetLevelTableRow(mBeforePetLevel[i]);
        // When need_exp is 0 the bar is shown full, which avoids a division by zero; otherwise 30
        // exp of 120 needed gives 0.25.
        if (mPetLevelRows[i].need_exp == 0)
        {
          mTeamMemberExpProgressBars[i].Percent = 1f;
        }
        else
        {
          mTeamMemberExpProgressBars[i].Percent = mBeforePetExp[i] / (float)mPetLevelRows[i].need_exp;
        }

      }
    }
  }

  /// <summary>
  /// 設置協助寵物
  /// </summary>
  private void SetHelperPlayer()
  {
    // With no helper friend the helper panel is hidden. A stranger plays Press on the social type
    // image and a friend plays Release.
    var friendInfo = InstanceService<BattleContentService>.Instance.FriendInfo;
    if (friendInfo != null)
    {
      PetData petData = InstanceService<BattleContentService>.Instance.FriendBattlePet;
      mHelperPetIconComp.SetPetInfo(petData.PlayerPetRow);
      mFriendNameEditText.Text = friendInfo.nickname;
      mFriendInfo = friendInfo;
      if (friendInfo.is_stranger)
      {
        mFriendSocialType.PlayEffectAnimation(GuiState.Press);
      }
      else
      {
        mFriendSocialType.PlayEffectAnimation(GuiState.Release);
      }
      mHelperFriendPanel.IsVisible = true;
    }
    else
    {
      mHelperFriendPanel.IsVisible = false;
    }
  }

  /// <summary>
  /// 增加經驗
  /// </summary>
  /// <param name="dt"></param>
  private void AddExp(float dt)
  {    
    // Slots that are null, finished, or already playing their level-up animation are skipped.
    for (int i = 0; i < mTeamMemberCount; i++)
    {
      if (mExpValueSetting[i] == null)
      {
        continue;
      }
      if (mExpValueSetting[i].is_finish)
      {
        continue;
      }
      if (mExpValueSetting[i].start_level_up_anim)
      {
        continue;
      }
      
      var petData = mPetDatas[i];

      // A level row that needs no experience ends the slot at once with a full bar.
      if (mPetLevelRows[i].need_exp == 0)
      {
        mTeamMemberExpProgressBars[i].Percent = 1f;
        mExpValueSetting[i].is_finish = true;
        mLevelUpAnimationCompleteCount++;
      }
      else if (mBeforePetLevel[i] > mMissionEndData.level)
      {
        // When the shown level is already above the mission's level, the bar is full and the slot
        // ends. It is counted here unless a level-up animation is pending, because OnUpdate counts
        // that case after mLevelUpTime.
        mTeamMemberExpProgressBars[i].Percent = 1f;
        mExpValueSetting[i].is_finish = true;

        if (!mExpValueSetting[i].play_level_up_anim)
        {
          mLevelUpAnimationCompleteCount++;
        }
      }
      else
      {
        // The step is add_value scaled by dt over value_add_time; for example, add_value 300,
        // value_add_time 1.5 and dt 0.02 give 4. A step larger than need_exp is cut to need_exp
        // divided by CyterixUtils.Random(2, 4).
        float addValue = mExpValueSetting[i].add_value * (dt / mExpValueSetting[i].value_add_time);
        //上限值
        if (addValue > mPetLevelRows[i].need_exp)
          addValue = mPetLevelRows[i].need_exp / CyterixUtils.Random(2, 4);
        // Steps below 1 are raised to 1 so the bar always moves; 0.4 becomes 1, and 4.7 truncates
        // to 4.
        int addValueInt = addValue < 1 ? 1 : (int)addValue;
        mExpValueSetting[i].already_add_value += addValueInt;
        mExpValueSetting[i].now_value += addValueInt;
        // The overshoot past add_value is removed here, and already_add_value is held at add_value
        // so the check below removes nothing more.
        if (mExpValueSetting[i].already_add_value > mExpValueSetting[i].add_value)
        {          
          mExpValueSetting[i].now_value -= (mExpValueSetting[i].already_add_value - mExpValueSetting[i].add_value);
          mExpValueSetting[i].already_add_value = mExpValueSetting[i].add_value;
        }
        // Crossing need_exp carries the remainder into the next level; for example, 130 against a
        // need of 120 leaves 10.
        if (mExpValueSetting[i].now_value >= mPetLevelRows[i].need_exp)
        {
          mExpValueSetting[i].now_value -= mPetLevelRows[i].need_exp;

          // Below the mission's level, the pet levels up: the next row is loaded, the label
          // changes and the level-up animation is flagged. That flag decides whether this slot is
          // counted in AddExp or later by the OnUpdate timer.
          if (mMissionEndData.level > mBeforePetLevel[i])
          {
            mBeforePetLevel[i]++;
            mPetLevelRows[i] = InstanceService<PetService>.Instance.GetPetLevelTableRow(mBeforePetLevel[i]);
            //等級文字更動
            mLvEditTexts[i].Text = mBeforePetLevel[i].ToString();

            mExpValueSetting[i].play_level_up_anim = true;
            mIsShowLevelUp = true;           
          }
          else
          {
            //長滿等級
            mBeforePetLevel[i]++;
            // At the mission's level the bar value is set to petData.MaxExp.
            mExpValueSetting[i].now_value = petData.MaxExp;
          }
        }
        // The slot finishes once the whole add_value has been applied. It is counted here only
        // when no level-up animation is pending.
        if (mExpValueSetting[i].already_add_value >= mExpValueSetting[i].add_value)
        {
          mExpValueSetting[i].now_value -= (mExpValueSetting[i].already_add_value - mExpValueSetting[i].add_value);
          
          mExpValueSetting[i].is_finish = true;

          if (!mExpValueSetting[i].play_level_up_anim)
          {
            mLevelUpAnimationCompleteCount++;
          }
        }
        // Progress is measured against the current level's need_exp, which changes after a
        // level-up.
        mTeamMemberExpProgressBars[i].Percent = mExpValueSetting[i].now_value / (float)mPetLevelRows[i].need_exp;
      }
    }
  }

  /// <summary>
  /// 當關閉按鈕點擊時
  /// </summary>
  /// <param name="button"></param>
  private void OnCloseMouseClick(Cyterix.Button button)
  {
    string soundEffect = "button_001";
    InstanceService<GameAudioService>.Instance.PlayEffectAudio(soundEffect, false);

    // With a stranger as helper, a confirm box offers a friend request. Both choices end in
    // CloseUI, and confirming passes CloseUI as the callback of the invite call.
    if (mFriendInfo != null && mFriendInfo.is_stranger)
    {
      string msg = NameConvention.GetMessageStr(TextConfig.SendFriendRequestToPlayer, false, new object[] { mFriendInfo.nickname });      
      InstanceService<GameMessageBox>.Instance.Show(msg, GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.none,
        OnConfirmSendFirendInvite, OnCancelSendFirendInvite);
      return;
    }

    CloseUI();
  }

  /// <summary>
  /// Release on the root panel leads to the Release branch of OnRootPanelAnimationFinish; the
  /// helper friend data is then cleared from BattleContentService.
  /// </summary>
  private void CloseUI()
  {
    mRootPanel.PlayEffectAnimation(GuiState.Release);
    ResetUI();

    InstanceService<BattleContentService>.Instance.UnSetFriendData();
  }

  /// <summary>
  /// Clears per-run state for the next showing. mIsPerformStarFinish is reset only when the reward
  /// performance ran, so a value set to true in OnInit stays true.
  /// </summary>
  private void ResetUI()
  {
    mPetDatas = null;
    mExpValueSetting = null;
    mIsPlayExpAnimation = false;
    mPetExpAnimationState = null;
    mLevelUpAnimationCompleteCount = 0;
    mHelperFriendPanel.IsVisible = false;
    mRankLevelPanel.PlayEffectAnimation(GuiState.Out);
    mCloseButton.IsVisible = false;
    mIsFirstPlayFirstPropertyUp = true;
    mStarDelayConitnueTime = 0f;
    for (int i = 0; i < mIsLevelUpStart.Length; i++)
    {
      mIsLevelUpStart[i] = false;
      mLevelUpContinueTime[i] = 0f;
    }
    if (mIsShowStarPerform)
    {
      mIsPerformStarFinish = false;
    }
    mIsShowStarPerform = false;
    mPerformStarTime = 0f;

    if (mStarRewardUI != null)
    {
      mStarRewardUI.IsVisible = false;
    }
  }

  private void OnConfirmSendFirendInvite(object userData)
  {
    // CloseUI is given as the callback of the invite request instead of being called right away.
    InstanceService<PlayerFriendService>.Instance.InviteToBecomeFriend(mFriendInfo.account_id, CloseUI);
  }

  private void OnCancelSendFirendInvite(object userData)
  {
    CloseUI();
  }

  private void OnCloseButtonAnimationFinish(GuiState state)
  {
    mCloseButton.IsEnableMouseEvent = true;    
  }

  private void ShowAttitudeLevelUp()
  {    
    // Matches each pet ID in the mission end data to the slot whose PlayerPetRow id is equal, and
    // plays Hover on that slot's level-up panel; the inner loop stops at the first match.
    if (mMissionEndData.petIDs == null || mPetDatas == null)
      return;

    for (int i = 0; i < mMissionEndData.petIDs.Length; i++)
    {
      for (int j = 0; j < mPetDatas.Length; j++)
      {
        if (mPetDatas[j] != null && mMissionEndData.petIDs[i] == mPetDatas[j].PlayerPetRow.id)
        {
          mLevelUpPanel[j].PlayEffectAnimation(GuiState.Hover);
          break;
        }
      }
    }
  }

  void OnTransitionOver()
  {
    // Runs when the scene-change transition ends and plays the battle-end music again, this time
    // with a second argument of 0.5f.
    InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.BattleEnd, 0.5f);  
  }
}
