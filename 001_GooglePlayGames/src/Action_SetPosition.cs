/*
 * Moves a target object to a world position, set as a whole or one axis at a time.
 */
using UnityEngine;


public class Action_SetPosition : ActionReceiveComp 
{
    protected override void OnConstructor()
    {
        // mObj is set only here: to the first connect object, or to this object when there is
        // none. The target stays fixed after construction.
        mObj = FirstConnectObj == null ? gameObject : FirstConnectObj;
    }

    void UpdatePosition()
    {
        // Writes only when the stored position differs from the current one.
        if ( mObj.transform.position != mPosition )
        {
            mObj.transform.position = mPosition;
        }
    }

    public void SetPosition( Vector3 pos )
    {
        this.mPosition = pos;
        UpdatePosition();
    }

    public void SetPosition( Transform trans )
    {
        // Copies the transform's world position once; the object does not follow it afterwards.
        this.mPosition = trans.position;
        UpdatePosition();
    }

    [CutsceneActionAttribute("Set Position X")]    
    public void SetPositionX(float value)
    {
        // Starting from the current position keeps the other two axes where they are. For example,
        // at (1, 2, 3), SetPositionY(5) gives (1, 5, 3).
        if ( null != mObj )
        {
            mPosition = mObj.transform.position;
        }
        mPosition.x = value;
        UpdatePosition();
    }

    [CutsceneActionAttribute("Set Position Y")]
    public void SetPositionY(float value)
    {
        if ( null != mObj )
        {
            mPosition = mObj.transform.position;
        }
        mPosition.y = value;
        UpdatePosition();
    }

    [CutsceneActionAttribute("Set Position Z")]
    public void SetPositionZ(float value)
    {
        if ( null != mObj )
        {
            mPosition = mObj.transform.position;
        }
        mPosition.z = value;
        UpdatePosition();
    }


    private GameObject  mObj;
    private Vector3     mPosition = Vector3.zero;
};
