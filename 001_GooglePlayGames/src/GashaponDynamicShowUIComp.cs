/*
 * Plays the gashapon draw animation and then switches the main menu to the result page. On
 * showing, it sets the currency icon and picks the animation from the pet grades in ResultList.
 * Each animation finish moves on to a follow-up state while the view stays visible. The page
 * changes either on the Gash01 panel's MouseUp finish or on a click. GashaponMainUIComp.IsSkip is
 * reset on each showing and stops any page change after the first click.
 */
using UnityEngine;
using System.Linq;
using Cyterix;

/// <summary>
/// UI.GashaponDynamicShowUIComp
/// </summary>
class GashaponDynamicShowUIComp : CyterixComponent
{    
    Button mUi;
    Image icon_resource;

    protected override void OnConstructor()
    {
        mUi = GetComponent<Button>();
        icon_resource = (Image)mUi.GetChild("Gash01_Panel/icon_resource");
        mUi.OnMouseClick = OnSkipButtonClick;
        mUi.OnVisibleChange = OnVisibleChange;
        mUi.OnPlayAnimationFinish = OnPlayAnimationFinish;
        BaseUI gashapon01UI = mUi.GetChild("Gash01_Panel");
        gashapon01UI.OnPlayAnimationFinish = OnAnimationFinishChangePage;

        GashaponMainUIComp.Instance.UpdateGashaponBg(true);
    }

    void OnSkipButtonClick(Button button)
    {
        Skip();
    }

    void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            GashaponMainUIComp.Instance.UpdateGashaponBg(true);            

            icon_resource.TextureName =
                NameConvention.GetCommonIconTextureName(((ResourceType)GashaponMainUIComp.Instance.SelectedGashapon.currency_type).ToString());

            // A single pet result: Split() with no arguments splits on whitespace, so batch_count
            // must be one token. S plays Default, A plays MouseOver, and other grades play
            // nothing.
            if (GashaponMainUIComp.Instance.ResultList.Count() == 1 &&
                GashaponMainUIComp.Instance.ResultList[0].batch_count.Split().Length == 1 &&
                GashaponMainUIComp.Instance.ResultList[0].type == ItemType.pet)
            {
                // 抽到單顆的寶寶, 是S或A播放不同動畫
                pet.row petRow = InstanceService<PetService>.Instance.GetPetTableRow(GashaponMainUIComp.Instance.ResultList[0].ref_id);
                if (petRow.Grade == GradeType.S)
                {
                    mUi.PlayEffectAnimation(GuiState.Default);
                }
                else if (petRow.Grade == GradeType.A)
                {
                    mUi.PlayEffectAnimation(GuiState.MouseOver);
                }
            }
            else
            {
                // With several results, the first pet of grade S or A in list order decides, so
                // results [A, S] play the A animation.
                foreach (RewardInfo info in GashaponMainUIComp.Instance.ResultList)
                {
                    if (info.type == ItemType.pet)
                    {
                        pet.row petRow = InstanceService<PetService>.Instance.GetPetTableRow(info.ref_id);
                        if (petRow.Grade == GradeType.S)
                        {
                            mUi.PlayEffectAnimation(GuiState.Default);
                            break;
                        }
                        if (petRow.Grade == GradeType.A)
                        {
                            mUi.PlayEffectAnimation(GuiState.MouseOver);
                            break;
                        }
                    }
                }
            }
            // Re-enables skipping and the automatic page change for this showing.
            GashaponMainUIComp.Instance.IsSkip = false;
        }
    }

    void OnPlayAnimationFinish(GuiState state)
    {
        if (mUi.IsVisible)
        {
            // Chains the opening animations: Default goes on to MouseClick and MouseOver to
            // MouseDown, only while the view is visible.
            if (state == GuiState.Default)
            {
                mUi.PlayEffectAnimation(GuiState.MouseClick);
            }
            else if (state == GuiState.MouseOver)
            {
                mUi.PlayEffectAnimation(GuiState.MouseDown);
            }
        }
    }

    void Skip()
    {
        // Setting the flag makes repeated clicks change the page once and blocks the later MouseUp
        // page change; the three draw sounds are cut off.
        if (!GashaponMainUIComp.Instance.IsSkip)
        {
            GashaponMainUIComp.Instance.IsSkip = true;
            MenuMainUIComp.Instance.ChangePageWithEffect(
                MenuMainUIComp.PageType.GashaponResultUIVisible,
                MenuMainUIComp.MainUIEffectState.FadeIn,
                MenuMainUIComp.MainUIEffectState.FadeOut,
                false, null, 2, 1);

            InstanceService<GameAudioService>.Instance.StopEffectOneShotAudio("ui_act_060");
            InstanceService<AudioService>.Instance.StopOneShot("ui_act_062");
            InstanceService<AudioService>.Instance.StopOneShot("ui_act_061");
        }
    }

    void OnAnimationFinishChangePage(GuiState guiState)
    {
        if (!GashaponMainUIComp.Instance.IsSkip)
        {
            // Only the MouseUp finish of the Gash01 panel changes the page, and only if no click
            // has skipped first.
            if (guiState == GuiState.MouseUp)
            {
                // 直接播完 顯示結果的時候順勢更換page
                MenuMainUIComp.Instance.ChangePageWithEffect(
                    MenuMainUIComp.PageType.GashaponResultUIVisible,
                    MenuMainUIComp.MainUIEffectState.FadeIn,
                    MenuMainUIComp.MainUIEffectState.FadeOut,
                    false, null, 2, 1);
            }
        }
    }
}
