/*
 * Scene-level test service that loads config and asset bundles, then the layouts named in
 * LayoutFiles, then each frame feeds left-mouse drags to a ListBoxComp on mObject and, when
 * _IsTriggerEvent is set, fires the configured GUI events once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Cyterix;

class TestMain : CyterixService {

    public string[] LayoutFiles;

    public string[] TriggerEventNames;
    public int[] TriggerEventValues;
    public bool _IsTriggerEvent = false;

    public GameObject mObject = null;

    float mDragTime = 0.0f;

    public TestMain()
	{
	}

	protected override void OnConstructor()
	{
        SetServiceType(ServiceType.Scene);
	}

    protected override IEnumerator OnLoadData()
    {
        // UrlService receives the config callback only while this config loads; it is unsubscribed
        // right after, so later config loads do not reach it.
        InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback += Singleton<UrlService>.Instance.OnLoadUrlConfig;
        yield return StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadConfigFromResources("config"));
        CyterixDebug.Log(CyterixDebug.Type.Always, CyterixDebug.Level.Debug, "load config.xml finished");
        InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback -= Singleton<UrlService>.Instance.OnLoadUrlConfig;
        InstanceService<ResourceGroupService>.Instance.LoadAssetBundles(AssetBundleType.DefaultAssetBundle.ToString(), "test_version", null);

        float progress = 0.0f;

        // Polls asset bundle progress and yields between checks; loading stays here until progress
        // reaches 1.
        while (progress < 1)
        {
            progress = InstanceService<ResourceGroupService>.Instance.GetLoadProgressForAssetBundles();
            yield return false;
        }

        foreach (string layout_name in LayoutFiles)
            InstanceService<LayoutService>.Instance.LoadLayout(layout_name, true);
    }

    protected override void OnUpdate(float dt)
    {
        if (InstanceService<MouseService>.Instance.GetMouseState(Mouse.Left) == MouseState.Down)
        {
            mDragTime = 0.0f;
        }
        else if (InstanceService<MouseService>.Instance.GetMouseState(Mouse.Left) == MouseState.Up)
        {
            mObject.GetComponent<ListBoxComp>().StartRun(mDragTime);
            mDragTime = 0.0f;
        }
        else if (InstanceService<MouseService>.Instance.GetMouseState(Mouse.Left) == MouseState.Hold)
        {
            // Keeps only this frame's vertical mouse delta, not a sum, so on release StartRun gets
            // the last held movement, e.g. 12 if the final held frame moved 12.
            mDragTime = InstanceService<MouseService>.Instance.MouseDelta.y;
            mObject.GetComponent<ListBoxComp>().HoldRun(InstanceService<MouseService>.Instance.MousePosition);
        }

        if (_IsTriggerEvent)
        {
            _IsTriggerEvent = false;
            for (int i = 0; i < TriggerEventNames.Length; ++i)
            {
                // Names without a matching value are skipped: three names with two values fire two
                // events, and extra values are ignored.
                if (i >= TriggerEventValues.Length)
                    continue;

                InstanceService<GuiService>.Instance.TriggerGuiEvent(TriggerEventNames[i], TriggerEventValues[i], true);
            }
        }
    }
}
