using System;
using System.Threading.Tasks;
using IXVEVO.ExtensionsVm.ActionCenter;

namespace IXVEVO.ActionCenterVm.DataStructures
{
    /// <summary>
    /// Persistent list of action-center alert entries for one device, addressed by uint ID and
    /// marked with uint flag bits.
    /// </summary>
    interface IActionCenterStorage
    {
        void Copy(ActionCenterStorage rhs);
        void Reset();
        void AddEntry(ActionCenterStorageEntry entry);
        ActionCenterStorageEntry FindEntry(uint ID);
        /// <summary>
        /// bForce applies the device even when it appears to be the same one already set.
        /// </summary>
        void SetToDevice(string modelName, string serialNumber, bool bForce = false);
        void MarkEntriesAsSeenByUser();
        bool MarkEntryAckedByUser(uint ID);
        bool MarkEntryDeleted(uint ID);
        bool MarkEntryDevAckSent(uint ID);
        int CountFlaggedEntries(uint flag);
        int GetAlertIndicatorCount(uint flag);
        /// <summary>
        /// With bOnlyDevEntries set, only entries that came from the device are changed.
        /// </summary>
        void SetFlagAllEntries(uint flag, bool state, bool bOnlyDevEntries = false);
        void SetFlagByIORef(uint ioRef, uint flag, bool state);
        bool IsFlagSet(uint flag);
        // Input Parameter: New data from the device.
        // For every entry in the stored data (this), we compare with the new device list and update the entries accordingly.
        // For every new entry in the device data list, it is adding it to this data structure.
        // Be aware: this may remove/modify the stored data structure (this)
        bool Update(ActionCenterStorage acsFromDevice);
        // Last access time of the read/write data file
        Task<DateTime> GetLastWriteTime();
        // Load the action center stored data from an internal file in JSON format.
        // If the file doesn't exist yet or something went wrong, this method simply returns 'false'.
        // The caller then should call the device to obtain the data.
        // (bTestCase is false by default. Setting it true runs a test query from a file for unit testing.)
        Task<bool> Load(bool bTestCase = false);
        // Store the action center data to an internal file in JSON format.
        Task<UInt32> Save();
    }
}
