// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): one paper source of a claimed printer: the papers and the sides it prints.
using System.Collections.Generic;

namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class InputBin
    {
        public string input_bin_name { get; set; }

        public MediaCombinations media_combinations { get; set; }

        public PlexSupported plex_supported { get; set; }
    }
}
