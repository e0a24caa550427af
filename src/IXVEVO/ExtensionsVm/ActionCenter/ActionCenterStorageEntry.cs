using System.Collections.Generic;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Ledm;

namespace IXVEVO.ExtensionsVm.ActionCenter
{
    /// <summary>
    /// One alert of a printer as the Action Center keeps it, with the flag bits of what the user
    /// did with it (16 seen, 64 deleted, 128 acknowledged, 256 acknowledgment sent, 512 opened).
    /// </summary>
    public class ActionCenterStorageEntry
    {
        public ActionCenterStorageEntry()
        {
            Cartridge = string.Empty;
            UserActions = new List<UserAction>();
        }

        /// <summary>
        /// An entry for an alert of the printer's alert table.
        /// </summary>
        public ActionCenterStorageEntry(ProductAlert alert, uint ioRef)
            : this()
        {
            IORef = ioRef;
            AlertID = alert.ProductStatusAlertId;
            Severity = alert.Severity;
            Priority = alert.Priority;
            Cartridge = alert.ProductAlertDetails?.AlertDetailsMarkerColor ?? string.Empty;
            UserActions = alert.ProductAlertDetails?.AlertDetailUserActionType ?? new List<UserAction>();
            FromDevice = true;
        }

        /// <summary>
        /// Unique within the printer's storage.
        /// </summary>
        public uint ID { get; set; }

        public uint IORef { get; set; }

        public ProductStatusAlertIDEnum AlertID { get; set; }

        public AlertSeverity Severity { get; set; }

        public uint Priority { get; set; }

        /// <summary>
        /// The colour of the supply the alert is about; empty for other alerts.
        /// </summary>
        public string Cartridge { get; set; }

        public List<UserAction> UserActions { get; set; }

        public uint Flags { get; set; }

        /// <summary>
        /// Whether the printer reported the alert, so that it goes when the printer stops reporting it.
        /// </summary>
        public bool FromDevice { get; set; }

        public bool IsFlagSet(uint flag)
        {
            return (Flags & flag) == flag;
        }

        public void SetFlag(uint flag, bool state = true)
        {
            Flags = state ? (Flags | flag) : (Flags & ~flag);
        }

        /// <summary>
        /// The same alert of the same supply.
        /// </summary>
        public bool IsSameAlert(ActionCenterStorageEntry other)
        {
            return other.AlertID == AlertID && other.IORef == IORef && other.Cartridge == Cartridge;
        }
    }
}
