// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the printer's web services settings: its registration and its id in the cloud.
namespace IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices
{
    public class EprintSettingsContainer
    {
        public EPrintRegistrationState RegistrationState { get; set; }

        public string CloudId { get; set; }

        public RegistrationStateReasonEnum StateReason { get; set; }
    }
}
