/*
 * Shows the battle stage panel with the current wave out of the total while the battle service
 * reports the Battle period, and hides it at BattleClosing. Panel and text references are looked
 * up from the UI tree at construction. The period callback is added in OnInit and removed in
 * OnCompDestroy, each only when a service instance exists.
 */
using UnityEngine;

using Cyterix;



public class BattleFieldInfoComp : CyterixComponent
{
    private BaseUI mUI;
    private Panel mBattleStageInfoPanel;
    private EditText mBattleStageWaveText;


    public BattleFieldInfoComp()
    {

    }


    protected override void OnConstructor()
    {
        this.mUI = base.GetComponent<BaseUI>();
        mBattleStageInfoPanel = (Panel)mUI.GetChild("BattleStageInfo");
        mBattleStageWaveText = (EditText)mBattleStageInfoPanel.GetChild("Wave_text");
    }

    protected override void OnInit() 
    {
        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.OnChangePeriodHandle += OnPeriodChange;
        }
    }

    protected override void OnCompDestroy() 
    {
        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.OnChangePeriodHandle -= OnPeriodChange;
        }
    }

    void OnPeriodChange(BattlePeriodType periodType)
    {
        // Runs on every change into the Battle period, so the wave count is redrawn each time the
        // battle service fires this event.
        if (periodType == BattlePeriodType.Battle)
        {
            if (!mBattleStageInfoPanel.IsVisible)
            {
                mBattleStageInfoPanel.IsVisible = true;
            }

            // For example, wave 2 of 5 shows "2/5". Other periods leave the text unchanged.
            mBattleStageWaveText.Text = string.Format("{0}/{1}", InstanceService<BattleService>.Instance.NowWave.ToString(), InstanceService<BattleService>.Instance.TotalWave);
        }

        if (periodType == BattlePeriodType.BattleClosing)
        {
            mBattleStageInfoPanel.IsVisible = false;
        }
    }
}
