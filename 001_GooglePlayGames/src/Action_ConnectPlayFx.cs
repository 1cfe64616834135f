/*
 * Forwards Play, Stop, QuickStop and DestoryFx calls, each with or without an int argument, to an
 * Action_PlayFx on the first connected object, or on this object when nothing is connected. If no
 * Action_PlayFx was found, the call logs a warning naming the method and does nothing else.
 */
using UnityEngine;

/// <summary>
/// 觸發Action_PlayFx
/// </summary>
public class Action_ConnectPlayFx : ActionReceiveComp
{
    private Action_PlayFx mPlayFx;

    #region function
    protected override void OnConstructor()
    {
        // Runs from Awake after the connected list is filled, so FirstConnectObj is already usable
        // here.
        GameObject gameObj = (FirstConnectObj == null) ? this.gameObject : FirstConnectObj;
        if (gameObj != null)
        {
            mPlayFx = gameObj.GetComponent<Action_PlayFx>();
        }
    }

    protected override void ChangeConnectObject()
    {
        // The base refresh runs first so that FirstConnectObj reflects the new list. An empty new
        // list keeps the previous mPlayFx, and there is no fallback to this object here.
        base.ChangeConnectObject();
        if (FirstConnectObj != null)
        {
            mPlayFx = FirstConnectObj.GetComponent<Action_PlayFx>();
        }
    }

    public void Play()
    {
        if (mPlayFx == null) { CyterixDebug.Log(CyterixDebug.Type.Cutscne_Action, CyterixDebug.Level.Warning, "Action_ConnectPlayFx : Play => mPlayFx is Null"); return; }
        mPlayFx.Play();
    }

    public void Play(int num)
    {
        if (mPlayFx == null) { CyterixDebug.Log(CyterixDebug.Type.Cutscne_Action, CyterixDebug.Level.Warning, "Action_ConnectPlayFx : Play => mPlayFx is Null"); return; }
        // The int is passed through unchanged; Action_PlayFx decides what it means.
        mPlayFx.Play(num);
    }

    public void Stop()
    {
        if (mPlayFx == null) { CyterixDebug.Log(CyterixDebug.Type.Cutscne_Action, CyterixDebug.Level.Warning, "Action_ConnectPlayFx : Stop => mPlayFx is Null"); return; }
        mPlayFx.Stop();
    }

    public void Stop(int num)
    {
        if (mPlayFx == null) { CyterixDebug.Log(CyterixDebug.Type.Cutscne_Action, CyterixDebug.Level.Warning, "Action_ConnectPlayFx : Stop => mPlayFx is Null"); return; }
        mPlayFx.Stop(num);
    }

    public void QuickStop()
    {
        if (mPlayFx == null) { CyterixDebug.Log(CyterixDebug.Type.Cutscne_Action, CyterixDebug.Level.Warning, "Action_ConnectPlayFx : QuickStop => mPlayFx is Null"); return; }
        mPlayFx.QuickStop();
    }

    public void QuickStop(int num)
    {
        if (mPlayFx == null) { CyterixDebug.Log(CyterixDebug.Type.Cutscne_Action, CyterixDebug.Level.Warning, "Action_ConnectPlayFx : QuickStop => mPlayFx is Null"); return; }
        mPlayFx.QuickStop(num);
    }

    public void DestoryFx()
    {
        if (mPlayFx == null) { CyterixDebug.Log(CyterixDebug.Type.Cutscne_Action, CyterixDebug.Level.Warning, "Action_ConnectPlayFx : DestoryFx => mPlayFx is Null"); return; }
        mPlayFx.DestoryFx();
    }
    #endregion
}
