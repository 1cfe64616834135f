/*
 * Static helpers around Unity loading and destruction. Each destroy first broadcasts OnDestroy,
 * then counts the call. Once UnusedCountLimit destroys have been counted, unused assets are
 * unloaded and a garbage collection is run.
 */
using System;
using UnityEngine;

//呼叫路徑記得相對Resources目錄下開始
public class CyterixResources
{
    public static void Destroy(UnityEngine.Object obj)
    {
        // The broadcast reaches OnDestroy methods on the object and its children, and
        // DontRequireReceiver keeps it from erroring when there are none.
        if(obj is GameObject)
            (obj as GameObject).BroadcastMessage("OnDestroy", SendMessageOptions.DontRequireReceiver);
        else if(obj is Component)
            (obj as Component).BroadcastMessage("OnDestroy", SendMessageOptions.DontRequireReceiver);

        UnityEngine.Object.Destroy(obj);

        // With the default limit of 100, the 100th destroy triggers the release, which resets the
        // count to 0.
        UnusedCount++;
        if (UnusedCount >= UnusedCountLimit)
            ReleaseUnusedMemory();
    }
    public static void DestroyImmediate(UnityEngine.Object obj)
    {
        if(obj is GameObject)
            (obj as GameObject).BroadcastMessage("OnDestroy", SendMessageOptions.DontRequireReceiver);
        else if(obj is Component)
            (obj as Component).BroadcastMessage("OnDestroy", SendMessageOptions.DontRequireReceiver);

        UnityEngine.Object.DestroyImmediate(obj);

        UnusedCount++;
        if (UnusedCount >= UnusedCountLimit)
            ReleaseUnusedMemory();
    }
    public static GameObject LoadGameObject(String path)
    {
        // The path is relative to a Resources folder, and the caller gets a new instance rather
        // than the loaded asset.
        GameObject srcGo = (GameObject)UnityEngine.Resources.Load(path);
        return (GameObject)UnityEngine.Object.Instantiate(srcGo);
    }
    public static void ReleaseUnusedMemory()
    {
        UnusedCount = 0;

        UnityEngine.Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    static int UnusedCount = 0;
    public static int UnusedCountLimit = 100;
}
