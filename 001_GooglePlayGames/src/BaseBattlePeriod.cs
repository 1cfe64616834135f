/*
 * Base class for a battle period. The public Start, Update and Exit methods only forward to
 * virtual hooks, which subclasses override. mFromPetComp holds the acting pet, set through
 * SetBattlePet or by a subclass.
 */
using System.Linq;
using Cyterix;

public class BaseBattlePeriod
{
    protected BattlePetComp mFromPetComp;
    private BattlePeriodType mBattlePeriodType;

    public void SetBattlePet(BattlePetComp from)
    {
        mFromPetComp = from;
    }

    public BattlePeriodType PeriodType
    {
        get { return mBattlePeriodType; }
        set { mBattlePeriodType = value; }
    }

    public void Start()
    {
        OnStart();
    }

    public void Update(float dt)
    {
        OnUpdate(dt);
    }

    public void Exit()
    {
        OnExit();
    }

    protected virtual void OnStart() { }
    protected virtual void OnUpdate(float dt) { }
    protected virtual void OnExit() { }
}
