// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): answers the printer operations from the stand-in printers' state, documents as XML.
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceOperationService : IDeviceOperationService
    {
        private readonly StandInDeviceManager _deviceManager;

        public StandInDeviceOperationService(StandInDeviceManager deviceManager)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            _deviceManager = deviceManager;
        }

        public Task<bool> GetProductInfo(DeviceDataContract device, Action<ProductInfoContainer> setProductInfo)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            device.ProductNumber = printer.ProductNumber;
            device.FirmwareVersion = printer.FirmwareVersion;
            device.ServiceId = printer.ServiceId;
            setProductInfo?.Invoke(ProductInfoOf(printer, false));
            return Task.FromResult(true);
        }

        public Task<bool> GetProductInfoAnonymous(DeviceDataContract device, Action<ProductInfoContainer> setProductInfo)
        {
            var printer = Reach(device);
            if (printer == null || !printer.PrivacySupported)
            {
                return Task.FromResult(false);
            }
            setProductInfo?.Invoke(ProductInfoOf(printer, true));
            return Task.FromResult(true);
        }

        public Task<bool> GetProductUsageDynAsText(DeviceDataContract device, Action<string> setUsageDyn, Action<string> setPageCount, Action<string> setDeviceType)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            var pageCount = printer.PageCount.ToString(CultureInfo.InvariantCulture);
            var usage = new XElement("ProductUsageDyn",
                new XElement("PrinterSubunit",
                    new XElement("TotalImpressions", pageCount)),
                new XElement("ConsumableSubunit",
                    printer.Supplies.Select(s => new XElement("Consumable",
                        new XElement("LabelCode", s.SupplyLabelCode),
                        new XElement("LevelPercent", s.SupplyLevel)))));
            setUsageDyn?.Invoke(usage.ToString(SaveOptions.DisableFormatting));
            setPageCount?.Invoke(pageCount);
            setDeviceType?.Invoke(printer.Technology);
            return Task.FromResult(true);
        }

        public Task<string> GetProductLogsDynAsText(DeviceDataContract device)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult<string>(null);
            }
            var logs = new XElement("ProductLogsDyn",
                new XElement("Log", printer.EventLog.Select(e => new XElement("Entry", e))));
            return Task.FromResult(logs.ToString(SaveOptions.DisableFormatting));
        }

        public Task<string> GetConsumableConfigDynAsText(DeviceDataContract device)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult<string>(null);
            }
            var consumables = new XElement("ConsumableConfigDyn",
                printer.Supplies.Select(s => new XElement("Consumable",
                    new XElement("LabelCode", s.SupplyLabelCode),
                    new XElement("Type", s.SupplyType),
                    new XElement("Id", s.SupplyId),
                    new XElement("Color", s.SupplyColor),
                    new XElement("LevelPercent", s.SupplyLevel),
                    new XElement("State", s.SupplyState.ToString()),
                    new XElement("Installed", s.SupplyInstalled),
                    new XElement("SerialNumber", s.SupplySerialNumber))));
            return Task.FromResult(consumables.ToString(SaveOptions.DisableFormatting));
        }

        public Task<bool> GetUsageDataCollectionSettings(DeviceDataContract device, Action<UsageDataCollectionSettingsContainer> setSettings)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult(false);
            }
            setSettings?.Invoke(new UsageDataCollectionSettingsContainer { UserConsent = printer.UsageDataConsent });
            return Task.FromResult(true);
        }

        public Task<string> GetUsageDataCollectionSettingsAsText(DeviceDataContract device)
        {
            var printer = Reach(device);
            if (printer == null)
            {
                return Task.FromResult<string>(null);
            }
            var settings = new XElement("UsageDataCollectionSettings",
                new XElement("UserConsent", printer.UsageDataConsent.ToString()));
            return Task.FromResult(settings.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// The device's printer when it is on, else null.
        /// </summary>
        private StandInPrinter Reach(DeviceDataContract device, [System.Runtime.CompilerServices.CallerMemberName] string operation = "")
        {
            var printer = device == null ? null : _deviceManager.FindPrinter(device);
            if (printer == null || !printer.Online)
            {
                _deviceManager.Logger?.LogInfo(LogLevel.Debug, $"{operation}: no answer from {device}", false, operation);
                return null;
            }
            return printer;
        }

        /// <summary>
        /// The anonymous configuration leaves out the serial number, the UUID and the owner's
        /// settings.
        /// </summary>
        private static ProductInfoContainer ProductInfoOf(StandInPrinter printer, bool anonymous)
        {
            var information = new XElement("ProductInformation",
                new XElement("MakeAndModel", printer.ModelName),
                new XElement("ModelSeries", printer.ModelSeriesName),
                new XElement("ProductNumber", printer.ProductNumber));
            var settings = new XElement("ProductSettings");
            var config = new XElement("ProductConfigDyn", information, settings);
            if (!anonymous)
            {
                information.Add(new XElement("SerialNumber", printer.SerialNumber));
                information.Add(new XElement("UUID", printer.Uuid));
                settings.Add(new XElement("DeviceInformation",
                    printer.ProductSettings.Select(s => new XElement(s.Key, s.Value))));
                config.Add(new XElement("EmailAlerts", new XElement("Enabled", "false")));
            }
            return new ProductInfoContainer
            {
                Uuid = anonymous ? null : printer.Uuid,
                SerialNumber = anonymous ? null : printer.SerialNumber,
                ModelName = printer.ModelName,
                ModelNameFamily = printer.ModelSeriesName,
                ProductNumber = printer.ProductNumber,
                IsPasswordSet = string.IsNullOrEmpty(printer.AdminPassword) ? PasswordStatusEnum.NotSet : PasswordStatusEnum.Set,
                PrivacySupported = printer.PrivacySupported,
                ProductConfigDynAsString = config.ToString(SaveOptions.DisableFormatting)
            };
        }
    }
}
