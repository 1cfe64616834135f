/*
 * Message object for the disconnect event, with no extension type and MessageType
 * EVENT_DISCONNECT.
 */
using UnityEngine;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using Cyterix;

public class Disconnect : CyterixMessageObject
{

    protected override SFSXtType GetXtType()
    {
        return SFSXtType.None;
    }

    protected override MessageType GetMessageType()
    {
        return MessageType.EVENT_DISCONNECT;
    }
}
