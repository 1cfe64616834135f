/*
 * Drives the full-screen fade image, fetched by widget name at construction. Both setters do
 * nothing if the image was not found.
 */
using UnityEngine;
using Cyterix;


public class Action_ScreenFade : ActionReceiveComp
{
    Image mScreenFade;

    protected override void OnConstructor()
    {
        mScreenFade = (Image)InstanceService<Cyterix.GuiService>.Instance.GetWidget("ScreenFade_Image");
    }

    public void SetFadeColor( Color color )
    {
        if ( null == mScreenFade ) return;
        // Only the tint changes here. Alpha is kept, and a red value at or below 0.01 is raised to
        // 0.01.
        color.a        = mScreenFade.Color.a;
        if ( color.r <= 0.01f )
        {
            color.r    = 0.01f;
        }
        mScreenFade.Color = color;
    }

    [CutsceneActionAttribute("Set FadeValue C#")]    
    public void SetFadeValue(float value)
    {
        if ( null == mScreenFade ) return;
        Color color = mScreenFade.Color;
        // Values outside 0 to 1 leave the colour unchanged; for example, 1.2 keeps the current
        // alpha.
        if ( value >= 0.0f && value <= 1.0f )
        {
            color.a = value;
        }
        mScreenFade.Color = color;
    }
};
