// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the default print settings of a claimed printer (IPP keywords).
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class PrintDefaultSettings
    {
        public InputBins input_bins { get; set; }

        public string print_quality_default { get; set; }

        public string color_default { get; set; }

        public int copies_default { get; set; }
    }
}
