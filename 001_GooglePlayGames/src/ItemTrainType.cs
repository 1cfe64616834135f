/// <summary>
/// Values are set explicitly and not in declaration order, so exp_book is 5 while personality_book
/// is 3. The number, not the position, identifies each member.
/// </summary>
public enum ItemTrainType
{
    None = 0,
    food_medium = 1,
    food = 2,
    exp_book = 5,
    attitude_book = 4,
    personality_book = 3,
    personality_fragment = 4
}
