/*
 * Runs an avatar viewer as an action service: on load it reads config.xml from resources, requests
 * the game asset bundles and waits until their progress reaches 1. Afterward, releasing P plays
 * the animation named _AnimName on the AnimationPlayer found under the "Avatar" object.
 */
using UnityEngine;
using System.Collections;
using Cyterix;

public class AvatarViewerMain : CyterixService
{
	private AnimationPlayer mAnim = null;

	public string _AnimName = string.Empty;

	protected override void OnConstructor()
	{
		SetServiceType(ServiceType.Action);
	}

	protected override void OnInit()
	{
		mAnim = GameObject.Find("Avatar").GetComponentInChildren<AnimationPlayer>();
	}

	protected override IEnumerator OnLoadData()
	{
		// The URL service listens for config results only while config.xml loads, then is
		// detached.
		InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback += Singleton<UrlService>.Instance.OnLoadUrlConfig;
		yield return StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadConfigFromResources("config"));
		CyterixDebug.Log(CyterixDebug.Type.Base, CyterixDebug.Level.Info, "load config.xml finished");

		InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback -= Singleton<UrlService>.Instance.OnLoadUrlConfig;

		InstanceService<ResourceGroupService>.Instance.LoadAssetBundles(AssetBundleType.Game.ToString(), "test_version", null);

		float progress = 0;
		// Yields one frame per poll until the bundle progress reaches 1.
		while (progress < 1)
		{
			progress = InstanceService<ResourceGroupService>.Instance.GetLoadProgressForAssetBundles();
			yield return false;
		}
	}

	protected override void OnUpdate(float dt) 
	{
		if (InstanceService<InputService>.Instance.GetKeyUp(KeyCode.P))
		{
			mAnim.PlayAnimation(_AnimName);
		}
	}

	private void CharacterInitComplete(string name)
	{

	}
}
