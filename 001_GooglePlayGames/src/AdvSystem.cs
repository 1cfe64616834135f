/*
 * Loads the story layout, attaches its AdvSystemMainUIComp and hands this object to it; most later
 * calls forward to that component or to AdvSystemService transitions. OnInit must run before
 * StartLoadStory or OnSetDialog, because they use mAdvSystemMainUIComp without a null check, while
 * SetVisible checks for null. Subclasses can swap the layout name and GUI layer through the
 * virtual properties and can override the story hooks.
 */
using System;
using UnityEngine;
using Cyterix;

public class AdvSystem
{
    private bool mIsInit;

    protected BaseUI mUI;
    protected AdvSystemMainUIComp mAdvSystemMainUIComp;

    public bool IsInit
    {
        get { return mIsInit; }
    }

    public void SetVisible(bool isVisible)
    {
        // Returning here lets SetVisible be called safely before OnInit has created the component.
        if (null == mAdvSystemMainUIComp)
        {
            return;
        }

        mAdvSystemMainUIComp.SetVisible(isVisible);
    }

    protected virtual String StoryLayoutFileName
    {
        get { return "AdvSystemMainUI"; }
    }

    protected virtual GuiLayer UiLayer
    {
        get { return GuiLayer.GuiLayerOne; }
    }

    protected Image[] GetUnitImages()
    {
        // The count comes from the layout's custom property and children follow a fixed naming
        // scheme, so a count of 3 reads TeachUnit_0, TeachUnit_1 and TeachUnit_2.
        int childCount = mUI.GetCustomProperty<int>("TeachUnitCount");
        Cyterix.Image[] unitImages = new Cyterix.Image[childCount];
        for (int i = 0; i < childCount; i++)
        {
            unitImages[i] = (Image)mUI.GetChild("TeachUnit_" + i);
        }
        return unitImages;
    }

    protected void UpdateUnits(Image[] unitys, teach_dialog.UnityData[] datas)
    {
        for (int i = 0; i < unitys.Length; i++)
        {
            // Images beyond the data length are hidden, and null data hides every image.
            if (datas == null || i >= datas.Length)
            {
                unitys[i].IsVisible = false;
                continue;
            }
            // The data Type is an offset from GuiState_Preallocate0, so Type 2 plays the state two
            // steps after it.
            unitys[i].PlayEffectAnimation(GuiState.GuiState_Preallocate0 + datas[i].Type);
            unitys[i].Pos = datas[i].Pos;
            unitys[i].IsVisible = true;
        }
    }

    public virtual void OnInit()
    {
        // The layout name and layer come from the virtual properties, so a subclass's overrides
        // are used here.
        mUI = InstanceService<LayoutService>.Instance.LoadLayout(StoryLayoutFileName, null, String.Empty, UiLayer);
        mAdvSystemMainUIComp = mUI.GetComponent<AdvSystemMainUIComp>();
        mAdvSystemMainUIComp.SetAdvSystem(this);

        mIsInit = true;
    }

    public virtual void StartLoadStory(int group_id, bool isAutoPlay)
    {
        mAdvSystemMainUIComp.LoadStory(group_id, isAutoPlay);
    }

    public virtual void OnSetDialog(adv_story_map.row storyRow)
    {
        // Uses dialog_sub only when it is non-empty and IsBoy is set, and otherwise dialog_main;
        // PlayerName fills the {0} slot of the chosen text.
        String newText =
            String.Format(
                (!String.IsNullOrEmpty(storyRow.dialog_sub) && mAdvSystemMainUIComp.IsBoy
                    ? storyRow.dialog_sub
                    : storyRow.dialog_main), mAdvSystemMainUIComp.PlayerName);
        mAdvSystemMainUIComp.SetDialogText(newText);
    }

    public virtual void OnLoadAdvStoreExtraAction()
    {
    }

    public virtual void OnPlayerExtra(adv_story_map.row storyRow)
    {
    }

    public virtual void OnLoad(AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr callback)
    {
        // OnLoad and OnEnd both show the scene-change effect, while OnSetup hides it.
        InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.ShowChangeSceneEffect, callback);
    }

    public virtual void OnSetup(AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr callback)
    {
        InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideChangeSceneEffect, callback);
    }

    public virtual void OnEnd(AdvSystemTransitionsUIComp.OnTransitionsFinishFunPtr callback)
    {
        InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.ShowChangeSceneEffect, callback);
    }
}
