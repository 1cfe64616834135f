/// <summary>
/// fly_big is 0 and fly is 1 by implicit numbering, while none is set to -1, so a default field
/// reads fly_big, not none.
/// </summary>
public enum ModelType
{
    fly_big,
    fly,
    none = -1
}
