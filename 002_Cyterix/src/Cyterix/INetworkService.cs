/*
 * Overridable network service whose defaults report every message as received and hand outgoing
 * messages to the SmartFoxService singleton.
 */
using UnityEngine;

namespace Cyterix
{
    public class INetworkService : InstanceService<INetworkService> {

        virtual public bool AllMessageRecive { get { return true; } }

        virtual public void SendServerMessage(CyterixMessageObject mo,bool isNeedShowWaiting = true,bool waitMissionEnd = false)
        {
            // Both flag parameters go unused here; only the message object is passed on.
            InstanceService<SmartFoxService>.Instance.SendServerMessage(mo);
        }
    }
}
