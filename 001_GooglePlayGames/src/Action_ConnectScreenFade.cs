/*
 * Passes a fade color and fade values to an Action_ScreenFade on the first connected object, or on
 * this object.
 */
using UnityEngine;

public class Action_ConnectScreenFade : ActionReceiveComp
{
    private Action_ScreenFade mActionScreenFade;

    public Color fadeColor = Color.black;

    #region function
    protected override void OnConstructor()
    {
        GameObject gameObj = (FirstConnectObj == null) ? this.gameObject : FirstConnectObj;
        if (gameObj != null)
        {
            mActionScreenFade = gameObj.GetComponent<Action_ScreenFade>();
        }
    }

    protected override void OnInit()
    {
        // fadeColor is pushed once, at Start; later changes to it are not forwarded.
        if (mActionScreenFade != null)
        {
            mActionScreenFade.SetFadeColor(fadeColor);
        }
    }

    [CutsceneActionAttribute("Set FadeValue C#")]
    public void SetFadeValue(float value)
    {
        // Without a found Action_ScreenFade, the call is silently ignored.
        if (mActionScreenFade != null)
        {
            mActionScreenFade.SetFadeValue(value);
        }
    }
    #endregion
}
