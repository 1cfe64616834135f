/*
 * Cutscene receiver whose SetDialog takes a visibility flag and a text id.
 */
using UnityEngine;

public class Action_SetDialog : ActionReceiveComp 
{
    public void SetDialog(bool isVisible, int text_id)
    {

    }
};
