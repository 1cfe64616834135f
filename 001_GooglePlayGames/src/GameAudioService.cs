/*
 * Plays game music and sound effects. Each enum value maps to an audio file name, the file is
 * loaded through the resource group service, and the load callback hands it by name to the Cyterix
 * audio service. The sound and music on/off flags are stored per device identifier in the option
 * service. A background-music fade runs in OnUpdate: FadeBackgroundMusicVolume sets a target, and
 * each frame moves the current volume toward it until the target is reached. The fade time passed
 * to PlayerBackGroundMusic is kept in a field because the play call happens later, in the load
 * callback.
 */
using UnityEngine;
using System;
using Cyterix;

// AudioMusicType and AudioEffectType are built from GameDataEnum.cs (indexed values, with Lose); this older copy stays in its own namespace.
namespace GameAudioServiceEnums {
public enum AudioMusicType
{
  Title,//标题界面
  Menu,//菜单界面
  Arena,//竞技场界面
  Battle,//战斗界面
  Win,//战胜利场景
  Boss,// BOSS场景
  Gashapon,//扭蛋场景
  TrainPet,//训练魔物战斗音乐
  TamePet,//捕获魔物战斗间 
  BattleEnd,//战斗通关音乐
  ArenaBattleEndWin,//竞技场战斗胜利
  ArenaBattleEndLose,//竞技场战斗失败
  CreatePlayer,//创建角色界面
  TracePet,//搜索魔物
}

public enum AudioEffectType
{
  Ok,//界面点击按钮音效
  SlotRun,//转盘Run
  SlotOK,//转盘OK
  GoodGashapon,//扫蛋
  Exp,//加经验
}
}
public class GameAudioService : InstanceService<GameAudioService>
{
  
  /// <summary>
  /// Fade speed in volume units per second; at 60 frames per second a fade from 1.0 to 0 moves 0.16
  /// per frame and finishes in seven frames.
  /// </summary>
  const float mReductValue = 10f;
  /// <summary>
  /// Fade-in time for the next track; stored because the track starts in the load callback, which
  /// receives no fade argument, so a second request before the first load returns overwrites it.
  /// </summary>
  float mFadeTime = 0;
  bool mIsPlayFadeBackground = false;
  /// <summary>
  /// Target of the current fade, always within 0..1 because FadeBackgroundMusicVolume rejects other
  /// values.
  /// </summary>
  double mSetPlayFadeBackgroundValue;
  /// <summary>
  /// Volume as last set by the fade; it is not updated when other methods set the volume directly,
  /// so a new fade starts from the last faded value.
  /// </summary>
  double mCurrentBackGroundValue =1.0;
  public bool IsPlayFadeBackground
  {
    get { return mIsPlayFadeBackground; }
  }
  public bool IsPlaySoundEffect
  {
    get { 
      // Defaults to true when no option has been saved for this device.
      return Singleton<OptionService>.Instance.GetOption<bool> (MobileSdkPlugin.GetDeviceIdentifier (), OptionService.Option.sound, true);
    }
    set {
      // Switches sound in the audio service first, then saves the choice under the device
      // identifier.
      InstanceService<Cyterix.AudioService>.Instance.SwitchSound (value);
      Singleton<OptionService>.Instance.SetOption<bool> (MobileSdkPlugin.GetDeviceIdentifier (), OptionService.Option.sound, value);
    }
  }
  
  public bool IsPlayBackgroundMusic
  {
    get { 
      return Singleton<OptionService>.Instance.GetOption<bool> (MobileSdkPlugin.GetDeviceIdentifier (), OptionService.Option.music, true);
    }
    set {
      // Music is turned off by setting the volume to 0, not by stopping the track; turning it on
      // sets volume 1.
      if(value)
      {
        InstanceService<Cyterix.AudioService>.Instance.BackgroundMusicVolume (1);
      }
      else
      {
        InstanceService<Cyterix.AudioService>.Instance.BackgroundMusicVolume (0);
      }
      Singleton<OptionService>.Instance.SetOption<bool> (MobileSdkPlugin.GetDeviceIdentifier (), OptionService.Option.music, value);
    }

  }

