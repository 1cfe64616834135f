//=============================================================
//FightData
//=============================================================
public class FightData{
/// <summary>
/// Both fields have no initializer, so they stay null until assigned.
/// </summary>
public BattlePetComp[] targets;
public AtkData[][] atkValues;
}
