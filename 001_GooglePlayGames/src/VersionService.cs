/*
 * Decides whether the client may run by comparing its own version string with the GameVersion node
 * delivered through ResourceGroupService's config callback. The callback, subscribed at
 * construction, records the result. CheckGameVersion polls each frame until that node has arrived
 * and, on a mismatch, shows a warning box.
 */
using UnityEngine;
using System.Collections;
using Cyterix;

public class VersionService : InstanceService<VersionService>
{
	//=========
	bool mIsGameVersionRun = false;
	public bool IsGameVersionRun { get{ return mIsGameVersionRun; } }
	
	bool mIsLoadGameVersionComplete = false;
	public bool IsLoadGameVersionComplete { get{ return mIsLoadGameVersionComplete; } }

	//===========
	protected override void OnConstructor()
	{
		ResourceGroupService.Instance.OnLoadConfigCallback += OnLoadConfigCallback;
	}

	protected override void OnCompDestroy()
	{
		// The resource service may already be gone during teardown, so unsubscribing is guarded.
		if( !InstanceService<ResourceGroupService>.IsNull () )
			ResourceGroupService.Instance.OnLoadConfigCallback -= OnLoadConfigCallback;
	}

	//======
	public IEnumerator CheckGameVersion()
	{
		CyterixDebug.Log( CyterixDebug.Type.Update, CyterixDebug.Level.INFO, "VersionService : CheckGameVersion" );

		// Never finishes if no GameVersion node is ever loaded.
		while ( !mIsLoadGameVersionComplete )
		{
			yield return false ;
		}

		if ( !mIsGameVersionRun )
		{
			ShowMessage ( StaticTextConfig.GetStaticText(StaticTextConfig.VersionError) );
		}
	}

	//===========
	void ShowMessage(string msg)
	{
		GameMessageBox.Instance.Show ( msg, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning , (object arg) =>
		{
			// Pressing OK opens the app URL and then shows the same box again, so the warning
			// keeps returning.
			string _url = Singleton< UrlService >.Instance.GetUrlPath("AppUrl");
			Application.OpenURL(_url);
			ShowMessage(msg);
		} , null ) ;
	}
	//============
	void DecideGameVersion(string serverVersion)
	{
		// Exact string comparison, so a server version of "1.0" against a client version of
		// "1.0.0" counts as a mismatch.
		mIsGameVersionRun = serverVersion.Equals ( InstanceService<GameSettingComp>.Instance._Version );
		CyterixDebug.Log( CyterixDebug.Type.Update, CyterixDebug.Level.INFO, "VersionService : DecideGameVersion => serverVersion = " + serverVersion  + "  clientVersion = " + InstanceService<GameSettingComp>.Instance._Version );
	}

	//===========
	void OnLoadConfigCallback(System.Security.SecurityElement configNode)
	{
		if ( configNode.Tag == "GameVersion" )
		{
			mIsLoadGameVersionComplete = true ;
			DecideGameVersion ( configNode.Text );
		}
	}
}
