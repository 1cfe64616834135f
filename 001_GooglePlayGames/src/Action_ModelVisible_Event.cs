/*
 * Shows or hides every renderer under the connected objects. The renderer lists are gathered on
 * init and again whenever the connected objects change. SetVisible only toggles these cached
 * renderers, so it does not reach renderers added later.
 */
using UnityEngine;

public class Action_ModelVisible_Event : ActionReceiveComp 
{
    /// <summary>
    /// Holds one renderer array per connect object, at the same index. A null connect object leaves
    /// its slot null, and SetVisible skips it.
    /// </summary>
    Renderer[][] mRendererLists;

    override protected void OnInit( )
    {
        UpdateConnectObj();
    }

    override protected void ChangeConnectObject()
    {
        base.ChangeConnectObject();
        UpdateConnectObj();
    }

    public void SetVisible( bool value )
    {
        if ( null != mRendererLists )
        {
            foreach ( Renderer[] renders in mRendererLists )
            {
                if ( null != renders )
                {
                    foreach ( Renderer render in renders )
                    {
                        if ( null != render )
                        {
                            render.enabled = value;
                        }
                    }
                }
            }
        }
    }

    void UpdateConnectObj()
    {
        if ( null != mConnectObjects )
        {
            mRendererLists = new Renderer[mConnectObjects.Length][];
            for ( int i = 0; i < mConnectObjects.Length; ++i )
            {
                if ( null != mConnectObjects[i] )
                {
                    // Without includeInactive, renderers on inactive children are not collected.
                    mRendererLists[i] = mConnectObjects[i].GetComponentsInChildren<Renderer>();
                }
            }
        }
    }
};