  protected override void OnInit ()
  {
    InstanceService<Cyterix.AudioService>.Instance.InitBackgroundMusicTrack(1* CyterixConvert.ToInt(IsPlayBackgroundMusic),true);
    // When a GameSettingComp exists, its audio flag sets music-on, and sound effects play only if
    // both that flag and the saved sound option allow them.
    if (!InstanceService<GameSettingComp>.IsNull ()) {
      InstanceService<Cyterix.AudioService>.Instance.IsMusicOn = InstanceService<GameSettingComp>.Instance._IsUseAudio;
      InstanceService<Cyterix.AudioService>.Instance.SwitchSound (InstanceService<GameSettingComp>.Instance._IsUseAudio && IsPlaySoundEffect);
    }
    mIsPlayFadeBackground = false;
  }
  protected override void OnUpdate (float dt)
  {
    // The fade advances only while music is enabled; if music is off, the flag stays set and the
    // fade continues once music is switched back on.
    if (mIsPlayFadeBackground && IsPlayBackgroundMusic)
    {
      // The step is 10*dt, but if that exceeds 1 (dt over 0.1 s) it falls back to dt itself: dt
      // 0.016 gives 0.16, dt 0.2 gives 0.2 rather than 2.0.
      float tempValue = (mReductValue * dt) > 1 ? dt : (mReductValue * dt);

      if(mCurrentBackGroundValue > mSetPlayFadeBackgroundValue)
      {
        mCurrentBackGroundValue -= (tempValue);
        // Clamp to the target so the volume never overshoots, then end the fade; the upward branch
        // below mirrors this.
        if (mCurrentBackGroundValue <= mSetPlayFadeBackgroundValue)
        {
          mCurrentBackGroundValue = mSetPlayFadeBackgroundValue;
          mIsPlayFadeBackground = false;
        }
      }
      else if(mCurrentBackGroundValue < mSetPlayFadeBackgroundValue)
      {
        mCurrentBackGroundValue += (tempValue);
        if (mCurrentBackGroundValue >= mSetPlayFadeBackgroundValue)
        {
          mCurrentBackGroundValue = mSetPlayFadeBackgroundValue;
          mIsPlayFadeBackground = false;
          }
      }else
      {
        // Already at the target, so the fade just ends.
        mIsPlayFadeBackground = false;
      }

      // Applied every frame of the fade, including the final clamped value.
      InstanceService<Cyterix.AudioService>.Instance.BackgroundMusicVolume((float)mCurrentBackGroundValue);
    }
    
  }
  public void SetBackGroundMusicLoop(bool isLoop)
  {
    InstanceService<Cyterix.AudioService>.Instance.SetBackgroundMusicLoop(isLoop);
  }
  /// <summary>
  /// Menu and Arena share one track; a value with no case leaves the name empty and nothing is
  /// loaded.
  /// </summary>
  public void PlayerBackGroundMusic(AudioMusicType type, float fadeTime = 0)
  {
    mFadeTime = fadeTime;
    string BackGroundMusicName = string.Empty;
    switch(type)
    {
    case AudioMusicType.Title:
        BackGroundMusicName = "bgm_001";
      break;
    case AudioMusicType.Menu:
        BackGroundMusicName = "bgm_002";
      break;
    case AudioMusicType.Arena:
        BackGroundMusicName = "bgm_002";
      break;
    case AudioMusicType.Battle:
        BackGroundMusicName = "bgm_003";
      break;
    case AudioMusicType.Win:
        BackGroundMusicName = "bgm_005";
      break;
    case AudioMusicType.Boss:
        BackGroundMusicName = "bgm_004";
      break;
    case AudioMusicType.Gashapon:
        BackGroundMusicName = "bgm_017";
      break;
    case AudioMusicType.TrainPet:
        BackGroundMusicName = "bgm_019";
      break;
    case AudioMusicType.TamePet:
        BackGroundMusicName = "bgm_008";
      break;
    case AudioMusicType.BattleEnd:
        BackGroundMusicName = "bgm_011";
      break;
    case AudioMusicType.ArenaBattleEndWin:
        BackGroundMusicName = "bgm_015";
      break;
    case AudioMusicType.ArenaBattleEndLose:
        BackGroundMusicName = "bgm_020";
      break;
    case AudioMusicType.CreatePlayer:
        BackGroundMusicName = "bgm_012";
      break;
    case AudioMusicType.TracePet:
        BackGroundMusicName = "bgm_007";
      break;
    }
    if (!string.IsNullOrEmpty(BackGroundMusicName))
    {
      PlayerBackGroundMusic(BackGroundMusicName, fadeTime);
    }

  }

