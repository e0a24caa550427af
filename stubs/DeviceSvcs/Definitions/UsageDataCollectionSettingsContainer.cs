// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the printer's usage data collection setting.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class UsageDataCollectionSettingsContainer
    {
        public UserConsentEnum UserConsent { get; set; }

        public DevicePurposeEnum DevicePurpose { get; set; }

        public string NumberOfEmployeesMin { get; set; }

        public string NumberOfEmployeesMax { get; set; }
    }
}
