/*
 * Test service marked AlwaysExist that loads the TeamSelectorUI layout on init, hooks an empty
 * story-over handler when AdvSystemService exists, and closes the loading screen on its first
 * update.
 */
using System.Xml.Serialization;
using UnityEngine;
using Cyterix;

[AddComponentMenu("Test/TestAdvMain")]
class TestAdvMain : CyterixService
{
    bool mIsCloseLoading = false;

	public TestAdvMain()
	{		
	}

	protected override void OnConstructor()
	{
        SetServiceType(ServiceType.AlwaysExist);
	}

    protected override void OnPreInit()
    {
    }

	protected override void OnInit()
	{
        if (!InstanceService<AdvSystemService>.IsNull())
        {
            InstanceService<AdvSystemService>.Instance.OnAdvOver += new AdvSystemService.OnAdvStoryOverFunPtr(OnAdvOver);
        }
        InstanceService<LayoutService>.Instance.LoadLayout("TeamSelectorUI");
	}

	protected override void OnCompDestroy()
	{  
        if (!InstanceService<AdvSystemService>.IsNull())
        {
            // A new delegate for the same method on this instance compares equal, so this removes
            // the handler added in OnInit.
            InstanceService<AdvSystemService>.Instance.OnAdvOver -= new AdvSystemService.OnAdvStoryOverFunPtr(OnAdvOver);
        }
	}

    protected override void OnUpdate(float dt)
    {
        // The flag makes the close run only once.
        if (!mIsCloseLoading)
        {
            InstanceService<LoadingService>.Instance.Close();
            mIsCloseLoading = true;
        }
    }

    private void OnAdvOver()
    {
    }
}
