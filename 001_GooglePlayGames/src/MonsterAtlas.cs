/*
 * Parses a comma-separated list of pet ids into a focus monster plus other monsters with boss
 * flags, then looks up each one's pet table row.
 */
using System;
using Cyterix;

public class MonsterAtlas
{
	private readonly int mFocusMonster;

	private readonly int[] mAllMonster;

	private readonly bool[] mIsBoss;

	private pet.row mFocusPetRow;

	private pet.row[] mAllPetRows;

	public MonsterAtlas(string ref_value)
	{
		if (string.IsNullOrEmpty(ref_value))
		{
			return;
		}
		string[] array = ref_value.Split(new char[]
		{
			','
		});
		// The first token is the focus, so the arrays hold one fewer entry. For example, "5,3b,7"
		// gives focus 5, monsters [3, 7] and boss flags [true, false].
		int num = array.Length - 1;
		this.mAllMonster = new int[num];
		this.mIsBoss = new bool[num];
		while (num >= 0)
		{
			string text = array[num];
			bool flag = false;
			if (text.Contains("b"))
			{
				// A "b" anywhere in a token marks a boss. The flag is dropped for the focus token,
				// and unparsable text yields 0.
				text = text.Replace("b", string.Empty);
				flag = true;
			}
			int num2;
			int.TryParse(text, out num2);
			if (num == 0)
			{
				this.mFocusMonster = num2;
			}
			num--;
			if (num < 0)
			{
				break;
			}
			this.mAllMonster[num] = num2;
			this.mIsBoss[num] = flag;
		}
		this.Init();
	}

	private void Init()
	{
		this.mFocusPetRow = InstanceService<PetService>.Instance.GetPetTableRow(this.mFocusMonster);
		int num = this.mAllMonster.Length;
		this.mAllPetRows = new pet.row[num];
		num--;
		while (num >= 0)
		{
			this.mAllPetRows[num] = InstanceService<PetService>.Instance.GetPetTableRow(this.mAllMonster[num]);
			num--;
		}
	}

	public int GetFocusMonster()
	{
		return this.mFocusMonster;
	}

	public int[] GetAllMonsters()
	{
		return this.mAllMonster ?? new int[0];
	}

	public bool IsBoss(int index)
	{
		if (index >= this.mIsBoss.Length || index < 0)
		{
			return false;
		}
		return this.mIsBoss[index];
	}

	public pet.row GetFocusPet()
	{
		return this.mFocusPetRow;
	}

	public pet.row[] GetAllPet()
	{
		return this.mAllPetRows;
	}
}
