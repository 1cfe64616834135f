/*
 * Fires a GUI event by name and ID. It goes through the cutscene action data when present, and
 * straight to GuiService otherwise.
 */
using UnityEngine;
using Cyterix;

public class Action_UI_Event : ReceiveActionData 
{
    public string   _EventName;
    public int      _EventID;

    public bool _IsAutoGetPosByDummy;
    public string _DummyName;

    public void Play()
    {
        // Uses the event name and ID set on the component.
        Play( _EventName, _EventID );
    }

    public void Play(string eventName, int eventID)
    {
        if ( null == CutsceneActionData )
        {
            InstanceService<Cyterix.GuiService>.Instance.TriggerGuiEvent( eventName, eventID, true );
        }
        else
        {
            CutsceneActionData.TriggerGuiEvent( eventName, eventID );
        }
    }
};
