// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the state of a stand-in printer that its
// online setup changes: its setup stage, firmware updates, web services registration, claim, calibration and
// the answers given to its offers.
using System.Collections.Generic;
using IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public partial class StandInPrinter
    {
        /// <summary>
        /// The stage of its own setup the printer shows.
        /// </summary>
        public OobeNameEnum SetupStage { get; set; }

        /// <summary>
        /// Whether the online setup has told the printer it is done.
        /// </summary>
        public bool OwsCompleted { get; set; }

        public EnableDisableEnum AutoFirmwareUpdateCheck { get; set; }

        public EnableDisableEnum AutoFirmwareUpdate { get; set; }

        /// <summary>
        /// The newest firmware for the printer; an update is available while it differs from
        /// FirmwareVersion.
        /// </summary>
        public string LatestFirmwareVersion { get; set; }

        public FWUpdateStatus FirmwareUpdateStatus { get; set; }

        public InstantInkOfferStatusEnum InkSubscriptionDeclaration { get; set; }

        public DevicePurposeEnum DevicePurpose { get; set; }

        public string NumberOfEmployeesMin { get; set; }

        public string NumberOfEmployeesMax { get; set; }

        /// <summary>
        /// Registered once web services are enabled; CloudId is then the printer's id in the cloud.
        /// </summary>
        public EPrintRegistrationState WebServicesRegistration { get; set; }

        public string CloudId { get; set; }

        /// <summary>
        /// The last claim postcard the printer gave.
        /// </summary>
        public string ClaimPostcard { get; set; }

        /// <summary>
        /// Whether the printer asks the program for its credentials when it needs them.
        /// </summary>
        public bool AuthenticationHandling { get; set; }

        /// <summary>
        /// Whether the printer offers its services over CDM.
        /// </summary>
        public bool CdmSupported { get; set; }
    }
}
