// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the paper and sides a claimed printer prints by default.
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class InputBinDefault
    {
        public MediaCombination default_media_combination { get; set; }

        public string plex_default { get; set; }
    }
}
