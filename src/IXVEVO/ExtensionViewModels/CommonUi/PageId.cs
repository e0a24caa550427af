namespace IXVEVO.ExtensionViewModels.CommonUi
{
    /// <summary>
    /// Page identifiers; Main is 2 and later members count up from there, so adding a member in the
    /// middle shifts every later value.
    /// </summary>
    public enum PageId
    {
        /// <summary>
        /// None is 0, the default.
        /// </summary>
        None=0,   
        Mock=1,
        Main = 2,
        NoPrinter, //NoDevice   
        Developer,
        PrinterInfoMaster,
        SendFeedback, // SendFeedback
        Agreements,
        DataTransmissionOptIn,
        PinToStart,
        Welcome,
        ConnectionHelp,
        ConnectionHelpType,
        WifiConnection,
        PrinterConnection,
        MacConnection,
        WifiDirectConnection,
        WfdStatus,
        WfdConnection,
        GpsProgress,
        SmartTasksActivityCenter,
        RemotePrintActivityCenter,
        ActionCenter,
        NoAlerts,
        About,
        HelpGroupItems,
        HelpItemDetail,
        AboutApp,
        SelectNewPrinter,
        PrintFromApp,
        ScanFromPrinter,
        ScanHelp,
        HelpContentGroupPage,
        DevicePicker,
        ForgetPrinter,
        DocExtract,
        ScanStart,
        CameraCapture,
        ImagesView,
        EditImage,
        MultiImageLargeView,
        ScanCaptureChooseSource,
        ScanResults,
        ScanResultsThumbnails,
        HpConnected,            // HPC Sign-On page
        HpcIntro,               // HPC Introduction     -- might not be used
        HpcEprint,              // HPC EPrint           -- might not be used
        HpcActivating,          // HPC Activating
        HpcResult,              // HPC Result           -- might not be used
        EnableWebServices,
        ActivationSummary,
        HpInstantInkIntro,      // HPC Instant Ink Intro page
        HpInstantInkDashboard,  // HPC Instant Ink Dashboard page
        HpConnectedProgress,    // used as wait page for the HpcIntro and HpcEprint pages above
        HpInstantInkStateMachine, // HPC Instant ink State Machine Embedded page
        HpInstantInkPromo,      // HPC Instant ink Promo during OOBE - Not supported right now - maybe future
        HpMnsDashboard,         // HPC Mns Dashboard page - Mobile New Experience
        HpMnsSupplyDetail,      // HPC Mns Supply Detail page - Mobile New Experience
        HpcSignOut,             // HPC Sign out page
        HpInstantInkBanner,     // HPC Instant Ink Banner page
        PrintAnyWhere,
        CADisabledPage,
        CAEnableWebServices,
        General,
        Services,
        Utility,
        Advanced,
        InternalPrint,
        NetworkInformation,
        OobeWizard,
        OobeInvite,                     // OOBE Invite Friends and Co-Workers to use that printer
        OobeInitialize,
        OobeDiscoveredPrinterFound,
        OobePrinterFound,
        OobeChooseConnection,
        OobeUnplugUsbCable,
        OobePrinterConnected,
        OobePrinterNetwork,
        OobeUsbSowSelectWifiNetwork,
        OobeSelectDiscoveredPrinter,
        OobeTurnPrinterOn,
        OobeNoNetwork,
        OobeEthernet,
        OobeSelectBeaconingPrinter,     //beaconing-- it means a peer-to-peer WFD connection between your mobile device and the printer.
        OobeUsbToWifiRecommend,
        OobeRemoveUsbInstance,
        OobeWaitForPrinter,
        OobeManualInstall,              // OOBE Not used many more
        OobeConnections,
        OobeStartOws,
        OobeCongrats,
        OobeOwsDone,
        OobeUserOnboarding,
        OobeForceUsbToNetwork,          // Force kids who come home with a new laptop and move a USB printer from laptop to network
        OobeFlexUsbToNetwork,           // Asks user if connection over USB or network (Ethernet / Wifi)
        OobeConnectionEthernet,
        OobeConnectionUsb,
        OobeConnectionWifi,                // Configure printer with Wifi and work over Ethernet network
        OobeConnectionTempUsb,             // Configure printer with temporary Wi-Fi connection and work over USB
        OobeUsbSoftLanding,              //user doesn't have network beacon, low end laser printers
        //SSF -Scan-Send-Fax Extension
        FilePicker,
        FilePickerIpp,
        PrintSettings,
        PrintChooseSource,
        PrintQueueMgmt,
        PrinterHomePageEws,
        PrinterInformation,
        MyPrinter,
        PrinterSettings,
        SystemSettings,
        ScanToEmailSetup,
        ScanToEmailWizard,
        EmailProfilesList,
        ConfigureEmail,
        SmtpSettings,
        EmailProfileSummary,
        ManageEmailProfile,
        EmailProfileDone,
        ConfigureSettings,
        ScanToFolderSetup,
        ScanToFolderWizard,
        NetworkFolderProfilesList,
        ConfigureNetworkFolderProfile,
        NetworkFolderAuthentication,
        NetworkFolderProfileSummary,
        NetworkFolderProfileDone,
        ConfigureScanSettings,
        ManageNetworkFolderProfile,
        FaxSetup,
        FaxWizard,
        FaxSettings,
        FaxSetupWizardSummary,
        InternetOptions,
        VoiceOptions,
        OtherFaxOptions,
        VoiceCallsOptions,
        VoiceAndInternetOptions,
        FaxSetupWizardDone,
        TestReport,
        SerialTypePhoneSystem,
        ConnectionConfiguration,
        DistinctiveRingOptions,
        ProductMaintenance,
        PsDrProgress,
        DiagnoseAndFix,
        RegistrationProgress,
        RegionReset,
        SolutionFinderSolutions,
        Support,
        SupportProgress,
        ShopForSupplies,
        SupplyDetail,
        UfdProgress,   //update firewall
        VirtualAlertsPromo,
        VirtualAlertsPromoList,
        CustomerFeedback,
        SmartTasks,
        SmartTasksEnableDisable,
        FilePickerIppPreview,
        Shortcuts,
        HelpCenter,
        SoftFax,
        Personalize,
        CollectionInformation,
        PrivacySettings,
        AccountDashboard,
        AccountNotifications,
        SupplyNotifications,
        NotificationSettings,
        SmartSecurity,
        SecuritySettings,
        POTGAwareness,
        CloudQueueDashboard,
        CloudQueueSettings,
        PrivatePickup,
        ManagePersonalizedPromotions,
        Unknown,
        AkitaWelcome,
        SystemSetup,
        // The home page is Main, under the names the Mac shell uses.
        Home = Main,
        HomePage = Main,
    }
}
