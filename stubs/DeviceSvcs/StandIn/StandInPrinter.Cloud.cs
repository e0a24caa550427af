// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a stand-in printer's cloud side, read from Printers.json:
// whether it offers the vendor's Smart Security, whether it is reached through the cloud only, and whether it takes its jobs from the cloud
// (or can be set to).
namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        public bool SmartSecuritySupported { get; set; }

        /// <summary>
        /// Reached through the cloud only: discovery lists it while the user who claimed it is signed in.
        /// </summary>
        public bool Remote { get; set; }

        /// <summary>
        /// Takes its jobs from the cloud when the user is at the printer (private pickup).
        /// </summary>
        public bool CloudPullEnabled { get; set; }

        /// <summary>
        /// Private pickup can be switched on and off for each job.
        /// </summary>
        public bool CloudPullSettable { get; set; }
    }
}
