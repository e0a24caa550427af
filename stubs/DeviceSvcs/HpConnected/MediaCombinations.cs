// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the papers a source of a claimed printer takes.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class MediaCombinations
    {
        public List<MediaCombination> media_combination { get; set; }
    }
}
