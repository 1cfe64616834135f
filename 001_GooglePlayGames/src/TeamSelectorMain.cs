/*
 * Loads the team selector layout with menu music, and subscribes to the end of adventure playback
 * only to log it. It closes the loading screen on its first update.
 */
using UnityEngine;
using Cyterix;

[AddComponentMenu("Main/TeamSelectorMain")]
class TeamSelectorMain : CyterixService
{
	/// <summary>
	/// Set on the first OnUpdate so the loading screen's Close runs only once; later frames skip
	/// it.
	/// </summary>
	private bool mIsCloseLoading = false;



	public TeamSelectorMain ()
	{
	}

	protected override void OnConstructor()
	{
		SetServiceType(ServiceType.Publish);
	}
	
	protected override void OnPreInit()
	{
	}
	
	protected override void OnInit()
	{
		if(!InstanceService<AdvSystemService>.IsNull())
            InstanceService<AdvSystemService>.Instance.OnAdvOver += OnAdvOver;
		InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Menu, 0.0F);
		
		InstanceService<LayoutService>.Instance.LoadLayout("TeamSelectorUI");
	}
	
	protected override void OnCompDestroy()
	{
		if(!InstanceService<AdvSystemService>.IsNull())
            InstanceService<AdvSystemService>.Instance.OnAdvOver -= OnAdvOver;
	}
	
    protected override void OnUpdate(float dt)
    {
		if(mIsCloseLoading == false)
		{
			InstanceService<LoadingService>.Instance.Close ();
			mIsCloseLoading = true;
		}
    }
	
	
    private void OnAdvOver()
    {
        CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Normal, "TeamSelectorMain : OnAdvOver", null, true, false);
    }
}
