using System.Collections.Generic;

namespace IXVEVO.Diagnostics.Abstractions
{
    /// <summary>
    /// Problems the diagnostics can report; the trailing comment names the test group that detects
    /// each one.
    /// </summary>
    public enum DetectedProblemId
    {
        /// <summary>
        /// Members have no explicit values, so Unknown is 0 and the rest count up in order;
        /// inserting a member shifts every later value.
        /// </summary>
        Unknown,                            //unknown case                        
        SpoolerNotRunning,                  //PrintSpooler                         
        SpoolerServiceStartupTypeNotAuto,   //PrintSpooler                
        JobsStuckInPrintQueue,              //PrintJobStuckInQueue      
        PrinterStateOffline,                //PrinterOffline          
        UsePrinterOfflineChecked,           //PrinterOffline               
        PrinterStatePaused,                 //PrinterOffline                         
        PrinterStateNotReady,               //PrinterOffline                         
        IpAddressChanged,                   //DeviceManager
        PortMismatchDetected,               //PortMismatch                   
        PortIPAddressUnreachable,           //PortMismatch             
        DeviceInstanceIsDisabled,           //DriverCheck                        
        DeviceSWUninstallNeeded,            //DriverCheck        
        DeviceRestartNeeded,                //DriverCheck    
        PrinterUSBCableDisconnected,        //DriverCheck - user have to do manual step        
        PrinterConnectionProblem,           //DriverCheck        
        PrinterStateBusy,                   //PrintQueueErrors               
        PrinterStateDoorOpen,               //PrintQueueErrors               
        PrinterStateError,                  //PrintQueueErrors               
        PrinterStateNoToner,                //PrintQueueErrors               
        PrinterStateNotAvailable,           //PrintQueueErrors               
        PrinterStateOutOfMemory,            //PrintQueueErrors               
        PrinterStateOutputBinFull,          //PrintQueueErrors               
        PrinterStatePaperJam,               //PrintQueueErrors                 
        PrinterStateOutOfPaper,             //PrintQueueErrors               
        PrinterStatePaperProblem,           //PrintQueueErrors                   
        PrinterStatePendingDeletion,        //PrintQueueErrors                      
        PrinterStateTonerLow,               //PrintQueueErrors           
        PrinterStateUserIntervention,       //PrintQueueErrors                     
        PrinterStateWarmingUp,              //PrintQueueErrors                 
        PrinterStateManualFeedState,        //PrintQueueErrors                   
        PrinterStateIOActive,               //PrintQueueErrors                 
        PrinterStatePrinting,               //PrintQueueErrors                 
        PrinterStateWaiting,                //PrintQueueErrors                 
        PrinterStateProcessing,             //PrintQueueErrors                    
        PrinterStateInitializing,           //PrintQueueErrors                    
        PrinterStateServerUnknown,          //PrintQueueErrors                 
        PrinterStatePowerSave,              //PrintQueueErrors             
        PrinterStateServerOffline,          //PrintQueueErrors                 
        PrinterStateNeedDriverUpdate,       //PrintQueueErrors                    
        PrinterStatePagePunt,               //PrintQueueErrors             
    }

    /// <summary>
    /// How the printer is attached to the computer.
    /// </summary>
    public enum DeviceConnection
    {
        Usb,
        Network
    }

    /// <summary>
    /// Outcome of a diagnostics run; only ProblemFound means a problem was detected.
    /// </summary>
    public enum DiagnoseStatus
    {
        /// <summary>
        /// NotStarted is 0, so a default-initialized status reads as not started.
        /// </summary>
        NotStarted,                     //user specified printer or unable to call QPB function 
        NoProblemFound,                 //problem is not detected but might lead to printing failure
        ProblemFound,                   //problem is detected
        InvalidTestId,                  //failed to run test identified by the id
        InvalidGroupTestId,             //failed to run test targeted to the specified TargetGroup
        DesktopExtensionNotRunning,     //desktop extension might not run yet
        InvalidPrintQueueName,          //invalid print queue name or print queue does not exist
        InternalError,                  //unexpected internal error; check the description for detail
        InvalidNTServiceHandle,         //operation on NT service failed
        AccessDenied,                   //user doesn't have administrator permission to run the diagnostics
        DiagnosticsNotSupported,        //OS that doesn't support diagnostics is used
        OperationTimedout,              //operation exceeded threshold
        UserDeclinedUAC,                //user declined UAC when trying to launch desktop extension as admin
        RetrievePrintQueueNameFailed    //Failed to retrieve print queue name from installation status
    }

