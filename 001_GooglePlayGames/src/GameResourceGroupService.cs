/*
 * Forwards asset bundle and URL resource requests to ResourceGroupService. Each method turns an
 * AssetBundleType into its custom string through CyterixConvert.GetCustomEnumString and passes it
 * on. The load and download calls also pass the game version from GameSettingComp, or null when
 * that component is absent. URL loads run as a coroutine on ResourceGroupService's instance, so
 * they finish asynchronously and report through the callback. The unload methods return quietly
 * when ResourceGroupService does not exist; the load and download methods do not check for it.
 */
using UnityEngine;
using System;
using System;
using Cyterix;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

class GameResourceGroupService : Singleton<GameResourceGroupService>
{
    public GameResourceGroupService() { }

    public void LoadResourceFromUrl(ResourceGroupService.ResourceGroup group, string file, ResourceGroupService.OnLoadResourceFromUrlFunPtr callback = null)
    {
        // Passes an empty type string with no bundle name, so the request goes straight to the
        // string overload; the empty-file check in the enum overload is not applied on this path.
        LoadResourceFromUrl(string.Empty, group, file, callback);
    }
    /// <summary>
    /// 通过url加载资源
    /// </summary>
    /// <param name="assetBundleType">加载资源类型</param>
    /// <param name="group">加载组类型</param>
    /// <param name="file">目标文件</param>
    /// <param name="callback">回调函数</param>
    /// <param name="assetBundleName">AB名字</param>
    public void LoadResourceFromUrl(AssetBundleType assetBundleType, ResourceGroupService.ResourceGroup group, string file, ResourceGroupService.OnLoadResourceFromUrlFunPtr callback = null, string assetBundleName = null)
    {
        // An empty file name never reaches ResourceGroupService; the caller is still called back,
        // so code waiting on the callback is not left hanging.
        if (string.IsNullOrEmpty(file))
        {
            CyterixDebug.Log(CyterixDebug.Type.ResourceGroup, CyterixDebug.Level.Fail, string.Format("load resource from url fail! file name is null or empty! group:{0} assetBundleType:{1}", group,assetBundleType));
            if (null != callback)
            {
                // Null in the resource slot marks the failure; the group and the (empty) file are
                // echoed back so the caller can tell which request failed.
                callback(null, group, file);
            }
            return;
        }

        // The custom enum string, not the enum name, is what ResourceGroupService uses as the
        // bundle type key.
        string stype = CyterixConvert.GetCustomEnumString<AssetBundleType>(assetBundleType);
        LoadResourceFromUrl(stype, group, file, callback,assetBundleName);
    }

    /// <summary>
    /// 通过url加载资源
    /// </summary>
    /// <param name="assetBundleType">加载资源类型</param>
    /// <param name="group">加载组类型</param>
    /// <param name="file">目标文件</param>
    /// <param name="callback">回调函数</param>
    /// <param name="assetBundleName">AB名字</param>
    public void LoadResourceFromUrl(string assetBundleType, ResourceGroupService.ResourceGroup group, string file, ResourceGroupService.OnLoadResourceFromUrlFunPtr callback = null, string assetBundleName = null)
    {
        // The coroutine is started on ResourceGroupService's own instance, so it runs on that
        // object's lifetime. The version is null when GameSettingComp is missing, and this
        // overload does no empty-file check of its own.
        ResourceGroupService.Instance.StartCoroutine(ResourceGroupService.Instance.LoadResourceFromUrl(assetBundleType, group, file, null == GameSettingComp.Instance ? null : GameSettingComp.Instance._Version, callback,assetBundleName));
    }
    /// <summary>
    /// 加载AssetBundle
    /// </summary>
    /// <param name="assetBundleType">加载资源类型</param>
    /// <param name="call">回调函数</param>
    public void LoadAssetBundles(AssetBundleType assetBundleType, ResourceGroupService.OnLoadAssetBundleFinishFunPtr call = null)
    {
        string stype = CyterixConvert.GetCustomEnumString<AssetBundleType>(assetBundleType);
        // Unlike the URL path, this hands the call to ResourceGroupService directly, which decides
        // how the load proceeds.
        ResourceGroupService.Instance.LoadAssetBundles(stype, null == GameSettingComp.Instance ? null : GameSettingComp.Instance._Version, call);
    }

    /// <summary>
    /// 下载AssetBundle
    /// </summary>
    /// <param name="assetBundleType">加载资源类型</param>
    /// <param name="call">回调函数</param>
    public void DownLoadAssetBundles(AssetBundleType assetBundleType, ResourceGroupService.OnLoadAssetBundleFinishFunPtr call = null)
    {
        // Same conversion and version lookup as LoadAssetBundles, but it goes to the download
        // entry point.
        ResourceGroupService.Instance.DownLoadAssetBundles(CyterixConvert.GetCustomEnumString<AssetBundleType>(assetBundleType),
            null == GameSettingComp.Instance ? null : GameSettingComp.Instance._Version, call);
    }

    /// <summary>
    /// 卸载AssetBundle
    /// </summary>
    /// <param name="assetBundleType">卸载资源类型</param>
    public void UnLoadAssetBundles(AssetBundleType assetBundleType)
    {
        string stype = CyterixConvert.GetCustomEnumString<AssetBundleType>(assetBundleType);
        UnLoadAssetBundles(stype);
    }
    /// <summary>
    /// 卸载AssetBundle
    /// </summary>
    /// <param name="assetBundleType">卸载资源类型</param>
    public void UnLoadAssetBundles(string assetBundleType)
    {
        // Guards against unloading during teardown, after ResourceGroupService may already be
        // gone; in that case nothing is unloaded.
        if (ResourceGroupService.IsNull()) { return; }
        ResourceGroupService.Instance.UnLoadAssetBundles(assetBundleType);
    }


    /// <summary>
    /// 释放AssetBundle
    /// </summary>
    /// <param name="assetBundleType">加载资源类型</param>
    /// <param name="file">目标文件content</param>
    public void UnLoadAssetBundle(AssetBundleType assetBundleType, string file)
    {
        // Same guard as the bulk unload, so a late release of a single file during shutdown is a
        // no-op.
        if (ResourceGroupService.IsNull()) { return; }
        string stype = CyterixConvert.GetCustomEnumString<AssetBundleType>(assetBundleType);
        ResourceGroupService.Instance.UnLoadAssetBundle(stype, file);
    }
}
