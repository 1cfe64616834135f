/*
 * Holds the player's own skill card list in a service, filled lazily: reading SelfSkillCardList
 * while the list is empty calls InitSelfSkillCard first, and GetPlayerSkillCardCount counts
 * through that property.
 */
using UnityEngine;
using Cyterix;

public class PlayerSkillCardService : Cyterix.InstanceService<PlayerSkillCardService>
{
	private CyterixSTL.List<SkillCardData> mSelfSkillCardList = new CyterixSTL.List<SkillCardData>();

	public CyterixSTL.List<SkillCardData> SelfSkillCardList
	{	
		get 
		{
			if (mSelfSkillCardList.Count == 0) 
				InitSelfSkillCard();	
			return mSelfSkillCardList;
		}		
	}

	public int GetPlayerSkillCardCount()
	{
		return SelfSkillCardList.Count;
	}

	public void AddSkillCard(int row_id, int skill_card_id, int starlevel)
	{
		InitSelfSkillCard();
	}

	public void RemoveSkillCard(int row_id)
	{
	}

	private void InitSelfSkillCard()
	{		
	}

	protected override void OnConstructor()
	{
	}
}
