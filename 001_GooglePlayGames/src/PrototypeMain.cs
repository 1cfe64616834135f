/*
 * Publishes itself as a service and, on init, loads the pet selector layout and then closes the
 * loading screen.
 */
using UnityEngine;
using Cyterix;

[AddComponentMenu("Main/PrototypeMain")]
public class PrototypeMain : CyterixService
{
	
	public PrototypeMain ()
	{
	}
	
	protected override void OnConstructor()
	{
		SetServiceType(ServiceType.Publish);
		
	}
	
	
	protected override void OnInit()
	{
		InstanceService<LayoutService>.Instance.LoadLayout("PetSelectorUI");
		
		
		InstanceService<LoadingService>.Instance.Close();
    }
	
}