    /// <summary>
    /// Unknown is set to -1 so that Success stays 0 and the default differs from every real result.
    /// </summary>
    public enum DriverInstallResult
    {
        Unknown = -1,                       //Default
        Success,                            //operation succeeded                                    
        /// <summary>
        /// Counts as a success, but the printer upgrade is still running when this is returned.
        /// </summary>
        SuccessDriverUpgradeInProgress,     //driver upgrade succeeded but printer upgrade still in                            
        FailedInternalError,                //installation failed due to internal error                                
        DriverInstallationFailed,           //Driver installation failed                                            
        InvalidInputParam,                  //invalid parameter                                        
        InvalidIPaddress,                   //Invalid Ip Address                                            
        InvalidUUID,                        //Invalid Uuid                                            
        PrintQueueCreationFailed,           //Print Queue Creation Failed                                            
        DeviceDiscoveryFailed,              //Device Discovery Failed                                        
        DesktopExtensionNotRunning,         //desktop extension might not run yet                                
        DiagnosticsNotSupported,            //OS that doesn't support installation is used                                    
        AccessDenied,                       //user doesn't have administrator permission to run the        installation                                    
        OperationTimedout,                  //operation exceeded threshold                                    
        UserDeclinedUAC,                    //user declined UAC when trying to launch desktop extension        as admin                            
        DriverDownloadFailed,               //Failed to download smart driver from CheckPoint                                    
        DriverStagingFailed,                //Failed to stage the driver in local driver store                                            
        LocalPortCreationFailed,            //Failed to create local port for Roam printer                                        
        SetDefaultPrinterFailed,            //Failed to set roam print queue as the default printer                                    
        /// <summary>
        /// The last member has no explicit value, so it is 19.
        /// </summary>
        RoamQueueAlreadyExists,             //Failed to install roam queue as Roam queue already exists

    }

    /// <summary>
    /// Fix steps the diagnostics can apply; NoAction is 0, the default.
    /// </summary>
    public enum FixActionId
    {
        NoAction,                   //no action
        StartSpoolerService,        //Start the Spoole service
        SetSpoolerServiceStartupTypeAuto,   //Set Spooler Service StartupType to Auto
        ClearAllPrintJobs,                  //clear the stuck job
        SetPrinterStatusOnline,             //set printer status online
        UncheckUsePrinterOffline,           //uncheck Use Printer Offline
        SetPrinterStatusResume,             //Resume printer
        /// <summary>
        /// If the device info on the system is wrong, the user must fix the connection by hand.
        /// </summary>
        CheckDeviceOnline,                  //check if device info on the system is correct if so use the info; otherwise user have to fix the connection
        CreateTcpIpPort,                    //Local Port exists but no TCPIP Standard port, create TCPIP port with correct ip address
        FindExistingMatchingPrinterPort,    //find existing other printer port that has the device ip that the print queue is targeted
        AssignMatchingPrinterPort,          //Assign matching printer port
        AssignNewPrinterPort,               //Create new port (TCPIP or WSD) and assign the new port to the queue
        DeviceEnable,                       //Enable Disabled Device
    }

    /// <summary>
    /// Outcome of applying a fix; NotStarted is 0 and means the fix could not be run.
    /// </summary>
    public enum FixStatus
    {
        NotStarted,                     //failed to run the fix
        Success,                        //success to run the fix   
        Failed,                         //Failed to fix
        OperationTimedout,              //operation exceeded threshold                               
    }

    /// <summary>
    /// Result of changing the network category.
    /// </summary>
    public enum NetworkCategoryResult
    {
        Success,                        //Operation succeeded
        InternalError,                  //Operation failed due to internal error
        InvalidInputParam,              //Invalid input parameter
        CannotSetToDomainNW,            //Cannot set NW category to domain network
        WirelessNetworkNotConnected,    //Cannot find connected wireless network
        WirelessInterfaceNotFound,      //Cannot find wirelss interface
        DiagnosticsNotSupported,        //OS that doesn't support installation is used
        AccessDenied,                   //user doesn't have administrator permission to run the operation
        OperationTimedout,              //operation exceeded threshold
        DesktopExtensionNotRunning,     //desktop extension might not run yet
        UserDeclinedUAC,                //user declined UAC when trying to launch desktop extension as admin
    }

