/*
 * Cutscene event component that sets a camera's field of view and the _Tint color of a skybox
 * material. It targets the first connected object, and the camera falls back to this object's own
 * Camera.
 */
using UnityEngine;

[CutsceneEventOverrideNameAttribute("CameraControl C#")]
[AddComponentMenu("Cutscene/Events/CameraControl C#")]
public class Action_CameraControl : ActionReceiveComp
{
    private Camera mCamera;
    private Skybox mSkyBox;

    public float _FieldOfView = 60.0f;
    public Color _Color = Color.white;

    #region property
    Camera Camera
    {
        get
        {
            // Resolved once and cached; ChangeConnectObject clears the cache.
            if (mCamera == null)
            {
                if (FirstConnectObj)
                {
                    mCamera = FirstConnectObj.GetComponent<Camera>();
                }
                else
                {
                    mCamera = this.GetComponent<Camera>();
                }
            }

            return mCamera;
        }
    }

    public Skybox SkyBox
    {
        get
        {
            // Unlike Camera, this has no fallback to this object; without a connected object it
            // stays null.
            if (mSkyBox == null && FirstConnectObj != null)
            {
                mSkyBox = FirstConnectObj.GetComponent<Skybox>();
            }

            return mSkyBox;
        }
    }
    #endregion

    #region function
    protected override void ChangeConnectObject()
    {
        // Clearing the caches makes the next access resolve against the refreshed connect list.
        mCamera = null;
        mSkyBox = null;
        base.ChangeConnectObject();
    }

    [CutsceneActionAttribute("Set Field Of View")]
    public void SetFieldOfView(float value)
    {
        if (Camera != null)
        {
            Camera.fieldOfView = value;
        }
    }

    [CutsceneActionAttribute("Set Sky TintColor")]
    public void SetSkyTintColor(float value)
    {
        // Starting from white keeps alpha at 1, so a value of 0.5 gives (0.5, 0.5, 0.5, 1).
        Color color = Color.white;
        color.r = value;
        color.g = value;
        color.b = value;

        if (SkyBox != null)
        {
            SkyBox.material.SetColor("_Tint", color);
        }
    }

    public void ResetColor()
    {
        if (SkyBox != null)
        {
            SkyBox.material.SetColor("_Tint", _Color);
        }
    }
    #endregion
}
