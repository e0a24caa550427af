/*
 * Declares the named values of the printer setup flow: its progress states, the ways a printer is
 * or can be connected, where the setup was opened from, and the two kinds of spinner. Only enums
 * are declared here, so all behaviour lives in the code that switches on, stores or compares these
 * values.
 */
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.DevSettings;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.SysUtils;
using Newtonsoft.Json;
using IXVEVO.Jarvis.Discovery;
using System.Net.NetworkInformation;
using Foundation;
using CoreGraphics;
using IXVEVO.CoreVm;


namespace IXVEVO.ExtensionsVm.OobeSetup.Abstractions
{
    /// <summary>
    /// No member has a set value, so each is numbered from 0 in the order written. Start is 0 and
    /// the default, and Cancel is 1. Adding or moving a member renumbers every later one, which
    /// changes any value already stored or compared as a number.
    /// </summary>
    public enum OobeProgressStates
    {
        Start,
        Cancel,
        CancelNoDevice,
        Init1,
        Init2,
        NoNetwFound,
        OnlyEthernetFound,
        BeacSingle,
        BeacMultiple,
        BeacPrnNotListed,
        BeacFromPicker,
        DiscFromPicker,
        SetupNewlyInst,
        DiscSingle,
        DiscMultiple,
        DiscPrnNotListed,
        DiscNoOnline,
        TurnOnPrn,
        ChooseConn,
        ConnDet,
        ConnDetWifiYes,
        ConnDetWifiNo,
        ConnDetEthernet,
        ConnDetUsb,
        PrnChosen,
        NetwPassword,
        DiscPrnChosen,
        ForceWifi,
        ForceEth,
        FlexUsb,
        FlexWifi,
        FlexEth,
        AwcConn,
        AwcConnBle,
        AwcFailWrongCred,
        AwcFail,
        BleFail,
        AwcCmplt,
        AwcCmpltNoInternet,
        AwcCmpltNoOptIn,
        StartOws,
        OwsFail,
        OwsFailNoInternet,
        OwsFailMinLEDM,
        OwsFailSession,
        OwsFailUsb,
        OwsCancel,
        OwsCmplt,
        OwsCmpltUsb,
        OwsCmplt2n,
        CheckAssoc1,
        CheckAssoc2,

        /// <summary>
        /// The SecAwc and SecBle groups share most suffixes but are not in step. SecAwc has
        /// PushBtnBlockedErr, which SecBle lacks, so the groups have 20 and 19 members.
        /// SecBleCancel also comes before SecBlePin, while SecAwcCancel comes after
        /// SecAwcPwdCancel.
        /// </summary>
        SecAwcPushBtnTryAgain,
        SecAwcPushBtnBlockedErr,
        SecAwcPushBtnCanceled,
        SecAwcCheckValidCert,
        SecAwcPin,
        SecAwcPwd,
        SecAwcPinCancel,
        SecAwcPwdCancel,
        SecAwcCancel,
        SecAwcError,
        SecAwcGeneralError,
        SecAwcDecryptError,
        SecAwcParserError,
        SecAwcNetNotFoundError,
        SecAwcServDisabledError,
        SecAwcUnsupNetError,
        SecAwcTimeoutError,
        SecAwcUserCancel,
        SecAwcInvCred,
        SecAwcNoIpAddressOrUuidError,

        SecBlePushBtnTryAgain,
        SecBlePushBtnCanceled,
        SecBleCheckValidCert,
        SecBleCancel,
        SecBlePin,
        SecBlePwd,
        SecBlePinCancel,
        SecBlePwdCancel,
        SecBleError,
        SecBleGeneralError,
        SecBleDecryptError,
        SecBleParserError,
        SecBleNetNotFoundError,
        SecBleServDisabledError,
        SecBleUnsupNetError,
        SecBleTimeoutError,
        SecBleUserCancel,
        SecBleInvCred,
        SecBleNoIpAddressOrUuidError,

        TroubleSh1,
        TroubleSh2,
        TroubleSh1Again,

        ManualInstall,
        StartingPsdr,
        WaitingForPsdr,
        WaitForPsdrSuccess,
        WaitForPsdrFailed,
        DevAdded,
        DevInstalled,
        DevUnsupported,

        CancelButManInstFail,
        CancelButManInstSuccess,
        CancelButPsdrSuccess,
        CancelButPsdrFail,
        Congrats,
        WowPrint,
        Invite,
        Home,
        User,
        OwsUserCmplt,
        OwsUserFailMinLEDM,
        OwsUserFailSession,
    }
    /// <summary>
    /// Unknown is 0, so a field of this type that was never set reads as Unknown.
    /// </summary>
    public enum PrinterConnectionType
    {
        Unknown,
        Usb,
        Ethernet,
        AlreadyConnectedUsb,
        AlreadyConnectedWifi,
        AlreadyConnectedEthernet,
        BeaconingAwc,
        BeaconingAwcError,
        FrontPanelWirelessSetupWizard,
        NoFrontPanelUsb,
        NotWinUsb,
        UsbSetupOfWireless,
        UsbToWifi,
        /// <summary>
        /// The two error members come after all the plain ones, so UsbSetupOfWirelessError follows
        /// UsbToWifi rather than UsbSetupOfWireless.
        /// </summary>
        UsbSetupOfWirelessError,
        UsbToWifiError
    }
    /// <summary>
    /// Oobe123EntryPoint is 0, so an unset value of this type reads as that entry point.
    /// </summary>
    public enum OobeLaunchFrom
    {
        Oobe123EntryPoint,
        FirstLaunch,
        NewlyInstalled,
        FirstOrFindPrinter,
        DPEntryPoint,
        DPDeviceClickedEntry,
        DPBeaconingClickedEntry,
        SplitViewMenu,
        USBToWifiBanner,
        UsbToWifi,
        UsbToWifiE2EFail,
        PrinterSettings,
        PrintAnywhereLegacy,
        UserOnboardingLaunch,
        UserOnboardingTile,
        UserOnboardingPerson
    }
    public enum SpinnerType
    {
        /// <summary>
        /// Member names start in lower case, so ToString gives userOnboarding, and a case-sensitive
        /// Enum.Parse of UserOnboarding fails.
        /// </summary>
        userOnboarding,
        deviceOnboarding
    }
}
