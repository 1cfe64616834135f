/*
 * Runs the acting pet's lazy reaction, if set, then returns to Battle.
 */
using Cyterix;

public class LazyPeriod : BaseBattlePeriod
{
    protected override void OnStart()
    {
        if(mFromPetComp != null)
            mFromPetComp.OnLazy();
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle);
    }
}