    /// <summary>
    /// Result of registering the monitor service; AlreadyRegistered means nothing was changed.
    /// </summary>
    public enum RegisterMonitorResult
    {
        Success,                        //operation succeeded
        AlreadyRegistered,              //monitor has been already registered, no action done
        InternalError,                  //unexpected internal error
        AccessDenied,                   //user doesn't have administrator permission to run the registration
        DiagnosticsNotSupported,        //OS that doesn't support installation is used
        DesktopExtensionNotRunning,     //desktop extension might not run yet
        UserDeclinedUAC,                //user declined UAC when trying to launch desktop extension as admin        
    }

    /// <summary>
    /// Chooses whether fixes run after the tests or only the tests run.
    /// </summary>
    public enum RequestType
    {
        DiagnoseAndFixProblems,     //Run diagnostics tests and fixes        
        DiagnoseProblems            //Run diagnostics tests only
    }

    /// <summary>
    /// DeviceManager is set to 2, so there is no member with value 1 and the ones after it are 3 to
    /// 7.
    /// </summary>
    public enum TestIdentifer
    {
        /// <summary>
        /// PrintSpooler is 0.
        /// </summary>
        PrintSpooler,       // target testIdentifier is print spooler
        DeviceManager = 2,  // target testIdentifier is device manager
        PrintQueueErrors,   //target testIdentifier is printQueue errors
        PortMismatch,       //target testIdentifier is PortMismatch
        DriverCheck,        //target testIdentifier is DriverCheck
        PrinterOffline,     //Target testIdentifier is printer offline
        PrintJobStuckInQueue,//target testIdentifier is job stuck in queue

    }

    /// <summary>
    /// Result of unregistering the monitor service; AlreadyUnregistered means nothing was changed.
    /// </summary>
    public enum UnregisterMonitorResult
    {
        Success,                        //operation succeeded
        AlreadyUnregistered,            //monitor has been already unregistered, no action done
        InternalError,                  //unexpected internal error
        AccessDenied,                   //user doesn't have administrator permission to run the registration
        DiagnosticsNotSupported,        //OS that doesn't support installation is used
        DesktopExtensionNotRunning,     //desktop extension might not run yet
        UserDeclinedUAC,                //user declined UAC when trying to launch desktop extension as admin 
    }

    /// <summary>
    /// Only two outcomes; Success is 0.
    /// </summary>
    public enum UpdateDriverResult
    {
        Success,
        Failed,
    }

    /// <summary>
    /// Unknown is last, so it is 3 rather than 0.
    /// </summary>
    public enum WifiNetworkCategory
    {
        Public,         //Network category is Public
        Private,        //Network category is Private
        Domain,         //Network category is Domain
        Unknown         //Network category is unknown
    }

    /// <summary>
    /// Result of reading the wireless passphrase; WirelessNetworkNotEncrypted is a separate outcome
    /// from InternalError.
    /// </summary>
    public enum WirelessPassphraseResult
    {
        Success,                        //Operation succeeded
        WirelessNetworkNotEncrypted,    //Wireless network may not be encrypted
        WirelessNetworkNotConnected,    //Cannot find connected wireless network
        WirelessInterfaceNotFound,      //Cannot find wirelss interface
        InternalError,                  //Unexpected internal error
        DiagnosticsNotSupported,        //OS that doesn't support installation is used
        AccessDenied,                   //user doesn't have administrator permission to run the operation
        OperationTimedout,              //operation exceeded threshold
        DesktopExtensionNotRunning,     //desktop extension might not run yet
        UserDeclinedUAC,                //user declined UAC when trying to launch desktop extension as admin
    }

    /// <summary>
    /// Same members in the same order as WirelessPassphraseResult, so the numeric values match one
    /// to one.
    /// </summary>
    public enum WirelessPassphraseStatus
    {
        Success,                        //Operation succeeded
        WirelessNetworkNotEncrypted,    //Wireless network may not be encrypted
        WirelessNetworkNotConnected,    //Cannot find connected wireless network
        WirelessInterfaceNotFound,      //Cannot find wirelss interface
        InternalError,                  //Unexpected internal error
        DiagnosticsNotSupported,        //OS that doesn't support installation is used
        AccessDenied,                   //user doesn't have administrator permission to run the operation
        OperationTimedout,              //operation exceeded threshold
        DesktopExtensionNotRunning,     //desktop extension might not run yet
        UserDeclinedUAC,                //user declined UAC when trying to launch desktop extension as admin
        None,                           //taken as having got the passphrase (WifiPassphraseResponse)
    }
}
