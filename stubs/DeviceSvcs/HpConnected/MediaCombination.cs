// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a paper size and type a claimed printer takes, and whether it prints it without borders.
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class MediaCombination
    {
        public string media_size_name { get; set; }

        public string media_size_type { get; set; }

        public bool borderless_enabled { get; set; }
    }
}
