/*
 * Spawns effects named by cutscene action data for this object. Play asks the data, keyed by this
 * object's name, for an effect name plus parent transforms and scales. It then creates one effect
 * per parent at that parent's world position and rotation, or a single unplaced effect when no
 * parents come back. Stop only reports _FxName as finished to the cutscene data.
 */
using UnityEngine;
using Cyterix;

public class Action_Fx_Event : ReceiveActionData 
{
    public Action_ConnectObject.Player  _ConnectPlayer;
    public string                       _ConnectObjectName  = string.Empty;
    public int                          _Number             = 0;
    public string                       _FxName             = string.Empty;
    public string                       _Folder             = string.Empty;
    public string                       _AttachDummyName    = string.Empty;

    public void Play()
    {
        if ( null != CutsceneActionData )
        {
            string fxName;
            Transform[] parentTrans;
            float[] parentScale;
            CutsceneActionData.GetFxName( name, out fxName, out parentTrans, out parentScale );
            // A null or empty fxName means nothing is created.
            if ( !string.IsNullOrEmpty(fxName) )
            {
                if ( null != parentTrans && parentTrans.Length > 0 )
                {
                    for ( int i = 0; i < parentTrans.Length; ++i )
                    {
                        GameObject fxObj = InstanceService<FxService>.Instance.CreateFx( fxName, fxName );
                        fxObj.transform.position    = parentTrans[i].position;
                        fxObj.transform.rotation    = parentTrans[i].rotation;

                        FxComponent fxComponent     = fxObj.GetComponent<FxComponent>();
                        if ( null != fxComponent )
                        {
                            // parentScale is read with the same index as parentTrans, so it must
                            // hold at least as many entries.
                            fxComponent.Scale( parentScale[i] );
                        }
                    }
                }
                else
                {
                    InstanceService<FxService>.Instance.CreateFx( fxName, fxName );
                }
            }
        }
    }

    public void Stop()
    {
        if ( null != CutsceneActionData )
        {
            CutsceneActionData.OnPlayFxFinish( _FxName );
        }
    }
};
