// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a stand-in printer's alerts as its alert table, its state and alerts as its status list.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Ledm;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceStatus
    {
        public ProductAlertTable AlertTable { get; private set; }

        public List<ProductStatus> ProductStatusList { get; private set; }

        public StatusType StateReasons { get; set; }

        /// <summary>
        /// The state reason is the status shown. An alert about a supply (one naming its colour) is
        /// acknowledged through the supplies, any other through the status; the alerts keep the
        /// printer's order.
        /// </summary>
        private void ReadAlerts(StandInPrinter printer)
        {
            StateReasons = SupportedCurrentStatus;
            if (printer == null)
            {
                AlertTable = null;
                ProductStatusList = null;
                return;
            }
            AlertTable = new ProductAlertTable
            {
                StrModificationNumber = printer.AlertTableModificationNumber.ToString(CultureInfo.InvariantCulture),
                ProductAlertsList = printer.Alerts.Select((alert, index) => new ProductAlert
                {
                    ProductStatusAlertId = alert.AlertId,
                    StringId = alert.IoRef,
                    Severity = alert.IsError ? AlertSeverity.Error : AlertSeverity.Warning,
                    Priority = (uint)index,
                    ResourceType = alert.Details?.AlertDetailsMarkerColor != null ? WellKnownResources.ConsumableConfigDyn.ResourceType : WellKnownResources.ProductStatusDyn.ResourceType,
                    ProductAlertDetails = StandInCopy.Of(alert.Details) ?? new ProductAlertDetails()
                }).ToList()
            };
            ProductStatusList = new[] { printer.Status }.Concat(printer.Alerts.Select(a => a.Status))
                .Select(status => new ProductStatus { StatusCategory = status }).ToList();
        }
    }
}
