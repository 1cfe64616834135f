/*
 * Sets the local Euler angles of the first connect object, or of this object when there is none,
 * as a whole or one axis at a time.
 */
using UnityEngine;


public class Action_SetRotation : ActionReceiveComp 
{
    protected override void OnConstructor()
    {
        GameObject mObj = FirstConnectObj == null ? gameObject : FirstConnectObj;
        if ( null != mObj )
        {
            // Seeds the stored angles from the target at construction.
            mRotation = mObj.transform.localEulerAngles;
        }
    }


    void UpdateRotation()
    {
        // The target is looked up again on every update.
        GameObject mObj = FirstConnectObj == null ? gameObject : FirstConnectObj;
        if ( mObj.transform.localEulerAngles != mRotation )
        {
            mObj.transform.localEulerAngles = mRotation;
        }
    }

    public void SetRotation( Vector3 rotation )
    {
        this.mRotation = rotation;
        UpdateRotation();
    }

    [CutsceneActionAttribute("Set Rotation X")]    
    public void SetRotationX(float value)
    {
        // Axis setters change the stored angles, not the current ones, so the other axes snap back
        // to their stored values. With stored (0, 0, 0) and the target since turned to Y 90,
        // SetRotationX(10) gives (10, 0, 0).
        mRotation.x = value;
        UpdateRotation();
    }

    [CutsceneActionAttribute("Set Rotation Y")]    
    public void SetRotationY(float value)
    {
        mRotation.y = value;
        UpdateRotation();
    }

    [CutsceneActionAttribute("Set Rotation Z")]    
    public void SetRotationZ(float value)
    {
        mRotation.z = value;
        UpdateRotation();
    }


    private Vector3     mRotation         = Vector3.zero;
};
