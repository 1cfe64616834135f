/*
 * Answers the cutscene action data interface with fixed values: no effect prefab, parents or
 * scales, an effect scale set by _Scale (default 1), empty callbacks, and animation playback never
 * allowed.
 */
using UnityEngine;
using Cyterix;

public class TeamCutsceneActionDataComp : MonoBehaviour, ICutsceneActionData
{
    public float _Scale = 1f;

    public void GetFxName(string objectName, out string fxPrefabName, out Transform[] parentTrans, out float[] scale)
    {
        fxPrefabName = string.Empty;
        parentTrans = null;
        scale = null;
    }

    public float GetFxScale()
    {
        return _Scale;
    }

    public void OnPlayFxFinish(string fxName)
    {
    }

    public void TriggerGuiEvent(string eventName, int eventID)
    {
    }

    public bool CanPlayAnim(string animName, GameObject animObj)
    {
        return false;
    }
}
