/*
 * Six service kinds: None is 0, then TableService through PlayerLogService take 1 to 5.
 */
namespace Cyterix
{
    public enum SFSXtType
    {
        None,
        TableService,
        RemoteFileService,
        TransactionVerifyService,
        LoginService,
        PlayerLogService,
    }
}
