/// <summary>
/// Groups source pets, target pets, an integer amount and an effect name; each constructor argument
/// is optional and defaults to null, zero or empty.
/// </summary>
public struct AtkDataExtraValue
{
    public BattlePetComp[] fromTargets;
    public BattlePetComp[] toTargetes;
    public int value; 
    public string fx;

    public AtkDataExtraValue(BattlePetComp[] fromTargets = null, BattlePetComp[] toTargetes = null, int value = 0, string fx = "")
    {
        this.fromTargets = fromTargets;
        this.toTargetes = toTargetes;
        this.value = value;
        this.fx = fx;
    }
}