  public void PlayerBackGroundMusic(string file, float fadeTime = 0)
  {
    mFadeTime = fadeTime;
    if (!string.IsNullOrEmpty(file))
    {
      // Playback starts in the load callback, not here.
      Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl (ResourceGroupService.ResourceGroup.Audio, file, PlayerBackGroundMusic);
    }
  }

  public void StopBackGroundMusic()
  {
    InstanceService<Cyterix.AudioService>.Instance.BackgroundMusicStop(0.1f);
  }

  public void StopBackGroundMusicUseReduceVolume()
  {
    // Only silences the track; the clip is not stopped and the fade's current value is left
    // unchanged.
    InstanceService<Cyterix.AudioService>.Instance.BackgroundMusicVolume(0f);
  }
  public void PlayEffectAudio(AudioEffectType type, bool isLoop = false)
  {
    string effectName = GetEffectName(type);
    PlayEffectAudio(effectName, isLoop);
  }
  /// <summary>
  /// Returns before any load when the sound option is off; an empty name also loads nothing, and
  /// isLoop picks which load callback plays the file.
  /// </summary>
  public void PlayEffectAudio(string file, bool isLoop = false)
  {
    if (IsPlaySoundEffect == false)
    {
      return;
    }
    if (!string.IsNullOrEmpty(file))
    {
      if (isLoop)
      {
        Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl (ResourceGroupService.ResourceGroup.Audio, file, PlayerEffectMusicLoop);
      }
      else
      {
        Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl (ResourceGroupService.ResourceGroup.Audio, file, PlayerEffectMusicOnce);
      }
    }
  }
  public void StopEffectAudio(AudioEffectType type)
  {
    string effectName = GetEffectName(type);
    // Stops by the file name, which is also the name the loop callback passes to PlayLoop.
    InstanceService<Cyterix.AudioService>.Instance.Stop(effectName);
  }
  public void StopEffectAudio(string name)
  {
    InstanceService<Cyterix.AudioService>.Instance.Stop(name);
  }

  public void StopEffectOneShotAudio(string name)
  {
    InstanceService<Cyterix.AudioService>.Instance.StopOneShot(name);
  }
  /// <summary>
  /// Values outside 0..1 are ignored. The fade begins on the next OnUpdate: from 1.0 to 0.3 with
  /// steps of 0.2 it goes 0.8, 0.6, 0.4, then clamps at 0.3.
  /// </summary>
  public void FadeBackgroundMusicVolume(float Volume)
  {
    if (Volume <= 1 && Volume >= 0)
    {
      mIsPlayFadeBackground = true;
      mSetPlayFadeBackgroundValue = Volume;
    }
  }
  /// <summary>
  /// A type with no case returns an empty string, so PlayEffectAudio then does nothing.
  /// </summary>
  string GetEffectName(AudioEffectType type)
  {
    string effectName = string.Empty;
    switch(type)
    {
    case AudioEffectType.Ok:
        effectName = "ui_button_001";
      break;
    case AudioEffectType.SlotRun:
        effectName = "ui_fight_002";
      break;
    case AudioEffectType.SlotOK:
        effectName = "ui_fight_003";
      break;
    case AudioEffectType.GoodGashapon:
        effectName = "ui_act_065";
        break;
    case AudioEffectType.Exp:
        effectName = "ui_act_006";
        break;
    }
    return effectName;
  }
  /// <summary>
  /// Load callback; ignores the loaded object and group, switches the clip by file name and plays
  /// it with the fade time stored last.
  /// </summary>
  void PlayerBackGroundMusic(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
  {
      InstanceService<Cyterix.AudioService>.Instance.BackgroundMusicChangeClip(file);
      InstanceService<Cyterix.AudioService>.Instance.BackgroundMusicPlay(mFadeTime);
  }
  void PlayerEffectMusicOnce(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
  {
      InstanceService<Cyterix.AudioService>.Instance.PlayOnce(file);
  }
  void PlayerEffectMusicLoop(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file)
  {
      // The file name goes in as both arguments to PlayLoop.
      InstanceService<Cyterix.AudioService>.Instance.PlayLoop(file, file);
  }
}
