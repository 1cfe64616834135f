/*
 * Drives the battle formation effect: BattleService events decide which of three seat lights are
 * lit and which buffs are listed, and a chain of panel animations presents them.
 * ShowFormationEffect starts the light panel. Its Default finish starts the green, content and
 * thunder panels. The green finish moves the green and light panels to MouseOver, and each content
 * finish steps to the next buff text. SetTriggers must fill mTags, and mBuffIDs must be set,
 * before ShowFormationEffect runs. StopFormationEffect closes the panels by playing their
 * MouseClick animations.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// UI.FormationUIComp
/// </summary>
public class FormationUIComp : CyterixComponent
{
    BaseUI mUI;
    Panel mLightPanel;
    Panel mContentPanel;
    Panel mGreenPanel;
    Panel mThunderPanel;
    Panel[] mLights;
    EditText[] mBuffText;
    Image[] mThounds;
    Image[] mFocus;

    /// <summary>
    /// True from ShowFormationEffect until StopFormationEffect; seat-change events are ignored
    /// while it is false.
    /// </summary>
    bool mIsFormationLaunching;

    CyterixSTL.ArrayList mTriggerSeatIdxList;

    bool[] mTags;        //紀錄有觸發過光柱
    int[] mBuffIDs;
    /// <summary>
    /// Index of the next buff to show. SetBuffText reads it and then advances it, and the content
    /// callback stops cycling once it reaches mBuffIDs.Length.
    /// </summary>
    int mBuffTextIndex;

    /// <summary>
    /// Set when the light animation starts and cleared by any finish of the green panel.
    /// </summary>
    bool mIsPlayingAnim;

    protected override void OnConstructor()
    {
        mTriggerSeatIdxList = new CyterixSTL.ArrayList();
        mUI = GetComponent<BaseUI>();

        //光柱
        mLightPanel = mUI.GetChild("Light_Panel") as Panel;
        mLightPanel.OnPlayAnimationFinish = OnLightPlayAnimationFinish;
        mLights = new Panel[3];
        mTags = new bool[3];
        for (int idx = 0; idx < 3; ++idx)
        {
            mLights[idx] = mLightPanel.GetChild("light_0" + (idx + 1)) as Panel;
            mTags[idx] = false;
        }

        //凝神起陣動畫
        mGreenPanel = mUI.GetChild("Green_Panel") as Panel;
        mGreenPanel.OnPlayAnimationFinish = OnGreenPlayAnimationFinish;

        //光環
        mThunderPanel = mUI.GetChild("Thunder") as Panel;
        mThunderPanel.OnPlayAnimationFinish = OnThunderPanelPlayAnimationFinish;
        mThounds = new Image[2];
        mThounds[0] = mThunderPanel.GetChild("thunder01") as Image;
        mThounds[1] = mThunderPanel.GetChild("thunder02") as Image;

        //內容
        mContentPanel = mUI.GetChild("Content") as Panel;
        mContentPanel.OnPlayAnimationFinish = OnContentPlayAnimationFinish;

        mFocus = new Image[3];
        mBuffText = new EditText[3];
        for (int idx = 0; idx < 3; ++idx)
        {
            mFocus[idx] = mGreenPanel.GetChild("focus0" + (idx + 1)) as Image;
            mBuffText[idx] = mContentPanel.GetChild("f_buff0" + (idx + 1)) as EditText;
        }
        

        // Handlers are added only if the service exists; OnCompDestroy removes the same three.
        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.OnExtraFormation += OnExtraFormation;
            InstanceService<BattleService>.Instance.OnExtraFormationChangeSeat += OnExtraFormationChangeSeat;
            InstanceService<BattleService>.Instance.OnRemoveExtraFormation += OnRemoveExtraFormation;
        }
    }

    protected override void OnInit()
    {

    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.OnExtraFormation -= OnExtraFormation;
            InstanceService<BattleService>.Instance.OnExtraFormationChangeSeat -= OnExtraFormationChangeSeat;
            InstanceService<BattleService>.Instance.OnRemoveExtraFormation -= OnRemoveExtraFormation;
        }
    }

    void OnRemoveExtraFormation()
    {
        StopFormationEffect();
    }


    /// <summary>
    /// Relights the slots of a running formation without touching the buff texts or replaying the
    /// opening.
    /// </summary>
    void OnExtraFormationChangeSeat(buff_group.row buff_group_row, BattlePetComp[] triggerPetComps)
    {
        if (!mIsFormationLaunching) return;
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Low, "FormationUIComp => OnExtraFormationChangeSeat");
        SetTriggers(triggerPetComps);
        StartCoroutine(OpenTriggerLights());
    }

    void OnExtraFormation(buff_group.row buff_group_row, BattlePetComp[] triggerPetComps)
    {
        mBuffIDs = buff_group_row.BuffIds;
        mBuffTextIndex = 0;
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Low, "FormationUIComp => OnExtraFormation : buff_group_row.id = " + buff_group_row.id);
        SetTriggers(triggerPetComps);
        // Passes mTags, which SetTriggers has just filled, so the length check passes and the full
        // new-formation sequence plays.
        ShowFormationEffect(mTags);
    }

    System.Collections.IEnumerator OpenTriggerLights()
    {
        // The yield pushes the light update to a later frame. The loop then copies mTags onto the
        // lights' visibility.
        yield return mIsPlayingAnim;
        if (mTags.Length == mLights.Length)
        {
            for (int idx = 0; idx < mTags.Length; ++idx)
            {
                mLights[idx].IsVisible = mTags[idx];
            }
        }
    }

    /// <summary>
    /// Only the length of tag is checked; the lights follow mTags. With isNewFormation false, the
    /// lights and the next buff text update without sound or the opening animation.
    /// </summary>
    public void ShowFormationEffect(bool[] tag, bool isNewFormation = true)
    {
        if (tag.Length == mLights.Length)
        {
            mIsFormationLaunching = true;

            StartCoroutine(OpenTriggerLights());

            SetBuffText();

            if (isNewFormation)
            {
                if (!InstanceService<GameAudioService>.IsNull())
                {
                    InstanceService<GameAudioService>.Instance.PlayEffectAudio(
                        NameConvention.GetBattleSoundEffect(global::NameConvention.BattleAudioType.formation));
                }
                // Starting the light panel in Default begins the chain handled in
                // OnLightPlayAnimationFinish.
                mLightPanel.PlayEffectAnimation(GuiState.Default);
                mIsPlayingAnim = true;
            }
         }
    }

    public void StopFormationEffect()
    {
        //目前關掉特效的方式是直接播動畫關閉 
        mContentPanel.PlayEffectAnimation(GuiState.MouseClick);
        mGreenPanel.PlayEffectAnimation(GuiState.MouseClick);
        mLightPanel.PlayEffectAnimation(GuiState.MouseClick);
        mIsFormationLaunching = false;
    }

    void OnLightPlayAnimationFinish(GuiState state)
    {
        if (state == GuiState.Default)
        {
            mGreenPanel.PlayEffectAnimation(GuiState.Default);            
            mContentPanel.PlayEffectAnimation(GuiState.Default);
            mThunderPanel.PlayEffectAnimation(GuiState.Default);
        }        
    }

    void OnGreenPlayAnimationFinish(GuiState state)
    {
        if (state == GuiState.Default)
        {
            // When the green opening ends, the thunder images' frame animations stop and the green
            // and light panels move to MouseOver.
            foreach (Image image in mThounds)
            {
                image.StopFrameAnimationFPS();
            }
            mGreenPanel.PlayEffectAnimation(GuiState.MouseOver);
            mLightPanel.PlayEffectAnimation(GuiState.MouseOver);
        }
        mIsPlayingAnim = false;
    }

    //buff換文字
    void SetBuffText()
    {
        // Post-increment shows the current buff and moves the index on. Example: with BuffIds {5,
        // 7}, buff 5 shows here first, then buff 7 from the content callback; the index is then 2
        // and the cycle stops.
        string text = GetBuffText(mBuffTextIndex++);
        foreach (EditText buffText in mBuffText)
        {
            buffText.Text = text;
        }
    }
    string GetBuffText(int index = 0)
    {
        if (mBuffIDs!=null && index < mBuffIDs.Length)
        {            
            buff.row buffRow = InstanceService<SkillService>.Instance.GetBuff(mBuffIDs[index]);
            if (buffRow != null)
            {
                if (buffRow.buff_type == buff.Type.BuffHit)
                {
                    return string.Format("{0}", "Spell Rate \n Up");
                }
                else
                {
                    // Non-negative values get a plus sign. buff_value 10 gives the type name
                    // followed by "+10%", and -5 gives "-5%".
                    return string.Format("{0}{1}%", buffRow.buff_type,
                        buffRow.buff_value >= 0 ? "+" + buffRow.buff_value : buffRow.buff_value.ToString());
                }
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Exception,
                "FormationUIComp => GetBuffText : Formation BuffRow is Null!!!!"
                );
            }
        }
        return string.Empty;
    }

    void OnContentPlayAnimationFinish(GuiState state)
    {
        // Each Default or MouseOver finish shows the next buff and replays MouseOver, so the texts
        // rotate until every buff ID has been shown.
        if (state != GuiState.MouseClick)
        {
            if (mBuffTextIndex < mBuffIDs.Length)
            {
                SetBuffText();
                mContentPanel.PlayEffectAnimation(GuiState.MouseOver);
            }
        }
    }

    void OnThunderPanelPlayAnimationFinish(GuiState state)
    {

    }

    void SetTriggers(BattlePetComp[] triggerPetComps)
    {
        mTriggerSeatIdxList.Clear();

        for (int i = 0; i < triggerPetComps.Length; i++)
        {
            if (triggerPetComps[i] != null)
            {
                // Seat 1 maps to slot 0. Null entries and seats outside 1..3 are dropped, and
                // duplicate seats mark the same slot.
                int seatIdx = ConvertSeatIdxToIndex(triggerPetComps[i].SeatIdx);
                if (seatIdx >= 0 && seatIdx < mTags.Length)
                {
                    mTriggerSeatIdxList.Add(seatIdx);
                }
            }
        }

        for (int i = 0; i < mTags.Length; i++)
        {
            mTags[i] = mTriggerSeatIdxList.Contains(i);
        }
    }

    int ConvertSeatIdxToIndex(int seatIdx)
    {
        return seatIdx - 1; //logic 位置(1B~1F) 轉成 FormationUI (0~2)
    }
}
