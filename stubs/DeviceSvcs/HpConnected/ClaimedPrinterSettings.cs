// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the print settings the cloud keeps of a claimed printer: what it supports and its defaults.
namespace IXVEVO.Jarvis.DeviceSvcs.HpConnected
{
    public class ClaimedPrinterSettings
    {
        public PrintSupportedSettings print_supported_settings { get; set; }

        public PrintDefaultSettings print_default_settings { get; set; }
    }
}
