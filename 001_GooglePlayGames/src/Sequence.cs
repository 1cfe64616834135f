/// <summary>
/// Implicit values: not_care is 0, larger_is_batter is 1 and smaller_is_batter is 2.
/// </summary>
public enum Sequence
{
    not_care,
    larger_is_batter,
    smaller_is_batter
}
