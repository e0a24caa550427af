// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the acknowledgments of a printer's alerts, which take them off the stand-in printer, and the reading of a status document.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceOperationService
    {
        /// <summary>
        /// Clears the supply's pending action and the alerts about a supply of its colour.
        /// </summary>
        public Task<bool> SendConsumableConfigDynAck(DeviceDataContract device, PendingConsumableActionData actionData)
        {
            var printer = Reach(device);
            var supply = printer?.Supplies.FirstOrDefault(s => s.PendingActionData != null && s.PendingActionData.SupplyColor == actionData.SupplyColor);
            if (supply == null)
            {
                return Task.FromResult(false);
            }
            supply.PendingActionData = null;
            var color = actionData.SupplyColor.ToString();
            foreach (var alert in printer.Alerts.Where(a => a.Details?.AlertDetailsMarkerColor == color).ToList())
            {
                printer.ClearAlert(alert, $"{color} {alert.AlertId} acknowledged ({actionData.SelectedAction})");
            }
            return Task.FromResult(true);
        }

        public Task<bool> SendAlertActionAcknowledgment(DeviceDataContract device, ProductAlert alert)
        {
            var printer = Reach(device);
            var raised = printer?.Alerts.FirstOrDefault(a => a.AlertId == alert.ProductStatusAlertId && a.IoRef == alert.StringId);
            var action = alert.ProductAlertDetails?.AlertDetailUserActionType?.FirstOrDefault();
            if (raised == null || action == null)
            {
                return Task.FromResult(false);
            }
            printer.ClearAlert(raised, $"{raised.AlertId} answered {action}");
            return Task.FromResult(true);
        }

        /// <summary>
        /// Statuses are the document's StatusCategory elements; an alert names its id, reference,
        /// severity, priority, resource and the colour of its supply. Unknown names read as the
        /// enums' defaults.
        /// </summary>
        public Task<bool> ConvertLEDMProductStatusDyn(DeviceDataContract device, XDocument productStatusDyn, Action<List<ProductStatus>> setProductStatus, Action<ProductAlertTable> setAlertTable)
        {
            var root = productStatusDyn?.Root;
            if (root == null || root.Name.LocalName != "ProductStatusDyn")
            {
                return Task.FromResult(false);
            }
            Func<XElement, string, string> text = (element, name) => element.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
            setProductStatus?.Invoke(root.Descendants().Where(e => e.Name.LocalName == "StatusCategory")
                .Select(e => new ProductStatus { StatusCategory = Parse<StatusType>(e.Value) }).ToList());
            var table = root.Descendants().FirstOrDefault(e => e.Name.LocalName == "AlertTable");
            setAlertTable?.Invoke(table == null ? null : new ProductAlertTable
            {
                StrModificationNumber = text(table, "ModificationNumber"),
                ProductAlertsList = table.Elements().Where(e => e.Name.LocalName == "Alert").Select(e => new ProductAlert
                {
                    ProductStatusAlertId = Parse<ProductStatusAlertIDEnum>(text(e, "ProductStatusAlertID")),
                    StringId = text(e, "StringId"),
                    Severity = Parse<AlertSeverity>(text(e, "Severity")),
                    Priority = uint.TryParse(text(e, "AlertPriority"), out var priority) ? priority : 0,
                    ResourceType = text(e, "ResourceType"),
                    ProductAlertDetails = new ProductAlertDetails { AlertDetailsMarkerColor = text(e, "AlertDetailsMarkerColor") }
                }).ToList()
            });
            return Task.FromResult(true);
        }

        private static T Parse<T>(string value) where T : struct
        {
            return Enum.TryParse(value, true, out T result) ? result : default(T);
        }
    }
}
