/*
 * Holds one battle position: its index, the pet seated there, and a buff list whose add and remove
 * events it forwards to the public OnAddBuff and OnRemoveBuff delegates. Static helpers classify
 * an index as front or back and find the neighbouring index in a direction. Buff updates, actions,
 * adds and removals are passed straight to the list.
 */
using System;

public class BattleSeat
{
	public enum Type
	{
		Front,
		Back,
		Owner
	}

	public delegate void OnAddBuffFunPtr(BaseBattleBuff battleBuff);
	public delegate void OnRemoveBuffFunPtr(BaseBattleBuff battleBuff);
	
	private int mSeatIdx;
	private BattlePetComp mBattlePetComp;
	private BattleBuffList mBattleBuffList;

	public OnAddBuffFunPtr OnAddBuff;
	public OnRemoveBuffFunPtr OnRemoveBuff;
		
	public BattleSeat(int seatIdx)
	{
		mSeatIdx = seatIdx;
		mBattleBuffList = new BattleBuffList(OnRemoveBuffOnList);
	}
	
	/// <summary>
	/// Indexes below 4 are Front and all others are Back; Owner is never returned here.
	/// </summary>
	public static Type GetType(int seat_idx)
	{
		return (seat_idx < 4 ? Type.Front : Type.Back);
	}

	/// <summary>
	/// Treats seats as two rows, 1–3 in front of 4–6, and returns -1 when there is no neighbour.
	/// Example: from seat 5, front gives 2, left gives 4, right gives 6 and back gives -1.
	/// </summary>
	public static int GetNearOne(skill.Direction direction, int cur_seat_idx)
	{
		switch (direction)
		{
		case skill.Direction.front:
			if (cur_seat_idx <= 3)
				return -1;
			return cur_seat_idx - 3;
		case skill.Direction.back:
			if (cur_seat_idx > 3)
				return -1;
			return cur_seat_idx + 3;
		case skill.Direction.left:
			if (cur_seat_idx == 1 || cur_seat_idx == 4)
				return -1;
			return cur_seat_idx - 1;
		case skill.Direction.right:
			if (cur_seat_idx == 3 || cur_seat_idx == 6)
				return -1;
			return cur_seat_idx + 1;
		default:
			return -1;
		}
	}

	public Type Seat { get { return GetType(mSeatIdx); } }
	public int SeatIdx { get { return mSeatIdx; } }
	
	public BattlePetComp BattlePetComp { get { return mBattlePetComp; } }
	/// <summary>
	/// The list holds its own pet reference, so setting it here keeps both in step; buffs added
	/// earlier receive whatever pet was set then.
	/// </summary>
	public void SetBattlePetComp(BattlePetComp petComp)
	{
		mBattlePetComp = petComp;
		mBattleBuffList.SetBattlePetComp(mBattlePetComp);
	}
	
	public void BuffUpdate(float dt)
	{
		mBattleBuffList.BuffUpdate(dt);
	}

	public void BuffAction()
	{
		mBattleBuffList.BuffAction();
	}

	public BattleBuffList BattleBuffList { get { return mBattleBuffList; } }

	public void AddBuff(buff_group.row buff_group_row, buff.row buffRow, BaseBattleBuff.TriggerType triggerType,
		BattlePetComp fromComp = null, int custom_id = -1, player_pet.BuffLevelBonus buffLevelBonus = null)
	{
		mBattleBuffList.AddBuff(buff_group_row, buffRow, mBattlePetComp, fromComp, triggerType, 
			(battleBuff) => {
				if (OnAddBuff != null)
					OnAddBuff(battleBuff);
			}, 0, custom_id, buffLevelBonus);
	}

	public void RemoveBuffImmediate(buff.row buffRow, BaseBattleBuff.TriggerType trigger_type, int source_id = 0)
	{
		mBattleBuffList.RemoveBuffImmediate(buffRow, trigger_type, source_id);
	}
	
	/// <summary>
	/// Passed to the list in the constructor; it does nothing when no handler is attached.
	/// </summary>
	private void OnRemoveBuffOnList(BaseBattleBuff battleBuff)
	{
		if (OnRemoveBuff != null)
			OnRemoveBuff(battleBuff);
	}
}
