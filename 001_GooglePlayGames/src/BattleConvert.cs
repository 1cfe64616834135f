/*
 * Maps battle sides: ReverseSide treats Friend as Self, and GetPlayerSide groups Self and Friend
 * together.
 */
using UnityEngine;

/// <summary>
/// 改變戰鬥類可簡單定義到其他類別的之間規格。
/// </summary>
public class BattleConvert
{
	public static BattleSide ReverseSide(BattleSide side)
	{
        // Friend is handled as Self, so both Friend and Self reverse to Opponent, and every other
        // side reverses to Self.
        if (side == BattleSide.Friend)
            side = BattleSide.Self;

        return side == BattleSide.Self ? BattleSide.Opponent : BattleSide.Self;
	}

    public static Action_ConnectObject.Player GetPlayerSide(BattleSide side)
    {
        return side == BattleSide.Self || side == BattleSide.Friend ? Action_ConnectObject.Player.Self : Action_ConnectObject.Player.Enemy;
    }
}
