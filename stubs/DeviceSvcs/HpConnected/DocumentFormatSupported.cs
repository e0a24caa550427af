// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the document formats (MIME types) a claimed printer takes.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class DocumentFormatSupported
    {
        public List<string> document_format { get; set; }
    }
}
