/*
 * Plays a fixed sound effect when a mouse press that began on this background object is released.
 */
using UnityEngine;

public class TracePetBgComp : Cyterix.CyterixComponent 
{
    private bool isClicked = false;

    #region Method

    protected override void OnInit()
    {
    }

    void OnMouseDown()
    {
        isClicked = true;
    }

    /// <summary>
    /// isClicked is never cleared, so it only holds back the sound until the first press.
    /// </summary>
    void OnMouseUp()
    {
        if (isClicked)
        {
            string bgSoundID = "ui_act_025";
            Cyterix.InstanceService<GameAudioService>.Instance.PlayEffectAudio(bgSoundID, false);
        }
    }
    #endregion 
}
