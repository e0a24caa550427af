// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a remote print job's record, made by
// its entry id.
using IXVEVO.ExtensionsVm.RemotePrintAC;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class RemoteJobRec : ConnectedRemoteJob
    {
        /// <summary>
        /// The record of the entry id; a negative index stands for no entry yet (id 0).
        /// </summary>
        public RemoteJobRec(int refIDOrNegIndex)
        {
            EntryID = refIDOrNegIndex > 0 ? (uint)refIDOrNegIndex : 0;
        }
    }
}
