/*
 * Runs a story player over a Unity UI layout. Rows of a story table are pulled one at a time, and
 * each row sets the background, up to three seated characters, emotion icons, dialog or choices,
 * music, sound effects and optional animated CG layouts. Control moves through AdvSystemState via
 * ChangeState, whose handlers either chain directly or resume later from animation-finish,
 * transition and button callbacks. LoadStory must follow OnInit, and play only moves past Ready
 * once auto-play is set or PlayStory is called. A counter joined with a flag makes each row wait
 * until its character animations and any first-row scene setup have reported back.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Cyterix;
using CyterixSTL;

/// <summary>
/// Component on the story layout; mState records which step of the current row is active, and the
/// button, animation and update handlers check or change it.
/// </summary>
public class AdvSystemMainUIComp : AdvanceComponent
{
    /// <summary>
    /// Steps in the order a row normally takes: Load and Ready once per story, then Setup,
    /// PlayExtra, TransitionsBeforPlay, Play, then one of Option, Typing or WaitNext (Typing ends
    /// in WaitNext), then TransitionsBeforNext and Next, which loops to Setup or goes to End.
    /// Option goes straight to Next through SelectOption. Init is the default value until OnInit
    /// sets InitFinish.
    /// </summary>
    public enum AdvSystemState
    {
        Init,
        InitFinish,
        Load,
        Ready,
        Setup,
        PlayExtra,
        TransitionsBeforPlay,
        Play,
        Option,
        Typing,
        WaitNext,
        TransitionsBeforNext,
        Next,
        End
    }

    public enum CharacterExpression
    {
        normal,
        expression,
        surprise,
        excited,
        doubt,
        angry,
        panic,
        serious
    }

    /// <summary>
    /// PhizData looks up a child UI named exactly as each member, so these names must match the
    /// children of the AdvSystemPhiz layout; table phiz values pick a member by position, e.g. 2 is
    /// Sweat.
    /// </summary>
    public enum CharacterPhiz
    {
        Exclamation,
        Question,
        Sweat,
        Angry,
        Speechless,
        Worry,
        Surprise,
        Vent,
        Death,
        Love,
        Cry,
        Happy,
        Guile,
        Provocative
    }

    public enum CharacterType
    {
        mon,
        npc,
        player,
        item
    }

    /// <summary>
    /// One loaded character layout, cached per layout name. SetData seats it and starts its intro
    /// animation, and the finish callback fires once the intro and any expression animation have
    /// played.
    /// </summary>
    private class CharacterData
    {
        public delegate void OnCharacterDataSetupFinishFunPtr(CharacterData data);
        private Cyterix.BaseUI mParent;
        private Cyterix.BaseUI mUI;
        private int mExpressionIndex;
        private Cyterix.Image[] mImages;
        private Cyterix.BaseUI mPhizLocal;

        public AdvSystemMainUIComp.CharacterData.OnCharacterDataSetupFinishFunPtr OnCharacterDataSetupFinishHandle;

        /// <summary>
        /// Stays -1 until SetData assigns a seat; seats are 0 center, 1 left, 2 right, matching
        /// mCharacter.
        /// </summary>
        private int mSeat = -1;

        /// <summary>
        /// Loads the layout into the effect layer and collects its Image children once, so SetFocus
        /// tints the images found at load time.
        /// </summary>
        public CharacterData(string layoutName)
        {
            mUI = Cyterix.InstanceService<Cyterix.LayoutService>.Instance.LoadLayout(layoutName, null, string.Empty, GuiLayer.Effect);
            mUI.OnPlayAnimationFinish = new BaseUI.OnPlayAnimationFinishFunPtr(OnPlayAnimationFinish);
            mImages = mUI.GetComponentsInChildren<Image>();
        }

        public int SeatIdx
        {
            get
            {
                return mSeat;
            }
        }

        public Cyterix.BaseUI PhizLocal
        {
            get
            {
                return mPhizLocal;
            }
        }

        /// <summary>
        /// Reparents the layout under the seat's placeholder image and plays LayoutIntroBegin +
        /// seat (seat 1 plays LayoutIntroBegin + 1). The callback is stored before the animation
        /// starts so OnPlayAnimationFinish can report back, and the phiz child is looked up here so
        /// emotion icons are placed at this character.
        /// </summary>
        public void SetData(int seatIndex, int expressionIndex, Cyterix.BaseUI parent, AdvSystemMainUIComp.CharacterData.OnCharacterDataSetupFinishFunPtr finishCallback)
        {
            OnCharacterDataSetupFinishHandle = finishCallback;
            mParent = parent;
            mUI.transform.parent = mParent.transform;
            mUI.IsVisible = true;
            mExpressionIndex = expressionIndex;
            mSeat = seatIndex;
            mPhizLocal = mUI.GetChild("phiz");
            mUI.PlayEffectAnimation(EditorGuiState.LayoutIntroBegin + seatIndex);
        }

        /// <summary>
        /// Focused characters are drawn untinted with white; the others are dimmed with gray.
        /// </summary>
        public void SetFocus(bool isFocus)
        {
            for (int index = 0; index < mImages.Length; ++index)
                mImages[index].Color = isFocus ? Color.white : Color.gray;
        }

        public void Disable()
        {
            mUI.IsVisible = false;
        }

        /// <summary>
        /// Finishing an intro state (LayoutIntroBegin to +2) chains into an expression animation
        /// when mExpressionIndex is above 1; any other finished state ends setup. Expression states
        /// start at +10 for seat 0 and at +3 for seats 1 and 2, so they never fall back into the
        /// intro cases.
        /// </summary>
        private void OnPlayAnimationFinish(GuiState state)
        {
            CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => OnPlayAnimationFinish : state = " + state, null, true, false);
            switch (state)
            {
                case EditorGuiState.LayoutIntroBegin:
                case EditorGuiState.LayoutIntroBegin + 1:
                case EditorGuiState.LayoutIntroBegin + 2:
                    // Seat 0 with expression 3 gives LayoutIntroBegin + 9 + 3 - 1 = +11; seat 2
                    // with expression 2 gives +2 + 2 - 1 = +3. Seats 1 and 2 share the same
                    // expression states.
                    GuiState state1 = EditorGuiState.LayoutIntroBegin + (mSeat == 0 ? 9 : 2) + mExpressionIndex - 1;
                    if (mExpressionIndex > 1)
                    {
                        mUI.PlayEffectAnimation(state1);
                        break;
                    }
                    else
                    {
                        CharacterDataSetupFinish();
                        break;
                    }
                default:
                    CharacterDataSetupFinish();
                    break;
            }
        }

        /// <summary>
        /// The null check lets an animation finish without a registered callback.
        /// </summary>
        private void CharacterDataSetupFinish()
        {
            if (OnCharacterDataSetupFinishHandle == null)
                return;
            OnCharacterDataSetupFinishHandle(this);
        }
    }

    /// <summary>
    /// One emotion-icon layout per seat. SetData moves it to the character's phiz anchor and arms a
    /// delay, after which OnUpdate makes the chosen icon visible.
    /// </summary>
    private class PhizData
    {
        /// <summary>
        /// Only members with a matching child in the layout are added, so icons missing from the
        /// layout are absent from the map.
        /// </summary>
        private CyterixSTL.Dictionary<CharacterPhiz, BaseUI> mPhizList = new CyterixSTL.Dictionary<CharacterPhiz, BaseUI>();
        private Cyterix.BaseUI mUI;
        private Cyterix.BaseUI mLocal;
        private AdvSystemMainUIComp.CharacterPhiz mShowType;
        private CountDownTimer mTimer = new CountDownTimer();

        public PhizData(Cyterix.BaseUI ui)
        {
            mUI = ui;
            foreach (int phiz in Enum.GetValues(typeof(AdvSystemMainUIComp.CharacterPhiz)))
            {
                ui = mUI.GetChild(((CharacterPhiz)phiz).ToString());
                if (ui != null)
                    mPhizList.Add((CharacterPhiz)phiz, ui, -1);
            }
        }

        /// <summary>
        /// Returns early while the timer is already up, so ShowPhiz runs only on the update where
        /// the countdown goes from running to up, once per SetData.
        /// </summary>
        public void OnUpdate(float dt)
        {
            if (mTimer.IsTimeUp())
                return;
            mTimer.Update(dt);
            if (!mTimer.IsTimeUp())
                return;
            ShowPhiz();
        }

        /// <summary>
        /// The anchor is replaced only when one is passed. If no anchor was ever set the call does
        /// nothing, leaving the earlier icon choice and timer. A delay of 0.5 shows the icon after
        /// about half a second of OnUpdate time.
        /// </summary>
        public void SetData(int phizIndex, float delay = 0.0f, Cyterix.BaseUI local = null)
        {
            if (local != null)
                mLocal = local;
            if (mLocal == null)
                return;
            mUI.Pos = mLocal.Pos;
            mShowType = (CharacterPhiz)phizIndex;
            mTimer.mTime = delay;
            mTimer.Restart();
        }

        /// <summary>
        /// Indexes the map directly, unlike StopPhiz, so the chosen type needs a matching child in
        /// the layout.
        /// </summary>
        private void ShowPhiz()
        {
            mPhizList[mShowType].IsVisible = true;
        }

        /// <summary>
        /// A pending icon is cancelled by stopping the timer; an icon already shown is hidden,
        /// provided its type is in the map.
        /// </summary>
        public void StopPhiz()
        {
            if (!mTimer.IsTimeUp())
            {
                mTimer.Stop();
            }
            else
            {
                if (!mPhizList.ContainsKey(mShowType))
                    return;
                mPhizList[mShowType].IsVisible = false;
            }
        }
    }

    /// <summary>
    /// CG layout steps parsed from the current row: Start, Loop and End animation states, each with
    /// its own sound settings. Reset puts every state back to None, so Play and OnNextClick skip
    /// the CG steps.
    /// </summary>
    private class CgData
    {
        public string Name = string.Empty;
        public GuiState Start = EditorGuiState.None;
        public GuiState Loop = EditorGuiState.None;
        public GuiState End = EditorGuiState.None;
        public AdvSystemMainUIComp.CgData.CgSeData StartSE = new AdvSystemMainUIComp.CgData.CgSeData();
        public AdvSystemMainUIComp.CgData.CgSeData LoopSE = new AdvSystemMainUIComp.CgData.CgSeData();
        public AdvSystemMainUIComp.CgData.CgSeData EndSE = new AdvSystemMainUIComp.CgData.CgSeData();

        public void Reset()
        {
            Name = string.Empty;
            Start = EditorGuiState.None;
            Loop = EditorGuiState.None;
            End = EditorGuiState.None;
            PlayingEnd = false;
            StartSE.Reset();
            LoopSE.Reset();
            EndSE.Reset();
        }

        /// <summary>
        /// Set by OnNextClick when End starts, so a second click during End goes straight to
        /// TransitionsBeforNext.
        /// </summary>
        public bool PlayingEnd;

        /// <summary>
        /// An empty File means no sound; PlayCGAction skips empty files, and Delay starts at -1.
        /// </summary>
        public class CgSeData
        {
            public string File = string.Empty;
            public float Delay = -1f;
            public bool IsLoop;

            public void Reset()
            {
                File = string.Empty;
                Delay = -1f;
                IsLoop = false;
            }
        }
    }

    /// <summary>
    /// Delays a one-shot or looping sound through a countdown that OnUpdate advances; the main
    /// component keeps one instance for row sounds and one for CG sounds.
    /// </summary>
    private class SoundEffectData
    {
        private CountDownTimer mDelayTimer = new CountDownTimer();
        private string mSoundName;
        private bool mIsLoop;

        /// <summary>
        /// A positive delay restarts the countdown for that many seconds. A delay of zero or less
        /// instead sets the duration to 1 and the remaining time to 0, without calling Restart.
        /// </summary>
        public void SetData(string file, float delay = 0.0f, bool isLoop = false)
        {
            mSoundName = file;
            mIsLoop = isLoop;
            if (delay <= 0.0f)
            {
                mDelayTimer.mTime = 1f;
                mDelayTimer.mTimer = 0.0f;
            }
            else
            {
                mDelayTimer.mTime = delay;
                mDelayTimer.Restart();
            }
        }

        /// <summary>
        /// Plays only on the update where the countdown goes from running to up; once it is up,
        /// further calls return at once.
        /// </summary>
        public void OnUpdate(float dt)
        {
            if (mDelayTimer.IsTimeUp())
                return;
            mDelayTimer.Update(dt);
            if (!mDelayTimer.IsTimeUp())
                return;
            PlaySoundEffect();
        }

        public bool IsTimeUp
        {
            get
            {
                return mDelayTimer.IsTimeUp();
            }
        }

        /// <summary>
        /// Looping sounds pass the file name as both of the first two arguments, and
        /// StopSoundEffect stops by that same name.
        /// </summary>
        private void PlaySoundEffect()
        {
            if (mIsLoop)
                Cyterix.InstanceService<Cyterix.AudioService>.Instance.PlayLoop(mSoundName, mSoundName, false, 0f);
            else
                Cyterix.InstanceService<Cyterix.AudioService>.Instance.PlayOnce(mSoundName, false);
        }

        /// <summary>
        /// Once the delay has passed, both the looped and the one-shot form are stopped by name,
        /// because the loop flag is not checked; while still waiting, -1 is written into the
        /// remaining time instead.
        /// </summary>
        public void StopSoundEffect()
        {
            if (mDelayTimer.IsTimeUp() && !string.IsNullOrEmpty(mSoundName))
            {
                Cyterix.InstanceService<Cyterix.AudioService>.Instance.Stop(mSoundName);
                Cyterix.InstanceService<Cyterix.AudioService>.Instance.StopOneShot(mSoundName);
            }
            else
                mDelayTimer.mTimer = -1f;
        }
    }

    private Cyterix.BaseUI mUI;
    /// <summary>
    /// Row currently shown; set by Setup and read by every later step of that row.
    /// </summary>
    private adv_story_map.row mNowRow;
    /// <summary>
    /// CG and ACG layouts preloaded by Load, keyed by layout name; PlayExtra only plays names found
    /// here.
    /// </summary>
    private CyterixSTL.Dictionary<string, Cyterix.BaseUI> mExtraLayouts = new CyterixSTL.Dictionary<string, BaseUI>();
    private AdvSystemMainUIComp.AdvSystemState mState;
    private Cyterix.Image mBackground;
    private Cyterix.Image mBackgroundFront;
    /// <summary>
    /// Seat placeholders: 0 center, 1 left, 2 right. focus_site uses the same indices, and 3 means
    /// all seats.
    /// </summary>
    private Cyterix.Image[] mCharacter = new Cyterix.Image[3];
    /// <summary>
    /// One per seat, built only for AdvType.none; null in the teach types.
    /// </summary>
    private AdvSystemMainUIComp.PhizData[] mPhizDatas;
    /// <summary>
    /// CharacterData cache keyed by layout name; entries are created on first use and not removed
    /// here.
    /// </summary>
    private CyterixSTL.Dictionary<string, AdvSystemMainUIComp.CharacterData> mCharacterDataList;
    private Cyterix.EditText mSpeaker;
    private Cyterix.Image mTalkBox;
    private Cyterix.EditText mDialogText;
    private Cyterix.Button mNextBtn;
    private Cyterix.Image mNextImg;
    /// <summary>
    /// Remaining main story rows, taken from the front by GetNextStoryRow; an empty list at Next
    /// ends the story.
    /// </summary>
    private CyterixSTL.List<adv_story_map.row> mAdvStoryMapRowList;
    private int mStoryGroupId = 1;
    /// <summary>
    /// Rows for each choice of the current option row, keyed by choice index 0, 1, 2; rebuilt by
    /// each SetOption.
    /// </summary>
    private CyterixSTL.Dictionary<int, CyterixSTL.List<adv_story_map.row>> mAllOptionsStoryRowList;
    /// <summary>
    /// Checked before the main list by GetNextStoryRow.
    /// </summary>
    private CyterixSTL.List<adv_story_map.row> mOptionStoryRowList;
    private Cyterix.Panel mOptionsPanel;
    private Cyterix.Button[] mOptionBtns;
    private Cyterix.EditText[] mOptionTexts;
    private Cyterix.Button mSkipBtn;
    private string[] mOptionStrArray;
    /// <summary>
    /// Characters revealed per second while typing; 15 gives about 0.067 s per character.
    /// </summary>
    private int mTypeNumPerSecond = 15;
    private CountDownTimer mTypeTimer = new CountDownTimer();
    private GenderType mPlayerGender;
    private float mBackgroundFadeTime = 1f;
    private string mPlayerName;
    private bool mIsAutoPlay;
    private AdvSystemMainUIComp.SoundEffectData mSoundEffectData;
    private AdvSystemMainUIComp.SoundEffectData mCgSoundEffectData;
    private BaseUI mNowPlayExtra;
    private AdvSystemMainUIComp.CgData mCgData;
    /// <summary>
    /// When false, clicks in WaitNext do nothing, but a click while typing still reveals the full
    /// text.
    /// </summary>
    private bool mIsClickToNext = true;
    private float mTypeTimePerFont;
    private int mNowShowTextCount;
    /// <summary>
    /// Layout name per seat for the current row; mPreCharacterLayoutName keeps the names they
    /// replaced, so characters that left the stage can be hidden.
    /// </summary>
    private string[] mNowCharacterLayoutName;
    private string[] mPreCharacterLayoutName;
    private LargeEffectUIComp mLargeEffectUIComp;
    /// <summary>
    /// Set after loading, so the first Setup hides the loading transitions and waits for
    /// mAdvSystem.OnSetup; cleared in that callback.
    /// </summary>
    private bool mIsChangeSceneEffectShow;
    /// <summary>
    /// GUI event fired by SetVisible, read from the layout's custom property.
    /// </summary>
    private string mUIVisibleEventName;
    private AdvType mAdvType;
    private AdvSystem mAdvSystem;
    /// <summary>
    /// Characters whose setup animations are still running for the current row.
    /// </summary>
    private int mCharacterSettingCount;
    /// <summary>
    /// Set once Setup's own work is done; WaitSetupCharacterFinish needs this flag and a zero count
    /// before it continues.
    /// </summary>
    private bool mAllSetupAllreadyFinish;
    /// <summary>
    /// Pending coroutine that waits for a background fade before starting music; kept so that a
    /// newer request or an empty music cell can stop it.
    /// </summary>
    private IEnumerator mWaitPlayMusicCoroutine;

    public Cyterix.Image Background
    {
        get
        {
            return mBackground;
        }
    }

    public Cyterix.Button NextBtn
    {
        get
        {
            return mNextBtn;
        }
    }

    public bool IsBoy
    {
        get
        {
            return mPlayerGender == GenderType.Boy;
        }
    }

    public string PlayerName
    {
        get
        {
            return mPlayerName;
        }
    }

    public bool IsClickToNext
    {
        get
        {
            return mIsClickToNext;
        }
        set
        {
            mIsClickToNext = value;
        }
    }

    /// <summary>
    /// Auto-property with its own storage; SetVisible reads mUIVisibleEventName from the layout
    /// instead.
    /// </summary>
    public string UIVisibleEventName
    {
        get;
        set;
    }

    /// <summary>
    /// Binds the layout's named children and wires the button and animation callbacks. teach_mask
    /// skips the skip button, and both teach types skip the option, next-tip, front-background and
    /// phiz parts, so those fields stay null outside AdvType.none.
    /// </summary>
    protected override void OnConstructor()
    {
        // Per-character interval: 1 / 15 ≈ 0.0667 seconds.
        mTypeTimePerFont = 1f / mTypeNumPerSecond;
        mTypeTimer.mTime = mTypeTimePerFont;
        mTypeTimer.Restart();
        mUI = this.GetComponent<Cyterix.BaseUI>();
        mUIVisibleEventName = mUI.GetCustomProperty<string>("UIVisibleEventName");
        mAdvType = mUI.GetCustomProperty<AdvType>("AdvType");
        if (mAdvType != AdvType.teach_mask)
        {
            this.mSkipBtn = (Button)this.mUI.GetChild("skip_btn");
            // Skip is shown only when the game setting allows skipping stories.
            this.mSkipBtn.IsVisible = Cyterix.InstanceService<GameSettingComp>.Instance._CanSkipAdv;
            this.mSkipBtn.OnMouseClick = new Cyterix.Button.OnButtonEventFunPtr(this.OnSkipClick);
        }
        this.mBackground = (Image)this.mUI.GetChild("background");
        this.mBackground.OnPlayAnimationFinish = new BaseUI.OnPlayAnimationFinishFunPtr(this.OnBackgroundAnimFinish);
        this.mNextBtn = (Button)this.mUI.GetChild("next");
        this.mNextBtn.OnMouseClick += new Button.OnButtonEventFunPtr(this.OnNextClick);
        this.mCharacter[0] = (Image)this.mUI.GetChild("character_c");
        this.mCharacter[1] = (Image)this.mUI.GetChild("character_l");
        this.mCharacter[2] = (Image)this.mUI.GetChild("character_r");
        this.mSpeaker = (EditText)this.mUI.GetChild("talkbox/speaker");
        this.mDialogText = (EditText)this.mUI.GetChild("talkbox/dialogue");
        this.mTalkBox = (Image)this.mUI.GetChild("talkbox");
        this.mNowCharacterLayoutName = new string[3];
        this.mPreCharacterLayoutName = new string[3];
        switch (this.mAdvType)
        {
            case AdvType.none:
                this.mBackgroundFront = (Image)this.mBackground.GetChild("background_front");
                this.mNextImg = (Image)this.mUI.GetChild("nexttip");
                this.mOptionsPanel = (Panel)this.mUI.GetChild("Options");
                this.mOptionBtns = new Button[3];
                this.mOptionTexts = new EditText[3];
                for (int index = 0; index < this.mOptionBtns.Length; ++index)
                {
                    // Buttons must be named Option_0 to Option_2, each with an Option_text_N
                    // child.
                    this.mOptionBtns[index] = (Button)this.mOptionsPanel.GetChild("Option_" + index);
                    this.mOptionBtns[index].OnMouseClick += new Button.OnButtonEventFunPtr(this.OnOptionsClick);
                    this.mOptionTexts[index] = (EditText)this.mOptionBtns[index].GetChild("Option_text_" + index);
                }
                // Each seat gets its own copy of the AdvSystemPhiz layout, named phiz_0 to phiz_2.
                this.mPhizDatas = new AdvSystemMainUIComp.PhizData[3];
                for (int index = 0; index < this.mPhizDatas.Length; ++index)
                {
                    BaseUI ui = Cyterix.InstanceService<Cyterix.LayoutService>.Instance.LoadLayout("AdvSystemPhiz", null, "phiz_" + index, GuiLayer.Effect);
                    this.mPhizDatas[index] = new AdvSystemMainUIComp.PhizData(ui);
                }
                break;
            case AdvType.teach_dialog:
                break;
            case AdvType.teach_mask:
                break;
        }
    }

    /// <summary>
    /// Creates the row containers and sound helpers. It also caches the player's gender and
    /// nickname: the gender decides every ';' variant split through IsBoy, and the nickname fills
    /// the speaker name format. Moving to InitFinish releases StartLoadStory.
    /// </summary>
    protected override void OnInit()
    {
        this.mCharacterDataList = new CyterixSTL.Dictionary<string, AdvSystemMainUIComp.CharacterData>();
        this.mAdvStoryMapRowList = new CyterixSTL.List<adv_story_map.row>();
        this.mOptionStoryRowList = new CyterixSTL.List<adv_story_map.row>();
        this.mAllOptionsStoryRowList = new CyterixSTL.Dictionary<int, CyterixSTL.List<adv_story_map.row>>();
        this.mPlayerGender = Cyterix.InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.genderType;
        this.mPlayerName = Cyterix.InstanceService<PlayerDataService>.Instance.SelfPlayerData.CurrentPlayerData.nickname;
        this.mSoundEffectData = new AdvSystemMainUIComp.SoundEffectData();
        this.mCgSoundEffectData = new AdvSystemMainUIComp.SoundEffectData();
        this.mCgData = new AdvSystemMainUIComp.CgData();
        this.ChangeState(AdvSystemMainUIComp.AdvSystemState.InitFinish);
    }

    /// <summary>
    /// Only AdvType.none has option buttons to unhook.
    /// </summary>
    protected override void OnCompDestroy()
    {
        switch (this.mAdvType)
        {
            case AdvType.none:
                for (int index = 0; index < this.mOptionBtns.Length; ++index)
                    this.mOptionBtns[index].OnMouseClick -= new Button.OnButtonEventFunPtr(this.OnOptionsClick);
                break;
            case AdvType.teach_dialog:
                break;
            case AdvType.teach_mask:
                break;
        }
    }

    /// <summary>
    /// Typing advances one character each time the per-character timer runs out, and the tick after
    /// the last character moves to WaitNext. For "Hi" (length 2), ticks show 1 and then 2
    /// characters; the third tick makes the count 3, which is above 2, so WaitNext follows after
    /// about 0.2 s.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        if (this.mState == AdvSystemMainUIComp.AdvSystemState.Typing && !this.mTypeTimer.IsTimeUp())
        {
            // The remaining time is decremented directly; once it is up, the outer check skips
            // this block until Typing refills it.
            this.mTypeTimer.mTimer -= dt;
            if (this.mTypeTimer.IsTimeUp())
            {
                ++this.mNowShowTextCount;
                if (this.mNowShowTextCount > this.mDialogText.RealText.Length)
                {
                    this.ChangeState(AdvSystemMainUIComp.AdvSystemState.WaitNext, string.Empty, string.Empty);
                }
                else
                {
                    this.mDialogText.ShowText(this.mNowShowTextCount);
                    this.mTypeTimer.Restart();
                }
            }
        }
        // Sound and emotion-icon delays count down only while the row is presenting (Option,
        // Typing, WaitNext), so they are frozen during setup and transitions.
        if (this.mState != AdvSystemMainUIComp.AdvSystemState.Option && this.mState != AdvSystemMainUIComp.AdvSystemState.WaitNext && this.mState != AdvSystemMainUIComp.AdvSystemState.Typing)
            return;
        this.mSoundEffectData.OnUpdate(dt);
        this.mCgSoundEffectData.OnUpdate(dt);
        // mPhizDatas exists only for AdvType.none.
        if (this.mAdvType != AdvType.none)
            return;
        for (int index = 0; index < this.mPhizDatas.Length; ++index)
            this.mPhizDatas[index].OnUpdate(dt);
    }

    /// <summary>
    /// Stores the new state before running its handler, so a handler that calls ChangeState again
    /// nests inside this call and the innermost state is the one that remains. type and value are
    /// used only by PlayExtra.
    /// </summary>
    private void ChangeState(AdvSystemMainUIComp.AdvSystemState nextState, string type = "", string value = "")
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => ChangeState : mState = " + this.mState + "  Next State = " + nextState + " type = " + type + " value = " + value, null, true, false);
        this.mState = nextState;
        switch (nextState)
        {
            case AdvSystemMainUIComp.AdvSystemState.InitFinish:
                break;
            // Teach types fetch their dialogs through a callback; the normal type reads the story
            // table directly. Both paths end in Load.
            case AdvSystemMainUIComp.AdvSystemState.Load:
                if (this.mAdvType != AdvType.none)
                {
                    Cyterix.InstanceService<TeachDialogService>.Instance.GetDialogs(this.mStoryGroupId, new TeachDialogService.OnGetDialogsFunPtr(this.Load));
                    break;
                }
                else
                {
                    this.Load(Cyterix.InstanceService<AdvSystemService>.Instance.GetAdvStoryMap(this.mStoryGroupId));
                    break;
                }
            case AdvSystemMainUIComp.AdvSystemState.Ready:
                if (Cyterix.InstanceService<Cyterix.LoadingService>.Instance.IsShow)
                    Cyterix.InstanceService<Cyterix.LoadingService>.Instance.Close();
                this.Ready();
                break;
            case AdvSystemMainUIComp.AdvSystemState.Setup:
                this.Setup();
                break;
            case AdvSystemMainUIComp.AdvSystemState.PlayExtra:
                this.PlayExtra(type, value);
                break;
            case AdvSystemMainUIComp.AdvSystemState.TransitionsBeforPlay:
                this.TransitionsBeforPlay();
                break;
            case AdvSystemMainUIComp.AdvSystemState.Play:
                this.Play();
                break;
            case AdvSystemMainUIComp.AdvSystemState.Option:
                this.Option();
                break;
            case AdvSystemMainUIComp.AdvSystemState.Typing:
                this.Typing();
                break;
            case AdvSystemMainUIComp.AdvSystemState.WaitNext:
                this.WaitNext();
                break;
            // Leaving a row stops both delayed sounds and clears the CG data before the exit
            // transition, so neither carries into the next row.
            case AdvSystemMainUIComp.AdvSystemState.TransitionsBeforNext:
                this.mSoundEffectData.StopSoundEffect();
                this.mCgSoundEffectData.StopSoundEffect();
                this.mCgData.Reset();
                this.TransitionsBeforNext();
                break;
            case AdvSystemMainUIComp.AdvSystemState.Next:
                this.Next();
                break;
            case AdvSystemMainUIComp.AdvSystemState.End:
                this.End();
                break;
        }
    }

    /// <summary>
    /// Replaces the row list and preloads every CG or ACG layout named by a LoadACG or LoadCG row,
    /// so PlayExtra can show them without loading. Without an AdvSystem nothing here moves on from
    /// the Load state.
    /// </summary>
    private void Load(CyterixSTL.List<TableService.TableRow> list)
    {
        this.mAdvStoryMapRowList.Clear();
        for (int index = 0; index < list.Count; ++index)
            this.mAdvStoryMapRowList.Add(list[index] as adv_story_map.row);
        this.mExtraLayouts.Clear();
        foreach (adv_story_map.row advStoryMapRow in this.mAdvStoryMapRowList)
        {
            if (!string.IsNullOrEmpty(advStoryMapRow.extra_action_type) && (advStoryMapRow.extra_action_type == "LoadACG" || advStoryMapRow.extra_action_type == "LoadCG"))
            {
                // A LoadACG or LoadCG row with an empty or "-" value ends the scan, so layouts
                // named by later rows are not preloaded.
                if (string.IsNullOrEmpty(advStoryMapRow.extra_action_value) || advStoryMapRow.extra_action_value == "-")
                    break;
                string[] strArray = advStoryMapRow.extra_action_value.Split(';');
                // A two-variant cell "a;b" picks b when IsBoy, otherwise a.
                string layoutName = strArray.Length > 1 && this.IsBoy ? strArray[1] : strArray[0];
                BaseUI ui = null;
                string key = "";
                // LoadACG keys by the whole chosen value, LoadCG by its first comma field:
                // "door,1,2,3" becomes "door".
                if (advStoryMapRow.extra_action_type == "LoadACG")
                    key = layoutName;
                else if (advStoryMapRow.extra_action_type == "LoadCG")
                    key = layoutName.Split(',')[0];
                else if (this.mAdvSystem != null)
                    this.mAdvSystem.OnLoadAdvStoreExtraAction();
                else
                    break;
                // Each layout is loaded once even if several rows name it, and it is placed at the
                // origin.
                if (!this.mExtraLayouts.ContainsKey(key))
                {
                    ui = Cyterix.InstanceService<Cyterix.LayoutService>.Instance.LoadLayout(key, null, string.Empty, GuiLayer.Effect);
                    ui.Pos = Vector2.zero;
                    this.mExtraLayouts.Add(key, ui, -1);
                }
            }
        }
        if (this.mAdvSystem == null)
            return;
        this.mAdvSystem.OnLoad(new AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr(this.AfterLoad));
    }

    /// <summary>
    /// Marks the first Setup of this story for the scene-change handling.
    /// </summary>
    private void AfterLoad()
    {
        this.mIsChangeSceneEffectShow = true;
        this.ChangeState(AdvSystemMainUIComp.AdvSystemState.Ready);
    }

    /// <summary>
    /// Without auto-play the component waits here until PlayStory is called.
    /// </summary>
    private void Ready()
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => Ready : mIsAutoPlay = " + this.mIsAutoPlay, null, true, false);
        if (!this.mIsAutoPlay)
            return;
        this.ChangeState(AdvSystemMainUIComp.AdvSystemState.Setup);
    }

    /// <summary>
    /// Builds the next row's static look, then joins with the character animations. PlayExtra runs
    /// only after mAllSetupAllreadyFinish is set and mCharacterSettingCount is back to zero,
    /// whichever of the two happens last.
    /// </summary>
    private void Setup()
    {
        // Cleared first so that character callbacks finishing during this call cannot continue
        // early.
        this.mAllSetupAllreadyFinish = false;
        this.mState = AdvSystemMainUIComp.AdvSystemState.Setup;
        // Option sub-rows come before the main list.
        this.mNowRow = this.GetNextStoryRow();
        // "-" keeps the current background.
        if (this.mNowRow.background != "-")
            this.SetBackground(this.mNowRow.background);
        this.SetCharacter(this.mNowRow);
        this.SetFocus();
        if (this.mNowRow.IsOption)
        {
            this.SetOption(this.mNowRow);
        }
        else if (!string.IsNullOrEmpty(this.mNowRow.dialog_main))
        {
            this.mTalkBox.IsVisible = true;
            this.SetDialog(this.mNowRow);
        }
        else
            this.mTalkBox.IsVisible = false;


        // First row after loading: the loading transitions are hidden and the UI shown, then the
        // row waits for mAdvSystem.OnSetup before it continues.
        if (this.mIsChangeSceneEffectShow)
        {
            if (!Cyterix.InstanceService<BattleService>.IsNull())
            {
                // Passes 2, the value SetVisible uses for hiding, when a BattleService instance
                // exists and this is not a teach type.
                if (mAdvType != AdvType.teach_mask && mAdvType != AdvType.teach_dialog)
                {
                    Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("Event_SetUIVisible", 2, true);
                }
                Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent("Event_BattleLargeEffectFade", 2, true);
            }
            if (!Cyterix.InstanceService<AdvSystemService>.IsNull())
            {
                Cyterix.InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideBlackFade, null);
                Cyterix.InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideChangeSceneEffect, null);
            }
            this.SetVisible(true);
            if (this.mAdvSystem != null)
            {
                this.mAdvSystem.OnSetup(() =>
                {
                    this.mAllSetupAllreadyFinish = true;
                    this.mIsChangeSceneEffectShow = false;
                    this.WaitSetupCharacterFinish(null);
                });
            }
        }
        else
        {
            // Later rows: if characters are still animating, the last of their callbacks
            // continues; otherwise the row continues now.
            this.mAllSetupAllreadyFinish = true;
            if (this.mCharacterSettingCount != 0)
                return;
            this.WaitSetupCharacterFinish(null);
        }
    }

    /// <summary>
    /// Routes the row's extra action. "-" with no value goes straight on. LoadACG shows a preloaded
    /// layout and waits for its animation to finish. LoadCG, or "-" with a value, selects a CG,
    /// parses its steps and continues at once, leaving Play to start it. Anything else, including a
    /// LoadACG name that was not preloaded, goes to mAdvSystem.OnPlayerExtra and hides the current
    /// extra.
    /// </summary>
    private void PlayExtra(string type, string value)
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => PlayExtra : type = " + type + " value = " + value, null, true, false);
        if (type == "LoadACG" && !string.IsNullOrEmpty(value))
        {
            string[] acgArray = value.Split(';');
            value = acgArray.Length > 1 && this.IsBoy ? acgArray[1] : acgArray[0];
        }
        if (type == "-" && string.IsNullOrEmpty(value))
        {
            this.ChangeState(AdvSystemMainUIComp.AdvSystemState.TransitionsBeforPlay);
        }
        else if (type == "LoadACG" && this.mExtraLayouts.ContainsKey(value))
        {
            if (this.mNowPlayExtra != null)
            {
                this.mNowPlayExtra.OnPlayAnimationFinish -= new BaseUI.OnPlayAnimationFinishFunPtr(this.OnPlayACGOver);
                this.mNowPlayExtra.OnPlayAnimationFinish -= new BaseUI.OnPlayAnimationFinishFunPtr(this.OnPlayCGOver);
            }
            this.mNowPlayExtra = this.mExtraLayouts[value];
            // Removing before adding keeps a single subscription when the same layout is reused.
            this.mNowPlayExtra.OnPlayAnimationFinish -= new BaseUI.OnPlayAnimationFinishFunPtr(this.OnPlayACGOver);
            this.mNowPlayExtra.OnPlayAnimationFinish += new BaseUI.OnPlayAnimationFinishFunPtr(this.OnPlayACGOver);
            this.mNowPlayExtra.IsVisible = true;
        }
        else if (type == "LoadCG" || type == "-" && !string.IsNullOrEmpty(value))
        {
            string[] strArray = value.Split(';');
            value = strArray.Length > 1 && this.IsBoy ? strArray[1] : strArray[0];
            string[] str = value.Split(',');
            mCgData.Name = str[0];
            if (mExtraLayouts.ContainsKey(mCgData.Name))
            {
                if (mNowPlayExtra != null)
                {
                    mNowPlayExtra.OnPlayAnimationFinish -= new BaseUI.OnPlayAnimationFinishFunPtr(OnPlayACGOver);
                    mNowPlayExtra.OnPlayAnimationFinish -= new BaseUI.OnPlayAnimationFinishFunPtr(OnPlayCGOver);
                }
                mNowPlayExtra = mExtraLayouts[mCgData.Name];
                mNowPlayExtra.OnPlayAnimationFinish += new BaseUI.OnPlayAnimationFinishFunPtr(OnPlayCGOver);
                mNowPlayExtra.IsVisible = true;
                // Four fields name a CG and its Start, Loop and End steps: "door,1,2,3" gives
                // LayoutIntroBegin, +1 and +2. A step of 0 or less falls below LayoutIntroBegin
                // and becomes None, so "door,0,2,3" has no Start step. Step n also reads the
                // layout's Sound_n, Delay_n and Loop_n properties.
                if (str.Length == 4)
                {
                    int num = CyterixConvert.ToInt(str[1]);
                    GuiState guiState = EditorGuiState.LayoutIntroBegin + num - 1;
                    mCgData.Start = guiState < EditorGuiState.LayoutIntroBegin ? EditorGuiState.None : guiState;
                    mCgData.StartSE.File = mNowPlayExtra.GetCustomProperty<string>("Sound_" + num);
                    mCgData.StartSE.Delay = mNowPlayExtra.GetCustomProperty<float>("Delay_" + num);
                    mCgData.StartSE.IsLoop = mNowPlayExtra.GetCustomProperty<bool>("Loop_" + num);
                    num = CyterixConvert.ToInt(str[2]);
                    guiState = EditorGuiState.LayoutIntroBegin + num - 1;
                    mCgData.Loop = guiState < EditorGuiState.LayoutIntroBegin ? EditorGuiState.None : guiState;
                    mCgData.LoopSE.File = mNowPlayExtra.GetCustomProperty<string>("Sound_" + num);
                    mCgData.LoopSE.Delay = mNowPlayExtra.GetCustomProperty<float>("Delay_" + num);
                    mCgData.LoopSE.IsLoop = mNowPlayExtra.GetCustomProperty<bool>("Loop_" + num);
                    num = CyterixConvert.ToInt(str[3]);
                    guiState = EditorGuiState.LayoutIntroBegin + num - 1;
                    mCgData.End = guiState < EditorGuiState.LayoutIntroBegin ? EditorGuiState.None : guiState;
                    mCgData.EndSE.File = mNowPlayExtra.GetCustomProperty<string>("Sound_" + num);
                    mCgData.EndSE.Delay = mNowPlayExtra.GetCustomProperty<float>("Delay_" + num);
                    mCgData.EndSE.IsLoop = mNowPlayExtra.GetCustomProperty<bool>("Loop_" + num);
                }
            }
            // The CG is only made visible here; its Start step plays in Play.
            ChangeState(AdvSystemState.TransitionsBeforPlay);
        }
        else
        {
            if (mAdvSystem != null)
            {
                mAdvSystem.OnPlayerExtra(mNowRow);
            }
            if (mNowPlayExtra != null)
            {
                mNowPlayExtra.IsVisible = false;
                mNowPlayExtra.OnPlayAnimationFinish -= new BaseUI.OnPlayAnimationFinishFunPtr(OnPlayACGOver);
                mNowPlayExtra.OnPlayAnimationFinish -= new BaseUI.OnPlayAnimationFinishFunPtr(OnPlayCGOver);
                mCgData.Reset();
            }
            ChangeState(AdvSystemState.TransitionsBeforPlay);
        }
    }


    /// <summary>
    /// Only the Hide* values and the two background effects act before playing, and each resumes at
    /// Play through OnTransitionsBeforPlayFinish or OnBackgroundAnimFinish. Values meant for
    /// TransitionsBeforNext fall to the default case here, and the reverse holds there.
    /// </summary>
    private void TransitionsBeforPlay()
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => TransitionsBeforPlay : mNowRow.transitions = " + mNowRow.transitions, null, true, false);
        switch (mNowRow.transitions)
        {
            case "HideBlackFade":
                Cyterix.InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideBlackFade, new AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr(OnTransitionsBeforPlayFinish));
                break;
            case "HideBlack":
                Cyterix.InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideBlack, new AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr(OnTransitionsBeforPlayFinish));
                break;
            case "HideWhiteFade":
                Cyterix.InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideWhiteFade, new AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr(OnTransitionsBeforPlayFinish));
                break;
            case "HideWhite":
                Cyterix.InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideWhite, new AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr(OnTransitionsBeforPlayFinish));
                break;
            case "ShowBgFade":
                // Background states LayoutIntroBegin and +2 both lead to Play in
                // OnBackgroundAnimFinish; +1 is used by HideBgFade to lead to Next.
                mBackground.PlayEffectAnimation(EditorGuiState.LayoutIntroBegin);
                break;
            case "FadeFrontBg":
                mBackground.PlayEffectAnimation(EditorGuiState.LayoutIntroBegin + 2);
                break;
            default:
                ChangeState(AdvSystemState.Play);
                break;
        }
    }

    private void OnTransitionsBeforPlayFinish()
    {
        ChangeState(AdvSystemState.Play);
    }

    /// <summary>
    /// Applies the row's timed effects, then picks the presenting state: Option for choice rows,
    /// Typing when there is dialog text, otherwise WaitNext.
    /// </summary>
    private void Play()
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => Play : mNowRow.music = " + mNowRow.music + " mNowRow.se = " + mNowRow.se, null, true, false);
        // A music cell of "-" keeps what is playing; an empty cell stops music and any pending
        // start unless a teaching flow is active.
        if (!string.IsNullOrEmpty(mNowRow.music))
        {
            PlayBackgroundMusic(mNowRow.music);
        }
        else if (InstanceService<TeachService>.IsNull() || !InstanceService<TeachService>.Instance.IsTeaching())
        {
            if (mWaitPlayMusicCoroutine != null)
            {
                StopCoroutine(mWaitPlayMusicCoroutine);
            }
            if (Cyterix.InstanceService<Cyterix.AudioService>.Instance.IsBackgroundMusicPlaying)
            {
                StopBackgroundMusic();
            }
        }
        if (!string.IsNullOrEmpty(mNowRow.se))
        {
            SetSoundEffectData();
        }
        // Starts the CG Start step prepared by PlayExtra; its finish event moves on to Loop.
        if (mNowPlayExtra != null && mCgData.Start != EditorGuiState.None)
        {
            PlayCGAction(mCgData.Start, mCgData.StartSE);
        }
        if (mNowRow.focus_site >= 0 && !string.IsNullOrEmpty(mNowRow.focus_action))
        {
            // focus_site 3 plays the action on all three seats; any other value indexes one seat.
            if (mNowRow.focus_site == 3)
            {
                for (int index = 0; index < mCharacter.Length; ++index)
                {
                    PlayCharacterAnimation(mCharacter[index], mNowRow.focus_action);
                }
            }
            else
            {
                PlayCharacterAnimation(mCharacter[mNowRow.focus_site], mNowRow.focus_action);
            }
        }
        if (mNowRow.IsOption)
        {
            ChangeState(AdvSystemState.Option);
        }
        else if (!string.IsNullOrEmpty(mNowRow.dialog_main))
        {
            ChangeState(AdvSystemState.Typing);
        }
        else
        {
            ChangeState(AdvSystemState.WaitNext);
        }
    }

    /// <summary>
    /// Next is hidden so that only a choice button can move on.
    /// </summary>
    private void Option()
    {
        mNextBtn.IsVisible = false;
        mOptionsPanel.IsVisible = true;
    }

    /// <summary>
    /// Refills the per-character timer so OnUpdate starts revealing text; camera_shock plays the
    /// talk box animation.
    /// </summary>
    private void Typing()
    {
        mNextBtn.IsVisible = true;
        mTypeTimer.mTimer = mTypeTimer.mTime;
        if (CyterixConvert.ToBool(mNowRow.camera_shock))
        {
            CameraShock();
        }
    }

    /// <summary>
    /// The next tip exists only for AdvType.none.
    /// </summary>
    private void WaitNext()
    {
        mNextBtn.IsVisible = true;
        if (mAdvType == AdvType.none)
            mNextImg.IsVisible = true;
    }

    /// <summary>
    /// Show* values and HideBgFade act before the next row; HideBgFade's background state +1
    /// resumes at Next through OnBackgroundAnimFinish.
    /// </summary>
    private void TransitionsBeforNext()
    {
        switch (mNowRow.transitions)
        {
            case "ShowBlackFade":
                Cyterix.InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.ShowBlackFade, new AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr(OnTransitionsBeforNextFinish));
                break;
            case "ShowBlack":
                Cyterix.InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.ShowBlack, new AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr(OnTransitionsBeforNextFinish));
                break;
            case "ShowWhiteFade":
                Cyterix.InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.ShowWhiteFade, new AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr(OnTransitionsBeforNextFinish));
                break;
            case "ShowWhite":
                Cyterix.InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.ShowWhite, new AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr(OnTransitionsBeforNextFinish));
                break;
            case "HideBgFade":
                mBackground.PlayEffectAnimation(EditorGuiState.LayoutIntroBegin + 1);
                break;
            default:
                ChangeState(AdvSystemState.Next);
                break;
        }
    }

    private void OnTransitionsBeforNextFinish()
    {
        ChangeState(AdvSystemState.Next);
    }

    /// <summary>
    /// Hides the next tip and cancels or hides each seat's icon, then ends the story when the main
    /// list is empty; the option sub-list is not checked here.
    /// </summary>
    private void Next()
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => Next : mAdvType = " + mAdvType + " mAdvStoryMapRowList Count = " + mAdvStoryMapRowList.Count, null, true, false);
        if (mAdvType == AdvType.none)
        {
            mNextImg.IsVisible = false;
            for (int index = 0; index < mPhizDatas.Length; ++index)
            {
                mPhizDatas[index].StopPhiz();
            }
        }
        if (mAdvStoryMapRowList.Count == 0)
        {
            ChangeState(AdvSystemState.End);
        }
        else
        {
            ChangeState(AdvSystemState.Setup);
        }
    }

    /// <summary>
    /// Reports the skip with the current mission id and row id (0 when either is missing), then
    /// tears down the playing CG, the options and the sounds. It empties the main list so that Next
    /// goes straight to End.
    /// </summary>
    private void OnSkipClick(Button btn)
    {
        if (GameUIEvent.OnSkipAdv != null)
        {
            GameUIEvent.OnSkipAdv(Cyterix.InstanceService<StageService>.Instance.CurrentPlayerMission == null ? 0 : Cyterix.InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id, this.mNowRow == null ? 0 : this.mNowRow.id);
        }
        if (this.mNowPlayExtra != null)
        {
            this.mNowPlayExtra.IsVisible = false;
            this.mNowPlayExtra.OnPlayAnimationFinish -= new BaseUI.OnPlayAnimationFinishFunPtr(this.OnPlayACGOver);
            this.mNowPlayExtra.OnPlayAnimationFinish -= new BaseUI.OnPlayAnimationFinishFunPtr(this.OnPlayCGOver);
            this.mCgData.Reset();
        }
        if (this.mOptionsPanel != null)
            this.mOptionsPanel.IsVisible = false;
        this.mSoundEffectData.StopSoundEffect();
        this.mCgSoundEffectData.StopSoundEffect();
        this.mAdvStoryMapRowList.Clear();
        this.ChangeState(AdvSystemMainUIComp.AdvSystemState.Next, string.Empty, string.Empty);
    }

    /// <summary>
    /// Without an AdvSystem nothing happens after the last row.
    /// </summary>
    private void End()
    {
        if (this.mAdvSystem == null)
            return;
        this.mAdvSystem.OnEnd(new AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr(this.AfterEnd));
    }

    /// <summary>
    /// Music is stopped with a fade of 0 unless a teaching flow is active; then the story service
    /// is told the story is over.
    /// </summary>
    private void AfterEnd()
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => AfterEnd : Launch AdvStroyPlayOver Callback", null, true, false);
        if (InstanceService<TeachService>.IsNull() || !InstanceService<TeachService>.Instance.IsTeaching())
            Cyterix.InstanceService<Cyterix.AudioService>.Instance.BackgroundMusicStop(0f);
        Cyterix.InstanceService<AdvSystemService>.Instance.AdvStoryPlayOver();
    }

    /// <summary>
    /// Any finished animation of the ACG layout resumes the row; the state value is not checked.
    /// </summary>
    private void OnPlayACGOver(GuiState guiState)
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => OnPlayACGOver", null, true, false);
        ChangeState(AdvSystemState.TransitionsBeforPlay);
    }

    /// <summary>
    /// When Start finishes, Loop follows if there is one. When Loop finishes nothing changes, so
    /// only a click that starts End moves the CG on. When End finishes, the row is left.
    /// </summary>
    private void OnPlayCGOver(GuiState guiState)
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => OnPlayCGOver : guiState = " + guiState + " mCgData.Start = " + mCgData.Start + "  mCgData.Loop = " + mCgData.Loop + "  mCgData.End = " + mCgData.End, null, true, false);
        if (guiState == mCgData.Start)
        {
            CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => OnPlayCGOver : Start CG is Play Finish", null, true, false);
            if (mNowPlayExtra != null && mCgData.Loop != EditorGuiState.None)
            {
                PlayCGAction(mCgData.Loop, mCgData.LoopSE);
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => OnPlayCGOver : Have No Loop CG", null, true, false);
            }
        }
        else if (guiState == mCgData.Loop)
        {
            CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => OnPlayCGOver : Loop CG is Play Finish", null, true, false);
        }
        else if (guiState == mCgData.End)
        {
            CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => OnPlayCGOver : End CG is Play Finish", null, true, false);
            ChangeState(AdvSystemState.TransitionsBeforNext);
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => OnPlayCGOver : Other State = " + guiState, null, true, false);
        }
    }

    /// <summary>
    /// In WaitNext, a CG with an End step plays it on the first click and leaves when it finishes;
    /// a second click during End, or any click when there is no End step, leaves at once. While
    /// typing, a click reveals the whole text regardless of mIsClickToNext.
    /// </summary>
    private void OnNextClick(Button btn)
    {
        if (mIsClickToNext && mState == AdvSystemState.WaitNext)
        {
            if (mNowPlayExtra != null && mCgData.End != EditorGuiState.None && !mCgData.PlayingEnd)
            {
                mCgData.PlayingEnd = true;
                PlayCGAction(mCgData.End, mCgData.EndSE);
            }
            else
            {
                ChangeState(AdvSystemState.TransitionsBeforNext);
            }
        }
        else if (mState == AdvSystemState.Typing)
        {
            mDialogText.ShowText(mDialogText.RealText.Length);
            // The count is set past the length, the same value OnUpdate reaches on its last tick.
            mNowShowTextCount = mDialogText.RealText.Length + 1;
            ChangeState(AdvSystemState.WaitNext);
        }
    }

    /// <summary>
    /// Stops the previous CG sound first, so mCgSoundEffectData holds at most one pending or
    /// playing sound.
    /// </summary>
    private void PlayCGAction(GuiState state, CgData.CgSeData seData)
    {
        mCgSoundEffectData.StopSoundEffect();
        mNowPlayExtra.PlayEffectAnimation(state);
        if (!string.IsNullOrEmpty(seData.File))
        {
            mCgSoundEffectData.SetData(seData.File, seData.Delay, seData.IsLoop);
        }
    }

    /// <summary>
    /// Removes and returns the first option row if there is one, otherwise the first main row;
    /// returns null when both lists are empty.
    /// </summary>
    private adv_story_map.row GetNextStoryRow()
    {
        adv_story_map.row storyRow = null;
        if (mOptionStoryRowList != null && mOptionStoryRowList.Count > 0)
        {
            storyRow = mOptionStoryRowList[0];
            mOptionStoryRowList.RemoveAt(0);
        }
        else if (mAdvStoryMapRowList != null && mAdvStoryMapRowList.Count > 0)
        {
            storyRow = mAdvStoryMapRowList[0];
            mAdvStoryMapRowList.RemoveAt(0);
        }
        return storyRow;
    }

    /// <summary>
    /// The front image takes the outgoing texture before the back one changes, so front shows the
    /// previous background and back shows the new one.
    /// </summary>
    private void SetBackground(string textureName)
    {
        if (mBackgroundFront != null)
        {
            mBackgroundFront.TextureName = mBackground.TextureName;
        }
        mBackground.TextureName = textureName;
    }

    /// <summary>
    /// A "-" cell leaves that seat as it was. Once the seats are updated, any previous character
    /// whose layout is no longer on a seat is hidden.
    /// </summary>
    private void SetCharacter(adv_story_map.row row)
    {
        if (row.character_c != "-")
        {
            SetCharacterData(0, row.character_c);
        }
        if (row.character_l != "-")
        {
            SetCharacterData(1, row.character_l);
        }
        if (row.character_r != "-")
        {
            SetCharacterData(2, row.character_r);
        }
        for (int i = 0; i < mPreCharacterLayoutName.Length; i++)
        {
            if (!string.IsNullOrEmpty(mPreCharacterLayoutName[i]) &&
                !mNowCharacterLayoutName.Contains(mPreCharacterLayoutName[i]))
            {
                GetCharacter(mPreCharacterLayoutName[i])
                    .Disable();
            }
        }
    }

    /// <summary>
    /// The cell holds three comma fields, optionally as two ';' variants. "hero,01,3" loads layout
    /// "hero_01" with expression 3 and adds one to mCharacterSettingCount, which
    /// OnCharacterDataSetupFinish later takes back. An empty cell, or one without exactly three
    /// fields, clears the seat without any animation.
    /// </summary>
    private void SetCharacterData(int seatIndex, string characterInfoStr)
    {
        mPreCharacterLayoutName[seatIndex] = mNowCharacterLayoutName[seatIndex];
        if (string.IsNullOrEmpty(characterInfoStr))
        {
            mNowCharacterLayoutName[seatIndex] = string.Empty;
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => SetCharacterImage : characterInfoStr = " + characterInfoStr, null, true, false);
            string[] strArray = characterInfoStr.Split(';');
            string[] infoArray = strArray.Length > 1 && IsBoy
                ? strArray[1].Split(',')
                : strArray[0].Split(',');
            if (infoArray.Length == 3)
            {
                mCharacterSettingCount++;
                string layoutName = infoArray[0] + "_" + infoArray[1];
                mNowCharacterLayoutName[seatIndex] = layoutName;
                int expressionIndex = CyterixConvert.ToInt(infoArray[2]);
                CharacterData characterData = GetCharacter(layoutName);
                characterData.SetData(seatIndex, expressionIndex, mCharacter[seatIndex],
                    OnCharacterDataSetupFinish);
            }
            else
            {
                mNowCharacterLayoutName[seatIndex] = string.Empty;
            }
        }
    }

    /// <summary>
    /// There is one instance per layout name, so naming the same layout for two seats in one row
    /// leaves it under whichever seat was set last.
    /// </summary>
    private CharacterData GetCharacter(string layoutName)
    {
        CharacterData character = null;
        if (mCharacterDataList.ContainsKey(layoutName))
        {
            character = mCharacterDataList[layoutName];
        }
        else
        {
            character = new CharacterData(layoutName);
            mCharacterDataList.Add(layoutName, character, -1);
        }
        return character;
    }

    /// <summary>
    /// Called with a finished character, to start its emotion icon at that character's phiz anchor,
    /// or with null from Setup. It continues to PlayExtra only once nothing is pending.
    /// </summary>
    private void WaitSetupCharacterFinish(CharacterData data)
    {
        if (data != null && mPhizDatas != null)
            SetPhizData(data.SeatIdx, mNowRow, data.PhizLocal);
        if (mCharacterSettingCount > 0 || !mAllSetupAllreadyFinish) return;
        ChangeState(AdvSystemState.PlayExtra, mNowRow.extra_action_type, mNowRow.extra_action_value);
    }

    private void OnCharacterDataSetupFinish(CharacterData data)
    {
        --mCharacterSettingCount;
        WaitSetupCharacterFinish(data);
    }

    /// <summary>
    /// The seat's phiz cell is "index,delay", optionally as two ';' variants: "2,0.5" shows Sweat
    /// after 0.5 s. A blank cell cancels or hides that seat's icon.
    /// </summary>
    private void SetPhizData(int seatIdx, adv_story_map.row row, Cyterix.BaseUI local = null)
    {
        string phiz = seatIdx == 0 ? row.phiz_c : (seatIdx == 1 ? row.phiz_l : row.phiz_r);
        if (string.IsNullOrEmpty(phiz.Trim()))
        {
            if (seatIdx < 0) return;
            mPhizDatas[seatIdx].StopPhiz();
        }
        else
        {
            string[] strArray = phiz.Split(';');
            string data = strArray.Length > 1 && IsBoy ? strArray[1] : strArray[0];
            string[] str = data.Split(',');
            mPhizDatas[seatIdx].SetData(CyterixConvert.ToInt(str[0]), CyterixConvert.ToFloat(str[1]), local);
        }
    }

    /// <summary>
    /// Only seats that hold a character are touched.
    /// </summary>
    private void SetFocus()
    {
        for (int index = 0; index < mNowCharacterLayoutName.Length; ++index)
        {
            string nowCharacterLayoutName = mNowCharacterLayoutName[index];
            if (!string.IsNullOrEmpty(nowCharacterLayoutName))
            {
                GetCharacter(nowCharacterLayoutName).SetFocus(mNowRow.focus_site == index ||
                                                              mNowRow.focus_site == 3);
            }
        }
    }

    /// <summary>
    /// A "-" speaker keeps the previous name but shows it; otherwise the chosen variant is a format
    /// string in which {0} becomes the player name. With no speaker the name is cleared. The dialog
    /// starts with 0 characters shown, for Typing to reveal.
    /// </summary>
    private void SetDialog(adv_story_map.row storyRow)
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => SetDialog : dialog_main = " + storyRow.dialog_main, null, true, false);
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => SetDialog : dialog_sub = " + storyRow.dialog_sub, null, true, false);
        if (!string.IsNullOrEmpty(storyRow.speaker))
        {
            mSpeaker.IsVisible = true;
            if (storyRow.speaker != "-")
            {
                string[] strArray = storyRow.speaker.Split(';');
                mSpeaker.Text = string.Format(strArray.Length > 1 && IsBoy ? strArray[1] : strArray[0], mPlayerName);
            }
            CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => SetDialog : Speaker = " + mSpeaker.Text, null, true, false);
        }
        else
        {
            mSpeaker.Text = string.Empty;
        }
        if (mAdvSystem != null)
        {
            mAdvSystem.OnSetDialog(storyRow);
        }
        mNowShowTextCount = 0;
        mDialogText.ShowText(0);
    }

    /// <summary>
    /// Choice labels are split on "@@", using dialog_sub when the player IsBoy and it is set. The
    /// option cell gives how many of the following rows belong to each choice: "2,3" moves the next
    /// 2 rows into choice 0 and the 3 after them into choice 1. GetNextStoryRow returns null for
    /// each row that is missing.
    /// </summary>
    private void SetOption(adv_story_map.row storyRow)
    {
        if (string.IsNullOrEmpty(storyRow.speaker))
        {
            mSpeaker.Text = string.Empty;
            mDialogText.Text = string.Empty;
        }
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => SetOption : dialog_main = " + storyRow.dialog_main, null, true, false);
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => SetOption : dialog_sub = " + storyRow.dialog_sub, null, true, false);
        mOptionStrArray = (!string.IsNullOrEmpty(storyRow.dialog_sub) && IsBoy
            ? storyRow.dialog_sub
            : storyRow.dialog_main).Split(new string[1]
        {
            "@@"
        }, StringSplitOptions.RemoveEmptyEntries);
        for (int index = 0; index < mOptionTexts.Length; ++index)
        {
            // Buttons without a label are hidden; labels beyond the third are ignored.
            if (mOptionStrArray.Length <= index)
            {
                mOptionBtns[index].IsVisible = false;
            }
            else
            {
                mOptionBtns[index].IsVisible = true;
                mOptionTexts[index].Text = mOptionStrArray[index];
            }
        }
        int[] intArray = CyterixConvert.ToIntArray(storyRow.option, ',');
        if (mAllOptionsStoryRowList == null)
        {
            mAllOptionsStoryRowList = new CyterixSTL.Dictionary<int, CyterixSTL.List<adv_story_map.row>>();
        }
        else
        {
            mAllOptionsStoryRowList.Clear();
        }
        for (int index1 = 0; index1 < intArray.Length; ++index1)
        {
            int num = intArray[index1];
            CyterixSTL.List<adv_story_map.row> storyRowList = new CyterixSTL.List<adv_story_map.row>();
            for (int index2 = 0; index2 < num; ++index2) storyRowList.Add(GetNextStoryRow());
            mAllOptionsStoryRowList.Add(index1, storyRowList, -1);
        }
    }

    /// <summary>
    /// Fades out the current music over mBackgroundFadeTime and cancels any pending start. If
    /// background music is enabled in GameAudioService, it starts a coroutine that waits for any
    /// fade to end before playing.
    /// </summary>
    private void PlayBackgroundMusic(string music)
    {
        if (music == "-") return;
        if (Cyterix.InstanceService<Cyterix.AudioService>.Instance.IsBackgroundMusicPlaying)
        {
            StopBackgroundMusic();
        }
        if (mWaitPlayMusicCoroutine != null)
        {
            StopCoroutine(mWaitPlayMusicCoroutine);
        }
        if (Cyterix.InstanceService<GameAudioService>.Instance.IsPlayBackgroundMusic)
        {
            mWaitPlayMusicCoroutine = StartBackgroundMusic(music);
            StartCoroutine(mWaitPlayMusicCoroutine);
        }
    }

    private void StopBackgroundMusic()
    {
        Cyterix.InstanceService<Cyterix.AudioService>.Instance.BackgroundMusicStop(mBackgroundFadeTime);
    }

    /// <summary>
    /// Polls once per frame while a background fade is in progress.
    /// </summary>
    private IEnumerator StartBackgroundMusic(string music)
    {
        while (Cyterix.InstanceService<GameAudioService>.Instance.IsPlayFadeBackground)
        {
            yield return true;
        }
        Cyterix.InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(music, 0f);
    }

    /// <summary>
    /// se and se_delay are both two-variant cells split on ';'. se "step;step_b" with se_delay
    /// "0.3;0.5" gives step_b after 0.5 s for IsBoy and step after 0.3 s otherwise. An empty
    /// se_delay means a delay of 0.
    /// </summary>
    private void SetSoundEffectData()
    {
        string[] strArray = mNowRow.se.Split(';');
        string layoutName = strArray.Length > 1 && IsBoy ? strArray[1] : strArray[0];
        float delay = 0f;
        if (!string.IsNullOrEmpty(mNowRow.se_delay))
        {
            float[] floatArray = CyterixConvert.ToFloatArray(mNowRow.se_delay, ';');
            delay = floatArray.Length > 1 && IsBoy ? floatArray[1] : floatArray[0];
        }
        mSoundEffectData.SetData(layoutName, delay, isLoop: false);
    }

    /// <summary>
    /// The action is a state offset from LayoutIntroBegin with no -1, unlike the CG steps: "4;5"
    /// plays +5 for IsBoy and +4 otherwise.
    /// </summary>
    private void PlayCharacterAnimation(Image character, string actionStr)
    {
        int[] intArray = CyterixConvert.ToIntArray(actionStr, ';');
        int index = intArray.Length > 1 && IsBoy ? intArray[1] : intArray[0];
        character.PlayEffectAnimation(EditorGuiState.LayoutIntroBegin + index);
    }

    /// <summary>
    /// The button's CustomValue is the choice index, used as the key into mAllOptionsStoryRowList.
    /// </summary>
    private void OnOptionsClick(Button btn)
    {
        mOptionsPanel.IsVisible = false;
        SelectOption(btn.CustomValue);
    }

    /// <summary>
    /// Puts the chosen branch's rows at the front of the main list and goes to Next, skipping
    /// TransitionsBeforNext; SetOption has already taken the other branches' rows out of the list.
    /// An unknown index just continues with the main list.
    /// </summary>
    private void SelectOption(int index)
    {
        if (mAllOptionsStoryRowList.ContainsKey(index))
        {
            mAdvStoryMapRowList.InsertRange(0, mAllOptionsStoryRowList[index]);
        }
        ChangeState(AdvSystemState.Next);
    }

    private void CameraShock()
    {
        mTalkBox.PlayEffectAnimation(EditorGuiState.LayoutIntroBegin);
    }

    /// <summary>
    /// Resumes the transitions started by TransitionsBeforPlay and TransitionsBeforNext; other
    /// states are ignored.
    /// </summary>
    private void OnBackgroundAnimFinish(GuiState state)
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => OnBackgroundAnimFinish : state = " + state, null, true, false);
        switch (state)
        {
            case EditorGuiState.LayoutIntroBegin:
            case EditorGuiState.LayoutIntroBegin + 2:
                ChangeState(AdvSystemState.Play);
                break;
            case EditorGuiState.LayoutIntroBegin + 1:
                ChangeState(AdvSystemState.Next);
                break;
        }
    }

    /// <summary>
    /// Can be called right after creation, because StartLoadStory waits until OnInit has moved the
    /// state out of Init before loading.
    /// </summary>
    public void LoadStory(int groupid, bool isAutoPlay = false)
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => LoadStory : groupid = " + groupid + "  isAutoPlay = " + isAutoPlay, null, true, false);
        mStoryGroupId = groupid;
        mIsAutoPlay = isAutoPlay;
        StartCoroutine(StartLoadStory());
    }

    /// <summary>
    /// Yields a frame at a time while in Init, the enum's default value.
    /// </summary>
    private IEnumerator StartLoadStory()
    {
        while (mState == AdvSystemState.Init)
        {
            yield return false;
        }
        ChangeState(AdvSystemState.Load);
    }

    /// <summary>
    /// Ignored unless in Ready, so it only starts a loaded story that is not auto-playing.
    /// </summary>
    public void PlayStory()
    {
        CyterixDebug.Log(CyterixDebug.Type.STL, CyterixDebug.Level.Info, "AdvSystemMainUIComp => PlayStory : mState = " + mState, null, true, false);
        if (mState == AdvSystemState.Ready)
        {
            ChangeState(AdvSystemState.Setup);
        }
    }

    public void SetDialogText(string text)
    {
        mDialogText.Text = text;
    }

    /// <summary>
    /// Finishing LayoutIntroBegin to +2 on the background runs OnBackgroundAnimFinish, so an effect
    /// played here changes state as a transition would.
    /// </summary>
    public void PlayEffect(GuiState effect_custom)
    {
        mBackground.PlayEffectAnimation(effect_custom);
    }

    /// <summary>
    /// Receives the load, setup, dialog, extra-action and end hooks; without one, the story does
    /// not move past Load.
    /// </summary>
    public void SetAdvSystem(AdvSystem advSystem)
    {
        mAdvSystem = advSystem;
    }

    /// <summary>
    /// Fires the layout's visibility event with 1 to show and 2 to hide.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
        Cyterix.InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent(mUIVisibleEventName, isVisible ? 1 : 2, true);
    }
}
