// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the operations of a printer's online setup
// over the stand-in printer's state; each change is written to the printer's event log. The claim postcard claims the
// printer for the account signed in at the time (the stand-in's cloud has no other way to learn the user).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs.CdmBaseTypes.CloudServices;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Ledm;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using IXVEVO.Jarvis.Logger;
using Newtonsoft.Json.Linq;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceOperationService
    {
        public Task<string> GetOobeStatusAsText(DeviceDataContract device)
        {
            var printer = Reach(device);
            return Task.FromResult(printer == null ? null : new XElement("OobeStatus",
                new XElement("Stage", printer.SetupStage),
                new XElement("Country", printer.Settings?.CountryRegion),
                new XElement("Language", printer.Settings?.Language),
                new XElement("OwsCompleted", printer.OwsCompleted)).ToString(SaveOptions.DisableFormatting));
        }

        public Task<string> GetProductStatusDynAsText(DeviceDataContract device)
        {
            var printer = Reach(device);
            return Task.FromResult(printer == null ? null : new XElement("ProductStatusDyn",
                new XElement("Status", new XElement("StatusCategory", printer.Status)),
                new XElement("AlertTable", printer.Alerts.Select(a => new XElement("Alert",
                    new XElement("ProductStatusAlertID", a.AlertId),
                    new XElement("StatusCategory", a.Status),
                    new XElement("Severity", a.IsError ? "Error" : "Warning"))))).ToString(SaveOptions.DisableFormatting));
        }

        public Task<bool> GetLedmStatusAndAlerts(DeviceDataContract device, Action<List<ProductStatus>> setStatus, Action<ProductAlertTable> setAlertTable)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            setStatus?.Invoke(new List<ProductStatus> { new ProductStatus() });
            setAlertTable?.Invoke(new ProductAlertTable
            {
                ProductAlertsList = printer.Alerts.Select(a => new ProductAlert
                {
                    ProductStatusAlertId = a.AlertId,
                    ResourceType = WellKnownResources.ProductStatusDyn.ResourceType,
                    AlertDetailsTypesList = a.Details?.AlertDetailUserActionType?.Count > 0
                        ? new List<AlertDetailTypeEnum> { AlertDetailTypeEnum.AlertDetailUserActionType }
                        : new List<AlertDetailTypeEnum>(),
                    ProductAlertDetails = StandInCopy.Of(a.Details) ?? new ProductAlertDetails()
                }).ToList()
            });
            return Task.FromResult(true);
        }

        public Task<bool> SetFWUpdateAutoCheckAndAutoUpdate(DeviceDataContract device, EnableDisableEnum autoCheck, EnableDisableEnum autoUpdate)
        {
            return Change(device, printer =>
            {
                printer.AutoFirmwareUpdateCheck = autoCheck;
                printer.AutoFirmwareUpdate = autoUpdate;
                return $"automatic firmware check {autoCheck}, update {autoUpdate}";
            });
        }

        public Task<bool> GetFirmwareUpdateStatus(DeviceDataContract device, Action<FWUpdateStatus> setStatus, Action<FWUpdateType> setType, Action<string> setFirmwareInfo = null)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            setStatus?.Invoke(printer.FirmwareUpdateStatus);
            setType?.Invoke(printer.FirmwareUpdateStatus == FWUpdateStatus.Available ? FWUpdateType.Force : FWUpdateType.NULL);
            setFirmwareInfo?.Invoke(new XElement("FirmwareUpdateDyn",
                new XElement("Version", printer.FirmwareVersion),
                new XElement("Latest", printer.LatestFirmwareVersion),
                new XElement("Status", printer.FirmwareUpdateStatus)).ToString(SaveOptions.DisableFormatting));
            return Task.FromResult(true);
        }

        public Task<bool> InitiateCheckFWUpdateAvailibility(DeviceDataContract device)
        {
            return Change(device, printer =>
            {
                printer.FirmwareUpdateStatus = printer.LatestFirmwareVersion != null && printer.LatestFirmwareVersion != printer.FirmwareVersion
                    ? FWUpdateStatus.Available : FWUpdateStatus.Idle;
                return $"firmware check: {printer.FirmwareUpdateStatus}";
            });
        }

        public Task<bool> InitiateResetFWUpdateState(DeviceDataContract device)
        {
            return Change(device, printer =>
            {
                printer.FirmwareUpdateStatus = FWUpdateStatus.Disabled;
                return "firmware update state reset";
            });
        }

        public Task<bool> SetConsumerSubscriptionDeclaration(DeviceDataContract device, InstantInkOfferStatusEnum offerStatus)
        {
            return Change(device, printer =>
            {
                printer.InkSubscriptionDeclaration = offerStatus;
                return $"ink subscription offer {offerStatus}";
            });
        }

        public Task<bool> SetUsageDataCollectionSettings(DeviceDataContract device, UsageDataCollectionSettingsContainer settings)
        {
            return Change(device, printer =>
            {
                printer.UsageDataConsent = settings.UserConsent;
                printer.DevicePurpose = settings.DevicePurpose;
                printer.NumberOfEmployeesMin = settings.NumberOfEmployeesMin;
                printer.NumberOfEmployeesMax = settings.NumberOfEmployeesMax;
                return $"usage data {settings.UserConsent}, purpose {settings.DevicePurpose}";
            });
        }

        /// <summary>
        /// A printer on the network registers at once and gets its cloud id; one that is not
        /// cannot reach the web services (ServerError).
        /// </summary>
        public Task<bool> InitiateEPrintRegistrationState(DeviceDataContract device)
        {
            return Change(device, printer =>
            {
                if (printer.Network == null)
                {
                    return "web services registration failed: no network";
                }
                printer.WebServicesRegistration = EPrintRegistrationState.Registered;
                printer.CloudId = printer.CloudId ?? "cloud-" + printer.Uuid;
                return $"web services enabled, cloud id {printer.CloudId}";
            });
        }

        public Task<bool> GetEprintSettings(DeviceDataContract device, Action<EprintSettingsContainer> setSettings)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            setSettings?.Invoke(new EprintSettingsContainer
            {
                RegistrationState = printer.WebServicesRegistration,
                CloudId = printer.CloudId,
                StateReason = printer.WebServicesRegistration == EPrintRegistrationState.Registered || printer.Network != null
                    ? RegistrationStateReasonEnum.None : RegistrationStateReasonEnum.ServerError
            });
            return Task.FromResult(true);
        }

        /// <summary>
        /// The postcard names the printer and a new nonce, in Base64; the printer is claimed for the
        /// signed-in account, if any.
        /// </summary>
        public Task<bool> GetClaimPostcard(DeviceDataContract device, Action<string> setPostcard)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            var postcard = new JObject { ["uuid"] = printer.Uuid, ["serialNumber"] = printer.SerialNumber, ["nonce"] = Guid.NewGuid().ToString("N") };
            printer.ClaimPostcard = Convert.ToBase64String(Encoding.UTF8.GetBytes(postcard.ToString()));
            var account = LogonServiceActive.Instance?.EmailAddress;
            if (account != null)
            {
                printer.ClaimedBy = account;
            }
            Record(printer, $"claim postcard given, claimed by {printer.ClaimedBy ?? "nobody"}");
            setPostcard?.Invoke(printer.ClaimPostcard);
            return Task.FromResult(true);
        }

        public Task<bool> SetSetupOobeStage(DeviceDataContract device, OobeNameEnum stage)
        {
            return Change(device, printer =>
            {
                printer.SetupStage = stage;
                return $"setup stage {stage}";
            });
        }

        public Task<bool> GetSupportedLocales(DeviceDataContract device, Action<List<string>> setCountries, Action<List<string>> setLanguages)
        {
            var settings = Reach(device)?.Settings;
            if (settings == null)
            {
                return Task.FromResult(false);
            }
            setCountries?.Invoke(settings.CountriesAndRegions.ToList());
            setLanguages?.Invoke(settings.Languages.ToList());
            return Task.FromResult(true);
        }

        public Task<bool> SetCountryAndRegionName(DeviceDataContract device, string country)
        {
            return SetLocale(device, country, s => s.CountriesAndRegions, (s, value) => s.CountryRegion = value);
        }

        public Task<bool> SetDeviceLanguage(DeviceDataContract device, string language)
        {
            return SetLocale(device, language, s => s.Languages, (s, value) => s.Language = value);
        }

        public Task<bool> SetCalibrationState(DeviceDataContract device, PenCalibrationState state)
        {
            return Change(device, printer =>
            {
                printer.CalibrationState = state;
                return $"calibration {state}";
            });
        }

        public Task<bool> SetOwsOobeCompleted(DeviceDataContract device, bool completed)
        {
            return Change(device, printer =>
            {
                printer.OwsCompleted = completed;
                if (completed && printer.Status == StatusType.StatusPrinterSetupIncomplete)
                {
                    // Set up, the printer reads ready and drops its setup alert.
                    printer.Status = StatusType.StatusReady;
                    foreach (var alert in printer.Alerts.Where(a => a.Status == StatusType.StatusPrinterSetupIncomplete).ToList())
                    {
                        printer.ClearAlert(alert, "setup alert cleared");
                    }
                }
                return $"online setup completed: {completed}";
            });
        }

        public void EnableAuthenticationHandling(DeviceDataContract device, bool enable)
        {
            var printer = device == null ? null : _deviceManager.FindPrinter(device);
            if (printer != null)
            {
                printer.AuthenticationHandling = enable;
            }
        }

        public Task<bool> IsCdmServiceSupported<T>(DeviceDataContract device)
        {
            return Task.FromResult(Reach(device)?.CdmSupported == true);
        }

        private Task<bool> SetLocale(DeviceDataContract device, string value, Func<StandInSystemSettings, List<string>> supported, Action<StandInSystemSettings, string> set)
        {
            var printer = Reach(device);
            var settings = printer?.Settings;
            if (settings == null || (supported(settings).Count > 0 && !supported(settings).Contains(value, StringComparer.OrdinalIgnoreCase)))
            {
                return Task.FromResult(false);
            }
            set(settings, value);
            Record(printer, $"locale {settings.CountryRegion} {settings.Language}");
            return Task.FromResult(true);
        }

        /// <summary>
        /// Changes the state of the device's printer when it is on; the change's description goes to
        /// its event log.
        /// </summary>
        private Task<bool> Change(DeviceDataContract device, Func<StandInPrinter, string> change, [System.Runtime.CompilerServices.CallerMemberName] string operation = "")
        {
            var printer = Reach(device, operation);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            Record(printer, change(printer));
            return Task.FromResult(true);
        }

        private void Record(StandInPrinter printer, string change)
        {
            printer.EventLog.Add($"{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ssZ} {change}");
            _deviceManager.Logger?.LogInfo(LogLevel.Info, $"{printer}: {change}");
        }
    }
}
