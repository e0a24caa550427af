// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what a stand-in printer
// can print, read from Printers.json.
namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        /// <summary>
        /// Whether it prints on both sides of the paper.
        /// </summary>
        public bool DuplexSupported { get; set; }

        /// <summary>
        /// The smallest and the largest custom paper size it takes ("custom_min_WxHin", "custom_max_WxHin"); none
        /// without them.
        /// </summary>
        public string CustomMin { get; set; }

        public string CustomMax { get; set; }

        /// <summary>
        /// The width of the paper roll loaded (hundredths of a millimetre); 0 without one.
        /// </summary>
        public uint RollWidth { get; set; }
    }
}
