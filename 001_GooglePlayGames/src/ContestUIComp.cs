/*
 * Fills a contest entry panel and forwards its Join button. Construction looks up the child
 * widgets once. Each time the panel initializes or becomes visible, the widgets are refilled with
 * a zero cost, a fixed qualification text and the icon, level and rating of the player's equipped
 * pet at index 1. Join clicks are logged and sent to ContestService as a join request with
 * argument 0.
 */
using UnityEngine;
using System;
using Cyterix;

public class ContestUIComp : CyterixComponent
{
    EditText mConsumeValue;
    EditText mQualificationContent;
    Image mPetIcon;
    EditText mPetLV;
    EditText mPetRating;
    Button mJoin;

    protected override void OnConstructor()
    {
        BaseUI parent = GetComponent<BaseUI>();

        MonoBehaviour.print(parent);
        mConsumeValue = (EditText)parent.GetChild("ConsumeValue_EditText");
        mQualificationContent = (EditText)parent.GetChild("QualificationContent_EditText");
        mPetIcon = (Image)parent.GetChild("PetIcon_Image");
        mPetLV = (EditText)parent.GetChild("PetLV_EditText");
        mPetRating = (EditText)parent.GetChild("PetRating_EditText");
        mJoin = (Button)parent.GetChild("Join_Button");
        mJoin.OnMouseClick += OnJoinClick;
        // Subscribing to visibility means every later show re-reads player data, so the pet fields
        // follow the current equipment; hiding does nothing.
        parent.OnVisibleChange += OnVisibleChanged;
    }

    protected override void OnInit()
    {
        UpdateContestData();
    }

    void OnVisibleChanged(BaseUI ui , bool isvisible)
    {
        if (isvisible)
        {
            UpdateContestData();
        }
    }

    /// <summary>
    /// Reads EquipPetList[1], so the equipped list needs at least two entries whenever the panel
    /// initializes or is shown.
    /// </summary>
    void UpdateContestData()
    {
        mConsumeValue.Text = "0";
        mQualificationContent.Text = "無限制\n※練習賽不獲得任何獎勵與經驗值";
        mPetIcon.TextureName = InstanceService<PlayerDataService>.Instance.SelfPlayerData.EquipPetList[1].IconTextureName;
        mPetLV.Text = InstanceService<PlayerDataService>.Instance.SelfPlayerData.EquipPetList[1].Level.ToString();
        mPetRating.Text = InstanceService<PlayerDataService>.Instance.SelfPlayerData.EquipPetList[1].Rating.ToString();
    }

    void OnJoinClick(Button btn)
    {
        CyterixDebug.Log(CyterixDebug.Type.NETWORK, CyterixDebug.Level.INFO, "ContestUIComp => OnJoinClick");
        InstanceService<ContestService>.Instance.AskContestJoin(0);
    }
}
