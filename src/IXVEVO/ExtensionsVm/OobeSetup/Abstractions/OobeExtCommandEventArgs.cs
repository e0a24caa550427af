/*
 * Bundles the settings, helpers, chosen devices, command list and launch details that travel with
 * an Oobe setup extension command, as mutable properties for the sender to fill in. OobePrintArgs
 * groups the files to print with a command and an untyped working object. Nothing is initialised
 * here, so lists and references stay null until they are assigned.
 */
using System.Collections.Generic;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.ExtensionBase;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Storage;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.OwsCommunication;

namespace IXVEVO.ExtensionsVm.OobeSetup.Abstractions
{
    public class OobeExtCommandEventArgs : IExtensionCommandEventArgs
    {
        public IAppSettings AppSettings { get; set; }
        public IDeveloperSettings DeveloperSettings { get; set; }
        public bool CanCreateOwsSession { get; set; }
        public string OobeSetupModel { get; set; }
        public SmartAppDeviceDataContract DevicePicked { get; set; }
        public SmartAppDeviceDataContract BeaconingDevicePicked { get; set; }
        public List<IExtensionCommand> Commands { get; set; }
        public string LaunchFrom { get; set; }
        public IOobeSetupHelper OobeSetupHelper { get; set; }
        public bool InviteLaunchFromOobe { get; set; }
        public SmartAppDeviceDataContract UseThisDevice { get; set; }
        public OobePrintArgs PrintArgs { get; set; }
        public string Action { get; set; }
        public string AlpacaId { get; set; }
        public OwsSetupOnboardingType onBoardingType { get; set; }
        public IDeviceFunctionVm lockedTile { get; set; }
        /// <summary>
        /// Typed as object, so each consumer must cast it to the type its sender stored.
        /// </summary>
        public object additionalArgs { get; set; }
    }

    public class OobePrintArgs
    {
        public List<IHPFile> PrintFileList { get; set; }
        /// <summary>
        /// Command and WorkingObject are public fields rather than properties, so code that
        /// reflects or binds only over properties does not see them.
        /// </summary>
        public IExtensionCommand Command;
        public object WorkingObject;
    }
}
