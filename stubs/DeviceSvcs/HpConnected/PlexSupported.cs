// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the sides (IPP keywords) a source of a claimed printer prints.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class PlexSupported
    {
        public List<string> plex { get; set; }
    }
}
