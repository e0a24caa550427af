/*
 * Turns a device status code into display text by looking up a resource identifier and resolving
 * it through a device-status resource module. A base dictionary decides whether a status produces
 * any text at all; it is either the built-in default or one passed to the constructor. Sparse
 * per-consumable dictionaries and alert-detail rules then replace that identifier in a fixed
 * order, and the last match wins. Every identifier goes through the private GetString, which
 * returns the identifier itself when no resource instance was registered at construction.
 */
using System.Collections.Generic;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.CoreVm.Converters
{
    /// <summary>
    /// The static tables are shared by every instance and are only read by this code, so an
    /// instance carries no state beyond its two fields.
    /// </summary>
    public class StatusHelper : IStatusHelper
    {
        /// <summary>
        /// Captured once in the constructor; when it is null, every lookup returns the raw
        /// identifier instead of resolved text.
        /// </summary>
        private readonly HPResourceInstance.Abstractions.IResourceInstance _resourceInstance;

        /// <summary>
        /// The gating table: a status absent from it yields an empty string from the public
        /// GetString, even when an override table or alert rule below would match that status.
        /// </summary>
        private readonly IDictionary<StatusType, string> _statusStringDictionary;

        /// <summary>
        /// Used when the constructor gets null. Several statuses share one identifier; for example
        /// the duplexer, manual and automatic duplex connection statuses all map to
        /// DeviceStatus_BadDuplexConnection. Keys must stay unique: the collection initializer
        /// calls Add, so a duplicate key throws while the static fields initialize, and the type
        /// cannot be used.
        /// </summary>
        private static readonly IDictionary<StatusType, string> DefaultStatusStringDictionary = new Dictionary<StatusType, string>
        {
            // !NOTE! Keep the next string resource identifiers up to date for translation.
            {StatusType.StatusOEM01GenuineHP, "DeviceStatus_AntiTheft"},
            {StatusType.StatusOEM02GenuineHP, "DeviceStatus_Available"},
            {StatusType.StatusDuplexerConnection, "DeviceStatus_BadDuplexConnection"},
            {StatusType.StatusManDuplexConnection, "DeviceStatus_BadDuplexConnection"},
            {StatusType.StatusAutoDuplexConnection, "DeviceStatus_BadDuplexConnection"},
            {StatusType.StatusEngineOff, "DeviceStatus_UserInterventionRequired"},
            {StatusType.StatusManCalibration, "DeviceStatus_Calibrating"},
            {StatusType.StatusCancelPrintJob, "DeviceStatus_Canceling"},
            {StatusType.StatusCarriageLocked, "DeviceStatus_CarriageStall"},
            {StatusType.StatusChangePaperPrintSuspended, "DeviceStatus_OutOfSupplies"},
            {StatusType.StatusReplaceCartridgeOut, "DeviceStatus_OutOfSupplies"},
            {StatusType.PrinterCleaning, "DeviceStatus_UserInterventionRequired"},
            {StatusType.StatusReplaceCartridgeInIH, "DeviceStatus_CartridgeLow"},
            {StatusType.StatusSupplyOutTimed, "DeviceStatus_CartridgeVeryLow"},
            {StatusType.StatusCartridgeMissing, "DeviceStatus_CartridgeMissing"},
            {StatusType.StatusCartridgeProblem, "DeviceStatus_CartridgeProblem"},
            {StatusType.StatusCartridgeAlreadyUsed, "DeviceStatus_CartridgeMisinstalled"},
            {StatusType.StatusUsedInstalled, "DeviceStatus_CartridgeRefilled"},
            {StatusType.StatusReplaceCartridgeExpired, "DeviceStatus_CartridgeExpired"},
            {StatusType.StatusDoorOpen, "DeviceStatus_DoorOpen"},
            {StatusType.StatusEngineCooldown, "DeviceStatus_CoolDown"},
            {StatusType.StatusPrintheadBroken, "DeviceStatus_FailedOrMissingPrinthead"},
            {StatusType.StatusGenuineHPSuppliesForAnotherPrinter, "DeviceStatus_GenuineHPSppliesForAnotherPrinter"},
            {StatusType.StatusOemOriginalCartridge, "DeviceStatus_IncompatibleCartridge"},
            {StatusType.StatusAftermarketInstalled, "DeviceStatus_IncompatibleCartridge"},
            {StatusType.StatusPrintheadProblem, "DeviceStatus_FailedOrMissingPrinthead"},
            {StatusType.StatusPrintheadMissing, "DeviceStatus_FailedOrMissingPrinthead"},
            {StatusType.StatusInitializing, "DeviceStatus_Initializing"},
            {StatusType.StatusLowInkPriming, "DeviceStatus_InkTooLowToPrime"},
            {StatusType.StatusInkSystemFailure, "DeviceStatus_InkSystemFailed"},
            {StatusType.StatusPaperTrayOverFull, "DeviceStatus_InputTrayOverLoaded"},
            {StatusType.StatusInput2TrayMissing, "DeviceStatus_TrayMissing"},
            {StatusType.StatusInput3TrayMissing, "DeviceStatus_Tray2Missing"},
            {StatusType.StatusDramProblem, "DeviceStatus_InsufficientMemory"},
            {StatusType.PrinterJam, "DeviceStatus_PrinterJam"},
            {StatusType.StatusKButlerVocInsufficient, "DeviceStatus_MaintenanceInProgress"},
            {StatusType.StatusKButlerPipeProblem, "DeviceStatus_LightPipeBlocked"},
            {StatusType.StatusKButlerWiFiFreeDataError, "DeviceStatus_UserInterventionRequired"},
            {StatusType.StatusKButlerSenseHatFwVerMissmatch, "DeviceStatus_UserInterventionRequired"},
            {StatusType.StatusKButlerSenseHatUpdateError, "DeviceStatus_UserInterventionRequired"},
            {StatusType.StatusKButlerSensingError, "DeviceStatus_UserInterventionRequired"},
            {StatusType.StatusKButlerMoveSensorSwitchError, "DeviceStatus_UserInterventionRequired"},
            {StatusType.StatusMediaDryTimeWait, "DeviceStatus_MediaDryTimeWait"},
            {StatusType.StatusMediaMismatch, "DeviceStatus_PaperMismatch"},
            {StatusType.StatusMediaTooLongToDuplex, "DeviceStatus_MediaTooLongToDuplex"},
            {StatusType.StatusMediaTooSmall, "DeviceStatus_OriginalToShort"},
            {StatusType.StatusMediaTooSmall2, "DeviceStatus_PaperTooShortToPrint"},
            {StatusType.StatusMediaUpsideDown, "DeviceStatus_MediaUpsideDown"},
            {StatusType.StatusPrintheadNotInstalled, "DeviceStatus_FailedOrMissingPrinthead"},
            {StatusType.PrinterFailure, "DeviceStatus_PrinterError"},
            {StatusType.StatusNonOemSupplyInstalled, "DeviceStatus_NonHPSupplyDetected"},
            {StatusType.StatusOutputBinFull, "DeviceStatus_OutputBinFull"},
            {StatusType.StatusOutputBinAlmostFull, "DeviceStatus_OutputBinClosed"},
            {StatusType.StatusPrintheadBarsEngageStall, "DeviceStatus_PrintheadBarStall"},
            {StatusType.StatusPrinterSpecificError, "DeviceStatus_PrinterError"},
            {StatusType.StatusOffline, "DeviceStatus_PrinterOffline"},
            {StatusType.StatusBusy, "DeviceStatus_Busy"},
            {StatusType.StatusReady, "DeviceStatus_Ready"},
            {StatusType.StatusReadyToPrint, "DeviceStatus_Ready"},
            {StatusType.StatusPrinterOfflinePrintingSuspended, "DeviceStatus_PrinterOffline"},
            {StatusType.StatusADFPaperJam, "DeviceStatus_ADPaperJam"},
            {StatusType.StatusADFDoorOpen, "DeviceStatus_ADDoorOpen"},
            {StatusType.StatusKSehoErrorAtInsertion, "DeviceStatus_SehoAtInsertion"},
            {StatusType.StatusPowerDown, "DeviceStatus_ShuttingDown"},
            {StatusType.StatusSingleCartridgeMode, "DeviceStatus_SingleCartridgeMode"},
            {StatusType.StatusConsumableInvalidRecharge, "DeviceStatus_TonerInvalidRecharge"},
            {StatusType.StatusConsumableLevelError, "DeviceStatus_TonerLevelError"},
            {StatusType.StatusConsumableLevelSensorError, "DeviceStatus_TonerLevelSensorError"},
            {StatusType.StatusConsumablePartialRechargeCanFinish, "DeviceStatus_TonerPartialRechargeCanFinish"},
            {StatusType.StatusConsumablePartialRechargeWaitOut, "DeviceStatus_TonerPartialRechargeWaitOut"},
            {StatusType.StatusConsumableRechargeable, "DeviceStatus_TonerReadyForRecharge"},
            {StatusType.StatusConsumableRechargeMechanicalError, "DeviceStatus_TonerRechargeMotorError"},
            {StatusType.StatusConsumableSealInPlace, "DeviceStatus_TonerSealInPlace"},
            {StatusType.StatusConsumableUnexpectedRecharge, "DeviceStatus_TonerUnexpectedRecharge"},
            {StatusType.StatusPhotoTrayOverFull, "DeviceStatus_InputTrayOverLoaded"},
            {StatusType.StatusPaperActuatorVeryNearEmpty, "DeviceStatus_LowOnPaper"},
            {StatusType.ReadyornotAssociated, "DeviceStatus_Unknown"},
            {StatusType.StatusAftermarketInstalled2, "DeviceStatus_IncompatibleCartridge"},
            {StatusType.StatusUsedConsumableInstalled, "DeviceStatus_UsedConsumable"},
            {StatusType.StatusPoorPrintQuality, "DeviceStatus_PrinterError"},
            {StatusType.StatusDefectiveMemory, "DeviceStatus_PrinterError"},
            {StatusType.StatusPrinterSetupIncomplete, "DeviceStatus_PrinterSetupIncomplete"},
            {StatusType.StatusClearPathJammed, "DeviceStatus_PrinterCannotPrint"},
            {StatusType.StatusSubscriptionConnectivity1, "DeviceStatus_CheckYourAccount"},
            {StatusType.StatusSubscriptionConnectivity2, "DeviceStatus_CheckYourAccount"},
            {StatusType.StatusScannerLaserPowerError, "DeviceStatus_PrinterError"},
            {StatusType.StatusSubscriptionError, "DeviceStatus_CheckYourAccount"}

        };

        /// <summary>
        /// Overrides applied when alert details report a Drum consumable; statuses not listed keep
        /// the text chosen earlier. This table is applied after the toner and ink tank tables, so
        /// it wins over them.
        /// </summary>
        private static readonly IDictionary<StatusType, string> BirdsDrumStatusStringDictionary = new Dictionary<StatusType, string>
        {
            {StatusType.StatusOEM01GenuineHP, "DeviceStatus_AntiTheftEnabledSupplyDetected_1"},

            {StatusType.StatusReplaceCartridgeInIH, "DeviceStatus_CartridgeLow_Drum"},
            {StatusType.StatusSupplyOutTimed, "DeviceStatus_CartridgeVeryLow_Drum"},
            {StatusType.StatusCartridgeMissing, "DeviceStatus_CartridgeMissing_Drum"},
            {StatusType.StatusAftermarketInstalled, "DeviceStatus_IncompatibleConsumable_Drum"},
            {StatusType.StatusAftermarketInstalled2, "DeviceStatus_IncompatibleConsumable_Drum"},
            {StatusType.StatusReplaceCartridgeOut, "DeviceStatus_ReplaceCartridgeOut"},
            {StatusType.StatusUsedConsumableInstalled, "DeviceStatus_UsedConsumable_Drum"},
            {StatusType.StatusChangePaperPrintSuspended, "DeviceStatus_ReplaceCartridgeOut"}
        };

        /// <summary>
        /// Overrides for rechargeable toner, applied after the Drum table and so taking precedence
        /// over every other table; they are reached only when alert details are present.
        /// </summary>
        private static readonly IDictionary<StatusType, string> RechargeableTonerStatusStringDictionary = new Dictionary<StatusType, string>
        {
            {StatusType.StatusReplaceCartridgeInIH, "DeviceStatus_CartridgeLow_RechargableToner"},
            {StatusType.StatusSupplyOutTimed, "DeviceStatus_CartridgeVeryLow_RechargableToner"},
            {StatusType.StatusDefectiveMemory, "DeviceStatus_DefectiveMemory_RechargableToner"},
            {StatusType.StatusAftermarketInstalled, "DeviceStatus_IncompatibleConsumable_RechargableToner"},
            {StatusType.StatusPoorPrintQuality, "DeviceStatus_MissingMemory_RechargableToner"},
            {StatusType.StatusReplaceCartridgeOut, "DeviceStatus_ReplaceCartridgeOut_RechargableToner"},
            {StatusType.StatusUsedConsumableInstalled, "DeviceStatus_UsedConsumable_RechargableToner"}
        };

        /// <summary>
        /// Overrides chosen when supplyType is one of the three toner spellings compared in
        /// GetString; the comparison is exact and case-sensitive.
        /// </summary>
        private static readonly IDictionary<StatusType, string> TonerStatusStringDictionary = new Dictionary<StatusType, string>
        {
            {StatusType.StatusOEM01GenuineHP, "DeviceStatus_AntiTheftEnabledSupplyDetected_Toner"},

            {StatusType.StatusReplaceCartridgeInIH, "DeviceStatus_CartridgeLow_Toner"},
            {StatusType.StatusSupplyOutTimed, "DeviceStatus_CartridgeVeryLow_Toner"},
            {StatusType.StatusNonOemSupplyInstalled, "DeviceStatus_NonHPSupplyDetected_Toner"},
            {StatusType.StatusReplaceCartridgeOut, "DeviceStatus_ReplaceCartridgeOut_Toner"},
            {StatusType.StatusChangePaperPrintSuspended, "DeviceStatus_OutOfSupplies_Toner"},
            {StatusType.StatusCartridgeMissing, "DeviceStatus_CartridgeMissing_Toner"},
            {StatusType.StatusOemOriginalCartridge, "DeviceStatus_IncompatibleCartridge_Toner"},
            {StatusType.StatusAftermarketInstalled, "DeviceStatus_IncompatibleCartridge_Toner"}
        };

        /// <summary>
        /// Overrides for supplyType "inkTank"; only the three supply-level statuses have tank
        /// wording, and every other status keeps the base text.
        /// </summary>
        private static readonly IDictionary<StatusType, string> InkTankStatusStringDictionary = new Dictionary<StatusType, string>
        {
            {StatusType.StatusReplaceCartridgeInIH, "DeviceStatus_CartridgeLow_Tank"},
            {StatusType.StatusSupplyOutTimed, "DeviceStatus_CartridgeVeryLow_Tank"},
            {StatusType.StatusReplaceCartridgeOut, "DeviceStatus_OutOfSupplies_Tank"},
        };

        /// <summary>
        /// A custom table replaces the default one as the gate, but the static override tables
        /// still apply to any of its keys. The table is stored by reference, so later changes made
        /// by the caller show up in lookups.
        /// </summary>
        public StatusHelper(IDictionary<StatusType, string> statusStringDictionary = null)
        {
            _statusStringDictionary = statusStringDictionary ?? DefaultStatusStringDictionary;
            // Resolved only here; a module registered after this helper is created is not picked
            // up, and the helper keeps returning raw identifiers.
            _resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.DeviceStatus);
        }

        /// <summary>
        /// Builds the text in layers, each later step overwriting the earlier result: base table,
        /// then the supplyType tables, then (only with alertDetails) the Drum, rechargeable toner,
        /// door, jam, photo tray and subscription rules. Example: StatusReplaceCartridgeInIH with
        /// supplyType "toner" and a Drum consumable goes from DeviceStatus_CartridgeLow to
        /// DeviceStatus_CartridgeLow_Toner and ends as DeviceStatus_CartridgeLow_Drum.
        /// </summary>
        public string GetString(StatusType statusType, string ioRef = null, ProductAlertDetails alertDetails = null, string supplyType = null)
        {
            // Returned unchanged for any status missing from the base table.
            var statusString = string.Empty;
            if (_statusStringDictionary.ContainsKey(statusType))
            {
                // Resolved even when a later step replaces it, so the resource module can be
                // queried several times in one call.
                statusString = GetString(_statusStringDictionary[statusType]);

                if (!string.IsNullOrEmpty(supplyType))
                {
                    // These three spellings count as toner; any other value, including
                    // "rechargeableToner", skips this table.
                    if (supplyType == "toner" || supplyType == "tonerCartridge" || supplyType == "toner-cartridge")
                    {
                        if (TonerStatusStringDictionary.ContainsKey(statusType))
                            statusString = GetString(TonerStatusStringDictionary[statusType]);
                    }
                    // Checked separately from the toner branch; because the supplyType values
                    // differ, at most one of the two tables applies.
                    if ((supplyType == "inkTank") && InkTankStatusStringDictionary.ContainsKey(statusType))
                        statusString = GetString(InkTankStatusStringDictionary[statusType]);
                }
                // extras for alerted details
                // This will supercede any supplyType if specified and present in RechargableToner dictionary.
                if (alertDetails != null)
                {
                    // A Drum consumable overrides the supplyType tables; for example,
                    // StatusCartridgeMissing with supplyType "toner" ends as
                    // DeviceStatus_CartridgeMissing_Drum.
                    if (alertDetails.AlertDetailsConsumableType == AlertDetailsConsumableTypeEnum.Drum)
                    {
                        if (BirdsDrumStatusStringDictionary.ContainsKey(statusType))
                            statusString = GetString(BirdsDrumStatusStringDictionary[statusType]);
                    }
                    // The "rechargeableToner" supplyType is only honoured here, inside the
                    // alertDetails block, so with null alertDetails that supply type gets the base
                    // text. This step runs after the Drum step; for StatusReplaceCartridgeOut with
                    // both conditions true, the rechargeable toner identifier wins.
                    if (supplyType == "rechargeableToner" ||
                        alertDetails.AlertDetailsConsumableType == AlertDetailsConsumableTypeEnum.Rechargeable_Toner)
                    {
                        if (RechargeableTonerStatusStringDictionary.ContainsKey(statusType))
                            statusString = GetString(RechargeableTonerStatusStringDictionary[statusType]);
                    }
                    // Only StatusDoorOpen with a specific door location is refined; a location
                    // other than FrontDoor or RearOutputDoor keeps the earlier
                    // DeviceStatus_DoorOpen text.
                    if (statusType == StatusType.StatusDoorOpen &&
                        alertDetails.AlertDetailsDoorCoverLocationType != AlertDetailsDoorCoverLocationEnum.NonEditORDefault)
                    {
                        if (alertDetails.AlertDetailsDoorCoverLocationType == AlertDetailsDoorCoverLocationEnum.FrontDoor)
                            statusString = GetString("DeviceStatus_FrontDoorOpen");
                        else if (alertDetails.AlertDetailsDoorCoverLocationType == AlertDetailsDoorCoverLocationEnum.RearOutputDoor)
                            statusString = GetString("DeviceStatus_RearDoorOpen");
                    }
                    // Jam location text is used only when ioRef is null or empty; with an ioRef
                    // the generic DeviceStatus_PrinterJam text stays. Locations other than Fuser,
                    // Duplex and Output also keep the generic text.
                    if (statusType == StatusType.PrinterJam && alertDetails.AlertDetailsJamLocationType != AlertDetailsJamLocationEnum.NonEditORDefault && string.IsNullOrEmpty(ioRef))
                    {
                        if (alertDetails.AlertDetailsJamLocationType == AlertDetailsJamLocationEnum.Fuser)
                            statusString = GetString("DeviceStatus_JamInFuser");
                        else if (alertDetails.AlertDetailsJamLocationType == AlertDetailsJamLocationEnum.Duplex)
                            statusString = GetString("DeviceStatus_JamInDuplexer");
                        else if (alertDetails.AlertDetailsJamLocationType == AlertDetailsJamLocationEnum.Output)
                            statusString = GetString("DeviceStatus_JamInOutputTray");
                    }
                    // StatusPhotoTrayOverFull normally reads as an overloaded input tray; only the
                    // PhotoTray bin switches it to the photo-tray out-of-paper identifier.
                    if (statusType == StatusType.StatusPhotoTrayOverFull && alertDetails.AlertDetailsInputBinType != AlertDetailsInputBinEnum.NonEditORDefault)
                    {
                        if (alertDetails.AlertDetailsInputBinType == AlertDetailsInputBinEnum.PhotoTray)
                            statusString = GetString("DeviceStatus_OutOfPaper_PhotoTray");
                    }
                    // Both subscription connectivity statuses map to DeviceStatus_CheckYourAccount
                    // in the default table; a NotConnectedToServer error replaces that with the
                    // internet connection message, and any other error value leaves the base text.
                    if (statusType == StatusType.StatusSubscriptionConnectivity1)
                    {
                        if (alertDetails.AlertDetailsSubscriptionError == AlertDetailsSubscriptionErrorEnum.NotConnectedToServer)
                            statusString = GetString("DeviceStatus_PrinternotConnectedInternet");
                        else if (alertDetails.AlertDetailsSubscriptionError == AlertDetailsSubscriptionErrorEnum.SubscriptionError)
                            statusString = GetString("DeviceStatus_CheckYourAccount");
                    }
                    // Same rule as the connectivity 1 case; StatusSubscriptionError itself has no
                    // alert-based refinement.
                    if (statusType == StatusType.StatusSubscriptionConnectivity2)
                    {
                        if (alertDetails.AlertDetailsSubscriptionError == AlertDetailsSubscriptionErrorEnum.NotConnectedToServer)
                            statusString = GetString("DeviceStatus_PrinternotConnectedInternet");
                        else if (alertDetails.AlertDetailsSubscriptionError == AlertDetailsSubscriptionErrorEnum.SubscriptionError)
                            statusString = GetString("DeviceStatus_CheckYourAccount");
                    }
                }
            }
            return statusString;
        }

        /// <summary>
        /// Resource lookup shared by every step; with no registered instance the identifier itself
        /// is returned, so callers see "DeviceStatus_Ready" rather than resolved text.
        /// </summary>
        private string GetString(string id)
        {    
            return _resourceInstance == null ? id : _resourceInstance.GetString(id);
        }
    }
}
