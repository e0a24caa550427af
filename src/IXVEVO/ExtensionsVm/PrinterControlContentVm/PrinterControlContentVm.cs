/*
 * Enums for the printer control content screens: which content piece is shown, and whether the
 * user is upgrading or is new.
 */
using Foundation;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SwaggerSvcs;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.DevSettings;

namespace IXVEVO.ExtensionsVm.PrinterControlContentVm
{
    public enum ContentType
    {
        /// <summary>
        /// Unknown is the first member, so it is the value of a ContentType that was never set.
        /// </summary>
        Unknown,
        WelcomeContent,
        OobeAgreement,
        OptinSettings,
        DataTransmissionOptin,
        PinToStart
    }
    public enum UserType
    {
        Unknown,
        Upgrade,
        NewUser
    }
}
