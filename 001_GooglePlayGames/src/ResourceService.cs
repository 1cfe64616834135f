/*
 * Looks up resource table rows and compares the player's current resource counts, read from
 * PlayerDataService, against each row's max_count, both for display and for limit checks.
 */
using System;
using Cyterix;
using UnityEngine;

class ResourceService : Cyterix.InstanceService<ResourceService>
{	
	private Cyterix.TableService.Table mResourceTable;
	protected override void OnInit()
	{
		// GetResource and everything built on it need this table, so OnInit must run first.
		mResourceTable = InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(resource));	}

	public resource.row GetResource(int id)
	{
		return mResourceTable.Find(id) as resource.row;		
	}

	public int GetResourceMaxCount(ResourceType type)
	{
		return GetResource((int)type).max_count;
	}
	public void SetResourceCount(EditText text, ResourceType type)
	{			
		int count = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(type);
		int status;
		int maxCount = GetResourceMaxCount(type);
		// At or above the cap, the text shows maxCount instead of the real count, and status 0
		// picks GuiState 12. Below the cap, status 1 picks GuiState 13.
		if (count >= maxCount)
		{			
			status = 0;
			text.Text = NameConvention.GetResourceValue((int)ItemType.resource, (int)type, maxCount);
		}
		else
		{
			status = 1;
			text.Text = NameConvention.GetResourceValue((int)ItemType.resource, (int)type, count);
		}
		text.PlayEffectAnimation((GuiState)(12 + status));
	}
	
	public bool IsResourceReachMax(ResourceType type, int addValue = 0)
	{
		int count = (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(type);
		int maxCount = GetResourceMaxCount(type);
		CyterixDebug.Log(CyterixDebug.Type.Player, CyterixDebug.Level.High, "ResourceService : IsResourceReachMax => type = " + type + " count = " + count + " addvalue = " + addValue + " maxCount = " + maxCount);
		
		// The test is strictly greater. With count 90 and maxCount 100, adding 10 returns false
		// and adding 11 returns true.
		if (count + addValue  > maxCount)
			return true;
		else
			return false;
	}
}
