/*
 * Publishes itself as an instance service; on init it closes the loading screen and loads the
 * store layout, with nothing to clean up on destroy.
 */
using UnityEngine;
using Cyterix;

[AddComponentMenu("Main/LoginMain")]
public class StoreMain : InstanceService<StoreMain>
{
	public StoreMain ()
	{
	}

	protected override void OnConstructor()
	{
		SetServiceType(ServiceType.Publish);
	}

	protected override void OnInit()
	{
		// Close loadingImage
		InstanceService<LoadingService>.Instance.Close();
		InstanceService<LayoutService>.Instance.LoadLayout("StoreUI");
	}

	protected override void OnCompDestroy()
	{   
	}
}
