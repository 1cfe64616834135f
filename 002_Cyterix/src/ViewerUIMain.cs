/*
 * Loads config.xml with the URL service hooked to its config callback, waits for an asset bundle
 * load to report full progress, then loads each listed layout. Each update, a set trigger flag is
 * cleared and GUI events are fired, pairing names and values by index.
 */
using UnityEngine;
using System.Collections;
using Cyterix;

[AddComponentMenu("Viewer/UI")]
public class ViewerUIMain: CyterixService
{
    public string[] LayoutFiles;
	
	public string[] TriggerEventNames;
	public int[] TriggerEventValues;
	
	public bool _IsTriggerEvent;
	public bool _IsUseComponent;
	
	protected override void OnConstructor()
	{
		SetServiceType(ServiceType.Service_02);
	}
	
	protected override IEnumerator OnLoadData()
    {
        // The URL handler is hooked only for this config load and unhooked right after it.
        InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback += Singleton<UrlService>.Instance.OnLoadUrlConfig;
        yield return StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadConfig("config.xml"));
        CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "load config.xml finished");
        InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback -= Singleton<UrlService>.Instance.OnLoadUrlConfig;

        // 这些需要载入些数据类型的
        InstanceService<ResourceGroupService>.Instance.LoadAssetBundles(AssetBundleType.InitGame.ToString(), "test_version");
        float progressValue = 0;
        do
        {
            progressValue = InstanceService<ResourceGroupService>.Instance.GetLoadProgressForAssetBundles();
            // Yields each frame until progress reaches 1.0, so layouts load only after that.
            yield return false;
        } while (progressValue < 1.0f);

        foreach(string item in LayoutFiles)
        {
            InstanceService<LayoutService>.Instance.LoadLayout(item, _IsUseComponent);
        }
    }
    
	protected override void OnUpdate(float dt) 
	{
		if(_IsTriggerEvent)
		{
			_IsTriggerEvent = false;
			for(int i=0; i < TriggerEventNames.Length; i++)
			{
				// Names beyond the values array are skipped, so 3 names and 2 values fire two
				// events.
				if(i < TriggerEventValues.Length)
				{
					InstanceService<GuiService>.Instance.TriggerGuiEvent(TriggerEventNames[i],TriggerEventValues[i],_IsUseComponent);
				}
			}
		}
	}
}
