/*
 * Message types exchanged with the SmartFox server. Each subclass of CyterixMessageObject names
 * its extension type through GetXtType and its event through GetMessageType, and carries its
 * payload as public fields. The picture upload and download requests go to the remote file
 * service, while the download response and the connection-lost message use None.
 */
using SmartFoxClientAPI.Logging;
using SmartFoxClientAPI.Data;
using Cyterix;


public class PictureUploadRequest : CyterixMessageObject
{
    public string name = "";
    public string bin_data;
    public int size_x;
    public int size_y;


    protected override Cyterix.SFSXtType GetXtType()
    {
        return Cyterix.SFSXtType.RemoteFileService;
    }

    protected override Cyterix.MessageType GetMessageType()
    {
        return Cyterix.MessageType.EVENT_PICTURE_UPLOAD;
    }
}

public class PictureDownloadRequest : CyterixMessageObject
{
    protected override Cyterix.SFSXtType GetXtType()
    {
        return Cyterix.SFSXtType.RemoteFileService;
    }
    public string name = "";

    protected override Cyterix.MessageType GetMessageType()
    {
        return Cyterix.MessageType.EVENT_PICTURE_DOWNLOAD;
    }
}

/// <summary>
/// Shares EVENT_PICTURE_DOWNLOAD with the request and has the same fields as the upload.
/// </summary>
public class PictureDownloadResponse : CyterixMessageObject
{
    public string name = "";
    public string bin_data;
    public int size_x;
    public int size_y;

    protected override Cyterix.SFSXtType GetXtType()
    {
        return Cyterix.SFSXtType.None;
    }

    protected override Cyterix.MessageType GetMessageType()
    {
        return Cyterix.MessageType.EVENT_PICTURE_DOWNLOAD;
    }
}

public class ConnectionLost : CyterixMessageObject
{
    protected override Cyterix.MessageType GetMessageType()
    {
        return Cyterix.MessageType.EVENT_ON_CONNECTION_LOST;
    }

    protected override Cyterix.SFSXtType GetXtType()
    {
        return Cyterix.SFSXtType.None;
    }
}
