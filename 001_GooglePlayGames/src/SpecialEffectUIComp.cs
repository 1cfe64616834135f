/*
 * Shows the banner for special-skill launches in battle and the skill dialogs beside each seat.
 * LaunchSpecialSkill plays a banner at once when none is running and otherwise appends it to
 * mWaitToPlayEffectList. When the panel's animation finishes, the next queued banner plays, and
 * the finish callback runs only when the queue is empty. CanelSpecialEffect drops a queued entry
 * not yet shown; ShowSpecialSkillDialog fills and shows the dialog at a pet's seat, six per side.
 */
using System.Collections.Generic;
using Cyterix;

/// <summary>
/// 使用 : 攻擊特殊效果
/// </summary>
public class SpecialEffectUIComp : CyterixComponent
{
    /// <summary>
    /// Seats per side; dialog children are named with suffixes 0 to 5.
    /// </summary>
    private int mPetNumPerSide = 6;

    public delegate void OnSpecialEffectPlayFinishFunPtr();
    /// <summary>
    /// Holds only the callback from the latest LaunchSpecialSkill call, null included, and runs
    /// when an animation ends with nothing queued.
    /// </summary>
    private OnSpecialEffectPlayFinishFunPtr OnSpecialEffectPlayFinish;

    private Dialog[] mOppDialog;
    private Dialog[] mSelfDialog;

    private Panel mUI;
    private Panel mLaunchSkill;

    private Image mHeadPicImg;
    private EditText mSkillNameText;
    private EditText mSkillInfoText;

    private LinkedList<SpecialEffect> mWaitToPlayEffectList;
    /// <summary>
    /// 攻擊特殊效果動畫目前是否進行中
    /// </summary>
    private bool mIsPlayingAnim;

    protected override void OnConstructor()
    {
        mWaitToPlayEffectList = new LinkedList<SpecialEffect>();

        mUI = GetComponent<Panel>();
        mUI.OnPlayAnimationFinish = OnLaunchSpecialSkillAnimationFinish;

        mLaunchSkill = mUI.GetChild("LaunchSkill_Panel") as Panel;
        mHeadPicImg = mLaunchSkill.GetChild("SkillContent_Panel/HeadPic_Img") as Image;
        mSkillNameText = mLaunchSkill.GetChild("SkillContent_Panel/SkillName_text") as EditText;
        mSkillInfoText = mLaunchSkill.GetChild("SkillContent_Panel/SkillInfo_text") as EditText;

        mOppDialog = new Dialog[mPetNumPerSide];
        mSelfDialog = new Dialog[mPetNumPerSide];
        Panel openingDialog = mUI.GetChild("OpeningDialog_Panel") as Panel;

        for (int i = 0; i < mPetNumPerSide; i++)
        {
            mOppDialog[i] = new Dialog(
                 openingDialog.GetChild("SpecialEffectDialog_Opp_" + i) as Image, openingDialog.GetChild("SpecialEffectDialog_Opp_" + i + "/text") as EditText
            );

            mSelfDialog[i] = new Dialog(
                openingDialog.GetChild("SpecialEffectDialog_Self_" + i) as Image, openingDialog.GetChild("SpecialEffectDialog_Self_" + i + "/text") as EditText
            );
        }
    }

    protected override void OnInit()
    {
    }

    protected override void OnCompDestroy()
    {
    }

    public void CanelSpecialEffect(BattlePetComp petComp, int skill_id, OnSpecialEffectPlayFinishFunPtr callback = null)
    {
        // Removes the first queued entry that matches both pet and skill and returns at once, so
        // the foreach never goes on over the changed list; a banner already playing is not
        // affected.
        if(mWaitToPlayEffectList.Count > 0)
        {
            SpecialEffect tmpEffect = new SpecialEffect();
            tmpEffect.SkillId = skill_id;
            tmpEffect.Launcher = petComp;
            foreach(SpecialEffect item in mWaitToPlayEffectList)
            {
                if(item.Launcher == petComp && item.SkillId == skill_id)
                {
                    mWaitToPlayEffectList.Remove(item);
                    return;
                }
            }
        }
    }

    public void LaunchSpecialSkill(BattlePetComp petComp, int skill_id, OnSpecialEffectPlayFinishFunPtr callback = null)
    {
        // Each call replaces the finish callback, even when this launch is only queued.
        OnSpecialEffectPlayFinish = callback;

        if (!mIsPlayingAnim)
        {
            PlaySpecialSkill(petComp, skill_id);
        }
        else
        {
            SpecialEffect tmpEffect = new SpecialEffect();
            tmpEffect.SkillId = skill_id;
            tmpEffect.Launcher = petComp;

            mWaitToPlayEffectList.AddLast(tmpEffect);
        }
    }

    private void PlaySpecialSkill(BattlePetComp petComp, int skill_id)
    {
        mHeadPicImg.TextureName = NameConvention.GetPetAllBodyTextureName(petComp.PetData.PetRow.element, petComp.PetData.PetRow.model_id);

        skill.row tmpSkill = InstanceService<SkillService>.Instance.GetSkill(skill_id);

        mSkillNameText.Text = Singleton<TextService>.Instance.GetText(tmpSkill.text);
        mSkillInfoText.Text = Singleton<TextService>.Instance.GetText(tmpSkill.skill_info);

        InstanceService<GameAudioService>.Instance.PlayEffectAudio(
            NameConvention.GetBattleSoundEffect(NameConvention.BattleAudioType.launch_special_skill), false);
        mUI.PlayEffectAnimation(GuiState.hover_focus_enter);

        mIsPlayingAnim = true;
    }

    private void OnLaunchSpecialSkillAnimationFinish(GuiState state)
    {
        // Any finished animation state ends the current banner. With entries queued, the head
        // plays next and is then removed, and PlaySpecialSkill sets mIsPlayingAnim again, so the
        // callback waits for a finish that comes with an empty queue.
        mIsPlayingAnim = false;

        if (mWaitToPlayEffectList.Count == 0 && !mIsPlayingAnim)
        {
            if (OnSpecialEffectPlayFinish != null)
            {
                OnSpecialEffectPlayFinish();
            }
        }
        else
        {
            LinkedListNode<SpecialEffect> next = mWaitToPlayEffectList.First;
            PlaySpecialSkill(next.Value.Launcher, next.Value.SkillId);
            mWaitToPlayEffectList.RemoveFirst();
        }
    }

    private class SpecialEffect
    {
        public BattlePetComp Launcher;
        public int SkillId = -1;
    }

    public void ShowSpecialSkillDialog(BattlePetComp petComp, int skill_id)
    {
        // Pets on any other side get no dialog, and nothing is shown.
        Dialog tmpDialog = GetDialog(petComp);
        if (tmpDialog != null)
        {
            skill.row tmpSkill = InstanceService<SkillService>.Instance.GetSkill(skill_id);
            tmpDialog.content.Text = Singleton<TextService>.Instance.GetText(tmpSkill.skill_info);
            tmpDialog.dialog.IsVisible = true;
        }
    }

    private class Dialog {
        public Image dialog;
        public EditText content;

        public Dialog(Image img, EditText text)
        {
            dialog = img;
            content = text;
        }
    }

    Dialog GetDialog(BattlePetComp petComp)
    {
        // SeatIdx is 1-based: seat 1 maps to index 0 and seat 6 to index 5.
        if (petComp.Side == BattleSide.Opponent)
        {
            return mOppDialog[petComp.SeatIdx - 1];
        }
        else if (petComp.Side == BattleSide.Self)
        {
            return mSelfDialog[petComp.SeatIdx - 1];
        }
        return null;
    }
}
